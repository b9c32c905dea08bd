/*
 * Drives a seven-day sub-panel in one of two modes, chosen by the first open parameter: a task
 * list with a star-progress chest bar, or a ranking view with rank rows and chests placed by
 * condition value. OnOpen builds the seven day tabs and registers role, money, record-state and
 * server-message listeners when isOpened is false. It then fills the list for the starting day and
 * draws the partner model and the chest bar. Tab clicks and data callbacks rebuild the list
 * through GenerateItems or RanksShow, and both first call RecycleSevenDayItem; ShowSevenDayAward
 * rebuilds the chests after destroying the old ones. curType and curSelectDay are the shared state
 * every rebuild reads, and OnHide undoes the listeners and returns pooled rows.
 */
using System.Collections.Generic;
using Galletro.Client.Logic;
using UnityEngine;
using UnityEngine.UI;
using System;
using Galletro.Client.Core.Util;
using Galletro.Client.Core;
using DG.Tweening;

public class SevenDayPanel : SubPanelLogic
{
    #region 定义
    /// <summary>
    /// Set from showParams[0] in OnOpen; every callback switches on it to decide whether the task
    /// list, the rank view or nothing is rebuilt.
    /// </summary>
    public SevenDayAwardPanel.SubPanelType curType = SevenDayAwardPanel.SubPanelType.None;

    private RawImage modelImage;
    private Text modelName;
    private GameObject sevenDayItem;

    private Transform prefabContainer;

    /// <summary>
    /// Handle of the render-texture model, stored by the CreateUIModel callback, passed into the
    /// next CreateUIModel call and destroyed in OnHide.
    /// </summary>
    private ModelUIFactory.UIModelInfo uiModel;

    private Transform sevenDayAwardContainer;
    private Slider starSlider;
    private Text totalStars;
    private GameObject sevenDayAwardItem;

    private GameObject dayItem;
    private Transform dayItemContainer;

    /// <summary>
    /// Item icons created under task rows; they go back through RecycleCommonUI rather than the
    /// task-row pool.
    /// </summary>
    private List<GameObject> normalItemList = new List<GameObject>();
    /// <summary>
    /// Task rows popped from the Prefab_SevenDayItem pool; pushed back by RecycleSevenDayItem.
    /// </summary>
    private List<GameObject> sevenDayItemList = new List<GameObject>();
    private List<GameObject> rankItemList = new List<GameObject>();
    /// <summary>
    /// Chest objects keyed by star-award ID or rank task ID. Chests are instantiated rather than
    /// pooled, so RecycleAwardItem destroys them, and SeverToCustomCallBack looks one up here to
    /// show it as claimed.
    /// </summary>
    private Dictionary<int, GameObject> sevenDayList = new Dictionary<int, GameObject>();
    /// <summary>
    /// Red point per day 1..7, filled only in SevenDay mode and refreshed by StateCallBack.
    /// </summary>
    private Dictionary<int, GameObject> dayRedPoint = new Dictionary<int, GameObject>();

    private Transform selectDay;

    /// <summary>
    /// Written by on_rank_callback from the reply; RanksShow declares a local of the same name, so
    /// it does not touch this field.
    /// </summary>
    private string rankName = string.Empty;

    /// <summary>
    /// Day currently shown. curRankListkey, GetRankListId, ShowSevenRankBox and the rank callbacks
    /// all read it, so it must be set before any of them run.
    /// </summary>
    private int curSelectDay;
    /// <summary>
    /// Progress value of the first rank tier, written by ShowSevenRankBox and read by
    /// on_rank_self_server_callback to find the next tier.
    /// </summary>
    private int curValue;

    public GameObject MyRankInfo;
    public UIText MyRankIndexText;
    public UIText BetterRankAward;
    public UIText DayTarget;
    public Button HelpBtn;
    private Button targetBtn;

    /// <summary>
    /// Name of the role table scanned by CheckSevenRankRedpiont.
    /// </summary>
    public static string seven_day_obj_award = "seven_day_obj_award";

    /// <summary>
    /// Name of the rank reward template for curSelectDay; used both as the rank list key and as the
    /// text key for its display name.
    /// </summary>
    private string curRankListkey
    {
        get
        {
            return TemplateManager.GetTemplateData<seven_rank_list_rewardData>().GetTemplate(curSelectDay).Name;
        }
    }

    /// <summary>
    /// Appends "_seven" while curSelectDay is below the server's start-day count. Example: with 5
    /// start days, day 3 gives name + "_seven", and day 5 gives the plain name.
    /// </summary>
    private string GetRankListId(string name)
    {
        return curSelectDay < UtilTools.GetServerStartDays() ? name + "_seven" : name;
    }

    private string curRankListName
    {
        get
        {
            return TextManager.GetNameString(curRankListkey);
        }
    }

    #endregion

    #region 继承方法

