/// <summary>
/// A template row: TemplateDict keys its rows by GetKey and calls Init on each once it is loaded.
/// </summary>
public interface ITemplate<T>
{
    T GetKey();
    void Init();
}
