/*
 * A sub-panel that shows the role's team groups as up to six clickable tiles and lists the members
 * of the selected group as pooled row objects. OnInit wires each tile button and turns a template
 * row into a prefab pool. OnOpen registers six callbacks on ObjectManager.mRole, redraws every
 * tile through ShowGroups and reselects a tile. UpdateGroups(GroupData) redraws one tile and
 * refreshes the member list when that group is the one shown. ShowGroupMembers matches the row
 * count to the group's memberCount before filling rows, and OnClose unregisters callbacks and
 * returns rows to the pool before destroying it.
 */
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;
using UnityEngine.UI;
using Protocol;
using Module;
using UnityEngine.Events;

public class SubTeamInfoPanel : SubPanelLogic
{
    #region Private Data
    /// <summary>
    /// OnInit fills one slot per child of Up/Left into an array of six, so the tile count is
    /// bounded by six; tiles are indexed both by list position and by groupIndex.
    /// </summary>
    private GameObject[] teams;

    private Transform roleItemParent;

    private GameObject roleItem;   

    /// <summary>
    /// Holds the groupIndex whose members are listed; UpdateGroups compares against it to decide
    /// whether the member list must be refreshed. Starting at 0 lets the first redraw of group 0
    /// fill the list.
    /// </summary>
    private int curOpenTeamIndex = 0;

    /// <summary>
    /// List position of the last clicked tile, -1 before any click; used to clear its Selected
    /// marker and to reselect it on reopen.
    /// </summary>
    private int lastSelectTeam = -1;

    /// <summary>
    /// OnOpen and the sign-up callback call this without a null check, so it must be assigned
    /// before the panel opens.
    /// </summary>
    public GuildFightPanel guildFightPanel = null;

    private GroupData curSelectGroup = null;

    private GroupMemberData curSelectGroupMember = null;

    /// <summary>
    /// Row count built on the previous ShowGroupMembers call; the next call pops or pushes only the
    /// difference.
    /// </summary>
    private int lastGroupPlayerNum = 0;

    /// <summary>
    /// Active rows in display order; row i shows memberList[i] of curSelectGroup.
    /// </summary>
    List<GameObject> groupMembers;
    #endregion

