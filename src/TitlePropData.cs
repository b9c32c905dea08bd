/// <summary>
/// Template dictionary of PropPackNew records keyed by int, with an empty constructor.
/// </summary>
public class TitlePropData : TemplateDict<int, PropPackNew>
{
	public TitlePropData() { }
}
