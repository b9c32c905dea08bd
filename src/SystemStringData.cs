/// <summary>
/// Text table container keyed by string; it holds TxtTemplate rows and adds no members.
/// </summary>
public class SystemStringData : TemplateDict<string, TxtTemplate>
{

}
