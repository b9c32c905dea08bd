namespace Engine.Utility
{
    /// <summary>The same log front end, under the name GameUnity qualifies it with.</summary>
    public class LogSystem : global::LogSystem { }
}
