/// <summary>Buttons of a launch message (cast to int for GuideUI.ShowMsgBox): FORCE has one, OPTIONAL two.</summary>
public enum MsgBtnType
{
    FORCE = GuideUI.BoxType.SingleBtn,
    OPTIONAL = GuideUI.BoxType.DoubleBtn,
}