    /// <summary>
    /// Caches child widgets and hides the dayItem template so that it serves only as a clone source
    /// for GetDayTab. Then creates the task-row and rank-row pools from their scene templates.
    /// </summary>
    protected override void OnInit()
    {
        starSlider = FindChild<Slider>("Slider");
        totalStars = FindChild<Text>("curDegree");
        selectDay = FindChild<Transform>("selectDay");

        modelImage = FindChild<RawImage>("modelImage");
        modelName = FindChild<Text>("modelName");
        sevenDayItem = FindChild("sevenDayItem");
        prefabContainer = FindChild<Transform>("prefabContainer");

        sevenDayAwardContainer = FindChild<Transform>("sevenDayAwardContainer");
        sevenDayAwardItem = FindChild("sevenDayAwardItem");

        dayItem = FindChild("dayItem");
        dayItem.SetActive(false);
        dayItemContainer = FindChild<Transform>("dayItemContainer");
        targetBtn = FindChild<Button>("targetBtn");

        base.OnInit();

        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_SevenDayItem, sevenDayItem);
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_SevenDayPanel_RankInfo, FindChild("RankPrefab"));
    }

    /// <summary>
    /// Any money record change rebuilds the task rows of the current day in SevenDay mode; other
    /// modes ignore it.
    /// </summary>
    private void MoneyCallBack(RecordMode mode, int itemKey, MoneyRecordData.MoneyRecordItem ItemData)
    {
        switch (curType)
        {
            case SevenDayAwardPanel.SubPanelType.SevenDay:
                GenerateItems(curSelectDay);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Reads a server reply whose first int selects the layout. Type 0 carries day and id, looked
    /// up under the string key day + "_" + id (day 2, id 5 gives "2_5"). Any other type carries a
    /// star-award id. Both paths open the reward popup.
    /// </summary>
    private void SeverToCustomCallBack(int nid, VarList args, object context)
    {
        int index = 0;
        int type = args.GetInt32(index++);
        if (type == 0)
        {
            int day = args.GetInt32(index++);
            int id = args.GetInt32(index++);
            TplSevenDay info = TemplateManager.GetTemplateData<SevenDayData>().GetTemplate(day + "_" + id);
            if (info != null)
            {
                UIManager.CreatePanel<TaskAwardPanel>(true, new object[] { AwardManager.ConvertToList(info.AwardItem), TaskAwardPanel.AwardType.activity});
            }
        }
        else
        {
            int id = args.GetInt32(index++);
            TplSevenDayAward info = TemplateManager.GetTemplateData<SevenDayAwardData>().GetTemplate(id);
            UIManager.CreatePanel<TaskAwardPanel>(true, new object[] { AwardManager.ConvertToList(info.ItemList), TaskAwardPanel.AwardType.activity });

            GameObject box;
            // Only a chest still on screen is updated; it gets the same icon01-only state that
            // ShowSevenDayBox gives a claimed chest.
            if (sevenDayList.TryGetValue(id, out box))
            {
                box.FindChild("icon").SetActive(false);
                box.FindChild("icon02").SetActive(false);
                box.FindChild("icon01").SetActive(true);
            }
        }
    }

    /// <summary>
    /// Skipped in SevenRank mode, where the counter and slider show rank progress set by
    /// ShowSevenRankBox instead of stars.
    /// </summary>
    private void TotalStarsChanged(IGameSceneObject sceneObj)
    {
        if (curType == SevenDayAwardPanel.SubPanelType.SevenRank)
        {
            return;
        }
        totalStars.text = ObjectManager.mRole.SevenDayObjStarNum.ToString();
        // Fraction of the maximum stars: for example, 30 of 120 gives 0.25.
        starSlider.value = (float)ObjectManager.mRole.SevenDayObjStarNum / (float)TemplateManager.GetTemplateData<SevenDayAwardData>().GetMaxStars();
        ShowSevenDayAward();
    }

    /// <summary>
    /// A day's red point shows when that day has a claimable award and the role's OnCreateDay has
    /// reached it. Afterwards the task list or the rank chests are redrawn, depending on the mode.
    /// </summary>
    private void StateCallBack(params object[] args)
    {
        foreach (var dayPoint in dayRedPoint)
        {
            dayPoint.Value.SetActive(ObjectManager.mRole.sevenDayRecordData.IsHaveAawrd(dayPoint.Key) && ObjectManager.mRole.OnCreateDay >= dayPoint.Key);
        }
        switch (curType)
        {
            case SevenDayAwardPanel.SubPanelType.SevenDay:
                GenerateItems(curSelectDay);
                break;
			case SevenDayAwardPanel.SubPanelType.SevenRank:
				ShowSevenDayAward();
				break;
			default:
                break;
        }
    }

    protected override void OnOpen(params object[] showParams)
    {
        base.OnOpen(showParams);
        // showParams[0] must hold a SubPanelType; tabs are rebuilt for that mode before any day is
        // selected.
        curType = (SevenDayAwardPanel.SubPanelType)showParams[0];
        ShowTotalDayItem();
        // OnHide removes these listeners and resets isOpened, so a re-show registers them again.
        if (!isOpened)
        {
            AddRolePropCallback();
        }
        List<int> dayList = TemplateManager.GetTemplateData<SevenDayData>().GetTotalDayList();
        // With no days configured, no list is built, but the partner model and chests are still
        // drawn.
        if (dayList != null && dayList.Count > 0)
        {
            switch (curType)
            {
                case SevenDayAwardPanel.SubPanelType.SevenDay:
                    // GenerateItems then overwrites curSelectDay with dayList[0].
                    curSelectDay = 0;
                    GenerateItems(dayList[0]);
                    selectDay.AttachTo(GetDayTab(0).transform);
                    selectDay.SetAsFirstSibling();
                    break;
                case SevenDayAwardPanel.SubPanelType.SevenRank:
                    // Starts on the latest opened day, capped at 7. Example: 3 start days gives
                    // day 3 on tab index 2; 10 start days gives day 7 on tab index 6.
                    curSelectDay = Mathf.Min(UtilTools.GetServerStartDays(), 7);
                    RanksShow(curSelectDay);
                    selectDay.AttachTo(GetDayTab(curSelectDay - 1).transform);
                    selectDay.SetAsFirstSibling();
                    break;
                default:
                    break;
            }
        }
        ShowPartnerInfo();
        ShowSevenDayAward();
        RedPointManage.UpdateRedPoint<SevenDayAwardPanel>();
    }

    /// <summary>
    /// Four subscriptions; OnHide removes each of them.
    /// </summary>
    private void AddRolePropCallback()
    {
        ObjectManager.mRole.BindProp("SevenDayObjStarNum", TotalStarsChanged);
        ObjectManager.mRole.moneyData.RegistCallback(MoneyCallBack);
        ObjectManager.mRole.sevenDayRecordData.StateChangedCallBack.AppendCalls(StateCallBack);
        Instance.Get<Game>().GetCore().SetMainCustomListener((int)CustomHeader.CLIENT_CUSTOMMSG_SEVEN_DAY_OBJ, SeverToCustomCallBack);
    }

    private void RemoveRolePropCallback()
    {
    }

    /// <summary>
    /// Values compared against a template's Type or FuncType to choose level or power formatting.
    /// </summary>
    public enum Type
    {
        Level = 0,
        Power = 23
    }

    /// <summary>
    /// Sets up seven tabs, creating any that are missing, and hides each tab's Text holder before
    /// the mode-specific setup.
    /// </summary>
    public void ShowTotalDayItem()
    {
        for (int i = 0; i < 7; i++)
        {
			GameObject tab = GetDayTab(i);
			Text dayText = tab.FindChild<Text>("Text");
            dayText.transform.parent.gameObject.SetActive(false);

            // The for variable i is shared by all iterations, so each click closure captures this
            // per-iteration copy instead.
            int day = i + 1;
            GameObject point = tab.FindChild("redPoint");
            Button btn = tab.GetComponent<Button>();
            switch (curType)
            {
                case SevenDayAwardPanel.SubPanelType.SevenDay:
                    point.SetActive(ObjectManager.mRole.sevenDayRecordData.IsHaveAawrd(day) && ObjectManager.mRole.OnCreateDay >= day);
                    // Filled only here, so StateCallBack updates red points only for tabs set up
                    // in SevenDay mode.
                    dayRedPoint[day] = point;
                    DayTarget.text = "SevenDayAwardPanel_SevenDayMiddle_target";
                    if (DayTarget != null && targetBtn != null)
                    {
                        DayTarget.gameObject.SetActive(true);
                        targetBtn.gameObject.SetActive(false);
                    }
                    BindButton(btn, () =>
                    {
                        GenerateItems(day);
                        selectDay.AttachTo(btn.transform);
                        selectDay.SetAsFirstSibling();
                    },UIBase.ButtonAniType.shake);
                    // Drops the rank red-point registration that SevenRank mode adds under the
                    // same day key.
                    RedPointManage.RemoveRedPoint<SevenDayAwardPanel>(day.ToString());
                    break;
                case SevenDayAwardPanel.SubPanelType.SevenRank:
                    point.SetActive(false);
                    // In rank mode the first day has no tab.
                    if (day == 1)
                    {
                        tab.SetActive(false);
                    }
                    else
                    {
                        // The Text holder shows only for days strictly before the server's
                        // start-day count.
                        if (day < UtilTools.GetServerStartDays())
                        {
                            dayText.transform.parent.gameObject.SetActive(true);
                        }
                        BindButton(btn, () =>
                        {
                            RanksShow(day);
                            ShowSevenDayAward();
                            ShowPartnerInfo();
                            selectDay.AttachTo(btn.transform);
                            selectDay.SetAsFirstSibling();
                            // A not-yet-open day is still displayed, but a "not open" notice is
                            // shown as well.
                            if (day > UtilTools.GetServerStartDays())
                            {
                                SystemText.ShowNoneSystemText(TextManager.GetUIString("WelfareActivityNotOpen"));
                            }
                        },UIBase.ButtonAniType.shake);
                        // The red-point check gets the day and false, so CheckSevenRankRedpiont
                        // tests that exact day only.
                        RedPointManage.AddRedPoint<SevenDayAwardPanel>(day.ToString(), btn.gameObject, Vector2.zero, UIManager.GetPanelScript<SevenDayAwardPanel>(), CheckSevenRankRedpiont, day, false);
                    }
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Reuses and activates the child at index if it exists; otherwise clones dayItem, appends it
    /// and labels it with index + 1. A clone lands at the end, so positions match only when called
    /// with index equal to childCount, as in ShowTotalDayItem's loop from 0 to 6.
    /// </summary>
    private GameObject GetDayTab(int index)
    {
        GameObject tab = null;
        if (dayItemContainer.childCount > index)
        {
            Transform trans = dayItemContainer.GetChild(index);
            trans.gameObject.SetActive(true);
            tab = trans.gameObject;
        }
        else
        {
            tab = Instantiate(dayItem);
            tab.SetActive(true);
            tab.transform.AttachTo(dayItemContainer);
            Text index_text = tab.FindChild<Text>("Index");
            index_text.text = string.Format(TextManager.GetUIString("SevenDayIndex"), UtilTools.ConvertNumToChar(index+1));
        }
        return tab;
    }

    /// <summary>
    /// Returns everything built for the current list view to its pools: item icons, task rows in
    /// sevenDayItemList and rank rows in rankItemList. It also hides the rank-only widgets, so each list
    /// builder starts from an empty container.
    /// </summary>
    private void RecycleSevenDayItem()
    {
        MyRankInfo.SetActive(false);
        HelpBtn.gameObject.SetActive(false);
        for (int i = 0; i < normalItemList.Count; i++)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, normalItemList[i]);
        }
        normalItemList.Clear();

        for (int i = 0; i < sevenDayItemList.Count; i++)
        {
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_SevenDayItem, sevenDayItemList[i]);
        }
        sevenDayItemList.Clear();

        for (int i = 0; i < rankItemList.Count; i++)
        {
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_SevenDayPanel_RankInfo, rankItemList[i]);
        }
        rankItemList.Clear();
    }

    /// <summary>
    /// Moves the selection highlight back under the panel itself, then destroys the chests.
    /// </summary>
    private void RecycleObj()
    {
        if (selectDay != null)
        {
            selectDay.AttachTo(transform);
        }
        RecycleAwardItem();
    }

    private void RecycleAwardItem()
    {
        foreach (var box in sevenDayList)
        {
            // Clearing the map after destroying keeps SeverToCustomCallBack from reaching a
            // destroyed chest.
            Destroy(box.Value);
        }
        sevenDayList.Clear();
    }

    /// <summary>
    /// Beyond hiding, this destroys the task-row pool entirely and the chest objects.
    /// </summary>
    protected override void OnClose()
    {
        base.OnClose();
        Hide();

        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_SevenDayItem);
        RecycleObj();
    }

    /// <summary>
    /// Destroys the model and clears the task-row pool. It also removes the four listeners that
    /// AddRolePropCallback added and recycles the list rows. Finally it resets isOpened so the next
    /// OnOpen registers again.
    /// </summary>
    protected override void OnHide()
    {
        base.OnHide();

        ModelUIFactory.DestroryUIModel(uiModel);
        uiModel = null;

        PoolManagerUtils.ClearPools(PoolManagerUtils.PoolKey.Prefab_SevenDayItem);

        ObjectManager.mRole.moneyData.UnRegistCallback(MoneyCallBack);
        Instance.Get<Game>().GetCore().RemoveMainCustomListener((int)CustomHeader.CLIENT_CUSTOMMSG_SEVEN_DAY_OBJ, SeverToCustomCallBack);

        ObjectManager.mRole.UnBindProp("SevenDayObjStarNum", TotalStarsChanged);
        ObjectManager.mRole.sevenDayRecordData.StateChangedCallBack.RemoveCalls(StateCallBack);
        RecycleSevenDayItem();
        isOpened = false;
    }
    #endregion

    private void ShowPartnerInfo()
    {
        // Partner shown by default comes from config; rank mode may replace it.
        string petId = GameConfigManager.GetStrVal("SevenDayPartner");
        if (curType == SevenDayAwardPanel.SubPanelType.SevenRank)
        {
            // In rank mode, the first reward item of tier 0 for the day is mapped to a partner id,
            // and the partner-name caption is replaced by a button that opens the rank rewards.
            var rewardItemList = TemplateManager.GetTemplateData<seven_rank_list_rewardData>().GetAward(curSelectDay, 0);
            if (rewardItemList != null)
            {
                petId = TemplateManager.GetTemplateData<PartnerMainData>().GetPartnerIDByItemID(rewardItemList[0].itemInfo.strID);
            }
            string partnerName = TemplateManager.GetTemplateData<PartnerMainData>().GetTemplate(petId).partnerName;
            if (DayTarget != null && targetBtn != null)
            {
                DayTarget.gameObject.SetActive(false);
                targetBtn.gameObject.SetActive(true);
            }
            BindButton(targetBtn, ShowRankAward,UIBase.ButtonAniType.none);
        }
        else
        {
            modelName.text = TemplateManager.GetTemplateData<PartnerMainData>().GetTemplate(petId).partnerName;
        }
        RoleModel roleModel = new RoleModel();
        roleModel.needAssemble = false;
        // Uses the star-level-1 model with "_ui" appended: a model "abc" loads "abc_ui".
        roleModel.modelId = TemplateManager.GetTemplateData<PartnerStarData>().GetStarInfoByIDAndStarLevel(petId, 1).Model + "_ui";
        roleModel.path = ResourceDefine.RoleModelPath;
        ModelUIFactory.CreateUIModel("RenderTextureModel_sevenDayPanel", modelImage.gameObject, modelImage.gameObject, roleModel, false, uiModel, (uInfo) =>
        {
            uiModel = uInfo;
        }, ModelRenderType.RenderTexture, 0, Vector3.zero, Vector3.zero);

    }

    /// <summary>
    /// Opens the reward panel for the day currently shown.
    /// </summary>
    private void ShowRankAward()
    {
        UIManager.CreatePanel<RankAwardPanel>(true, new object[] { curSelectDay});
    }

    static Dictionary<string,int> dlb=new Dictionary<string,int>();
    static UnityEngine.Events.UnityAction dld;

    /// <summary>
    /// Clears the list and sets curSelectDay, then pops one row per task template of the day. Each
    /// row's progress comes from the role's record found by IndexDay and Type.
    /// </summary>
    public void GenerateItems(int day)
    {
        RecycleSevenDayItem();
        curSelectDay = day;
        List<TplSevenDay> total = TemplateManager.GetTemplateData<SevenDayData>().GetDayList(day);
        for (int i = 0; i < total.Count; i++)
        {
            TplSevenDay sevenDay = total[i];
            SevenDayRecordItem itemData = ObjectManager.mRole.sevenDayRecordData.GetRecordItem(total[i].IndexDay, total[i].Type);
            
            GameObject item = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_SevenDayItem);
            item.SetActive(true);
            item.transform.AttachTo(prefabContainer);
            Text oper = item.FindChild<Text>("condition");
            Text award = item.FindChild<Text>("completeAward");
            Text progress = item.FindChild<Text>("progress");
            int curCount = 0;
            int needCount = total[i].Condition;
            // Without valid record values, progress stays 0 against the raw condition.
            if (itemData.Values.IsValid())
            {
                curCount = itemData.curValue;
                if (itemData.type == (int)SevenDayAwardData.FuncType.IntensifySuccess)
                {
                    // Both numbers are shifted down by one: condition 5 with value 3 displays 2/4.
                    curCount = itemData.curValue - 1;
                    needCount = sevenDay.Condition - 1;
                }
                else if (itemData.type == (int)SevenDayAwardData.FuncType.CopyMap)
                {
                    // Both numbers are scaled by UIShowLevelTimes, so the ratio is unchanged.
                    curCount = itemData.curValue * UIHelp.UIShowLevelTimes;
                    needCount = sevenDay.Condition * UIHelp.UIShowLevelTimes;
                }
            }
            award.text = total[i].AwardStar.ToString();
            oper.text = SystemEx.FormatEx(total[i].ConditionDes, needCount);
            progress.text = UtilTools.BuildConsumeStringRed(curCount , needCount);
            Button go = item.FindChild<Button>("goBtn");
            BindButton(go, () =>
            {
                // Navigation requires the function to be unlocked; one function type also has an
                // extra level check.
                if (!ObjectManager.mRole.CheckFuncActivity((CRoleObject.FuncType)(sevenDay.FuncType), false) || (sevenDay.FuncType == 25 &&
                    ObjectManager.mRole.mLevel < 17))
                {
                    SystemText.ShowNoneSystemText(TextManager.GetUIString("SystemPrompt_FuncLock"));
                }
                else
                {
                    ObjectManager.mRole.GoParam(sevenDay.Param);
                }
            },UIBase.ButtonAniType.shake);
            Button get = item.FindChild<Button>("awardBtn");
            BindButton(get, () =>
            {
                // Claim request of type 0 with day and task type; the reply arrives in
                // SeverToCustomCallBack.
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SEVEN_DAY_OBJ, 0, sevenDay.IndexDay, sevenDay.Type);
            },UIBase.ButtonAniType.shake);
            GameObject haveAward = item.FindChild("haveAward");
            GameObject notOpen = item.FindChild("notOpen");
            // Tasks of days after OnCreateDay show only the not-open marker.
            if (total[i].IndexDay > ObjectManager.mRole.OnCreateDay)
            {
                go.gameObject.SetActive(false);
                get.gameObject.SetActive(false);
                haveAward.SetActive(false);
                notOpen.SetActive(true);
            }
            else
            {
                notOpen.SetActive(false);
                if (!itemData.Values.IsValid())
                {
                    go.gameObject.SetActive(true);
                    get.gameObject.SetActive(false);
                    haveAward.SetActive(false);
                }
                else if (curCount >= needCount)
                {
                    // A completed task shows the claim button when state is 1 and the claimed
                    // marker when state is 2.
                    get.gameObject.SetActive(itemData.state == 1);
                    haveAward.SetActive(itemData.state == 2);
                }
                else
                {
                    go.gameObject.SetActive(true);
                    get.gameObject.SetActive(false);
                    haveAward.SetActive(false);
                }
            }


            Transform items = item.FindChild<Transform>("normalItemContainer");
            List<PackDataViewBaseItem> awards = AwardManager.ConvertToList(total[i].AwardItem);
            for (int j = 0; j < awards.Count; j++)
            {
                NormalItem temp = UIManager.CreateNormalItem(awards[j].itemInfo, awards[j].StackNumber);
                temp.gameObject.SetActive(true);
                temp.transform.AttachTo(items);
                normalItemList.Add(temp.gameObject);
            }
            sevenDayItemList.Add(item);
        }
    }

    /// <summary>
    /// curSelectDay is set before curRankListkey is read, because that key depends on it. Two async
    /// queries follow: the player's own row, filtered by name, and the server list. Both use the
    /// "_seven" id while the day is still in progress.
    /// </summary>
    public void RanksShow(int day)
    {
        RecycleSevenDayItem();
        curSelectDay = day;
        MyRankInfo.SetActive(true);

        //按照配置 开启不同的活动
        string rankName = curRankListkey;
        modelName.text = curRankListName;
        string player_name = string.Empty;
        ObjectManager.mRole.mDataObject.QueryPropWideStr("Name", ref player_name);
        RankManager.QueryRankProp((int)RankManager.RankType.Self, GetRankListId(rankName), 1, (int)RankColDefine.Col_Row_Value, on_rank_self_server_callback, 1, "player_name", WideStr.Make(player_name));
        RankManager.QueryRankProp((int)RankManager.RankType.Server, GetRankListId(rankName), 1, (int)RankColDefine.Col_Player_Value, on_rank_callback);
        addHelpBtn(day, rankName);
    }

    /// <summary>
    /// One row per returned entry is pooled into rankItemList, so RecycleSevenDayItem also
    /// clears them. Field 2 of args is taken as the list name.
    /// </summary>
    private void on_rank_callback(VarList args, int row, int col, int index, int start)
    {
        rankName = args.GetString(2, string.Empty);
        List<RankData.RankInfo> rankInfoList = RankPanel.GetRankList(args, row, col, index);
        for (int i = 0; i < rankInfoList.Count; i++)
        {
            GameObject item = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_SevenDayPanel_RankInfo);
            item.SetActive(true);
            item.transform.AttachTo(prefabContainer);
            RankPanel.FreshRankItems(ref item, rankName, rankInfoList[i], index);
            int rankIndex = i;
            // Pet ranking lists open the partner viewer; every other list opens the role viewer.
            // rankIndex copies i for the closure.
            switch (rankName)
            {
                case "pet_rank_list":
                case "pet_rank_list_seven":

                    BindButton(item.GetComponent<Button>(), () =>
                    {
                        ThirdPartnerPanel.ShowPartner(rankInfoList[rankIndex].roleName, rankInfoList[rankIndex].petId);
                    },UIBase.ButtonAniType.shake);
                    break;
                default:
                    BindButton(item.GetComponent<Button>(), () =>
                    {
                        ThirdRolePanel.Show(rankInfoList[rankIndex].roleName);
                    },UIBase.ButtonAniType.shake);
                    break;
            }
            rankItemList.Add(item);
        }
    }

    private void on_rank_self_server_callback(VarList args, int row, int col, int index, int start)
    {
        // The reply is async, so it is dropped if the parent panel has gone.
        if (!UIManager.HasPanel<SevenDayAwardPanel>())
        {
            return;
        }
        if (row > 0)
        {
            // The value after index is taken as the player's rank.
            index++;
            MyRankIndexText.Format(LabelTool.Quality(args.GetInt32(index, 0).ToString(), (int)TextColorType.NGreen));
        }
        else
        {
            MyRankIndexText.text = TextManager.GetString("RankPanel_NoRank");
        }
        // Uses curValue from the last ShowSevenRankBox run to find the next tier above the
        // player's progress.
        TplSevenDay info = TemplateManager.GetTemplateData<SevenDayData>().GetNextRankInfo(curSelectDay, curValue);
        BetterRankAward.gameObject.SetActive(info != null);
        if (curSelectDay > UtilTools.GetServerStartDays())
        {
            // A day not yet reached shows the days remaining: day 5 with 3 start days shows 2.
            BetterRankAward.text = SystemEx.FormatEx(TextManager.GetString("RankPanel_NoStart"), curRankListName, curSelectDay - UtilTools.GetServerStartDays());
        }
        else if (info != null)
        {
            switch ((Type)info.Type)
            {
                case Type.Level:
                    UIHelp.ShowLimitLevel(BetterRankAward, info.Condition, false, info.ConditionDes);
                    break;
                case Type.Power:
                    UIHelp.ShowLimitPower(BetterRankAward, info.Condition, info.ConditionDes);
                    break;
                default:
                    BetterRankAward.text = SystemEx.FormatEx(info.ConditionDes, info.Condition);
                    break;
            }
        }
        else
        {
            // No higher tier left, so the top-award text is shown.
            BetterRankAward.text = SystemEx.FormatEx(TextManager.GetString("RankPanel_TopAward"), curRankListName);
        }
    }

    private void addHelpBtn(int day, string rankName)
    {
        // RecycleSevenDayItem hides this button again on the next list rebuild.
        HelpBtn.gameObject.SetActive(true);
        BindButton(HelpBtn, () =>
        {
            string info = TextHelp.ToUiString("SevenRankHelp");
            UIManager.CreatePanel<HelpPromotePanel>(true, new object[] { info });
        }, UIBase.ButtonAniType.none);
    }

    private void ShowSevenDayAward()
    {
        RecycleAwardItem();
        // The container width, truncated to int, is used as the bar length for placing chests.
        int containerWith = (int)sevenDayAwardContainer.GetComponent<RectTransform>().sizeDelta.x;
        switch (curType)
        {
            case SevenDayAwardPanel.SubPanelType.SevenDay:
                ShowSevenDayBox(containerWith);
                break;
            case SevenDayAwardPanel.SubPanelType.SevenRank:
                ShowSevenRankBox(containerWith);
                RedPointManage.UpdateRedPoint<SevenDayAwardPanel>();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Draws one chest per star-award template at its star position on the bar.
    /// </summary>
    private void ShowSevenDayBox(int with)
    {
        //显示7日活动宝箱
        int curStar = ObjectManager.mRole.SevenDayObjStarNum;
        int maxStar = TemplateManager.GetTemplateData<SevenDayAwardData>().GetMaxStars();
        TplSevenDayAward[] objAward = TemplateManager.GetTemplateData<SevenDayAwardData>().data;

        for (int i = 0; i < objAward.Length; i++)
        {
            // Claimed flags are bits of SevenDayObjStarAward: ID 3 tests mask 8, and any nonzero
            // result means claimed.
            int haveAward = (1 << objAward[i].ID) & ObjectManager.mRole.SevenDayObjStarAward;

            //产生宝箱
            GameObject box = Instantiate(sevenDayAwardItem);
            box.transform.AttachTo(sevenDayAwardContainer);
            box.SetActive(true);
            TplSevenDayAward info = objAward[i];
            Text degree = box.FindChild<Text>("degree");
            // x is Stars / maxStar * width: 60 of 120 stars on a 400-wide bar gives 200.
            box.GetComponent<RectTransform>().anchoredPosition = new Vector2((float)info.Stars / (float)maxStar * with, -13);
            degree.text = info.Stars.ToString();
            List<PackDataViewBaseItem> awards = AwardManager.ConvertToList(info.ItemList);
            Button haveButton = box.FindChild<Button>("icon");
            BindButton(haveButton, () =>
            {
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SEVEN_DAY_OBJ, 1, info.ID);
            },UIBase.ButtonAniType.shake);
            Button notHaveButton = box.FindChild<Button>("icon02");
            BindButton(notHaveButton, () =>
            {
                UIManager.CreatePanel<TaskAwardPanel>(true, new object[] { AwardManager.ConvertToList(info.ItemList), TaskAwardPanel.AwardType.activity, false });
            },UIBase.ButtonAniType.shake);
            GameObject box01 = box.FindChild("icon01");
            // A reached, unclaimed chest shows icon, which sends claim type 1. A reached, claimed
            // chest shows icon01. An unreached chest shows icon02, which only previews the
            // rewards.
            if (curStar >= info.Stars)
            {
                notHaveButton.gameObject.SetActive(false);
                haveButton.gameObject.SetActive(haveAward == 0);
                box01.SetActive(haveAward > 0);
            }
            else
            {
                notHaveButton.gameObject.SetActive(true);
                haveButton.gameObject.SetActive(false);
                box01.SetActive(false);
            }
            sevenDayList[info.ID] = box;
        }
    }

	/// <summary>
	/// Draws the rank-tier chests for curSelectDay and sets the counter and slider from the first
	/// tier's record. With no tiers it returns early, leaving curValue and the slider as they were.
	/// </summary>
	private void ShowSevenRankBox(int with)
	{
		List<TplSevenDay> total = TemplateManager.GetTemplateData<SevenDayData>().GetDayList(curSelectDay, true);
        if(total.Count == 0)
        {
            return;
        }
		//获取初始化宝箱进度条件
		SevenDayRecordItem recordItem = ObjectManager.mRole.sevenDayRecordData.GetRankRecordItem(total[0].ID);
		curValue = recordItem.curValue;
		totalStars.text = curValue.ToString();
		int minCondition = total[0].Condition;
		// Span between first and last condition; the slider and chest positions are relative to
		// the first condition.
		int maxCondition = total[total.Count - 1].Condition - minCondition;
        
		// Example: conditions 10, 30 and 50 with curValue 20 give (20 - 10) / 40 = 0.25, and the
		// chest for 30 sits at half the width.
		starSlider.value = (float)(curValue - minCondition) / (float)maxCondition;
        for (int i = 0; i < total.Count; i++)
        {
			TplSevenDay info = total[i];
			SevenDayRecordItem itemData = ObjectManager.mRole.sevenDayRecordData.GetRankRecordItem(info.ID);
			//获奖状态 0 未领取 1 可领取 2 已领取
			int state = itemData.state;

			//产生宝箱
			GameObject box = Instantiate(sevenDayAwardItem);
			box.transform.AttachTo(sevenDayAwardContainer);
			box.SetActive(true);
			Text degree = box.FindChild<Text>("degree");

			int nowTime = UtilTools.GetServerStartDays();
			box.GetComponent<RectTransform>().anchoredPosition = new Vector2((float)(info.Condition - minCondition) * with / maxCondition, -13);

			List<PackDataViewBaseItem> awards = info.GetAwards();
			switch ((Type)info.FuncType)
			{
				case Type.Level:
					UIHelp.ShowLimitLevel(degree, info.Condition);
					break;
				case Type.Power:
					UIHelp.ShowLimitPower(degree, info.Condition);
					break;
				default:
					degree.text = info.Condition.ToString();
					break;
			}

			Button haveButton = box.FindChild<Button>("icon");
			BindButton(haveButton, () =>
			{
				GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SEVEN_DAY_OBJ, 0, info.ID, info.Type);
			},UIBase.ButtonAniType.shake);
			Button notHaveButton = box.FindChild<Button>("icon02");
			BindButton(notHaveButton, () =>
			{
				UIManager.CreatePanel<TaskAwardPanel>(true, new object[] { awards, TaskAwardPanel.AwardType.activity, false });
			},UIBase.ButtonAniType.shake);
			GameObject box01 = box.FindChild("icon01");
			// A chest can be claimed only when progress has reached it and the day has already
			// started; until then it only previews its rewards.
			if (curValue >= info.Condition && curSelectDay <= UtilTools.GetServerStartDays())
			{
				notHaveButton.gameObject.SetActive(false);
				haveButton.gameObject.SetActive(state == 1);
				box01.SetActive(state == 2);
			}
			else
			{
				notHaveButton.gameObject.SetActive(true);
				haveButton.gameObject.SetActive(false);
				box01.SetActive(false);
			}
			sevenDayList[info.ID] = box;
        }
    }

    /// <summary>
    /// vars[0] is the day and vars[1] selects the mode. Rows of the role table with state 1 and an
    /// ID above 9999 are looked up in the SevenDay templates, and rows without a template are
    /// skipped. With true, any such row at or before the day counts; with false, only that exact
    /// day counts, and only once the server has reached it. A missing table gives false.
    /// </summary>
    public static bool CheckSevenRankRedpiont(params object[] vars)
    {
        int dayid = (int)vars[0];
        bool bEqual = (bool)vars[1];

        GameTable rankTable = ObjectManager.mRole.mDataObject.GetTable(seven_day_obj_award);
        if (rankTable == null)
        {
            return false;
        }
        for (int i = 0; i < rankTable.GetRowCount(); i++)
        {
            VarList row = rankTable.GetRow(i);
            int typeId = row.GetInt32((int)SevenDayRecordItem.SevenDayRecordIndex.ID);
            if (row.GetInt32((int)SevenDayRecordItem.SevenDayRecordIndex.State) == 1 && typeId > 9999)
            {
                TplSevenDay sevenDay = TemplateManager.GetTemplateData<SevenDayData>().Query(a => a.ID == typeId);
                if (sevenDay == null)
                {
                    continue;
                }
                if (bEqual)
                {
                    if (sevenDay.IndexDay <= dayid)
                    {
                        return true;
                    }
                }
                else
                {
                    if (sevenDay.IndexDay == dayid && dayid<= UtilTools.GetServerStartDays())
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }
    #region 数据结构和外部接口

    /// <summary>
    /// Values match the first argument sent with CLIENT_CUSTOMMSG_SEVEN_DAY_OBJ: 0 by task and
    /// rank-chest claims, 1 by star-chest claims.
    /// </summary>
    private enum C2SMsgDefine
    {
        C2S_SEVEN_DAY_OBJ_GET_OBJ_AWARD = 0,
        C2S_SEVEN_DAY_OBJ_GET_STAR_AWARD = 1,
    }

    #endregion
}
