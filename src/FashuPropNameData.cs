/// <summary>
/// String-keyed table of RefinePropName templates; Init only defers to the base.
/// </summary>
public class FashuPropNameData : TemplateDict<string, RefinePropName>
{
	public override void Init()
	{
		base.Init();
	}
}