    #region Subpanel's Logic
    protected override void OnInit()
    {
        base.OnInit();

        teams = new GameObject[6];

        curSelectGroup = new GroupData();

        groupMembers = new List<GameObject>();

        curSelectGroupMember = new GroupMemberData();

        Transform teamsRoot = gameObject.FindChild<Transform>("Up/Left");

        for (int i = 0; i < teamsRoot.childCount; ++i)
        {
            teams[i] = teamsRoot.GetChild(i).gameObject;
            // The loop variable is copied so each lambda captures its own index; capturing i
            // directly would make every tile call OnClickTeamItem with the final loop value.
            int teamIndex = i;
            BindButton(teams[i].GetComponent<Button>(),()=> { OnClickTeamItem(teamIndex); },
                UIBase.ButtonAniType.shake);
        }

        roleItemParent = gameObject.FindChild<Transform>("Up/Right/Scroll View/Viewport/Content");

        roleItem = gameObject.FindChild("Up/Right/Scroll View/Viewport/RoleItem");

        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_GCFMemberItem, roleItem, false);
    }

    protected override void OnRefresh(params object[] args)
    {
        base.OnRefresh(args);
    }

    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);
        // Registration is skipped when isOpened is already set, which keeps the handlers from
        // being appended a second time.
        if (!isOpened)
        {
            RegistPanelCallBack();
        }
        guildFightPanel.UpdateCallRightPart();

        guildFightPanel.UpdateLockState();
        // Tiles are redrawn before selection so the Selected marker and member list use current
        // group data.
        ShowGroups();
        // OnClickTeamItem ignores locked regular groups, so reselecting a tile whose group became
        // locked leaves nothing newly selected.
        if (lastSelectTeam != -1)
        {
            OnClickTeamItem(lastSelectTeam);
        }
        else
        {
            OnClickTeamItem(0);
        }
    }
    protected override void OnClose()
    {
        base.OnClose();

        UnRegistPanelCallBack();

        // The GCFTeamLock timer is removed on both close and hide.
        TimerManager.Destroy("GCFTeamLock");

        // Every row goes back to the pool before the pool itself is destroyed below.
        for(int i=0;i < groupMembers.Count;++i)
        {
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_GCFMemberItem, groupMembers[i]);
        }

        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_GCFMemberItem);
    }

    protected override void OnHide()
    {
        base.OnHide();

        TimerManager.Destroy("GCFTeamLock");
    }
    #endregion

    #region UpdateGroups

    private void ShowGroups()
    {
        if (ObjectManager.mRole == null)
        {
            return;
        }
        List<GroupData> list = ObjectManager.mRole.groupList;

        // Groups are drawn in list order, and each group's groupIndex chooses its tile.
        for(int i=0;i<list.Count;++i)
        {
            UpdateGroups(list[i]);
        }
    }

    private void UpdateGroups(int index)
    {
        List<GroupData> list = ObjectManager.mRole.groupList;
        // An index outside groupList, such as one from a callback, is ignored without drawing
        // anything.
        if (index >= list.Count || index < 0)
        {
            return;
        }
        UpdateGroups(ObjectManager.mRole.groupList[index]);
    }

    private void UpdateGroups(GroupData gd)
    {
        // An open regular group shows its number (groupIndex 2 displays as 3), average power and
        // member count against the GCFGroupPlayerNum cap; a locked one shows lock text, a tip and
        // the lock icon; any other groupType is drawn as a temporary group with a bare member
        // count and its own tip.
        if (gd.groupType == (int)GuildCrossGroupFlag.GROUP)
        {
            if (gd.openStatus)
            {
                BindText(teams[gd.groupIndex].FindChild<Text>("GroupIndex"),
                    string.Format(TextManager.GetUIString("GuildCrossFightTeamNo"), gd.groupIndex+1));

                teams[gd.groupIndex].FindChild("ImgAvgPower").SetActive(true);

                BindText(teams[gd.groupIndex].FindChild<Text>("ImgAvgPower/AvgPowerValue"),
                    gd.avaBattle.ToString());

                string playerCountText = string.Format(TextManager.GetUIString("GuildCrossFightTeamPlayerCount"), gd.memberCount, ObjectManager.mRole.GetGuildCrossConst(GuildCrossConsts.GCFGroupPlayerNum));

                teams[gd.groupIndex].FindChild("TeamPlayerCountStr").SetActive(true);

                BindText(teams[gd.groupIndex].FindChild<Text>("TeamPlayerCountStr"), playerCountText);

                teams[gd.groupIndex].FindChild("TipStr").SetActive(false);
                teams[gd.groupIndex].FindChild("ImgLock").SetActive(false);
            }
            else
            {
                BindText(teams[gd.groupIndex].FindChild<Text>("GroupIndex"),
                   TextManager.GetUIString("GuildCrossFightTeamLock"));

                teams[gd.groupIndex].FindChild("ImgAvgPower").SetActive(false);
                teams[gd.groupIndex].FindChild("TeamPlayerCountStr").SetActive(false);
                teams[gd.groupIndex].FindChild("TipStr").SetActive(true);

                BindText(teams[gd.groupIndex].FindChild<Text>("TipStr"),
                    string.Format(TextManager.GetUIString("GuildCrossFightTeamOpenBy"), gd.groupIndex));

                teams[gd.groupIndex].FindChild("ImgLock").SetActive(true);
            }
        }
        else
        {
            BindText(teams[gd.groupIndex].FindChild<Text>("GroupIndex"),
                    TextManager.GetUIString("GuildCrossFightTeamTemp"));

            teams[gd.groupIndex].FindChild("ImgAvgPower").SetActive(false);

            teams[gd.groupIndex].FindChild("TeamPlayerCountStr").SetActive(true);

            BindText(teams[gd.groupIndex].FindChild<Text>("TeamPlayerCountStr"), gd.memberCount.ToString());

            teams[gd.groupIndex].FindChild("TipStr").SetActive(true);

            BindText(teams[gd.groupIndex].FindChild<Text>("TipStr"),
                TextManager.GetUIString("GuildCrossFightTipTeamTemp"));

            teams[gd.groupIndex].FindChild("ImgLock").SetActive(false);
        }

        // Only the group currently shown refreshes the member list; updates to other groups redraw
        // just their tiles.
        if(curOpenTeamIndex == gd.groupIndex)
        {
            curSelectGroup = gd;
            ShowGroupMembers();
        }

    }

    private void ShowGroupMembers()
    {
        // Example: 3 rows built and the group now has 5 members gives delta 2, so two rows are
        // popped; with 1 member, delta is -2 and two rows are pushed back.
        int delta = curSelectGroup.memberCount - lastGroupPlayerNum;

        if(delta >0)
        {
            AddGroupMemberGo(delta);
        }
        else if(delta <0)
        {
            DelGroupMemberGo(Mathf.Abs(delta));
        }

        // Recorded after the adjustment so the next call diffs against the rows that now exist.
        lastGroupPlayerNum = curSelectGroup.memberCount;

        UpdateGroupMembersInfo();
    }

    private void AddGroupMemberGo(int count)
    {
        GameObject go = null;

        for(int i=0; i<count; ++i)
        {
            // Each popped row is activated and parented under the scroll content, then appended so
            // its position matches the member index.
            go = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_GCFMemberItem);
            go.SetActive(true);
            go.transform.AttachTo(roleItemParent, true);
            groupMembers.Add(go);
        }
    }

    private void DelGroupMemberGo(int count)
    {
        for(int i=0; i<count; ++i)
        {
            // Rows are removed from the end so rows 0..n-1 keep mapping to memberList[0..n-1].
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_GCFMemberItem, groupMembers[groupMembers.Count - 1]);
            groupMembers.RemoveAt(groupMembers.Count-1);
        }

    }

    private void UpdateGroupMembersInfo()
    {
        // When the row count and memberCount disagree, no row is filled.
        if (groupMembers.Count != curSelectGroup.memberCount)
        {
            return;
        }

        // memberList must hold at least memberCount entries.
        for(int i =0;i<curSelectGroup.memberCount;++i)
        {
            UpdateGroupMemberInfo(groupMembers[i], curSelectGroup.memberList[i]);
        }

    }

    private void UpdateGroupMemberInfo(GameObject go,GroupMemberData gmd)
    {
        Image headIcon = go.FindChild<Image>("RoleHead");

        Text nameNum = go.FindChild<Text>("NameStr/Value");

        Text level = go.FindChild<Text>("LevelStr/Value");

        Text job = go.FindChild<Text>("JobStr/Value");

        Text powerValue = go.FindChild<Text>("PowerStr/Value");

        Button assigned = go.FindChild<Button>("BtnAssigned");

        // Each part of the row is re-enabled so a reused pooled row shows every field.
        headIcon.gameObject.SetActive(true);
        nameNum.transform.parent.gameObject.SetActive(true);
        level.transform.parent.gameObject.SetActive(true);
        job.transform.parent.gameObject.SetActive(true);
        powerValue.transform.parent.gameObject.SetActive(true);
        // Pooled rows keep the listener of their previous member; clearing first leaves the
        // handler bound below as the only one on the button.
        assigned.onClick.RemoveAllListeners();

        // The head icon path joins the role-head folder with the icon that the RoleInfoData
        // template gives for the member's job and sex.
        BindImage(headIcon, ResourceDefine.IconRoleHeadPath+ TemplateManager.GetTemplateData<RoleInfoData>().GetModelInfo(gmd.playerJob, gmd.sex).Icon);

        BindText(nameNum, gmd.playerName);

        BindText(level, gmd.playerLevel.ToString());

        BindText(job, gmd.playerJob.ToString());

        BindText(powerValue, gmd.battleValue.ToString());

        // The lambda captures this row's member, so the button knows which member to assign.
        BindButton(assigned,()=> { OnClickMemeberAssignBtn(gmd); },UIBase.ButtonAniType.shake);
    }

    private void OnClickMemeberAssignBtn(GroupMemberData gmd)
    {
        curSelectGroupMember = gmd;

        ShowChoosePanel();
    }
    #endregion

    #region UpdateChoosePanel
    private void ShowChoosePanel()
    {
        if (ObjectManager.mRole == null)
        {
            return;
        }

        GuildMemberData gmd = ObjectManager.mRole.guildMemberData;

        // Assignment is allowed only in the StatusStrive enrollment status; in any other status a
        // sign-up-time message is shown.
        if (gmd.enrollmentStatus != (int)GuildCrossSignUpStatus.StatusStrive)
        {
            SystemText.ShowNoneSystemText(TextManager.GetUIString("GuildFightIsSignUpTime"));
            return;
        }

        int canOperatePos = ObjectManager.mRole.GetGuildCrossConst(GuildCrossConsts.GCFLockAdjustPos);

        // A guild position value above the GCFLockAdjustPos constant stops silently; for example,
        // with the constant at 2, position 3 opens nothing and position 1 passes.
        if (ObjectManager.mRole.miGuildPosition > canOperatePos)
        {
            return;
        }

        if (guildFightPanel != null)
        {
            // The choose-team sub UI receives both the current group and the member picked from
            // it.
            guildFightPanel.OpenSubUI(GuildFightPanel.SubUIType.ChooseTeam, SubChooseTeamPanel.OpenType.ChooseTeam, curSelectGroup, curSelectGroupMember);
        }
    }
    #endregion

    #region Buttons
    private void OnClickTeamItem(int index)
    {
        // index is a position in groupList, so both an out-of-range index and a missing role are
        // ignored.
        if (ObjectManager.mRole == null || index > ObjectManager.mRole.groupList.Count - 1 || index < 0)
        {
            return;
        }

        GroupData gd = ObjectManager.mRole.groupList[index];

        if (gd == null)
        {
            return;
        }

        // Locked regular groups cannot be selected; groups of any other type can be selected
        // regardless of openStatus.
        if (gd.groupType == (int)GuildCrossGroupFlag.GROUP)
        {
            if (!gd.openStatus)
            {
                return;
            }
        }

        // The previous tile's highlight is cleared only when a different tile is chosen; clicking
        // the same tile again just re-renders its members.
        if (lastSelectTeam != index)
        {
            if(lastSelectTeam != -1)
            {
                teams[lastSelectTeam].FindChild("Selected").SetActive(false);
            }
            lastSelectTeam = index;
        }

        teams[index].FindChild("Selected").SetActive(true);

        curSelectGroup = gd;

        // Storing groupIndex here lets later UpdateGroups calls for this group refresh the open
        // member list.
        curOpenTeamIndex = gd.groupIndex;

        ShowGroupMembers();
    }
    #endregion

    private void RegistPanelCallBack()
    {
        if (ObjectManager.mRole == null)
        {
            return;
        }

        ObjectManager.mRole.GCFSignUpInfoCallBack.AppendCalls(OnCrossSignUpInfoCallBack);
        ObjectManager.mRole.GCFSyncSignUpCallBack.AppendCalls(OnCrossSyncSignUpCallBack);
        ObjectManager.mRole.GCFSyncAdjustCallBack.AppendCalls(OnCrossSyncAdjustCallBack);
        ObjectManager.mRole.GCFCallResultCallBack.AppendCalls(OnSyncCallResultCallback);
        ObjectManager.mRole.GCFNewGroupCallBack.AppendCalls(OnCrossNewGroupCallBack);
        ObjectManager.mRole.GCFExitCallBack.AppendCalls(OnExitMatchCallback);
    }

    /// <summary>
    /// Each removal passes the same method group that was appended, so the handlers added on open
    /// are the ones taken off.
    /// </summary>
    private void UnRegistPanelCallBack()
    {
        if (ObjectManager.mRole == null)
        {
            return;
        }

        ObjectManager.mRole.GCFSignUpInfoCallBack.RemoveCalls(OnCrossSignUpInfoCallBack);
        ObjectManager.mRole.GCFSyncSignUpCallBack.RemoveCalls(OnCrossSyncSignUpCallBack);
        ObjectManager.mRole.GCFSyncAdjustCallBack.RemoveCalls(OnCrossSyncAdjustCallBack);
        ObjectManager.mRole.GCFCallResultCallBack.RemoveCalls(OnSyncCallResultCallback);
        ObjectManager.mRole.GCFNewGroupCallBack.RemoveCalls(OnCrossNewGroupCallBack);
        ObjectManager.mRole.GCFExitCallBack.RemoveCalls(OnExitMatchCallback);
    }


    #region CallBack

    private void OnCrossSignUpInfoCallBack(params object[] args)
    {
        guildFightPanel.UpdateLockState();

        ShowGroups();
    }

    private void OnCrossSyncSignUpCallBack(params object[] args)
    {
        // args[0] must be a boxed int group index, or the cast throws.
        int signUpGroupIndex = (int)args[0];
        UpdateGroups(signUpGroupIndex);
    }

    private void OnCrossSyncAdjustCallBack(params object[] args)
    {
        int targetGroupIndex = (int)args[0];
        // Both group indexes from args are redrawn, and if either one is the group shown, its
        // member list is refreshed too.
        int witchGroupIndex = (int)args[1];

        UpdateGroups(targetGroupIndex);
        UpdateGroups(witchGroupIndex);
    }

    private void OnSyncCallResultCallback(params object[] args)
    {
        int targetGroupIndex = (int)args[0];
        UpdateGroups(targetGroupIndex);
    }

    private void OnCrossNewGroupCallBack(params object[] args)
    {
        // A new group can add a tile, so every tile is redrawn rather than one.
        ShowGroups();
    }

    private void OnExitMatchCallback(params object[] args)
    {
        // args[0] is read as the index of the group to redraw.
        int index = (int)args[0];

        UpdateGroups(index);
    }


    #endregion
}
