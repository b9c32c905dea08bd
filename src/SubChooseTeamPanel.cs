/*
 * Shows team buttons either for signing up to a team or for moving a selected group member to
 * another team. OnOpen reads the mode from args[0] and calls Refresh with the same arguments;
 * ChooseTeam mode also expects the owner's GroupData in args[1] and the member in args[2].
 * OnRefresh labels buttons from the role's groupList, and treats the last entry as a separate case
 * that is always shown. Clicks send either a sign-up request or a change-group request.
 */
using Client;
using System;
using System.Collections.Generic;
using System.Text;
using Galletro.CampBattle;
using UnityEngine.UI;

public class SubChooseTeamPanel : SubPanelLogic
{
    public enum OpenType
    {
        SignUp,
        ChooseTeam,
        None
    }

    /// <summary>
    /// Set by OnOpen and read by OnRefresh to choose which labels and handlers to bind.
    /// </summary>
    private OpenType openType = OpenType.None;

    private Button[] teams;

    public GuildFightPanel guildFightPanel;

    /// <summary>
    /// Member to be moved, captured in ChooseTeam refreshes and used by OnClickChooseTeam.
    /// </summary>
    private GroupMemberData curSelectGroupMember;

    override protected void OnInit()
    {
        base.OnInit();

        // Six fixed slots, filled from the Root children in child order; groupList index i maps to
        // slot i.
        teams = new Button[6];

        var root = gameObject.FindChild("Root").transform;
        for (int i = 0; i < root.childCount; i++)
        {
            teams[i] = root.GetChild(i).GetComponent<Button>();
        }

        // The panel's own Button hides it, so clicking outside the team buttons closes the choice.
        BindButton(gameObject.GetComponent<Button>(), Hide);
    }

    override protected void OnOpen(params object[] args)
    {
        base.OnOpen(args);

        // With no arguments, the mode stays as before and no refresh is done.
        if (args.Length == 0)
            return;

        openType = (OpenType)args[0];

        Refresh(args);
    }

    override protected void OnRefresh(params object[] args)
    {
        base.OnRefresh(args);

        if (ObjectManager.mRole == null)
            return;

        List<GroupData> listGroupData = ObjectManager.mRole.groupList;
        int memberNum = ObjectManager.mRole.GetGuildCrossConst(GuildCrossConsts.GCFGroupPlayerNum);

        if (openType == OpenType.ChooseTeam)
        {
            GroupData ownerGroupData = args[1] as GroupData;
            curSelectGroupMember = args[2] as GroupMemberData;

            if (listGroupData == null)
                return;

            for (int i = 0; i < listGroupData.Count; i++)
			{
                Text teamText = teams[i].gameObject.FindChild<Text>("Text");
                // Every entry except the last is a normal team that may be locked; the last entry
                // is always activated, labelled with the temp-team text and clickable.
                if (i != listGroupData.Count - 1)
                {
                    if (listGroupData[i].openStatus)
                    {
                        // groupIndex is shown plus one, so index 0 appears as team 1, with a fill
                        // such as "3/5".
                        BindText(teamText, string.Format(TextManager.GetUIString("GuildCrossFightTeamMove"), listGroupData[i].groupIndex + 1, UtilTools.StringBuilder(listGroupData[i].memberCount, "/", memberNum)));

                        // The owner's current team keeps its label, but is not made interactable
                        // or rebound in this pass.
                        if (listGroupData[i].groupIndex == ownerGroupData.groupIndex)
                            continue;

                        teams[i].interactable = true;
                        // Copies the loop index so each button's handler keeps its own index.
                        var t = i;
                        BindButton(teams[i], () => { OnClickChooseTeam(t); });
                    }
                    else
                    {
                        BindText(teamText, string.Format(TextManager.GetUIString("GuildCrossFightTeamMove"), listGroupData[i].groupIndex + 1, TextManager.GetUIString("GuildCrossFightTeamLock")));
                        teams[i].interactable = false;
                    }
                }
                else
                {
                    teams[i].gameObject.SetActive(true);
                    BindText(teamText, string.Format(TextManager.GetUIString("GuildCrossFightTeamMoveToTemp"), listGroupData[i].groupIndex + 1, UtilTools.StringBuilder(listGroupData[i].memberCount, "/", memberNum)));

                    var t = i;
                    BindButton(teams[i], () => { OnClickChooseTeam(t); });
                    teams[i].interactable = true;
                }
			}
        }
        else if (openType == OpenType.SignUp)
        {
            // Like ChooseTeam mode, this path stops when the group list is not loaded.
            if (listGroupData == null)
                return;

            for (int i = 0; i < listGroupData.Count; i++)
			{
                if ( i != listGroupData.Count - 1)
                {
                    Text teamText = teams[i].gameObject.FindChild<Text>("Text");
                    if (listGroupData[i].openStatus)
                    {
                        BindText(teamText, string.Format(TextManager.GetUIString("GuildCrossFightSignUpTeam"), listGroupData[i].groupIndex + 1, UtilTools.StringBuilder(listGroupData[i].memberCount, "/", memberNum)));
                        teams[i].interactable = true;

                        var t = i;

                        // Old listeners are cleared, so the button triggers only the sign-up
                        // handler for this index.
                        teams[i].onClick.RemoveAllListeners();
                        BindButton(teams[i], () => { OnClickSignUpTeam(t); });
                    }
                    else
                    {
                        teams[i].interactable = false;
                    }
                }
                else
                    teams[i].gameObject.SetActive(true);
			}
        }
    }

    override protected void OnClose()
    {
        base.OnClose();
    }

    override protected void OnHide()
    {
        base.OnHide();
    }

    void ReLocationRoot()
    {

    }

    /// <summary>
    /// A move requires the lock to be held by this player; an empty lock name asks for the lock,
    /// and another holder's name is shown. Moving to a TEMP-type group sends -1 as the target, and
    /// the first such move warns once, as recorded by saveGroupAlerted; other groups send the list
    /// index.
    /// </summary>
    void OnClickChooseTeam(int index)
    {
        if (ObjectManager.mRole == null)
            return;

        GroupData groupData = ObjectManager.mRole.groupList[index];

        String lockName = ObjectManager.mRole.lockPeopleName;

        if (index < ObjectManager.mRole.groupList.Count && curSelectGroupMember != null)
        {
            if (!string.IsNullOrEmpty(lockName))
            {
                if (lockName.Equals(ObjectManager.mRole.Name))
                {
                    if (groupData.groupType == (int)GUILD_MATCH_GROUP_TYPE.TEMP)
                    {
                        if (ObjectManager.mRole.saveGroupAlerted == false)
                        {
                            SystemText.ShowNoneSystemText(TextManager.GetUIString("GuildCrossFightError1"));
                            ObjectManager.mRole.saveGroupAlerted = true;
                        }

                        MessageHandler.OnLogicRequestGCFChangeGroup(curSelectGroupMember.playerName, -1);
                    }
                    else
                        MessageHandler.OnLogicRequestGCFChangeGroup(curSelectGroupMember.playerName, index);
                }
                else
                    SystemText.ShowNoneSystemText(string.Format(TextManager.GetString("GuildCrossFightLocked"), lockName));
            }
            else
                SystemText.ShowNoneSystemText(TextManager.GetSysString("GuildCrossFightNeedLock"));
        }
    }

    /// <summary>
    /// Sends the list index as the team to sign up for and hides the panel right away, without
    /// waiting for a reply.
    /// </summary>
    void OnClickSignUpTeam(int index)
    {
        if (ObjectManager.mRole == null)
            return;

        MessageHandler.OnLogicGCFSignUp(index);

        Hide();
    }
}
