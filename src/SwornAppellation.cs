/*
 * Small dialog that takes a new appellation for a sworn friend, whose name arrives as the first
 * open parameter, and sends the appellation to the server together with that name.
 */
using UnityEngine;
using UnityEngine.UI;

public class SwornAppellation : PanelLogic
{
    private Button okBtn;
    private Button cancelBtn;
    private InputField inputNewAppellation;

    string swornFriendName;

    public SwornAppellation() : base("SwornAppellation")
    {
    }

    protected override void OnInit()
    {
        base.OnInit();

        okBtn = this.FindChild<Button>(gameObject, "sure");
        cancelBtn = this.FindChild<Button>(gameObject, "cancel");
        inputNewAppellation = this.FindChild<InputField>(gameObject, "InputField");

        BindButton(okBtn, () =>
        {
            // Accepts 1 to 5 characters; six characters show the tip instead. The dialog closes in
            // both cases.
            if (!string.IsNullOrEmpty(inputNewAppellation.text) && inputNewAppellation.text.Length <= 5)
            {
                MessageHandler.OnSwornModifyAppellation(swornFriendName, inputNewAppellation.text);
            }
            else
                SystemText.ShowMsgTips(TextManager.GetUIString("ModifyAppellationTip"), PromptType.Style.FAILED);
            HideSelf();
        });

        BindButton(cancelBtn, () =>
        {
            HideSelf();
        });
    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        // The parameter is turned into a string with ToString.
        swornFriendName = showParams[0].ToString();
    }
}
