/*
 * Shows a panel with two tabs, one for nearby teams and one for nearby players, built from rows
 * taken from one object pool. Opening the panel, switching tab or pressing refresh sends a request
 * to the server. The role's record stores then fire TeamNearByChanged or NearPlayerChanged, which
 * redraw only when curSelectType still names that tab. Each redraw first pushes every shown row
 * back to the pool, then copies the store into nearTeamList or nearPlayerList and pops one row per
 * record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Galletro.Client.Core;


public class TeamNearByPanel : PanelLogic
{
    /// <summary>
    /// Picks which list the shared rows and buttons act on. NearTeam is 0, so the field starts on
    /// the team tab until a tab action changes it.
    /// </summary>
    enum NearType
    {
        NearTeam = 0,
        NearPlayer,
    }

    Button closeBtn;                              //关闭View
    /// <summary>
    /// Parent that every popped row is attached to, in both tabs.
    /// </summary>
    Transform nearTeamContainer;
    /// <summary>
    /// Actions returned by BindTab for the two tabs; OnOpen calls the first one.
    /// </summary>
    List<Action> actionList;
    Button freshBtn;
    Button onekeyBtn;
    Text onekeyText;
    GameObject teamPrefab;
    /// <summary>
    /// Rows now taken from the pool and shown. RecycleTeamPrefabList must run before each redraw so
    /// that no popped row drops out of this list.
    /// </summary>
    List<GameObject> teamPrefabList;
    /// <summary>
    /// Snapshot of the team store from the last ShowNearTeam. The one-key button sends to these
    /// names, so it can lag behind the store until the next redraw.
    /// </summary>
    List<TeamNearByRecordItem> nearTeamList;
    /// <summary>
    /// Snapshot of the player store from the last ShowNearPlayer, read the same way by the one-key
    /// button.
    /// </summary>
    List<FriendRecordItem> nearPlayerList;
    NearType curSelectType;

    /// <summary>
    /// The name argument is not used; the base always receives the fixed panel name.
    /// </summary>
    public TeamNearByPanel(string name)
        : base("TeamNearByPanel")
    {

    }

    protected override void OnInit()
    {
        nearTeamList = new List<TeamNearByRecordItem>();
        nearPlayerList = new List<FriendRecordItem>();
        teamPrefabList = new List<GameObject>();
        base.OnInit();
        teamPrefab = gameObject.FindChild("TeamInfoPrefab");
        closeBtn = gameObject.FindChild<Button>("backBtn");
        nearTeamContainer = gameObject.FindChild<Transform>("nearByItemContainer");
        freshBtn = gameObject.FindChild<Button>("freshBtn");
        onekeyBtn = gameObject.FindChild<Button>("oneKeyApplyBtn");
        onekeyText = onekeyBtn.gameObject.FindChild<Text>("Text");

        // The tab actions clear rows and set onekeyText, so the lists and onekeyText above are set
        // up first. The pool created next must exist before any row is popped.
        actionList = InitPassiveTabDic();

        //初始化PrefabPool
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_TeamNearPrefab, teamPrefab, false);
        // Refresh repeats the current tab's request and redraws nothing itself; the reply arrives
        // through the store callbacks subscribed at the end of OnInit.
        BindButton(freshBtn, () =>
        {
            if (curSelectType == NearType.NearTeam)
            {
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TEAM, (int)TeamPanel.SubMessageId.NearbyTeam);
            }
            if (curSelectType == NearType.NearPlayer)
            {
                // The same sub-message 14 is sent here, in OnOpen and in the player tab action, so
                // the three must stay in step.
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_FRIEND, 14);
            }
        }, UIBase.ButtonAniType.shake);

        // Sends one request per name in the current tab's snapshot, type 1 for teams and 2 for
        // players. It then relabels every shown row at once, without waiting for a reply.
        BindButton(onekeyBtn, () =>
        {
            if (curSelectType == NearType.NearTeam)
            {
                for (int i = 0; i < nearTeamList.Count; i++)
                {
                    GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_REQUEST, 1, WideStr.Make(nearTeamList[i].name));
                }
                ShowApplyOrInviteState(true);
            }
            if (curSelectType == NearType.NearPlayer)
            {
                for (int i = 0; i < nearPlayerList.Count; i++)
                {
                    GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_REQUEST, 2, WideStr.Make(nearPlayerList[i].name));
                }
                ShowApplyOrInviteState(false);
            }
        }, UIBase.ButtonAniType.shake);

        BindButton(closeBtn, HideSelf, UIBase.ButtonAniType.shake);

        // Paired with the unregister and RemoveCalls in OnClose, so store changes after close do
        // not redraw into the released pool.
        ObjectManager.mRole.teamNearByRecordData.RegistNearTeamCallBack(TeamNearByChanged);
        ObjectManager.mRole.nearRecommendRecord.FriendRecordchange.AppendCalls(NearPlayerChanged);
    }

    /// <summary>
    /// Gives every shown row the applied or invited label, matching what a single row's button sets
    /// after a click. Rows drawn later start again with the apply or invite text.
    /// </summary>
    void ShowApplyOrInviteState(bool isNearTeam)
    {
        for (int i = 0; i < teamPrefabList.Count; i++)
        {
            Text applyBtn = teamPrefabList[i].FindChild<Text>("btnText");
            applyBtn.text = isNearTeam ? TextManager.GetUIString("HaveApply") : TextManager.GetUIString("HaveInvite");
        }
    }

    //更新玩家附近的人 
    void NearPlayerChanged(params object[] args)
    {
        // Player data can change while the team tab is open; this check keeps it from replacing
        // the team rows.
        if (curSelectType == NearType.NearPlayer)
        {
            ShowNearPlayer();
        }
    }

    //更新组队数据
    void TeamNearByChanged(params object[] args)
    {
        if (curSelectType == NearType.NearTeam)
        {
            ShowNearTeam();
        }
    }

    /// <summary>
    /// Calls the first action from BindTab, then sends the request for whichever tab curSelectType
    /// names afterward. The store reply draws the rows.
    /// </summary>
    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        actionList[0]();
        if (curSelectType == NearType.NearTeam)
        {
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TEAM, (int)TeamPanel.SubMessageId.NearbyTeam);
        }
        if (curSelectType == NearType.NearPlayer)
        {
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_FRIEND, 14);
        }
    }

    /// <summary>
    /// Rows go back to the pool before it is destroyed, and teamPrefabList is emptied, so a later
    /// redraw has no rows from the destroyed pool to push.
    /// </summary>
    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        RecycleTeamPrefabList();
        ObjectManager.mRole.teamNearByRecordData.UnRegistNearTeamCallBack(TeamNearByChanged);
        ObjectManager.mRole.nearRecommendRecord.FriendRecordchange.RemoveCalls(NearPlayerChanged);

        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_TeamNearPrefab);
    }


    //显示附近组队
    void ShowNearTeam()
    {
        // The list is replaced on every change. Rows are added to teamPrefabList here and the
        // previous rows go back to the pool first.
        RecycleTeamPrefabList();
        // ToList builds a new list of the dictionary's values, so later store changes do not alter
        // it before the next callback.
        nearTeamList = ObjectManager.mRole.teamNearByRecordData.GetAllData().Values.ToList();
        for (int i = 0; i < nearTeamList.Count; i++)
        {
            GameObject teamPref = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_TeamNearPrefab);
            // Rows come from a pool shared with the player tab, which hides TeamMember, so both
            // the row and TeamMember are switched on here.
            teamPref.SetActive(true);
            teamPref.transform.AttachTo(nearTeamContainer, true);

            GameObject teamMemeberCon = teamPref.FindChild("TeamMember");
            teamMemeberCon.SetActive(true);
            int count = nearTeamList[i].memNum;
            // All four member slots are reset to ren_01, then the first memNum are set to ren_02.
            // For memNum 2, Image01 and Image02 get ren_02 and Image03 and Image04 keep ren_01.
            // The reset matters because pooled rows keep their last sprites.
            for (int idx = 1; idx <= 4; idx++)
            {
                teamPref.FindChild<UGUISprite>("Image0" + idx).spriteName = "ren_01";
            }
            for (int idx = 1; idx <= count; idx++)
            {
                teamPref.FindChild<UGUISprite>("Image0" + idx).spriteName = "ren_02";
            }

            Text target = teamPref.FindChild<Text>("teamTarget");
            TplTeamType targetInfo = TemplateManager.GetTemplateData<TeamTypeData>().GetTemplate(nearTeamList[i].teamTarget);
            // With no template for teamTarget, the target label is left unchanged.
            if (targetInfo != null)
            {
                target.text = string.Format(TextManager.GetUIString("NearTeamTarget"), TextManager.GetUIString(targetInfo.Name));
            }

            UGUISprite headIcon = teamPref.FindChild<UGUISprite>("headIcon");
            string headIconSprName = UtilTools.GetSpriteName(nearTeamList[i].job, nearTeamList[i].sex);
            // An empty sprite name keeps the icon the row already had.
            if (!string.IsNullOrEmpty(headIconSprName))
            {
                headIcon.spriteName = headIconSprName;
            }
            UGUISprite jobIcon = teamPref.FindChild<UGUISprite>("JobIcon");
            jobIcon.spriteName = UtilTools.GetJobIconSpriteName(nearTeamList[i].job);


            Text power = teamPref.FindChild<Text>("PlayerPower");
            power.text = nearTeamList[i].power.ToString();
            Text name = teamPref.FindChild<Text>("PlayerName");
            name.text = nearTeamList[i].name;

            Button applyBtn = teamPref.FindChild<Button>("applyBtn");
            Text applyText = applyBtn.gameObject.FindChild<Text>("btnText");
            applyText.text = TextManager.GetUIString("GuildListPanel_Apply");
            // Copy of i so each row's click handler keeps its own index; capturing i directly
            // would leave every handler with nearTeamList.Count. The handler keeps the record of
            // its own row, so a later list does not change it.
            int temp = i;
            TeamNearByRecordItem rowItem = nearTeamList[temp];
            BindButton(applyBtn, () =>
            {
                // Sends request type 1 with this row's name and relabels only this row.
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_REQUEST, 1, WideStr.Make(rowItem.name));
                applyText.text = TextManager.GetUIString("HaveApply");
            }, UIBase.ButtonAniType.shake);

            Text level = teamPref.FindChild<Text>("PlayerLevel");
            level.text = nearTeamList[i].level.ToString();
            teamPrefabList.Add(teamPref);
        }
    }

    //显示附近的人
    void ShowNearPlayer()
    {
        RecycleTeamPrefabList();
        // Same snapshot rule as the team list.
        nearPlayerList = ObjectManager.mRole.nearRecommendRecord.GetAllData().Values.ToList();

        for (int i = 0; i < nearPlayerList.Count; i++)
        {
            // info is a new local on each pass, so each invite handler keeps its own player
            // record.
            FriendRecordItem info = nearPlayerList[i];
            GameObject teamPref = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_TeamNearPrefab);
            teamPref.SetActive(true);
            teamPref.transform.AttachTo(nearTeamContainer, true);

            GameObject teamMemeberCon = teamPref.FindChild("TeamMember");
            // Players have no members, so the member icons are hidden; ShowNearTeam turns them
            // back on for reused rows.
            teamMemeberCon.SetActive(false);

            UGUISprite headIcon = teamPref.FindChild<UGUISprite>("headIcon");
            string headIconSprName = UtilTools.GetSpriteName(info.job, info.sex);
            if (!string.IsNullOrEmpty(headIconSprName))
            {
                headIcon.spriteName = headIconSprName;
            }
            UGUISprite jobIcon = teamPref.FindChild<UGUISprite>("JobIcon");
            jobIcon.spriteName = UtilTools.GetJobIconSpriteName(info.job);


            Text power = teamPref.FindChild<Text>("PlayerPower");
            power.text = info.power.ToString();
            Text name = teamPref.FindChild<Text>("PlayerName");
            name.text = info.name;

            Button applyBtn = teamPref.FindChild<Button>("applyBtn");
            Text applyText = applyBtn.gameObject.FindChild<Text>("btnText");
            applyText.text = TextManager.GetUIString("TeamPanel_Invite");
            BindButton(applyBtn, () =>
            {
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_REQUEST, 2, WideStr.Make(info.name));
                applyText.text = TextManager.GetUIString("HaveInvite");
            }, UIBase.ButtonAniType.shake);

            Text level = teamPref.FindChild<Text>("PlayerLevel");
            // The shown level is the stored level times UIHelp.UIShowLevelTimes, while team rows
            // show level as stored.
            level.text = (info.level * UIHelp.UIShowLevelTimes).ToString();
            teamPrefabList.Add(teamPref);
        }
    }


    //回收预制块
    void RecycleTeamPrefabList()
    {
        // Each row is pushed back under the key it was popped with, then the list is cleared so no
        // row is pushed twice.
        for (int i = 0; i < teamPrefabList.Count; i++)
        {
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_TeamNearPrefab, teamPrefabList[i]);
        }
        teamPrefabList.Clear();
    }


    /// <summary>
    /// Builds the two tabs, index 0 for teams and 1 for players, and returns BindTab's actions.
    /// Each action clears the rows at once and sets curSelectType before sending, so the reply's
    /// callback passes the tab check and draws into an empty container.
    /// </summary>
    List<Action> InitPassiveTabDic()
    {
        ToggleTab[] tabs = new ToggleTab[2];

        int index = 0;
        ToggleTab itemTab = new ToggleTab();
        itemTab.m_TabBtn = gameObject.FindChild<Button>("Tab01");
        itemTab.m_ActiveObj = itemTab.m_TabBtn.gameObject.FindChild("Tab01Selected");
        itemTab.m_ToggleAction = () =>
        {
            RecycleTeamPrefabList();
            curSelectType = NearType.NearTeam;
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TEAM, (int)TeamPanel.SubMessageId.NearbyTeam);
            onekeyText.text = TextManager.GetUIString("OneKeyApply");
        };
        tabs[index] = itemTab;

        index = 1;
        itemTab = new ToggleTab();
        itemTab.m_TabBtn = gameObject.FindChild<Button>("Tab02");
        itemTab.m_ActiveObj = itemTab.m_TabBtn.gameObject.FindChild("Tab01Selected");
        itemTab.m_ToggleAction = () =>
        {
            RecycleTeamPrefabList();
            curSelectType = NearType.NearPlayer;
            // The one-key label follows the tab, so the same button reads as apply or invite.
            onekeyText.text = TextManager.GetUIString("OneKeyInvite");
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_FRIEND, 14);
        };
        tabs[index] = itemTab;
        return BindTab(tabs);
    }
}
