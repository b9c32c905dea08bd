/// <summary>Objects registered with the visual object controller.</summary>
public enum EmVisualControllerObjType
{
    EM_GAMEOBJ_TYPE_LOGIN_BT_LOGIN = 1,
}
