/*
 * Shows the unlock requirements for one mark skin, which are a prerequisite skin, a mark level and
 * an item cost, together with the attributes the skin grants, and acts on the unlock button.
 * OnOpen takes the skin template from the first argument, draws the conditions and spawns one text
 * row per granted attribute. It also subscribes to package updates, so the conditions are redrawn
 * when the bag changes; OnClose destroys the rows and unsubscribes. ShowUnlockCondition rebuilds
 * the item slot and binds the button anew each time it runs, using the result of that run.
 */
using static LogSystem;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class MarkUnlockPanel : PanelLogic
{
    /// <summary>
    /// The name argument is not used; the base always receives "MarkUnlockPanel".
    /// </summary>
    public MarkUnlockPanel(string name) : base("MarkUnlockPanel")
    {
    }
    
    Text preCondition;
    Text markLvCondition;
    Text itemCondition;

    Button unlockBtn;

    string curSelectSkinID;

    List<TplMarkApperance> markList;


    Transform normalItemPoint;

    Text condition01;
    Text condition02;
    Text condition03;
    NormalItem pointItem;
    //当前皮肤数据
    TplMarkApperance data;

    Button closeBtn;

    Transform newPrefabContainer;
    GameObject attPrefab;
    /// <summary>
    /// Rows spawned by ShowMixProp, destroyed by RecycleAttrList.
    /// </summary>
    List<GameObject> attrList;
    protected override void OnInit()
    {

        attrList = new List<GameObject>();

        base.OnInit();
        preCondition = base.gameObject.FindChild<Text>("preCondition");
        markLvCondition = base.gameObject.FindChild<Text>("markLvCondition");
        itemCondition = base.gameObject.FindChild<Text>("itemCondition");
        unlockBtn = base.gameObject.FindChild<Button>("unlockBtn");
        condition01 = base.gameObject.FindChild<Text>("condition01");
        condition02 = base.gameObject.FindChild<Text>("condition02");
        condition03 = base.gameObject.FindChild<Text>("condition03");
        normalItemPoint = base.gameObject.FindChild<Transform>("normalPoint");
        closeBtn = base.gameObject.FindChild<Button>("closeBtn");
        attPrefab = base.gameObject.FindChild("attPrefab");
        newPrefabContainer = base.gameObject.FindChild<Transform>("newPrefabContainer");
        BindButton(closeBtn, HideSelf, UIBase.ButtonAniType.shake);
    }


    protected override void OnOpen(params object[] showParams)
    {
        base.OnOpen(showParams);
        // showParams must hold a TplMarkApperance first, since the calls below dereference data.
        data = showParams[0] as TplMarkApperance;
        
        ShowUnlockCondition(data);
        PropPackNew fashionPropPack = PropManager.GetFashionPropPack(data.PropPackage);
        // This local list holds the pack entries, which ShowMixProp casts to BasePackInfo; it is
        // separate from the attrList field of spawned rows.
        List<object> attrList = UtilsProp.GetPropPack(fashionPropPack);
        ShowMixProp(attrList, newPrefabContainer);
        // Paired with the Remove in OnClose; each package update redraws the conditions for the
        // same skin.
        ObjectManager.mRole.packDataUpdataCallBack.Add(PackageCallBack);
    }

    void PackageCallBack(UpdataType updataType, string obj_index, string name)
    {
        ShowUnlockCondition(data);
    }

    protected override void OnClose(bool pushSelf)
    {
        // Rows are destroyed on close, so the next open starts with an empty container.
        RecycleAttrList();
        base.OnClose(pushSelf);
        ObjectManager.mRole.packDataUpdataCallBack.Remove(PackageCallBack);
    }

    void ShowMixProp(List<object> propList, Transform container)
    {
        for (int i = 0; i < propList.Count; i++)
        {
            // Each row is a copy of the template attPrefab, set active, parented to the container
            // and labelled "name:+value".
            GameObject attprefab = CacheObjects.Instantiate(attPrefab) as GameObject;
            attprefab.SetActive(true);
            attprefab.transform.AttachTo(container);
            Text text = attprefab.GetComponent<Text>();
            BasePackInfo item = propList[i] as BasePackInfo;
            text.text = UtilTools.StringBuilder(TextManager.GetUIString(item.ValueName), ":+", item.ValueNum);
            attrList.Add(attprefab);
        }
    }

    void RecycleAttrList()
    {
        for (int i = 0; i < attrList.Count; i++)
        {
            UnityEngine.Object.Destroy(attrList[i]);
        }
        attrList.Clear();
    }

    void ShowUnlockCondition(TplMarkApperance data)
    {
        // A row appears only when its condition is configured: a non-empty skin ID, a non-zero
        // level or a non-empty item cost.
        preCondition.gameObject.SetActive(!string.IsNullOrEmpty(data.NeedSkinID));
        markLvCondition.gameObject.SetActive(data.NeedMarkLv != 0);
        itemCondition.gameObject.SetActive(!string.IsNullOrEmpty(data.ItemCost));
        //0:可消耗   1:前置皮肤不足无法解锁   2:等级不足无法解锁   3：道具不足无法解锁
        int type = 0;
        // Each failed check overwrites type, so the last failing one decides the button's action:
        // a missing skin together with too few items gives 3.
        if (!string.IsNullOrEmpty(data.NeedSkinID))
        {
            // The prerequisite counts as met when the skin ID is a key in the role's appearance
            // records; the counter then reads 1/1 in green, and otherwise 0/1 in red.
            if (ObjectManager.mRole.markAppearanceRecordData.GetAllData().ContainsKey(data.NeedSkinID))
            {
                condition01.text = UtilTools.StringBuilder(LabelTool.GreenString("1"), "/", 1);
                preCondition.text = string.Format(TextManager.GetUIString("UnLockMarkSkin_01"), TextManager.GetUIString(data.NeedSkinID));
            }
            else
            {
                condition01.text = UtilTools.StringBuilder(LabelTool.RedString("0"), "/", 1);
                type = 1;
                preCondition.text = string.Format(TextManager.GetUIString("UnLockMarkSkin_01"), TextManager.GetUIString(data.NeedSkinID));
            }
        }
        if (data.NeedMarkLv != 0)
        {
            // For example, level 3 against a need of 5 shows "3/5" in red and sets type 2.
            if (ObjectManager.mRole.markLevel >= data.NeedMarkLv)
            {
                condition02.text = UtilTools.StringBuilder(LabelTool.GreenString(ObjectManager.mRole.markLevel.ToString()), "/", data.NeedMarkLv);
                markLvCondition.text = string.Format(TextManager.GetUIString("UnLockMarkSkin_02"), UtilTools.ConvertNumToChar(data.NeedMarkLv)); ;
            }
            else
            {
                condition02.text = UtilTools.StringBuilder(LabelTool.RedString(ObjectManager.mRole.markLevel.ToString()), "/", data.NeedMarkLv);
                type = 2;
                markLvCondition.text = string.Format(TextManager.GetUIString("UnLockMarkSkin_02"), UtilTools.ConvertNumToChar(data.NeedMarkLv));
            }
        }
        // The item slot from the previous run goes back to the pool first, so repeated redraws
        // from package updates leave a single slot.
        if (pointItem != null)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, pointItem.gameObject);
            pointItem = null;
        }
        if (!string.IsNullOrEmpty(data.ItemCost))
        {
            // ItemCost has the form "itemID:count", and the count must parse as an int; haveNum is
            // the required amount and curNum the amount held.
            string itemID = data.ItemCost.Split(':')[0];
            int haveNum = int.Parse(data.ItemCost.Split(':')[1]);
            int curNum = Instance.Get<PackageDataView>().GetPackItemCountByItemId(itemID);
            NormalItem.NormalItemParam param = new NormalItem.NormalItemParam();
            param.bEnough = haveNum <= curNum;
            param.itemInfo = UtilsProp.GetItemInfo(itemID, 0);
            param.showLink = true;
            NormalItem item = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
            item.Open(param);
            item.gameObject.SetActive(true);
            item.transform.AttachTo(normalItemPoint);
            pointItem = item;
            if (haveNum <= curNum)
            {
                condition03.text = UtilTools.StringBuilder(LabelTool.GreenString(curNum.ToString()), "/", haveNum);
            }
            else
            {
                condition03.text = UtilTools.StringBuilder(LabelTool.RedString(curNum.ToString()), "/", haveNum);
                type = 3;
            }
        }
        // The lambda captures the type and data of this run.
        BindButton(unlockBtn, () =>
        {
            if (type == 0)
            {
                // With all conditions met, sends the marker custom message with subcommand 8, the
                // mark ID and the skin ID.
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_MARKER, 8, data.MarkID, data.SkinID);
            }
            else if (type == 1)
            {
                SystemText.ShowNoneSystemText(TextManager.GetUIString("MarkerPanel_UnLockCondition01"));
            }
            else if (type == 2)
            {
                SystemText.ShowNoneSystemText(TextManager.GetUIString("MarkerPanel_UnLockCondition02"));
            }
            else if (type == 3)
            {
                ObjectManager.mRole.HaveEnoughItem(data.ItemCost.Split(':')[0], int.Parse(data.ItemCost.Split(':')[1]));
            }
            // The panel closes after every press, whether or not the unlock was sent.
            HideSelf();
        }, UIBase.ButtonAniType.shake);
    }
}
