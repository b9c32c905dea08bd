namespace Galletro.Client
{
    /// <summary>The service locator under the name the client code sees; same store as the global one.</summary>
    public class Instance : global::Instance { }
}
