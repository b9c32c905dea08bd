/// <summary>Kinds of objects on the guild cross fight map.</summary>
public enum GCFObjTypes
{
    GVG_OBJ_TYPE_PLAYER = 0,
    GVG_OBJ_TYPE_BASELAND,
    GVG_OBJ_TYPE_TURRET,
    GVG_OBJ_TYPE_BOSS,
    GVG_OBJ_TYPE_REVIVE,
    GVG_OBJ_TYPE_BUFF,
}
