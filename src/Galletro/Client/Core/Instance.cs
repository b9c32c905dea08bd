namespace Galletro.Client.Core
{
    /// <summary>The service locator under the name the core code sees; same store as the global one.</summary>
    public class Instance : global::Instance { }
}
