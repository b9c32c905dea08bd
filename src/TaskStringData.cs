/// <summary>
/// Task text container keyed by string; it holds TxtTemplate rows and adds nothing.
/// </summary>
public class TaskStringData : TemplateDict<string, TxtTemplate>
{

}
