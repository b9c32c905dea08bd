namespace GameFramework
{
    /// <summary>The service locator as ServerCustom qualifies it; same store as the global one.</summary>
    public class Instance : global::Instance { }
}
