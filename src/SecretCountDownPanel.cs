/*
 * Shows a countdown that the server starts. OnOpen reads a type and a second count from a VarList
 * and starts a named timer that updates the label. The button asks the server to end now, and it
 * is hidden for type 3. The panel hides itself when the count reaches zero.
 */
using Galletro.Client.Core.Util;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine;

public class SecretCountDownPanel : PanelLogic
{
    const string TimerKey = "SecretCountDownTimer";
    Text mlabel;
    Button mButton;

    public SecretCountDownPanel()
        : base("SecretCountDownPanel")
    {

    }

    protected override void OnInit()
    {
        mlabel = GetText("Label");
        mButton = GetButton("Button");
        BindButton(mButton, delegate() { MessageHandler.OnLogicRequestSecretEndNow(); });
    }

    protected override void OnOpen(object[] showParams)
    {
        // Starts at 1, skipping the first entry of the list.
        int index = 1;
        VarList args = showParams[0] as VarList;
        int nSecondType = args.GetInt32(index++);
        int secondCount = args.GetInt32(index++);

        if(nSecondType == 3)
        {
            mButton.gameObject.SetActive(false);
        }

        TimerManager.AddTimerCount(TimerKey, secondCount, OnCountDownHandler);
    }

    protected override void OnClose(bool pushSelf)
    {
        mlabel = null;
        mButton = null;
    }

    protected override void OnClick(GameObject sender, object param)
    {
        base.OnClick(sender, param);
    }

    /// <summary>
    /// Ticks are ignored once the panel is hidden or the label is cleared. A count of zero or below
    /// closes the panel.
    /// </summary>
    void OnCountDownHandler(int count, params object[] args)
    {
        if (IsShow() && mlabel != null)
        {
            if (count > 0)
            {
                mlabel.text = count.ToString();
                return;
            }
            else
            {
                HideSelf();
            }
        }
    }
}
