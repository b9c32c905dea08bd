/// <summary>Receiver of the platform SDK's results, which PlatformUtils forwards (PlatformHandler).</summary>
public interface IPlatformHandler
{
    void OnLoginResult(string json);
    void OnEmitGameEventResult(string photoBase64);
    void OnLogoutResult(string json);
    void OnLogoutResult(bool flag, string json);
    void OnChangeAccountResult(string json);
    void OnPayResult(string json);
    void OnExitSDKResult(string json);
}
