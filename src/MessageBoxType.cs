/// <summary>Message box layouts for GuideUI.ShowMsgBox: Ok is a single button.</summary>
public static class MessageBoxType
{
    public const int Ok = GuideUI.BoxType.SingleBtn;
}
