/*
 * Runs the mount feeding panel. OnInit finds the widgets, builds one row per feeding config entry
 * from a prefab pool, registers for pack changes and draws the current mount's step, stars, feed
 * progress and stats. Each row's long-press use button sends a raise request for the held count,
 * and the owner calls UpdateFeedsInfo to redraw progress and stats and ShowCritEffect to play a
 * crit effect. Pack updates only touch the per-item count objects kept in itemDic. OnClose undoes
 * OnInit: it unregisters the callback, recycles the item widgets and destroys the crit effects and
 * the row pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Games.RedPoint;
using UnityEngine;
using UnityEngine.UI;
using RedPoint;

public class MountUpgradePanel : PanelLogic
{
    /// <summary>
    /// Filled only as a side effect of GetVipNumStringByItemID.
    /// </summary>
    private int vipFeedNum1;
    private int vipFeedNum2;
    private int vipFeedNum3;
    private MountDataViewObjectItem remoteMount;

    private Button closeUseBtn;
    private Button useHelpBtn;
    private Text internalForceLevel;
    private Slider progressSlider;
    private Text progressText;
    private Transform starContainer;
    private GameObject starPrefab;
    /// <summary>
    /// The count-0 NormalItem of every row, kept only so OnClose can recycle it.
    /// </summary>
    private List<GameObject> normalList;


    private GameObject feedItemPrefab;
    private Transform feedsContainer;
    /// <summary>
    /// Keyed by item id, holding the NormalItem that shows the pack count for that row; the pack
    /// callback, the red point refresh and OnClose all work through it.
    /// </summary>
    private Dictionary<string, GameObject> itemDic;
    private Slider feedSlider;
    private Text feedVal;
    private Text txtProp_Step;
    private GameObject starsObj;
    private GameObject upgradeMaxTip;

    private GameObject PropRoot;
    private Text txtProp_HP;
    private Text txtProp_DEF;
    private Text txtProp_Toug;
    private Text txtProp_Miss;
    private Text txtProp_HP1;
    private Text txtProp_DEF1;
    private Text txtProp_Toug1;
    private Text txtProp_Miss1;

    /// <summary>
    /// Hold the last spawned crit effect of each kind so OnClose can destroy it.
    /// </summary>
    private GameObject euiCrit01;
    private GameObject euiCrit02;
    ItemInfo currentUseItem;
    /// <summary>
    /// Ten slots, matching StarB0 to StarB9 in the layout, so a star count above ten shows only
    /// ten.
    /// </summary>
    private Image[] stars = new Image[10];
    private Image[] greyStars = new Image[10];
    MountRedPointTipper tipper = Instance.Get<RedPointTiperManager>().GetRedPointTipper(RedPointTiperManager.RedPointTippperKind.MountRedPointTipper) as MountRedPointTipper;

    public MountUpgradePanel() : base("MountUpgradePanel")
    {
        
    }

    /// <summary>
    /// A value of 2 plays EUI_Crit01 and 3 plays EUI_Crit02 on the feed slider; any other value
    /// plays nothing. Only the newest effect of each kind is kept in its field.
    /// </summary>
    public void ShowCritEffect(float value)
    {
        if (value == 2)
        {
            UtilTools.InstantiateUIEffect(feedSlider.transform, "EUI_Crit01", Vector3.one, Vector3.zero, UIFlag,
                go =>
                {
                    if (go != null)
                    {
                        euiCrit01 = go;
                    }
                });
        }
        else if (value == 3)
        {
            UtilTools.InstantiateUIEffect(feedSlider.transform, "EUI_Crit02", Vector3.one, Vector3.zero, UIFlag, go =>
            {
                if (go != null)
                {
                    euiCrit02 = go;
                }
            });
        }
    }

    protected override void OnInit()
    {
        base.OnInit();

        // May be null if no mount is active. RefreshFeedsInfo tries again, and ShowPropPanelProp
        // skips the stats while it is null.
        remoteMount = Instance.Get<MountDataView>().GetActiveRemoteMount();
        itemDic = new Dictionary<string, GameObject>();
        normalList = new List<GameObject>();

        closeUseBtn = FindChild<Button>(transform.gameObject, "awardBackBtn");
        internalForceLevel = FindChild<Text>(transform.gameObject, "internalForceLevel");
        progressSlider = FindChild<Slider>(transform.gameObject, "Slider");
        progressText = FindChild<Text>(transform.gameObject, "progress");
        starContainer = FindChild<Transform>(transform.gameObject, "activeStarContainer");
        starPrefab = FindChild(transform.gameObject, "starPrefab");
        feedItemPrefab = FindChild(transform.gameObject, "FeedItemPrefab");
        feedsContainer = FindChild<Transform>(transform.gameObject, "FeedsContainer");
        feedSlider = FindChild<Slider>(transform.gameObject, "FeedSlider");
        feedVal = FindChild<Text>(transform.gameObject, "FeedValue");
        starsObj = FindChild(transform.gameObject, "Stars");
        upgradeMaxTip = FindChild(transform.gameObject, "UpgradeTip");
        txtProp_Step = FindChild<Text>(transform.gameObject, "Text_Step");

        for (int i = 0; i < stars.Length; i++)
        {
            // The lit star sits inside its grey slot, so a slot hidden by NeedStar hides its star
            // too.
            stars[i] = FindChild<Image>(starsObj, "StarB" + i + "/star" + i);
            greyStars[i] =  FindChild<Image>(starsObj, "StarB" + i);
        }

        PropRoot = FindChild(transform.gameObject, "attrPart");
        txtProp_HP = FindChild<Text>(PropRoot, "Props/prop/1/Text_1");
        txtProp_HP1 = FindChild<Text>(PropRoot, "Props/prop/1/Text_3");
        txtProp_DEF = FindChild<Text>(PropRoot, "Props/prop/2/Text_1");
        txtProp_DEF1 = FindChild<Text>(PropRoot, "Props/prop/2/Text_3");
        txtProp_Toug = FindChild<Text>(PropRoot, "Props/prop/3/Text_1");
        txtProp_Toug1 = FindChild<Text>(PropRoot, "Props/prop/3/Text_3");
        txtProp_Miss = FindChild<Text>(PropRoot, "Props/prop/4/Text_1");
        txtProp_Miss1 = FindChild<Text>(PropRoot, "Props/prop/4/Text_3");
        // The row pool must exist before InitFeedsInfo pops rows from it.
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_MedicineItem, feedItemPrefab);

        BindButton(closeUseBtn, HideSelf);
        // Registered once per OnInit and removed in OnClose, so the two must stay paired.
        ObjectManager.mRole.AddPackDataUpdataCallBack(OnPackDataUpdataCallBack);
        InitFeedsInfo();

        RefreshFeedsInfo();
        ShowPropPanelProp();
    }

    void InitFeedsInfo()
    {
        // One row per config entry, named by item id, in config order.
        MountFeedingConfig[] data = TemplateManager.GetTemplateData<MountFeedingConfigData>().GetAll();
        for (int i = 0; i < data.Length; ++i)
        {
            string id = data[i].itemId;
            ItemInfo info = UtilsProp.GetItemInfo(id);
            GameObject itemGo = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_MedicineItem);
            itemGo.SetActive(true);
            itemGo.transform.AttachTo(feedsContainer);
            itemGo.name = id;
            Transform normalItemContainer = FindChild<Transform>(itemGo, "normalItemContainer");
            Transform itemContainer = FindChild<Transform>(itemGo, "NormalItem");
            // Count 0 here; this copy goes under NormalItem, while the copy made below with the
            // pack count goes under normalItemContainer.
            NormalItem normalItem = UIManager.CreateNormalItem(info, 0);
            normalItem.transform.AttachTo(itemContainer);
            Text itemName = FindChild<Text>(itemGo, "name");
            itemName.text = TextManager.GetNameString(id);
            Text itemDes = FindChild<Text>(itemGo, "des");
            itemDes.text = TextManager.GetPropsString(id + "_desc");
            Text useNum = FindChild<Text>(itemGo, "UseMeridianNum");
            normalList.Add(normalItem.gameObject);
            useNum.gameObject.SetActive(false);
            int count = Instance.Get<PackageDataView>().GetPackItemCountByItemId(id);
            NormalItem userdNormalItem = UIManager.CreateNormalItem(info, count);
            userdNormalItem.transform.AttachTo(normalItemContainer);
            userdNormalItem.gameObject.SetActive(count > 0);
            // Red point only when the role can feed that quality and holds at least one.
            userdNormalItem.redPoint.gameObject.SetActive(ObjectManager.mRole.CanFeed(info.iColorLevel) && count > 0);
            itemDic[id] = userdNormalItem.gameObject;
            Button addBtn = FindChild<Button>(itemGo, "addBtn");
            BindButton(addBtn, () =>
            {
                UIManager.CreatePanel<ItemTipPanel>(true, new object[] {UtilsProp.GetItemInfo(info.strID), true});
            });
            LongButton useBtn = FindChild<LongButton>(itemGo, "useBtn");
            // The cap is reread from the pack at each press, so it follows items gained or used
            // while the panel is open.
            useBtn.RegistGetMaxCount(()=> { useBtn.maxCount = Instance.Get<PackageDataView>().GetPackItemCountByItemId(id);   });
            useBtn.RegistPreviewEvent((finalCount) =>
            {
                // Preview only changes the shown number; nothing is sent until release.
                userdNormalItem.SetItemNumOrLv(finalCount);
                });
            useBtn.RegistReleaseEvent(finalCount =>
            {
                // Release sends only if the role still holds finalCount of the item, e.g. holding
                // 3 and releasing at 5 sends nothing.
                if (ObjectManager.mRole.HaveEnoughItem(id, finalCount))
                {
                    OnFeedBtnClick(info.iColorLevel, finalCount);
                    currentUseItem = info;
                }
            });
        }
    }

    /// <summary>
    /// Sends nothing while there is no mount, and shows a failure tip instead once stepLevel has
    /// reached MountMaxStep.
    /// </summary>
    private void OnFeedBtnClick(int level, int count)
    {
        if (remoteMount != null)
        {
            if (remoteMount.stepLevel >= GameConfigManager.GetIntVal("MountMaxStep"))
            {
                SystemText.ShowMsgTips(TextManager.GetUIString("MountPanel_GetMaxStep"), PromptType.Style.FAILED);
                return;
            }
            MessageHandler.OnMountRaise(level, count);
        }
    }

    public void OnPackDataUpdataCallBack(UpdataType updataType, string obj_index, string name)
    {
        // CHANAGE and ADD redraw the row's count, REMOVE_BEFORE hides it, and other kinds are
        // ignored.
        switch (updataType)
        {
            case UpdataType.CHANAGE:
                on_view_add(obj_index);
                break;
            case UpdataType.ADD:
                on_view_add(obj_index);
                break;
            case UpdataType.REMOVE_BEFORE:
                on_view_remove(obj_index);
                break;
            default:
                break;
        }
    }

    public void on_view_add(string index)
    {
        // int.Parse throws on a non-numeric index; an index with no item leaves the rows as they
        // are.
        PackDataViewBaseItem viewBase = ObjectManager.mRole.GetItemByIndex(int.Parse(index));
        if (viewBase == null)
        {
            return;
        }
        ItemChange(viewBase, false);
    }

    public void on_view_remove(string index)
    {
        PackDataViewBaseItem viewBase = ObjectManager.mRole.GetItemByIndex(int.Parse(index));
        if (viewBase == null)
        {
            return;
        }

        ItemChange(viewBase, true);
    }

    void ItemChange(PackDataViewBaseItem info, bool remove)
    {
        // Only ids in the comma separated MountUpgradeItem config value are handled; Split does
        // not trim, so each id must match exactly, e.g. "A, B" yields " B".
        string[] items = GameConfigManager.GetConfigDataById("MountUpgradeItem").Split(',');
        if (!items.Contains(info.itemInfo.strID))
        {
            return;
        }

        GameObject go;
        // Items with no row in itemDic are ignored even if listed in the config.
        if (itemDic.TryGetValue(info.itemInfo.strID,out go))
        {
            GameObject red = FindChild(go, "RedPoint");
            if (remove)
            {
                go.SetActive(false);
                return;
            }
            Text countText = FindChild<Text>(go, "ItemCount");
            countText.gameObject.SetActive(true);
            int count = Instance.Get<PackageDataView>().GetPackItemCountByItemId(info.itemInfo.strID);
            // A count of 0 leaves the object as it was, so it is only hidden through the remove
            // path.
            if (count > 0)
            {
                go.SetActive(true);
                countText.text = count.ToString();
            }
        }
    }

    /// <summary>
    /// Maps each of the three listed item ids to its VIP feed limit key at the role's VIP level and
    /// caches the result in the matching field; any other id gives 0.
    /// </summary>
    private int GetVipNumStringByItemID(string id)
    {
        if (id.Equals("Item3110001"))
        {
            vipFeedNum1 = TemplateManager.GetTemplateData<VipRightData>().GetVipMaxTimes("vip_mount_feed_num1",
                ObjectManager.mRole.VipLevel);
            return vipFeedNum1;
        }
        if (id.Equals("Item3110002"))
        {
            vipFeedNum2 = TemplateManager.GetTemplateData<VipRightData>().GetVipMaxTimes("vip_mount_feed_num2",
                ObjectManager.mRole.VipLevel);
            return vipFeedNum2;
        }
        if (id.Equals("Item3110003"))
        {
            vipFeedNum3 = TemplateManager.GetTemplateData<VipRightData>().GetVipMaxTimes("vip_mount_feed_num3",
                ObjectManager.mRole.VipLevel);
            return vipFeedNum3;
        }
        return 0;
    }

    void RefreshFeedsInfo()
    {
        if (remoteMount == null)
        {
            remoteMount = Instance.Get<MountDataView>().GetActiveRemoteMount();
        }
        if (remoteMount != null)
        {
            // At the max step the slider and stars are hidden and the max tip is shown; nothing
            // here shows them again, and the progress and stars below are still updated.
            if (remoteMount.stepLevel >= GameConfigManager.GetIntVal("MountMaxStep"))
            {
                feedSlider.gameObject.SetActive(false);
                starsObj.SetActive(false);
                upgradeMaxTip.SetActive(true);
            }

            // Guards the division; e.g. mFeedVal 30 and upgradeFeeding 120 give a slider value of
            // 0.25 and the text "30/120".
            if (remoteMount.upgradeFeeding > 0)
            {
                float currentValue = ObjectManager.mRole.mFeedVal;
                float maxValue = remoteMount.upgradeFeeding;
                feedSlider.value = currentValue / maxValue;
                feedVal.text = currentValue + "/" + maxValue;
            }

            MountStepConfigTpl config = TemplateManager.GetTemplateData<MountStepConfigData>().GetMountStepConfig(remoteMount.stepLevel);
            var maxLevel = config.NeedStar;
            // NeedStar of the current step decides how many grey slots show, e.g. 5 shows slots 0
            // to 4.
            for (int i = 0; i < greyStars.Length; ++i)
            {
                if (i < maxLevel)
                {
                    greyStars[i].gameObject.SetActive(true);
                }
                else
                {
                    greyStars[i].gameObject.SetActive(false);
                }
            }

            // Lights rideStar stars from the left, e.g. 3 lights stars 0 to 2; a negative value
            // leaves them as they were.
            if (remoteMount.rideStar >= 0)
            {
                for (int i = 0; i < stars.Length; ++i)
                {
                    if (i < remoteMount.rideStar)
                    {
                        stars[i].gameObject.SetActive(true);
                    }
                    else
                    {
                        stars[i].gameObject.SetActive(false);
                    }
                }
            }
            // The step text comes from the UI string keyed MountPanel_ plus the step number.
            txtProp_Step.text = TextManager.GetUIString("MountPanel_" + remoteMount.stepLevel);
        }
    }

    private void ShowPropPanelProp()
    {
        if (remoteMount == null)
        {
            return;
        }
        PropPackNew nextStarPack = new PropPackNew();
        // nextStarPack is the stats at one more star and pack the current stats. Their difference is the
        // preview shown in the _1 texts.
        ObjectManager.mRole.GetMountPropPack(remoteMount.mountId, remoteMount.rideStar + 1, remoteMount.stepLevel, ref nextStarPack);
        PropPackNew pack = new PropPackNew();
        ObjectManager.mRole.GetMountPropPack(remoteMount.mountId, remoteMount.rideStar, remoteMount.stepLevel, ref pack);
        PropPackNew skinPack = new PropPackNew();
        // With no skin returned the method logs and stops before writing any stat text, so the
        // texts keep their earlier values.
        var skin = ObjectManager.mRole.GetNoActiveSkin();
        if (skin != null)
        {
            ObjectManager.mRole.GetMountSkinPropPack(skin.id, ref skinPack);
        }
        else
        {
            LogSystem.Log("没有激活的皮肤,首次激活界面可忽略");
            return;
        }
        if (pack != null && skinPack != null)
        {
            // Both packs get the same skin stats added, so the skin adds to the shown totals but
            // cancels out of the one-star difference.
            pack = pack.CombinePack(skinPack);
        }

        if (nextStarPack != null && skinPack != null)
        {
            nextStarPack = nextStarPack.CombinePack(skinPack);
        }

        if (pack != null)
        {
            txtProp_HP.text = pack.AttackAdd.ToString();
            txtProp_DEF.text = pack.DefendAdd.ToString();
            txtProp_Toug.text = pack.HitAdd.ToString();
            txtProp_Miss.text = pack.MissAdd.ToString();
        }

        if (nextStarPack != null)
        {
            txtProp_HP1.text = GetPropString(nextStarPack.AttackAdd - pack.AttackAdd);
            txtProp_DEF1.text = GetPropString(nextStarPack.DefendAdd - pack.DefendAdd);
            txtProp_Toug1.text = GetPropString(nextStarPack.HitAdd - pack.HitAdd);
            txtProp_Miss1.text = GetPropString(nextStarPack.MissAdd - pack.MissAdd);
        }
    }

    /// <summary>
    /// Formats a stat difference as rich text: green with a plus for gains, red with a minus and
    /// the absolute value for losses, grey for zero, e.g. 12 gives +12 and -3 gives -3.
    /// </summary>
    private string GetPropString(float value)
    {
        string val = string.Empty;
        if (value > 0)
        {
            val = string.Format("<color=#258838FF>{0}</color>",  UtilTools.StringBuilder("+", value));
        }
        else if (value < 0)
        {
            val = string.Format("<color=#CE504D>{0}</color>", UtilTools.StringBuilder("-", -value));
        }
        else
        {
            val = string.Format("<color=#BCBDBD>{0}</color>", value);
        }
        return val;
    }

    /// <summary>
    /// Public entry that redraws progress, stars, step and stats in the same order OnInit uses.
    /// </summary>
    public void UpdateFeedsInfo()
    {
        RefreshFeedsInfo();
        ShowPropPanelProp();
    }

    /// <summary>
    /// Recomputes each row's RedPoint child from the role's item count and CanFeed for the item's
    /// quality; rows without such a child are skipped.
    /// </summary>
    public void RefreshRedPointTipper(bool propRed)
    {
        foreach (var item in itemDic)
        {
            GameObject red = FindChild(item.Value, "RedPoint");
            int count = ObjectManager.mRole.GetItemCountByItemId(item.Key);
            ItemInfo info = UtilsProp.GetItemInfo(item.Key);
            if (count > 0 && ObjectManager.mRole.CanFeed(info.iColorLevel))
            {
                if (red != null)
                {
                    red.SetActive(true);
                }
            }
            else
            {
                if (red != null)
                {
                    red.SetActive(false);
                }
            }
        }
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);

        // Each step undoes OnInit: the callback goes first, then both sets of NormalItems return
        // to the shared item pool and the collections are cleared so the next OnInit starts empty.
        ObjectManager.mRole.RemovePackDataUpdataCallBack(OnPackDataUpdataCallBack);
        foreach (var item in itemDic)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, item.Value);
        }
        itemDic.Clear();
        for (int i = 0; i < normalList.Count; i++)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, normalList[i]);
        }
        normalList.Clear();
        if (euiCrit02 != null)
        {
            DestroyUtils.GameDestory(euiCrit02);
        }
        if (euiCrit01 != null)
        {
            DestroyUtils.GameDestory(euiCrit01);
        }
        // The row pool is destroyed last, after the item widgets inside the rows have been
        // recycled.
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_MedicineItem);
    }
}
