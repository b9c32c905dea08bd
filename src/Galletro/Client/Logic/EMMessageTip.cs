namespace Galletro.Client.Logic
{
    /// <summary>
    /// Message box button flags (GameTipWindow): 4 and 8 are the OK and cancel buttons of the
    /// two-button box, and the flag of the pressed button is passed back to the handler.
    /// </summary>
    public enum EMMessageTip
    {
        MSG_TIP_CONNECT_SERVER_FLAG = 4,
        MSG_TIP_TWO_BTN = 8,
    }
}
