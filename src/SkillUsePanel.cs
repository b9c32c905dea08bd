/*
 * Shows the player's meridian level, experience progress and per-level attribute gains, and lists
 * meridian experience items with long-press use buttons. OnInit finds the UI children, subscribes
 * to the role's pack updates, item-use records and the MeridianLevel and MeridianExp properties,
 * then builds the item rows; OnClose removes those subscriptions and returns pooled objects. A
 * level change picks the template stored in data and redraws stars and attribute rows, and an
 * experience change reads data.NeedExp for the progress bar. Item rows are kept in itemDic by item
 * id so pack and use callbacks can update their counts.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Galletro.Types;
using static LogSystem;
using Galletro.CommonValueType;
using Galletro.Client.Core;

public class SkillUsePanel : PanelLogic
{
    private int meridianLevel;
    private int meridianExp;

    private Button closeUseBtn;
    private Button useHelpBtn;

    private Text internalForceLevel;
    private Slider progressSlider;
    private Text progressText;

    private GameObject medicinePrefab;
    private Transform medicinePrefabContainer;
    /// <summary>
    /// Maps item id to the count-showing NormalItem of each medicine row; filled in
    /// InitMecidineInfo and read by ItemChange and UseItemChange.
    /// </summary>
    private Dictionary<string, GameObject> itemDic;

    /// <summary>
    /// Template for the level being worked toward: the next level, or the current one once the
    /// level reaches the template count; its NeedExp is the progress bar's denominator.
    /// </summary>
    private TplMeridianLevel data;
    private Transform starContainer;
    private GameObject starPrefab;
    private List<GameObject> starList;

    /// <summary>
    /// Icon NormalItems created per medicine row, returned to the NormalItem pool on close.
    /// </summary>
    private List<GameObject> normalList;

    private GameObject Max;
    private GameObject notMax;

    private GameObject attrPrefab;
    private Transform attrContainer;

    /// <summary>
    /// Attribute rows cloned from attrPrefab; RecycleObj destroys them before each redraw.
    /// </summary>
    private List<GameObject> objList;
    public SkillUsePanel(string name)
        : base("SkillUsePanel") { }
    protected override void OnInit()
    {
        base.OnInit();
        objList = new List<GameObject>();
        normalList = new List<GameObject>();
        starList = new List<GameObject>();
        itemDic = new Dictionary<string, GameObject>();
        closeUseBtn = FindChild<Button>(gameObject, "awardBackBtn");
        internalForceLevel = FindChild<Text>(gameObject, "internalForceLevel");
        progressSlider = FindChild<Slider>(gameObject, "Slider");
        progressText = FindChild<Text>(gameObject, "progress");
        starContainer = FindChild<Transform>(gameObject, "activeStarContainer");
        starPrefab = FindChild(gameObject, "starPrefab");
        medicinePrefab = FindChild(gameObject, "medicinePrefab");
        medicinePrefabContainer = FindChild<Transform>(gameObject, "MedicineContainer");
        Max = FindChild(gameObject, "MaxMeridian");
        notMax = FindChild(gameObject, "NotMax");
        attrPrefab = FindChild(gameObject, "attrprefab");
        attrContainer = FindChild<Transform>(gameObject, "attrContainer");

        ObjectManager.mRole.AddPackDataUpdataCallBack(OnPackDataUpdataCallBack);
        ObjectManager.mRole.useMeridianItem.RegistCallback(UseMeridianCallBack);
        // MeridianExpChanged divides by data.NeedExp, and data is assigned only in
        // MeridianLevelChanged, so the level handler has to run before the first experience
        // update.
        BindPropManager.BindProp(ObjectManager.mRole, "MeridianLevel", MeridianLevelChanged, true);
        BindPropManager.BindProp(ObjectManager.mRole, "MeridianExp", MeridianExpChanged, true);

        //初始化药品Pool
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_MedicineItem, medicinePrefab);

        BindButton(closeUseBtn, () => { HideSelf(); }, UIBase.ButtonAniType.shake);
        InitMecidineInfo();
    }

    private void MeridianLevelChanged(IGameSceneObject sceneObj)
    {
        sceneObj.QueryPropInt("MeridianLevel", ref meridianLevel);
        // Max and notMax use complementary conditions, so exactly one of them is shown at any
        // level.
        notMax.SetActive(meridianLevel < GameConfigManager.GetIntVal("MeridianMaxLevel"));
        Max.SetActive(meridianLevel >= GameConfigManager.GetIntVal("MeridianMaxLevel"));
        // With 10 templates, level 3 selects template 4, while level 10 selects template 10
        // instead of asking for 11.
        if (meridianLevel < TemplateManager.GetTemplateData<MeridianLevelData>().GetAll().Length)
        {
            data = TemplateManager.GetTemplateData<MeridianLevelData>().GetTemplate(meridianLevel + 1);
        }
        else
        {
            data = TemplateManager.GetTemplateData<MeridianLevelData>().GetTemplate(meridianLevel);
        }
        ShowStarInfo(meridianLevel);
    }

    //显示星星和文字
    private void ShowStarInfo(int level)
    {
        // Every ten levels make one tier shown as text, and the remainder is drawn as stars: level
        // 23 shows tier 2 with three stars, and level 20 shows tier 2 with none.
        internalForceLevel.text = UtilTools.StringBuilder(UtilTools.ConvertNumToChar(level / 10), TextManager.GetUIString("SkillPanel_Level"));
        // Old stars are destroyed first so the count matches the new level instead of
        // accumulating.
        RecycleStar();
        if (level % 10 > 0)
        {
            for (int i = 0; i < level % 10; i++)
            {
                GameObject obj = CacheObjects.Instantiate(starPrefab, Vector3.zero, default(Quaternion)) as GameObject;
                obj.SetActive(true);
                obj.transform.AttachTo(starContainer);
                starList.Add(obj);
            }
        }
        ShowAttrLvUp(level);
    }

    private void ShowAttrLvUp(int level)
    { 
        // At level zero or below the prefab itself is shown and the method returns before any rows
        // are rebuilt; above zero it is hidden so only clones appear.
        if(level <= 0)
        {
            attrPrefab.SetActive(true);
            return;
        }else
        {
            attrPrefab.SetActive(false);
        }
        TplMeridianLevel mdata = TemplateManager.GetTemplateData<MeridianLevelData>().GetTemplate(level);
        if(mdata != null)
        { 
            int meridb = TemplateManager.GetTemplateData<MeridianLevelData>().GetTemplate(level).PropertyPak;
            // A pack id of zero or less returns before ShowBianStoneProp, leaving the current rows
            // as they are.
            if(meridb <= 0)
            {
               return ;
            }
            PropPackNew pack = PropManager.GetMeridianPack(meridb);
            ShowBianStoneProp(UtilsProp.GetPropList(pack), level);   
        }
    }

    private void ShowBianStoneProp(List<object> propList, int level)
    { 
        RecycleObj();
        GameObject obj;
        for (int i = 0; i < propList.Count; i++)
        {
            obj = CacheObjects.Instantiate(attrPrefab, Vector3.zero, default(Quaternion)) as GameObject;
            obj.SetActive(true);
            obj.transform.AttachTo(attrContainer);
            Text attrName = FindChild<Text>(obj, "attrName");
            BasePackInfo info = propList[i] as BasePackInfo;
            attrName.text = TextManager.GetUIString(info.ValueName);

            Text numText = FindChild<Text>(obj, "attrNum");
            numText.text = info.ValueNum.ToString();
            Text nextnum = FindChild<Text>(obj, "attrLv");
            // The next level's template decides whether a gain is shown; without one the attrLv
            // text is hidden.
            TplMeridianLevel data = TemplateManager.GetTemplateData<MeridianLevelData>().GetTemplate(level + 1);
            if(data == null)
            {
                nextnum.gameObject.SetActive(false);
                objList.Add(obj);
            }else
            { 
                nextnum.gameObject.SetActive(true);
                // The gain is the next-level value minus the current value: a current 50 and a
                // next-level 80 for the same name shows +30.
                nextnum.text = UtilTools.StringBuilder("+", (GetNextPropNum(level + 1, info.ValueName) - float.Parse(info.ValueNum)));
                // Rows are added to objList in both branches, so RecycleObj removes every row.
                objList.Add(obj);
            }
            
        }
    }
    private float GetNextPropNum(int level,string name)
    { 
        // Called only after the template for this level was found, because PropertyPak is read
        // from it directly.
        int meridb = TemplateManager.GetTemplateData<MeridianLevelData>().GetTemplate(level).PropertyPak;
        PropPackNew pack = PropManager.GetMeridianPack(meridb);
        // Linear search by ValueName; the first entry with a matching name wins, and 0 is returned
        // when the pack has no such entry.
        for (int i = 0; i < UtilsProp.GetPropList(pack).Count; i++)
        {
            BasePackInfo info = UtilsProp.GetPropList(pack)[i] as BasePackInfo;
            if(info.ValueName.Equals(name))
            { 
                return float.Parse(info.ValueNum);
            }
        }
        return 0;
    }
    private void RecycleObj()
    {
        for (int i = 0; i < objList.Count; i++)
        {
            DestroyUtils.GameDestory(objList[i]);
        }
        objList.Clear();
    }
    private void RecycleStar()
    {
        for (int i = 0; i < starList.Count; i++)
        {
            DestroyUtils.GameDestory(starList[i]);
        }
        starList.Clear();
    }


    private void MeridianExpChanged(IGameSceneObject sceneObj)
    {
        sceneObj.QueryPropInt("MeridianExp", ref meridianExp);
        // lv is the experience needed for the level in data, so 30 exp against a NeedExp of 120
        // shows 30/120 and a slider value of 0.25.
        int lv = data.NeedExp;
        progressText.text = UtilTools.StringBuilder(meridianExp,"/",lv);
        progressSlider.value = (float)meridianExp / (float)lv;
    }

    private void UseMeridianCallBack(RecordMode mode, string itemKey, MeridianUseItem ItemData)
    {
        // The record update only supplies the item id; the displayed count is re-read from the
        // package view.
        UseItemChange(ItemData.itemId);
    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        // Each subscription made in OnInit is removed here, so a closed panel no longer receives
        // pack, use-record or property callbacks.
        ObjectManager.mRole.RemovePackDataUpdataCallBack(OnPackDataUpdataCallBack);
        foreach (KeyValuePair<string, GameObject> info in itemDic)
        {
            // Both the count items in itemDic and the icon items in normalList go back to the
            // NormalItem pool.
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, info.Value);
        }
        itemDic.Clear();
        for (int i = 0; i < normalList.Count; i++)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, normalList[i]);
        }
        normalList.Clear();

        ObjectManager.mRole.useMeridianItem.UnRegistCallback(UseMeridianCallBack);
        // Medicine rows are released by destroying the whole pool that OnInit created.
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_MedicineItem);
        BindPropManager.UnBindProp(ObjectManager.mRole, "MeridianLevel", MeridianLevelChanged);
        BindPropManager.UnBindProp(ObjectManager.mRole, "MeridianExp", MeridianExpChanged);
    }

    private void InitMecidineInfo()
    {
        // One row is built per meridian experience item template, in template order.
        TplMeridianExpItem[] expArray = TemplateManager.GetTemplateData<MeridianExpItemData>().GetAll();
        for (int i = 0; i < expArray.Length; i++)
        {
            string itemId = expArray[i].ID;
            ItemInfo itemInfo = UtilsProp.GetItemInfo(itemId);
            GameObject itemObj = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_MedicineItem);
            itemObj.SetActive(true);
            itemObj.transform.AttachTo(medicinePrefabContainer);
            itemObj.transform.name = itemId;
            Transform itemContain = FindChild<Transform>(itemObj, "normalItemContainer");
            Transform equipment = FindChild<Transform>(itemObj, "NormalItem");
            // Each row gets two NormalItems: an icon under NormalItem with no count, and a count
            // item that is shown only while the player holds at least one.
            NormalItem normalItem = UIManager.CreateNormalItem(itemInfo);
            normalItem.transform.AttachTo(equipment);
            Text name = FindChild<Text>(itemObj, "name");
            name.text = TextManager.GetNameString(itemId);
            Text des = FindChild<Text>(itemObj, "des");
            des.text = TextManager.GetPropsString(itemId + "_desc");
            Text medicinetext = FindChild<Text>(itemObj,"UseMeridianNum");
            normalList.Add(normalItem.gameObject);
            medicinetext.gameObject.SetActive(false);
            int count = GetVipNumStringByItemID(itemId) - ObjectManager.mRole.useMeridianItem.GetUseNumById(itemId);
            
            int packCount = Instance.Get<PackageDataView>().GetPackItemCountByItemId(itemId);
            NormalItem chlid = UIManager.CreateNormalItem(itemInfo, packCount);
            chlid.transform.AttachTo(itemContain);
            chlid.gameObject.SetActive(packCount > 0);
            itemDic[itemId] = chlid.gameObject;
            Button addBtn = FindChild<Button>(itemObj, "addBtn");
            BindButton(addBtn, () => { UIManager.CreatePanel<ItemTipPanel>(true, new object[] { UtilsProp.GetItemInfo(itemInfo.strID), true }); }, UIBase.ButtonAniType.shake);
            LongButton useBtn = FindChild<LongButton>(itemObj, "useBtn");
            // itemId, itemInfo and chlid are declared inside the loop, so each closure captures
            // its own row's values; the long press is capped at the current pack count.
            useBtn.RegistGetMaxCount(() =>
            {
                useBtn.maxCount = Instance.Get<PackageDataView>().GetPackItemCountByItemId(itemId);
            });
            useBtn.RegistPreviewEvent((int finalCount) =>
            {
                // Previewing a count only changes the number shown on the count item; nothing is
                // sent until release.
                chlid.SetItemNumOrLv(finalCount);
            });
            useBtn.RegistReleaseEvent((int finalCount) =>
            {
                // Release is refused below the configured role level or at the configured maximum
                // meridian level, and does nothing if the player lacks finalCount of the item.
                if (ObjectManager.mRole.mLevel < GameConfigManager.GetIntVal("MeridianLevel"))
                {
                    SystemText.ShowNoneSystemText(TextManager.GetUIString("ItemUseLevel"));
                    return;
                }
                if (ObjectManager.mRole.meridianLevel >= GameConfigManager.GetIntVal("MeridianMaxLevel"))
                {
                    SystemText.ShowNoneSystemText(TextManager.GetUIString("MeridianLevelMax"));
                    return;
                }
                if (ObjectManager.mRole.HaveEnoughItem(itemId, finalCount))
                {
                    GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_MERIDIAN, 0, itemId, finalCount);
                }
            });
        }
    }
    /// <summary>
    /// 获取VIP可用最大药品数量
    /// </summary>
    private int GetVipNumStringByItemID(string id)
    {
        // Each of the three meridian item ids maps to its own VIP right key, looked up at the
        // role's VIP level; any other id gets a limit of 0.
        if (id.Equals("Item2090001"))
        {
            return TemplateManager.GetTemplateData<VipRightData>().GetVipMaxTimes("vip_meridian_item_num1", ObjectManager.mRole.VipLevel);
        }
        if (id.Equals("Item2090002"))
        {
            return TemplateManager.GetTemplateData<VipRightData>().GetVipMaxTimes("vip_meridian_item_num2", ObjectManager.mRole.VipLevel);
        }
        if (id.Equals("Item2090003"))
        {
            return TemplateManager.GetTemplateData<VipRightData>().GetVipMaxTimes("vip_meridian_item_num3", ObjectManager.mRole.VipLevel);
        }
        return 0;
    }

    private void UseItemChange(string id)
    {
        GameObject obj;
        // Ids with no row in itemDic are ignored.
        if (itemDic.TryGetValue(id, out obj))
        {
            int count = Instance.Get<PackageDataView>().GetPackItemCountByItemId(id);
            Text number = FindChild<Text>(obj.gameObject, "ItemCount");
            number.text = count.ToString();
        }
    }

    private void ItemChange(PackDataViewBaseItem info, bool remove)
    {
        // Only items whose id appears in the ItemLevel config entry are handled; all other pack
        // changes return early.
        if (!GameConfigManager.GetConfigDataById("ItemLevel").Contains(info.itemInfo.strID))
        {
            return;
        }
        GameObject obj;
        if (itemDic.TryGetValue(info.itemInfo.strID, out obj))
        {
            // Removal hides the count item without reading the package count.
            if (remove)
            {
                obj.SetActive(false);
                return;
            }
            int count = Instance.Get<PackageDataView>().GetPackItemCountByItemId(info.itemInfo.strID);
            // A count that drops to zero hides the item, and a positive count re-shows it with the
            // new number.
            if (count > 0)
            {
                if (!obj.activeInHierarchy)
                {
                    obj.SetActive(true);
                }
                Text number = FindChild<Text>(obj, "ItemCount");
                number.text = count.ToString();
            }
            else
            {
                obj.SetActive(false);
            }
        }
    }

    #region CallBack
    public void OnPackDataUpdataCallBack(UpdataType updataType, string obj_index, string name)
    {
        // CHANAGE and ADD are handled alike, REMOVE_BEFORE hides the row, and any other update
        // type is ignored.
        switch (updataType)
        {
            case UpdataType.CHANAGE: on_view_add(obj_index); break;
            case UpdataType.ADD: on_view_add(obj_index); break;
            case UpdataType.REMOVE_BEFORE: on_view_remove(obj_index); break;
        }
    }
    public void on_view_add(string index)
    {
        // The index arrives as a string, and int.Parse throws if it is not a whole number; an
        // index with no item returns without changes.
        PackDataViewBaseItem info = ObjectManager.mRole.GetItemByIndex(int.Parse(index));
        if (info == null)
            return;
        ItemChange(info, false);
    }

    public void on_view_remove(string index)
    {
        PackDataViewBaseItem info = ObjectManager.mRole.GetItemByIndex(int.Parse(index));
        if (info == null)
            return;
        ItemChange(info, true);
    }
}
#endregion
