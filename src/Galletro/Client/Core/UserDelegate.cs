namespace Galletro.Client.Core
{
    /// <summary>The callback list as TeamRequestRecordData qualifies it; OnCallBack is the global one.</summary>
    public class UserDelegate : global::UserDelegate { }
}
