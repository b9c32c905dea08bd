/// <summary>
/// String-keyed table of TxtTemplate entries; the constructor does no setup of its own.
/// </summary>
public class FilterData : TemplateDict<string, TxtTemplate>
{
	public FilterData()
	{
	}
}
