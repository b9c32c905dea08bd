/// <summary>
/// 世界Boss奖励数据管理
/// </summary>
public class WorldBossAwardData : TemplateDict<int, WorldBossAward>
{
    /// <summary>
    /// 初始化世界Boss模板数据
    /// </summary>
    public override void Init()
    {
        base.Init();
    }
}
