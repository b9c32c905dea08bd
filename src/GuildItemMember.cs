/*
 * Shows one guild member row and turns a click on it into a menu of actions for that member.
 * OnInit caches the five text labels and binds the row's button. UpdateMemberItem stores the
 * member record and fills the labels, and every later action reads that stored record. A click
 * builds a list of SystemBtnItem entries, filtered by the viewer's own guild position and by which
 * features are active, then opens a SystemBtnList panel. Promote, demote, kick and handover each
 * show an OK/cancel prompt and send their MessageHandler request only from the OK callback.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class GuildItemMember : SubPanelLogic{
    private Text nameText;
    private Text levelText;
    private Text positionText;
    private Text contributionText;
    private Text onlineText;

    GuildMemberUnit memberData;

    protected override void OnInit()
    {
        base.OnInit();
        nameText = gameObject.FindChild<Text>("Text1");
        levelText = gameObject.FindChild<Text>("Text2");
        positionText = gameObject.FindChild<Text>("Text3");
        contributionText = gameObject.FindChild<Text>("Text4");
        onlineText = gameObject.FindChild<Text>("Text5");
        BindButton(gameObject.GetComponent<Button>(), OnClickOperateBtn, UIBase.ButtonAniType.none);
    }

    /// <summary>
    /// A null argument returns at once, so the previously stored member and the labels already
    /// shown stay in place.
    /// </summary>
    public void UpdateMemberItem(object _data)
    {
        if (_data == null) 
        {
            return;
        }
        if (memberData == null)
        {
            memberData = new GuildMemberUnit();
        }
        memberData = _data as GuildMemberUnit;
        this.BindText(nameText, memberData.name);
        UIHelp.ShowOtherLevel(levelText, memberData.level, false, string.Empty);
        // The localisation key is the prefix followed by the numeric guildPosition, so position 2
        // reads the key ending in "Position2".
        this.BindText(positionText, string.Format(TextManager.GetUIString("GuildInfoPanel_Memeber_Position" + memberData.guildPosition)));
        this.BindText(contributionText, memberData.maxContribution.ToString());
        string online = string.Empty;
        // Picks one of four status strings in order: online flag 1 wins; otherwise offline under 1
        // hour, under 24 hours (hours shown), or whole days by integer division, e.g. 50 hours
        // shows 2.
        if (memberData.online == 1)
        {
            online = TextManager.GetUIString("GuildInfoPanel_Memeber_OnLineState1");
        }
        else if (memberData.offlinehours < 1)
        {
            online = string.Format(TextManager.GetUIString("GuildInfoPanel_Memeber_OnLineState2"));
        }
        else if (memberData.offlinehours < 24)
        {
            online = string.Format(TextManager.GetUIString("GuildInfoPanel_Memeber_OnLineState0"),memberData.offlinehours);
        }
        else
        {
            online = string.Format(TextManager.GetUIString("GuildInfoPanel_Memeber_OnLineState3"),memberData.offlinehours/24);
        }
        this.BindText(onlineText, online);
    }

    void OnClickOperateBtn()
    {
        // Without a stored member or a local role there is nothing to build, so no menu opens.
        if (memberData == null)
        {
            return;
        }
        if (ObjectManager.mRole == null)
        {
            return;
        }
        List<SystemBtnItem> items = new List<SystemBtnItem>();
        string name = string.Empty;
        CRoleObject role = ObjectManager.mRole;
        role.mDataObject.QueryPropWideStr("Name", ref name);
        // Comparing by display name means clicking the viewer's own row opens no menu.
        if (name == memberData.name)
        {
            return;
        }
        // Team invite and add-friend appear only when those features are active for the local
        // role; view and chat are always added.
        if (ObjectManager.mRole.CheckFuncActivity(CRoleObject.FuncType.Team))
        {
            items.Add(new SystemBtnItem(TextManager.GetUIString("FriendPanel_Title_GetTeam"), OnClickGetTeamBtn));
        }
        items.Add(new SystemBtnItem(TextManager.GetUIString("GuildInfoPanel_MemberSee"), OnClickLookRoleBtn));
        items.Add(new SystemBtnItem(TextManager.GetUIString("GuildInfoPanel_MemberChat"), OnClickChatBtn));
        if (ObjectManager.mRole != null && ObjectManager.mRole.CheckFuncActivity(CRoleObject.FuncType.Friends))
        {
            items.Add(new SystemBtnItem(TextManager.GetUIString("GuildInfoPanel_MemberAddFriend"), OnClickAddFriendBtn));
        }
        // Viewer position 0 gets full control: promote if the member's position is above 1, demote
        // if below 4, plus handover and kick. The limits match the guards in OnClickUpBtn and
        // OnClickDownBtn, which refuse at 1 or below and 4 or above.
        if (ObjectManager.mRole.miGuildPosition == 0)
        {
            if (memberData.guildPosition > 1)
            {
                items.Add(new SystemBtnItem(TextManager.GetUIString("GuildInfoPanel_MemberUp"), OnClickUpBtn));
            }
            if (memberData.guildPosition < 4)
            {
                items.Add(new SystemBtnItem(TextManager.GetUIString("GuildInfoPanel_MemberDown"), OnClickDownBtn));
            }    
            items.Add(new SystemBtnItem(TextManager.GetUIString("GuildInfoPanel_MemberHandOver"), OnClickHandoverBtn));
            items.Add(new SystemBtnItem(TextManager.GetUIString("GuildInfoPanel_MemberKick"), OnClickKickOutBtn));
        }
        else if (ObjectManager.mRole.miGuildPosition == 1 
            && memberData.guildPosition > ObjectManager.mRole.miGuildPosition)
        {
            // Viewer position 1 reaches here only for members whose position value is larger than
            // 1. Kick is always offered, promote only from above 3, and demote only when the
            // position is strictly between 1 and 4.
            items.Add(new SystemBtnItem(TextManager.GetUIString("GuildInfoPanel_MemberKick"), OnClickKickOutBtn));
            if (memberData.guildPosition > 3)
            {
                items.Add(new SystemBtnItem(TextManager.GetUIString("GuildInfoPanel_MemberUp"), OnClickUpBtn));
            }
            if (memberData.guildPosition < 4 && memberData.guildPosition > 1)
            {
                items.Add(new SystemBtnItem(TextManager.GetUIString("GuildInfoPanel_MemberDown"), OnClickDownBtn));
            }
        }
        Information roleInfo = null;
        string uname = string.Empty;
        string unameOut = string.Empty;
        // When IsJionGuild returns true, the name it writes through ref becomes the fourth
        // argument of Information; otherwise an empty string is passed.
        if (ObjectManager.mRole.IsJionGuild(ref uname))
        {
            unameOut = uname;
        }
        if (ObjectManager.mRole != null)
        {
            // The member's nation is filled from the local role's Nation, not from the member
            // record.
            roleInfo = new Information(memberData.name,
            ObjectManager.mRole.Nation, memberData.level, unameOut,
            memberData.sex, memberData.jobPosition, false);
        }
        else
        {
            roleInfo = new Information(memberData.name,
            0, memberData.level, unameOut,
            memberData.sex, memberData.jobPosition, false);
        }
        // The argument array passes, in order, the item list, the role info and the member record.
        UIManager.CreatePanel<SystemBtnList>(true, new object[] { items, roleInfo, memberData });
    }

    void OnClickGetTeamBtn(object data)
    {
        GuildMemberUnit member = data as GuildMemberUnit;
        TeamPanel.InviteFriendCreateTeam(member.name);
    }

    void OnClickAddFriendListBtn(object data)
    {
        if (data != null)
        {
            GuildMemberUnit member = data as GuildMemberUnit;
            ObjectManager.mRole.AddFriend(member.name);
        }
    }

    /// <summary>
    /// The guild panel is hidden first, when it is open, and then the role view is shown for this
    /// member's name.
    /// </summary>
    void OnClickLookRoleBtn(object data)
    {
        GuildInfoPanel sp = UIManager.GetPanelScript<GuildInfoPanel>();
        if (sp != null)
        {
            sp.HideSelf(true);
        }
        ThirdRolePanel.Show(memberData.name);
    }

    void OnClickChatBtn(object data)
    {
        ChatModule.OpenChatForPrivate(this.memberData.name);
    }

    void OnClickCopyNameBtn(object data)
    {

    }

    void OnClickAddFriendBtn(object data)
    {
        if (ObjectManager.mRole != null)
        {
            GuildMemberUnit member = data as GuildMemberUnit;
            ObjectManager.mRole.AddFriend(member.name);
        }
    }

    void OnClickKickOutBtn(object data)
    {
        // Kick, promote, demote and handover all act on the stored memberData, not on the handler
        // argument, and send nothing until OK is pressed.
        SystemPrompt.ShowMsgBox(string.Empty,
                TextManager.GetUIString("GuildInfoPanel_Tips_Kick1"),
                PromptType.Style.CANCEL_OK,
                OkToKickMember);
    }

    void OnClickUpBtn(object data)
    {
        // Repeats the menu rule: at position 1 or below a tip is shown instead of the prompt.
        if (memberData.guildPosition <= 1)
        {
            SystemText.ShowNoneSystemText(TextManager.GetUIString("GuildInfoPanel_Tips_Up1"),true);
            return;
        }
        SystemPrompt.ShowMsgBox(string.Empty,
                TextManager.GetUIString("GuildInfoPanel_Tips_Up2"),
                PromptType.Style.CANCEL_OK,
                OkToUpMemberPosition);
    }

    void OnClickDownBtn(object data)
    {
        // At position 4 or above a tip is shown instead of the demote prompt.
        if (memberData.guildPosition >= 4)
        {
            SystemText.ShowNoneSystemText(TextManager.GetUIString("GuildInfoPanel_Tips_Down1"), true);
            return;
        }
        SystemPrompt.ShowMsgBox(string.Empty,
                TextManager.GetUIString("GuildInfoPanel_Tips_Down2"),
                PromptType.Style.CANCEL_OK,
                OkToDownMemberPosition);
    }

    void OnClickHandoverBtn(object data)
    {
        SystemPrompt.ShowMsgBox(string.Empty,
            TextManager.GetUIString("GuildInfoPanel_Tips_HandOver"),
            PromptType.Style.CANCEL_OK,
            OkToHandOverPosition);
    }

    void OkToUpMemberPosition(PromptType data = null)
    {
        // The name is converted with WideStr.Make before it is passed to the message call.
        MessageHandler.OnLogicUpJobGuildMember(Galletro.Client.Core.WideStr.Make(memberData.name));
    }

    void OkToDownMemberPosition(PromptType data = null)
    {
         MessageHandler.OnLogicDownJobGuildMember(Galletro.Client.Core.WideStr.Make(memberData.name));
    }

    void OkToKickMember(PromptType data = null)
    {
        MessageHandler.OnLogicKickedOutGuildMember(Galletro.Client.Core.WideStr.Make(memberData.name));
    }
    void OkToHandOverPosition(PromptType data = null)
    {
        MessageHandler.OnLogicHandOverLeader(Galletro.Client.Core.WideStr.Make(memberData.name));
    }

    void OnClickGuildImpeachBtn(object data)
    {
        if (ObjectManager.mRole == null)
        {
            return;
        }
        // Any position other than 0 sends the impeach-open query; position 0 only gets a tip.
        if (ObjectManager.mRole.miGuildPosition != 0)
        {
            MessageHandler.OnLogicQueryGuildImpeachOpen();
        }
        else
        {
            SystemText.ShowNoneSystemText(TextManager.GetUIString("GuildInfoPanel_Tip_ImpeachSelf"), true);
        }
    }
}
