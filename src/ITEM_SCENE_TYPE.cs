/// <summary>
/// Sub-ids of CLIENT_CUSTOMMSG_ITEM_SCENE.
/// </summary>
public enum ITEM_SCENE_TYPE
{
    FESTIVAL_VERTICAL = 6,      // enter (0) or refuse (1) the side instance
}
