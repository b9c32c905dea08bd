/// <summary>Access to the client data models (same store as Instance).</summary>
public class Model
{
    public static readonly Model Instance = new Model();

    public T Get<T>()
    {
        return global::Instance.Get<T>();
    }
}
