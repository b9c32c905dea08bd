/// <summary>
/// Returns the map collision record for an id from the MapCollisionData template table, or null
/// when that table is not available.
/// </summary>
public class MapCollisionManager
{
    /// <summary>
    /// 记录地图碰撞信息
    /// </summary>
    public static MapCollision GetMapCollisionInfo(int id)
    {
        MapCollisionData mapCollisionTemplateData = TemplateManager.GetTemplateData<MapCollisionData>();
        if (mapCollisionTemplateData != null)
        {
            return mapCollisionTemplateData.GetTemplate(id);
        }
        return null;
    }
}
