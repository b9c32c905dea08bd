/*
 * Prompts the player to answer an incoming team invite or join request. OnOpen takes a type and a
 * requester name and starts a countdown. Confirm answers 1, while cancel or the end of the
 * countdown answers 0, and both hide the panel first.
 */
using System.Text;
using DataCenter;
using UnityEngine.UI;
using Galletro.CommonValue;
using Galletro.Framework;
using UnityEngine;
using Galletro.GameData;
using Galletro.Client.Core;

public class TeamRequestPanel:PanelLogic
{
    private Text des;
    private Button confirmBtn;
    private Button cancleBtn;
    private Text resetTime;
    private int type;
    public TeamRequestPanel(string name):base("TeamRequestPanel")
    {

    }

    protected override void OnInit()
    {
        des = FindChild<Text>(gameObject, "des");
        confirmBtn = FindChild<Button>(gameObject, "confirmBtn");
        cancleBtn = FindChild<Button>(gameObject, "cancleBtn");
        resetTime = FindChild<Text>(gameObject, "resetTime");
        BindButton(confirmBtn, Confirm);
        BindButton(cancleBtn, Cancle);
    }

    void Confirm()
    {
        HideSelf();
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_REQUEST_ANSWER, new object[] { type, WideStr.Make(name),1 });
    }

    void Cancle()
    {
        HideSelf();
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_REQUEST_ANSWER, new object[] { type, WideStr.Make(name), 0 });
    }

    protected override void OnOpen(object[] showParams)
    {
        // Type 2 picks the invite text and 1 the join text, while other values keep the old text.
        // The type is echoed back as the answer's first field.
        type = (int)showParams[0];
        name = showParams[1] as string;
        if (type == 2)
        {
            des.text = string.Format(TextManager.GetUIString("TeamInviteTeam"), name); 
        }
        else if(type == 1)
        {
            des.text = string.Format(TextManager.GetUIString("TeamAddTeam"), name); 
        }

        // Clearing the shared TeamAply timer first keeps only one countdown running.
        if (TimerManager.IsHaveTimer("TeamAply"))
            TimerManager.Destroy("TeamAply");
        TimerManager.AddTimerCount("TeamAply", 5f, (count, data) =>
        {
            // A positive count shows as, for example, (3); at zero, or once the text widget is
            // gone, the request is refused.
            if (count > 0 && resetTime != null)
            {
                resetTime.text = UtilTools.StringBuilder("(", count, ")");
            }
            else
            {
                Cancle();
            }
        });        
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        if (TimerManager.IsHaveTimer("TeamAply"))
            TimerManager.Destroy("TeamAply");
    }
    
}
