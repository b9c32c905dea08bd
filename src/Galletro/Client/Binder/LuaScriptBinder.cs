namespace Galletro.Client.Binder
{
    /// <summary>Binds Lua scripts to the client; named by an alias in CServerLogic, no member is used.</summary>
    public class LuaScriptBinder
    {
    }
}
