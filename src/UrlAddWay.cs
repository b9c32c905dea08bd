/// <summary>Where ChatModule.AddUrl puts a link: the chat input, the server (as a chat message) or the chat panel.</summary>
public enum UrlAddWay
{
    AddToChatInput = 0,
    SendToServer,
    AddToChatPanel,
}
