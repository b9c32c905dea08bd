/*
 * Shows the result screen at the end of a team zone run. OnOpen hides the panel, hides the
 * character main panel if open, and takes a VarList from the first show parameter.
 * ShowTeamZoneResult plays a win or defeat animation on the player's role. After a two-second
 * timer, ShowVictory reveals the panel and parses the same list again. On a win it fills pooled
 * member rows with animated damage-share bars and lists reward items, and ShowTeamBest then badges
 * the row whose member has the highest damage. memberDic links each parsed member to its row and
 * is what the badge lookup searches.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Galletro.Client.Core.Util;

/// <summary>
/// One member's name and damage as parsed from the result list; since no equality members are
/// defined, memberDic keys on these instances by reference.
/// </summary>
public class TeamZoneMemberInfo
{
    public string name;
    public int dps;
}

public class TeamZoneOverPanel : PanelLogic
{
    private Transform memberContainer;
    private GameObject memberItem;
    private Transform itemContainer;
    private Button returnBtnWin;
    private Button returnBtnFail;
    /// <summary>
    /// Sum of every parsed member's damage, set in ShowVictory before rows are built and used as
    /// the denominator of each member's bar.
    /// </summary>
    private int totalDPS;
    private List<GameObject> itemsList;
    private GameObject WinFrameObj;
    private GameObject FailFrameObj;
    private GameObject bestObj;
    /// <summary>
    /// Parsed member to its row object, filled as rows are built and read by ShowTeamBest and
    /// GetBestInfo.
    /// </summary>
    Dictionary<TeamZoneMemberInfo, GameObject> memberDic;
    private Button mrongBtn;
    private Button mskillBtn;
    private Button mqiangBtn;
    private Button mountBtn;

    /// <summary>
    /// The base always receives the fixed panel name; the name argument is not used.
    /// </summary>
    public TeamZoneOverPanel(string name) : base("TeamZoneOverPanel")
    {

    }

    protected override void OnInit()
    {
        base.OnInit();
        memberDic = new Dictionary<TeamZoneMemberInfo, GameObject>();
        itemsList = new List<GameObject>();
        bestObj = base.gameObject.FindChild("TeamZoneBest");
        WinFrameObj = base.gameObject.FindChild("WinFrame");
        FailFrameObj = base.gameObject.FindChild("FailFrame");
        memberContainer = base.gameObject.FindChild<Transform>("TeamMemberContainer");
        memberItem = base.gameObject.FindChild("TeamMemberInfo");
        itemContainer = base.gameObject.FindChild<Transform>("itemContainer");
        returnBtnWin = base.gameObject.FindChild<Button>("BtnQuitWin");
        returnBtnFail = base.gameObject.FindChild<Button>("BtnQuitFail");
        // Registers the member template as the pool prefab that every row is popped from; OnClose
        // destroys this pool.
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_TeamZoneMember, memberItem);


        mqiangBtn = base.gameObject.FindChild<Button>("melt");//熔
        mrongBtn = base.gameObject.FindChild<Button>("forge");//锻
        mskillBtn = base.gameObject.FindChild<Button>("skill");
        mountBtn = base.gameObject.FindChild<Button>("mount");//坐骑

        // Each of the four shortcut buttons is bound and shown only when the role exists and
        // reports that function as active; otherwise it is hidden.
        if (ObjectManager.mRole != null && ObjectManager.mRole.CheckFuncActivity(CRoleObject.FuncType.Melt))
        {
            BindButton(mqiangBtn, OnClickMeltBtn, UIBase.ButtonAniType.shake);
            mqiangBtn.gameObject.SetActive(true);
        }
        else
            mqiangBtn.gameObject.SetActive(false);

        if (ObjectManager.mRole != null && ObjectManager.mRole.CheckFuncActivity(CRoleObject.FuncType.Forge))
        {
            BindButton(mrongBtn, OnClickForgeBtn, UIBase.ButtonAniType.shake);
            mrongBtn.gameObject.SetActive(true);
        }
        else
            mrongBtn.gameObject.SetActive(false);
        
        if (ObjectManager.mRole != null && ObjectManager.mRole.CheckFuncActivity(CRoleObject.FuncType.Skill))
        {
            BindButton(mskillBtn, OnClickSkillBtn, UIBase.ButtonAniType.shake);
            mskillBtn.gameObject.SetActive(true);
        }
        else
            mskillBtn.gameObject.SetActive(false);

        if (ObjectManager.mRole != null && ObjectManager.mRole.CheckFuncActivity(CRoleObject.FuncType.Mount))
        {
            BindButton(mountBtn, OnClickMountBtn, UIBase.ButtonAniType.shake);
            mountBtn.gameObject.SetActive(true);
        }
        else
            mountBtn.gameObject.SetActive(false);

        // Win and fail frames each have their own return button, but both leave the same way.
        BindButton(returnBtnWin, () => { OnClickCloseBtn(); });
        BindButton(returnBtnFail, () => { OnClickCloseBtn(); });

        // Sets the victory effect's order to this panel's uiFlag so it draws at the panel's depth.
        UIDepth win = base.gameObject.FindChild<UIDepth>("AllPanel/WinFrame/TitleBg/EUI_Victory/EUI_Victory");
        win.order = uiFlag;
    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        // Stays hidden until ShowVictory, so the win or defeat animation plays on an unobstructed
        // view first.
        this.gameObject.SetActive(false);
        // With no show parameters nothing is parsed and the panel remains hidden.
        if (showParams.Length > 0)
        {
            if (UIManager.HasPanel<CharacterMainPanel>())
            {
                UIManager.HidePanel(UIManager.GetPanelScript<CharacterMainPanel>());
            }
            VarList args = showParams[0] as VarList;
            ShowTeamZoneResult(args);
            // Restores first-person camera control once the role reports ready.
            CRoleObject.OnRoleReadyCallBack += ClickCallBack;
        }
    }

    void ClickCallBack(params object[] objects)
    {
        ObjectManager.mRole.mRoleControl.AbleFirstCameraControl(true);
        // Assigning null clears every handler on the event, not only this one, so the callback
        // runs once.
        CRoleObject.OnRoleReadyCallBack = null;
    }


    private void OnClickMountBtn()
    {
        // Each shortcut queues its target panel through ResetSnapShotPanel and then leaves the
        // scene the same way as the return buttons.
        UIManager.ResetSnapShotPanel("MountPanel");

        OnClickCloseBtn();
    }

    private void OnClickForgeBtn()
    {
        UIManager.ResetSnapShotPanel("ForgePanel");

        OnClickCloseBtn();
    }

    private void OnClickSkillBtn()
    {
        UIManager.ResetSnapShotPanel("SkillPanel");

        OnClickCloseBtn();
    }

    private void OnClickMeltBtn()
    {
        // Opens the character panel directly on its Strengthen tab.
        UIManager.ResetSnapShotPanel("CharacterMainPanel", new object[] { CharacterMainPanel.EquipPanelTab.Strengthen });

        OnClickCloseBtn();
    }

    private void OnClickCloseBtn()
    {
        // Sends the custom scene message with argument 2; every exit path from this panel ends
        // here.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_ITEM_SCENE, 2);
    }

    private void ShowTeamZoneResult(VarList args)
    {
        // Index 0 of the list is not read; the win flag sits at index 1.
        int index = 1;
        int win = args.GetInt32(index++);
        if (win == 1)
            ObjectManager.mRole.ap.PlayAnim(ActionName.AC_WIN, AnimatorControllerParameterType.Trigger);
        else
            ObjectManager.mRole.ap.PlayAnim(ActionName.AC_Defeat, AnimatorControllerParameterType.Trigger);

        HangUpManager.CloseHangup();
        UIManager.GetPanelScript<PlayerMainPanel>().SetMainCameraPosition();
        // ShowVictory receives the same VarList two seconds later and parses it from the start.
        TimerManager.AddDelayTimer("ShowReuslt", 2, ShowVictory, args);
    }

    /// <summary>
    /// List layout on a win, traced for two members: 1 win flag, 2 count = 2, 3 name A, 4 damage A,
    /// 5 name B, 6 damage B, 7 reward string.
    /// </summary>
    private void ShowVictory(params object[] args)
    {
        this.gameObject.SetActive(true);
        VarList list = args[0] as VarList;
        int index = 1;
        int win = list.GetInt32(index++);
        // On defeat only the fail frame is shown; members and rewards are not read.
        if (win == 0)
        {
            WinFrameObj.SetActive(false);
            FailFrameObj.SetActive(true);
        }
        else
        {
            WinFrameObj.SetActive(true);
            FailFrameObj.SetActive(false);
            List<TeamZoneMemberInfo> memInfo = new List<TeamZoneMemberInfo>();
            int memCount = list.GetInt32(index++);
            for (int i = 0; i < memCount; i++)
            {
                TeamZoneMemberInfo info = new TeamZoneMemberInfo();
                info.name = list.GetWideStr(index++);
                info.dps = list.GetInt32(index++);
                memInfo.Add(info);
            }
            string reward = list.GetString(index++);
            totalDPS = GetTotalDPS(memInfo);
            // With teamID 0 only the first parsed entry gets a row, filled from the local role
            // rather than from team records, so the count must be at least one.
            if (ObjectManager.mRole.teamID == 0)
            {
                ShowSelfInfo(memInfo[0]);
            }
            else
            {
                ShowTeamZoneMemberInfo(memInfo);
            }
            ShowRewardItems(reward);
        }

    }

    private void ShowRewardItems(string reward)
    {
        // AwardManager turns the reward string into items; each becomes a NormalItem placed under
        // itemContainer and kept in itemsList.
        List<PackDataViewBaseItem> items = AwardManager.ConvertToList(reward);
        for (int i = 0; i < items.Count; i++)
        {
            NormalItem item = UIManager.CreateNormalItem(items[i].itemInfo, items[i].StackNumber);
            item.gameObject.SetActive(true);
            item.transform.AttachTo(itemContainer);
            itemsList.Add(item.gameObject);
        }
    }

    private void ShowSelfInfo(TeamZoneMemberInfo info)
    {
        GameObject member = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_TeamZoneMember);
        member.SetActive(true);
        member.transform.AttachTo(memberContainer);
        member.transform.localScale = Vector3.one * 0.8f;
        UGUISprite icon = member.FindChild<UGUISprite>("playerIcon");
        string spName = UtilTools.GetSpriteName(ObjectManager.mRole.job, ObjectManager.mRole.sex);
        if (!string.IsNullOrEmpty(spName))
        {
            icon.spriteName = spName;
        }
        UGUISprite jobIconbg = member.FindChild<UGUISprite>("Job");
        jobIconbg.spriteName = UtilTools.GetJobIconSpriteName(ObjectManager.mRole.job);

        Text level = member.FindChild<Text>("Level");
        // Solo row: level comes from UIHelp.ShowLevel, the name from the role, and add-friend is
        // hidden since the row is the player.
        UIHelp.ShowLevel(level);
        Text name = member.FindChild<Text>("playerName");
        name.text = ObjectManager.mRole.Name;
        Button addFriendBtn = member.FindChild<Button>("AddFriendBtn");
        addFriendBtn.gameObject.SetActive(false);
        Slider slider = member.FindChild<Slider>("Slider");
        // A solo player's share is always 100%.
        float percent = 1;
        Text percentText = member.FindChild<Text>("MemberDPS");
        // The bar tweens to the target over 1.5 s; each update writes the value rounded to two
        // decimals, e.g. 0.4567 shows "45.67%". Here the badge appears when the tween completes.
        slider.DOValue(percent, 1.5f).OnUpdate(() =>
        {
            percentText.text = Math.Round(slider.value * 100, 2) + "%";
        }).OnComplete(() =>
        {
            ShowTeamBest();
        });
        // Keyed by the parsed entry so GetBestInfo can find this row.
        memberDic[info] = member;
    }

    private void ShowTeamZoneMemberInfo(List<TeamZoneMemberInfo> list)
    {

        for (int i = 0; i < list.Count; i++)
        {
            // Job, sex, level and displayed name come from the team record found by the parsed
            // name.
            TeamMemeberRecordItem data = ObjectManager.mRole.teamMemberRecordData.QueryMemByName(list[i].name);
            GameObject member = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_TeamZoneMember);
            member.SetActive(true);
            member.transform.AttachTo(memberContainer);
            member.transform.localScale = Vector3.one * 0.8f;
            UGUISprite icon = member.FindChild<UGUISprite>("playerIcon");
            string spName = UtilTools.GetSpriteName(data.job, data.sex);
            if (!string.IsNullOrEmpty(spName))
            {
                icon.spriteName = spName;
            }

            UGUISprite jobIconbg = member.FindChild<UGUISprite>("Job");
            jobIconbg.spriteName = UtilTools.GetJobIconSpriteName(data.job);

            Text level = member.FindChild<Text>("Level");
            level.text = data.level.ToString();
            Text name = member.FindChild<Text>("playerName");
            name.text = data.memName;
            Slider slider = member.FindChild<Slider>("Slider");
            // Share of total damage: with 300 and 100, totalDPS is 400 and this bar ends at 0.75,
            // labelled "75%".
            float percent = (float)list[i].dps / (float)totalDPS;
            Text percentText = member.FindChild<Text>("MemberDPS");
            slider.DOValue(percent, 1.5f).OnUpdate(() =>
            {
                percentText.text = Math.Round(slider.value * 100, 2) + "%";
            });
            Button addFriendBtn = member.FindChild<Button>("AddFriendBtn");
            // Add-friend appears only for members not already friends and not the player; a click
            // calls AddFriend with that name.
            if (ObjectManager.mRole.friendRecord.IsInFriendList(data.memName) || data.memName.Equals(ObjectManager.mRole.Name))
                addFriendBtn.gameObject.SetActive(false);
            else
            {
                addFriendBtn.gameObject.SetActive(true);
                BindButton(addFriendBtn, () =>
                {
                    ObjectManager.mRole.AddFriend(data.memName);
                });
            }
            memberDic[list[i]] = member;

        }
        // Badge timer matches the 1.5 s bar tween, so it shows as the bars finish.
        TimerManager.AddDelayTimer("ShowBest", 1.5f, (args) =>
        {
            ShowTeamBest();
        });
    }

    /// <summary>
    /// The badge is reparented onto the best row at scale 2 and tilted 25 degrees, then after 1.2 s
    /// shrinks to scale 1 over 0.5 s with an InExpo ease.
    /// </summary>
    private void ShowTeamBest()
    {
        if (memberDic.ContainsKey(GetBestInfo()))
        {
            GameObject best = memberDic[GetBestInfo()];
            bestObj.SetActive(true);
            bestObj.transform.AttachTo(best.transform);
            bestObj.transform.localScale = Vector3.one * 2;
            bestObj.transform.localEulerAngles = new Vector3(0, 0, 25);
            bestObj.transform.DOScale(1, 0.5f).SetEase(Ease.InExpo).SetDelay(1.2f);
        }
    }

    /// <summary>
    /// Two passes: the first finds the highest damage starting from 0, the second returns the first
    /// key whose damage equals it. With 120, 300, 300 it returns whichever 300 entry the dictionary
    /// yields first; if every value is below 0 no key matches and null is returned.
    /// </summary>
    private TeamZoneMemberInfo GetBestInfo()
    {
        int dps = 0;
        for (int i = 0; i < memberDic.Keys.ToList().Count; i++)
        {
            TeamZoneMemberInfo info = memberDic.Keys.ToList()[i];
            if (info.dps > dps)
                dps = info.dps;
        }
        for (int i = 0; i < memberDic.Keys.ToList().Count; i++)
        {
            TeamZoneMemberInfo info = memberDic.Keys.ToList()[i];
            if (info.dps == dps)
                return info;
        }
        return null;
    }

    /// <summary>
    /// Plain int sum of all parsed damage values.
    /// </summary>
    private int GetTotalDPS(List<TeamZoneMemberInfo> list)
    {
        int total = 0;
        for (int i = 0; i < list.Count; i++)
        {
            total += list[i].dps;
        }
        return total;
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        // Destroys the member row pool registered in OnInit.
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_TeamZoneMember);
    }
}
