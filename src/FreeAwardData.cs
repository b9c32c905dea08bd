/// <summary>
/// Int-keyed table of TplFreeAward rows; Init only defers to the base.
/// </summary>
public class FreeAwardData : TemplateDict<int, TplFreeAward>
{
	public override void Init()
	{
		base.Init();
	}
}
