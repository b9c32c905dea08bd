/// <summary>
/// String-keyed table of FastShopTpl entries; Init only defers to the base.
/// </summary>
public class FastShopData : TemplateDict<string, FastShopTpl>
{
	public override void Init()
	{
		base.Init();
	}
}
