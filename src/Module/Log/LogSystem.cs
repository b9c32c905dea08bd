namespace Module.Log
{
    /// <summary>The same log front end, under the name MAPromptApplyItem qualifies it with.</summary>
    public class LogSystem : global::LogSystem { }
}
