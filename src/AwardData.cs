/// <summary>
/// A string-keyed reward table with no lookups of its own.
/// </summary>
public class AwardData : TemplateDict<string, Award>
{

    ///<summary>
    ///AwardData 构造函数
    ///</summary>
    public AwardData()
    {
    }

    /// <summary>
    /// 初始化方法，数据表构造、加载、与数据关系建立完成后自动回调/调用。
    /// 请在本函数内进行与系统相关的以及跨表间逻辑初始化。
    /// 本函数为重写函数，您可以更改他的内容，并且不需要调用基类对应方法。但是强烈建议您不要更改方法定义，若确实需要更改亦不能移除它。
    /// </summary>
    public override void Init()
    {
        // No extra setup beyond the base.
        base.Init();
    }
}
