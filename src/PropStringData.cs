/// <summary>
/// String-keyed table of TxtTemplate records that adds nothing to TemplateDict.
/// </summary>
public class PropStringData : TemplateDict<string, TxtTemplate>
{
}
