/*
 * Shows a single localized help text, looked up from the key passed as the first open parameter,
 * and hides itself when either of its two buttons is clicked.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class HelpPromotePanel : PanelLogic
{
    private Text desc;

    private Button bgClose;
    private Button closeBtn;

    /// <summary>
    /// The name argument is ignored, and the base always receives "HelpPromotePanel".
    /// </summary>
    public HelpPromotePanel(string name) : base("HelpPromotePanel")
    {
    }

    protected override void OnInit()
    {
        base.OnInit();
        desc = gameObject.FindChild<Text>("content");
        bgClose = gameObject.FindChild<Button>("CloseBtn");
        closeBtn = gameObject.FindChild<Button>("Button");

        BindButton(bgClose, HideSelf);
        BindButton(closeBtn, HideSelf);
    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        // The first open parameter is treated as a text key, and the `as` cast yields null when it
        // is not a string.
        string str = showParams[0] as string;
        desc.text = TextManager.GetUIString(str);
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
    }
}
