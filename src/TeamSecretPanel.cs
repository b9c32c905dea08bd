/*
 * Shows the team secret zones: one pooled entry per zone group from the role's team-zone table, a
 * row of difficulty tabs for the chosen group, and the rewards, limits and buttons of the chosen
 * difficulty. Control flows from OnOpen, which picks the starting zone, through ShowZoneItems and
 * ShowLevelTab down to ShowZoneInfo, which sets curTeamZone. The create, match and enter actions
 * send that zone's ID to the server. Role properties for auto-matching, team ID and daily runs are
 * bound to callbacks that switch button visibility. OnHide returns zone entries to the pool, while
 * OnClose also recycles rewards, unbinds properties and destroys the pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galletro.Client.Core;
using UnityEngine;
using UnityEngine.UI;

public class TeamSecretPanel : PanelLogic
{
    Image itemPic;
    Button closeBtn;
    Button createBtn;
    Transform zoneItemContainer;
    GameObject zoneItem;

    Text recLevel;
    Text recPower;
    Text taskTaget;
    Text zoneName;
    Transform itemsContainer;
    Button enterBtn;

    Button quickMatchBtn;
    Button cancelMatchBtn;
    Button myTeamBtn;
    int isAutoMatch;

    GameObject levelTabPrefab;
    Transform levelTabContainer;
    List<GameObject> levelTabList;
    Transform selectDif;

    Transform selectItem;
    /// <summary>
    /// Zone template that the create, match and enter buttons use. It is set in OnOpen and replaced
    /// by ShowZoneInfo whenever a difficulty is shown.
    /// </summary>
    TplTeamType curTeamZone;

    /// <summary>
    /// Zone entries keyed by their position in zoneDic's key list (0, 1, 2...), not by the zone
    /// type key itself.
    /// </summary>
    Dictionary<int, GameObject> itemDic;
    Dictionary<int, List<TplTeamType>> zoneDic;
    List<GameObject> awardList;
    /// <summary>
    /// Key into zoneDic of the group whose difficulty tabs are shown.
    /// </summary>
    int selectType;

    public TeamSecretPanel() : base("TeamSecretPanel")
    {
    }

    protected override void OnInit()
    {
        base.OnInit();
        levelTabList = new List<GameObject>();
        awardList = new List<GameObject>();
        itemDic = new Dictionary<int, GameObject>();
        itemPic = gameObject.FindChild<Image>("bg01");
        myTeamBtn = gameObject.FindChild<Button>("myTeamBtn");
        closeBtn = gameObject.FindChild<Button>("CloseBtn");
        zoneItemContainer = gameObject.FindChild<Transform>("zoneItemContainer");
        zoneItem = gameObject.FindChild("zoneItem");

        recLevel = gameObject.FindChild<Text>("recLevel");
        recPower = gameObject.FindChild<Text>("recPower");
        taskTaget = gameObject.FindChild<Text>("Desc");
        itemsContainer = gameObject.FindChild<Transform>("itemsContainer");
        enterBtn = gameObject.FindChild<Button>("EnterBtn");
        zoneDic = ObjectManager.mRole.GetTeamZone();
        selectItem = gameObject.FindChild<Transform>("SelectedZoneItem");

        zoneName = gameObject.FindChild<Text>("zoneName");
        createBtn = gameObject.FindChild<Button>("createTeambtn");
        quickMatchBtn = gameObject.FindChild<Button>("quickMatchBtn");
        cancelMatchBtn = gameObject.FindChild<Button>("cancelMatchBtn");

        levelTabPrefab = gameObject.FindChild("Tab01");
        levelTabContainer = gameObject.FindChild<Transform>("Tab");

        selectDif = gameObject.FindChild<Transform>("Tab01Selected");

        // Bound in OnInit and unbound in OnClose, which runs only before the panel is destroyed.
        BindPropManager.BindProp(ObjectManager.mRole, "AutoMatch", AutoMatchChanegd);
        // The zone item pool is created once here and destroyed in OnClose, before the panel is.
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_TeamZone, zoneItem, false);

        BindButton(closeBtn, () =>
        {
            HideSelf();
        }, ButtonAniType.shake);

        BindButton(createBtn, () =>
        {
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TEAM, (int)TeamPanel.SubMessageId.CreateTeam, curTeamZone.ID);
        }, ButtonAniType.shake, true, 1f);

        // Quick match sends 1 and cancel match sends 0 as the auto-match flag, together with the
        // current zone ID. The two buttons swap when the AutoMatch property changes.
        BindButton(quickMatchBtn, () =>
        {
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TEAM, (int)TeamPanel.SubMessageId.CLIENT_CUSTOMMSG_TEAM_AUTO_MATCH, 1, curTeamZone.ID);
        }, ButtonAniType.shake, true, 1f);

        BindButton(cancelMatchBtn, () =>
        {
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TEAM, (int)TeamPanel.SubMessageId.CLIENT_CUSTOMMSG_TEAM_AUTO_MATCH, 0, curTeamZone.ID);
        }, ButtonAniType.shake, true, 1f);

        BindButton(myTeamBtn, () =>
        {
            UIManager.CreatePanel<MyTeamPanel>();
        }, ButtonAniType.shake);

        BindButton(enterBtn, () =>
        {
            // Only Normal and Marry zones act. Any other Type value falls through the switch and
            // the click does nothing.
            switch ((TeamType)curTeamZone.Type)
            {
                case TeamType.Normal:
                    if (ObjectManager.mRole.mLevel < curTeamZone.LimitLevel)
                    {
                        SystemText.ShowNoneSystemText(TextManager.GetUIString("TeamPanel_LimitLevel"));
                        return;
                    }

                    // Normal zones need the level, a team with recorded members, and the role as
                    // leader (teamDuty 1). Each failed check shows a message and stops.
                    if (ObjectManager.mRole.teamID == 0)
                    {
                        SystemText.ShowNoneSystemText(TextManager.GetUIString("TeamPanel_MustTeam"));
                        return;
                    }

                    if (ObjectManager.mRole.teamMemberRecordData.GetAllData().Count <= 0)
                    {
                        SystemText.ShowNoneSystemText(TextManager.GetUIString("TeamPanel_MustTeam"));
                        return;
                    }

                    var teamMember = ObjectManager.mRole.teamMemberRecordData.QueryMemByName(ObjectManager.mRole.Name);
                    if (teamMember.teamDuty == 1)
                    {
                        // When the team's total power reaches the recommended power, confirming
                        // the box first cancels auto-matching and then asks to enter the scene.
                        // Otherwise a SystemPrompt is opened and filled by OnCallTeamPrompt.
                        if (ObjectManager.mRole.teamMemberRecordData.GetTeamTotalPower() >= curTeamZone.RecommendPower)
                        {
                            SystemPrompt.ShowMsgBox(string.Empty, TextManager.GetUIString("PeopleNotFull"), PromptType.Style.CANCEL_OK, (data) =>
                            {
                                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TEAM, (int)TeamPanel.SubMessageId.CLIENT_CUSTOMMSG_TEAM_AUTO_MATCH, 0, curTeamZone.ID);
                                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_ITEM_SCENE, 1, curTeamZone.ID);

                            }, null, null, null, string.Empty, string.Empty, true, 0, null, PromptType.LimitTimeType.Sure);
                        }
                        else
                        {
                            UIManager.CreatePanel<SystemPrompt>();
                            UIManager.CallPanelFunc<SystemPrompt>(OnCallTeamPrompt);
                        }
                    }
                    else
                    {
                        SystemText.ShowNoneSystemText(TextManager.GetUIString("TeamZone_EnterZone"));
                    }
                    break;
                case TeamType.Marry:
                    OnClickMarryType();
                    break;
            }


        }, ButtonAniType.shake, true, 1f);

    }

    /// <summary>
    /// Quick match is shown when AutoMatch is 0 and cancel match for any other value, so one of the
    /// two is visible after this call.
    /// </summary>
    void AutoMatchChanegd(Galletro.Client.Core.IGameSceneObject sceneObj)
    {
        int AutoMatch = 0;
        sceneObj.QueryPropInt("AutoMatch", ref AutoMatch);
        if (AutoMatch == 0)
        {
            cancelMatchBtn.gameObject.SetActive(false);
            quickMatchBtn.gameObject.SetActive(true);
        }
        else
        {
            cancelMatchBtn.gameObject.SetActive(true);
            quickMatchBtn.gameObject.SetActive(false);
        }
    }

    int teamZoneTimes;
    void TeamZoneTimesChanged(Galletro.Client.Core.IGameSceneObject sceneObj)
    {
        // Only caches the count; ShowZoneInfo reads DailyTeamSecretTimes from the role directly.
        sceneObj.QueryPropInt("DailyTeamSecretTimes", ref teamZoneTimes);
    }

    void TeamChangeCallBack(Galletro.Client.Core.IGameSceneObject sceneObj)
    {
        int teamId = 0;
        sceneObj.QueryPropInt("TeamID", ref teamId);

        // Without a team, the team button is hidden and create and quick match are shown, while
        // cancel match keeps whatever state it had. In a team, both match buttons are hidden.
        if (teamId == 0)
        {
            myTeamBtn.gameObject.SetActive(false);
            createBtn.gameObject.SetActive(true);
            quickMatchBtn.gameObject.SetActive(true);
        }
        else
        {
            myTeamBtn.gameObject.SetActive(true);
            createBtn.gameObject.SetActive(false);

            cancelMatchBtn.gameObject.SetActive(false);
            quickMatchBtn.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Fills a SystemPrompt with a PromptType taken from the pool. Cancel asks to enter the current
    /// zone at once; OK hides this panel and opens TeamPanel for the same zone.
    /// </summary>
    public void OnCallSystemPrompt(PanelLogic view, params object[] args)
    {
        SystemPrompt prompt = view as SystemPrompt;
        if (prompt != null)
        {
            PromptType type = PoolManagerUtils.PopObject<PromptType>(PoolManagerUtils.PoolKey.Object_PromptType);
            type.layer = 3;
            type.title = TextManager.GetString("SystemPrompt_UI00031");
            type.content = TextManager.GetUIString("TeampPanel_Promote");
            type.style = PromptType.Style.CANCEL_OK;
            type.callback_cancel = (PromptType data) =>
            {
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_ITEM_SCENE, 1, curTeamZone.ID);
            };
            type.callback_ok = (PromptType data) =>
            {
                HideSelf();
                UIManager.CreatePanel<TeamPanel>(true, curTeamZone.ID);
            };
            prompt.UpdateContent(type);
        }
    }
    /// <summary>
    /// Fills the prompt opened by the Normal enter path when team power is below the
    /// recommendation. Only OK is given a callback here, and it asks to enter the current zone.
    /// </summary>
    public void OnCallTeamPrompt(PanelLogic view, params object[] args)
    {
        SystemPrompt prompt = view as SystemPrompt;
        if (prompt != null)
        {
            PromptType type = PoolManagerUtils.PopObject<PromptType>(PoolManagerUtils.PoolKey.Object_PromptType);
            type.layer = 3;
            type.title = TextManager.GetString("SystemPrompt_UI00031");
            type.content = TextManager.GetUIString("TeamPanel_Promote01");
            type.style = PromptType.Style.CANCEL_OK;
            type.callback_ok = (PromptType data) =>
            {
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_ITEM_SCENE, 1, curTeamZone.ID);
            };
            prompt.UpdateContent(type);
        }
    }
    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        if (showParams == null || showParams.Length <= 0)
        {
            // With no parameter, the starting zone is the recommended template of the group keyed
            // by GetOpenTeamZone. Otherwise the first parameter must be a boxed int zone ID, or
            // the cast throws.
            curTeamZone = ObjectManager.mRole.GetRecommendData(zoneDic[ObjectManager.mRole.GetOpenTeamZone()]);
        }
        else
        {
            int zoneID = (int)showParams[0];
            curTeamZone = TemplateManager.GetTemplateData<TeamTypeData>().GetTemplate(zoneID);
        }

        // These two bindings are made on each open and removed in OnClose.
        BindPropManager.BindProp(ObjectManager.mRole, "TeamID", TeamChangeCallBack);
        BindPropManager.BindProp(ObjectManager.mRole, "DailyTeamSecretTimes", TeamZoneTimesChanged);

        // A null zone leaves the list and tabs empty. Otherwise Value serves as the zoneDic key,
        // and the entry at index Value - 1 is marked, which assumes keys 1, 2, 3... in that order;
        // for example, Value 2 marks itemDic[1].
        if (curTeamZone != null)
        {
            selectType = curTeamZone.Value;
            ShowZoneItems();
            selectItem.AttachTo(itemDic[selectType - 1].transform);
        }
    }

    void ShowZoneItems()
    {
        List<int> types = zoneDic.Keys.ToList();
        for (int i = 0; i < types.Count; i++)
        {
            // temp copies the index because a for loop shares one variable across iterations, and
            // each click lambda must keep its own position.
            int temp = i;
            // Each entry takes its icon, lock, open day and name from the first template of its
            // group. The lock shows when the group is not open today.
            TplTeamType data = zoneDic[types[i]][0];
            GameObject obj = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_TeamZone);
            obj.SetActive(true);
            obj.transform.AttachTo(zoneItemContainer);
            UGUISprite icon = obj.FindChild<UGUISprite>("Icon");
            icon.spriteName = data.ZoneIcon;
            GameObject LockObj = obj.FindChild("Lock");
            LockObj.SetActive(!ObjectManager.mRole.IsOpenToday(data));
            Text openDay = obj.FindChild<Text>("OpenDay");
            openDay.text = ObjectManager.mRole.GetOpenDay(data);
            Text zoneName = obj.FindChild<Text>("zoneName");
            zoneName.text = TextManager.GetUIString("TeamSecretName" + temp);
            Button btn = obj.GetComponent<Button>();
            BindButton(btn, () =>
            {
                if (!ObjectManager.mRole.IsOpenToday(data))
                {
                    SystemText.ShowNoneSystemText(TextManager.GetUIString("TeamZone_NotOpen"));
                    return;
                }
                // The difficulty marker is moved back under the panel before ShowLevelTab destroys
                // the old tabs it may be attached to.
                selectDif.AttachTo(this.transform);

                selectType = types[temp];
                var recommendAreaData = ObjectManager.mRole.GetRecommendData(zoneDic[selectType]);

                // Index is one-based while the tab list is zero-based, so Index 3 selects the tab
                // at position 2.
                ShowLevelTab(selectType, recommendAreaData.Index - 1);
                selectItem.AttachTo(itemDic[temp].transform);


            }, ButtonAniType.shake);
            itemDic[temp] = obj;
        }
        //默认显示推荐等级地图

        var recommendData = ObjectManager.mRole.GetRecommendData(zoneDic[selectType]);

        // Uses selectType as set by OnOpen, again subtracting one from the one-based Index.
        ShowLevelTab(selectType, recommendData.Index - 1);
    }

    void ShowZoneInfo(TplTeamType data)
    {
        curTeamZone = data;
        // Rewards of the previous zone go back to the pool before the new ones are added.
        RecycleAwardItem();
        zoneName.text = TextManager.GetUIString(data.Name);
        string power = string.Empty;
        UIHelp.ShowLimitLevel(recLevel, data.LimitLevel, false, "TeamZoneRecLevel");
        UIHelp.ShowLimitPower(recPower, data.RecommendPower, "TeamZoneRecPower",ObjectManager.mRole.teamID != 0);

        taskTaget.text = TextManager.GetUIString(data.TaskTarget);
        string itemstr = string.Empty;

        // Rewards depend on today's run count: under 3 shows dropItems, 3 to 5 shows FirstStarPass
        // (4 runs picks it), and 6 or more leaves the string empty. In that last case the method
        // returns after binding the picture, so the match buttons are not refreshed.
        if (ObjectManager.mRole.DailyTeamSecretTimes < 3)
        {
            itemstr = TemplateManager.GetTemplateData<SecretItemData>().GetTemplate(data.SceneID.ToString()).dropItems;
        }
        else if (ObjectManager.mRole.DailyTeamSecretTimes >= 3 && ObjectManager.mRole.DailyTeamSecretTimes < 6)
        {
            itemstr = TemplateManager.GetTemplateData<SecretItemData>().GetTemplate(data.SceneID.ToString()).FirstStarPass;
        }
        BindImage(itemPic, UtilTools.StringBuilder(ResourceDefine.SecretItemPath, data.ZonePic));

        if (string.IsNullOrEmpty(itemstr))
            return;
        // Entries are comma-separated id:count pairs, so "1001:2" gives item id "1001" and count
        // 2. An entry without a colon throws IndexOutOfRangeException, and a non-numeric count
        // throws FormatException.
        string[] items = itemstr.Split(',');
        for (int i = 0; i < items.Length; i++)
        {
            NormalItem item = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
            NormalItem.NormalItemParam itemParam = new NormalItem.NormalItemParam();
			itemParam.itemInfo = UtilsProp.GetItemInfo(items[i].Split(':')[0],int.Parse(items[i].Split(':')[1]));
			itemParam.num = int.Parse(items[i].Split(':')[1]);
			itemParam.showTip = true;
            item.Open(itemParam);
            item.transform.AttachTo(itemsContainer);
            awardList.Add(item.gameObject);
        }

        // Normal zones re-read the role's AutoMatch to choose between quick and cancel match;
        // Marry zones hide both.
        switch ((TeamType)curTeamZone.Type)
        {
            case TeamType.Normal:
                AutoMatchChanegd(ObjectManager.mRole.mDataObject);
                break;
            case TeamType.Marry:
                quickMatchBtn.gameObject.SetActive(false);
                cancelMatchBtn.gameObject.SetActive(false);
                break;
        }

    }

    void RecycleAwardItem()
    {
        // Clearing the list after returning the items keeps a later call from pushing the same
        // objects again.
        for (int i = 0; i < awardList.Count; i++)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, awardList[i]);
        }
        awardList.Clear();
    }

    /// <summary>
    /// The panel is only hidden, so the zone items go back to the pool for the next open to take.
    /// </summary>
    protected override void OnHide()
    {
        base.OnHide();
        // The zone marker is moved off its entry first so it is not pushed into the pool along
        // with it.
        selectItem.AttachTo(this.transform);
        foreach (GameObject item in itemDic.Values)
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_TeamZone, item);
        itemDic.Clear();
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);

        selectItem.AttachTo(this.transform);
        RecycleAwardItem();

        // Zone entries are pushed back before DestoryPools runs at the end, so they are back in
        // the pool when it is destroyed.
        for (int i = 0; i < itemDic.Values.ToList().Count; i++)
        {
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_TeamZone, itemDic.Values.ToList()[i]);
        }

        itemDic.Clear();
        BindPropManager.UnBindProp(ObjectManager.mRole, "AutoMatch", AutoMatchChanegd);
        BindPropManager.UnBindProp(ObjectManager.mRole, "DailyTeamSecretTimes", TeamZoneTimesChanged);
        BindPropManager.UnBindProp(ObjectManager.mRole, "TeamID", TeamChangeCallBack);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_TeamZone);
    }

    //===================难度选择===================
    void ShowLevelTab(int type, int recommendlv)
    {
        // Tabs are rebuilt on each call: the old ones are destroyed, and one new copy of the Tab01
        // object is made per difficulty of the type.
        RecyclelevelTab();
        List<TplTeamType> data = ObjectManager.mRole.GetTeamListByType(type);
        for (int i = 0; i < data.Count; i++)
        {
            GameObject go = GameObject.Instantiate(levelTabPrefab);
            go.SetActive(true);
            go.transform.AttachTo(levelTabContainer);
            Text selectedText = go.FindChild<Text>("TextSelected");
            selectedText.text = TextManager.GetUIString(data[i].Name);
            Button btn = go.GetComponent<Button>();
            int temp = i;
            BindButton(btn, () =>
            {
                ShowZoneInfo(data[temp]);
                selectDif.AttachTo(go.transform);
                selectDif.SetAsFirstSibling();

            }, ButtonAniType.shake);
            levelTabList.Add(go);
        }
        // recommendlv must be a valid index into data. The recommended difficulty is shown and
        // marked without a click, and the marker is made the first child so it draws behind the
        // tab's text.
        ShowZoneInfo(data[recommendlv]);
        selectDif.AttachTo(levelTabList[recommendlv].transform);
        selectDif.SetAsFirstSibling();

    }
    void RecyclelevelTab()
    {
        for (int i = 0; i < levelTabList.Count; i++)
        {
            // Unlike zone entries, tabs are not pooled; GameObject.Destroy removes them at the end
            // of the frame.
            GameObject.Destroy(levelTabList[i]);
        }
        levelTabList.Clear();
    }

    /// <summary>
    /// Values match the Type field of the team zone templates.
    /// </summary>
    enum TeamType
    {
        Normal = 1,
        Marry =9
    }

    /// <summary>
    /// Marry zones require the level, marriage state 3, a team of exactly two that includes the
    /// lover, and the role as leader. Only then is the enter request sent, without the power check
    /// or prompt used for Normal zones.
    /// </summary>
    void OnClickMarryType()
    {
        if (ObjectManager.mRole.mLevel < curTeamZone.LimitLevel)
        {
            SystemText.ShowNoneSystemText(TextManager.GetUIString("TeamPanel_LimitLevel"));
            return;
        }
        if (ObjectManager.mRole.marryState != 3)//偶像岛只有成婚者才能进入
        {
            SystemText.ShowNoneSystemText(TextManager.GetUIString("TeamPanel_Need_Married"));
            return;
        }
        if (ObjectManager.mRole.teamID == 0 || ObjectManager.mRole.teamMemberRecordData.GetAllData().Count != 2 || ObjectManager.mRole.teamMemberRecordData.QueryMemByName(ObjectManager.mRole.loverName) == null)
        {
            SystemText.ShowNoneSystemText(TextManager.GetUIString("TeamPanel_Must_Team_With_Lovers"));
            return;
        }
        var teamMember = ObjectManager.mRole.teamMemberRecordData.QueryMemByName(ObjectManager.mRole.Name);
        if (teamMember.teamDuty == 1)
        {
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_ITEM_SCENE, 1, curTeamZone.ID);
        }
        else
        {
            SystemText.ShowNoneSystemText(TextManager.GetUIString("TeamZone_EnterZone"));
        }
    }
}
