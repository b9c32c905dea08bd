/*
 * Asks the player whether to join the guild fight, showing this week's fight count and assist
 * count against their limits from the guild cross constants. Confirming sends the GVG battle
 * custom message with value 1, Cancel or the close button sends it with 0, and each then hides the
 * panel. The content line depends on whether any fights remain this week.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class GuildFightCallPanel : PanelLogic
{
    private Text textContent;
    private Text textFightTimes;
    private Text textHelpTimes;

    public GuildFightCallPanel():base("GuildFightCallPanel")
    {

    }

    protected override void OnInit()
    {
        base.OnInit();
        textContent = gameObject.FindChild<Text>("TweenRoot/Content");
        textFightTimes = gameObject.FindChild<Text>("TweenRoot/FightStr/Value");
        textHelpTimes = gameObject.FindChild<Text>("TweenRoot/HelpStrValue");

        
        // Cancel and the close button share one handler, so closing also sends the decline.
        BindButton("BtnSure", OnClickSureBtn, ButtonAniType.shake, false, false, 118);
        BindButton("BtnCancel", OnClickCancelBtn, ButtonAniType.shake, false, false, 118);
        BindButton("CloseBtn", OnClickCancelBtn, ButtonAniType.shake, false, false, 118);
    }

    protected override void OnOpen(params object[] showParams)
    {
        base.OnOpen(showParams);

        UpdateInfo();
    }

    protected override void OnRefresh(params object[] showParams)
    {
        base.OnRefresh(showParams);

        UpdateInfo();
    }


    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
    }

    private void UpdateInfo()
    {
        int fightMax = ObjectManager.mRole.GetGuildCrossConst(GuildCrossConsts.GCFPlayNum);
        int helpMax = ObjectManager.mRole.GetGuildCrossConst(GuildCrossConsts.GCFHelpNum);

        BindText(textFightTimes, string.Format(TextManager.GetUIString("GuildFightTimesFormat"), ObjectManager.mRole.guildMemberData.thisWeekCount, fightMax));
        BindText(textHelpTimes, string.Format(TextManager.GetUIString("GuildFightTimesFormat"), ObjectManager.mRole.guildMemberData.assistCount, helpMax));

        // A count of 0 or less switches to the help wording.
        if (ObjectManager.mRole.guildMemberData.thisWeekCount <= 0)
        {
            BindText(textContent, TextManager.GetUIString("GuildFightTimesHelpStr"));
        }else
        {
            BindText(textContent, TextManager.GetUIString("GuildFightTimesFightStr"));
        }
    }

    private void OnClickSureBtn()
    {
        // With neither fights nor assists left the button does nothing and the panel stays open.
        if(ObjectManager.mRole.guildMemberData.thisWeekCount > 0 || ObjectManager.mRole.guildMemberData.assistCount > 0)
        {
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GVG_BATTLE, 6, 1);
            HideSelf();
        }
    }

    private void OnClickCancelBtn()
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GVG_BATTLE, 6, 0);
        HideSelf();
    }
}
