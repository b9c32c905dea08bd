/*
 * VIP privilege panel: it shows the role's VIP level and payment progress toward the next level,
 * and pages through levels to list each level's privileges, its free gift and its discounted pack.
 * The role's VipLevel, BoughtVipItem and PickedVipItem properties are bound in OnInit; a level
 * change moves the shown page to that level, and the two masks hold one bit per level recording
 * whether the gift was claimed and the pack bought. ShowVipInfo redraws everything for
 * showVipLevel, returning pooled privilege rows and item icons before building new ones, and
 * OnClose recycles them, destroys the privilege pool and unbinds the properties.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Galletro.Client.Core;

public class VIPRightPanel : PanelLogic
{
    Text vipLevelText;
    Text pay;
    Text nextLevel;
    Slider progress;
    Text progressValue;
    Text vipRight;
    Transform rightItemContainer;
    GameObject rightItem;
    Button leftBtn;
    Button rightBtn;
    Text vipGetItem;
    Text vipBuyItem;
    Text vipGetItemMoney;
    Text vipBuyItemMoney;
    Transform vipGetItemContainer;
    Transform vipBuyItemContainer;
    Button vipGetItemBtn;
    Button vipBuyItemBtn;
    Button payBtn;
    Button closeBtn;

    int vipLevel;
    List<GameObject> vipRightItemList;
    List<GameObject> itemList;
    VipRuleData vipData;
    VIPItemData vipItemData;
    /// <summary>
    /// Bit n set means the level n gift was claimed, tested with PickedVipItem &amp; (1 &lt;&lt;
    /// n); BoughtVipItem is read the same way for purchased packs.
    /// </summary>
    Int64 PickedVipItem;
    Int64 BoughtVipItem;

    GameObject haveGetBtn;
    GameObject haveBuyBtn;

    /// <summary>
    /// Level whose page is displayed, separate from vipLevel, the role's real level; the page
    /// buttons move it and a VipLevel change resets it.
    /// </summary>
    int showVipLevel;
    GameObject maxLevel;

    Text discount;
    Text origionalPrice;

    public VIPRightPanel(string name) : base("VIPRightPanel") { ;}

    protected override void OnInit()
    {
        base.OnInit();
        showVipLevel = 1;
        itemList = new List<GameObject>();

        vipItemData = TemplateManager.GetTemplateData<VIPItemData> ();
        vipData = TemplateManager.GetTemplateData<VipRuleData>();
        vipRightItemList = new List<GameObject>();

        discount = FindChild<Text>(gameObject, "Discount");
        origionalPrice = FindChild<Text>(gameObject, "vipBuyItemMoney");
        maxLevel = FindChild(gameObject, "MaxLevel");
        haveBuyBtn = FindChild(gameObject, "HaveBuyBtn");
        haveGetBtn = FindChild(gameObject, "HaveGetBtn");

        vipLevelText = GetText("CurrentVipLevel");

        pay = GetText("PayDesc");
        nextLevel = GetText("NextVipLevel");
        progress = FindChild<Slider>(gameObject, "Slider");
        progressValue = GetText("progressValue");
        vipRight = GetText("vipRight");
        rightItemContainer = FindChild<Transform>(gameObject, "rightItemContainer");
        rightItem = FindChild(gameObject, "VipPrivileges");

        // leftBtn goes back a page (showVipLevel-- below) and rightBtn forward; ShowVipRight hides
        // whichever one points past the end of the range.
        leftBtn = GetButton("RightSlip");
        rightBtn = GetButton("LeftSlip");

        vipGetItem = GetText("vipGetItem");
        vipBuyItem = GetText("vipBuyItem");
        vipGetItemMoney = GetText("vipGetItemMoney");
        vipBuyItemMoney = GetText("vipBuyItemMoneyNow");

        vipBuyItemContainer = FindChild<Transform>(gameObject, "vipBuyItemContainer");
        vipGetItemContainer = FindChild<Transform>(gameObject, "vipGetItemContainer");

        vipGetItemBtn = GetButton("GetBtn");
        vipBuyItemBtn = GetButton("BuyBtn");
        payBtn = GetButton("gotBtn");
        closeBtn = GetButton("CloseBtn");

        // Privilege rows are pooled from the VipPrivileges template; the pool is destroyed again
        // in OnClose.
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_VIPRightItem, rightItem, false);
        //绑定数据
        //vip等级
        BindPropManager.BindProp(ObjectManager.mRole, "VipLevel", VipLevelChanged, true);
        //已购买，已领取
        BindPropManager.BindProp(ObjectManager.mRole, "BoughtVipItem", BoughtVipItemChanged, true);
        BindPropManager.BindProp(ObjectManager.mRole, "PickedVipItem", PickedVipItemChanged, true);

        BindButton(payBtn, () =>
        {
            UIManager.CreatePanel<PayPanel>();
            HideSelf(true);
        });
        //下一页
        BindButton(rightBtn, () =>
        {
            showVipLevel++;
            ShowVipInfo();
        });
        //上一页
        BindButton(leftBtn, () =>
        {
            showVipLevel--;
            ShowVipInfo();
        });

        //领取
        BindButton(vipGetItemBtn, () =>
        {
            // Both shop requests carry the displayed page level, not the role's level: the claim
            // button sends 5, the buy button 1.
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SHOP, new object[]{5, showVipLevel});
        });
        //购买
        BindButton(vipBuyItemBtn, () =>
        {
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SHOP, new object[] {1, showVipLevel });
        });

        BindButton(closeBtn, () =>
        {
            HideSelf();
        });
    }

    void PickedVipItemChanged(IGameSceneObject sceneObj)
    {
        sceneObj.QueryPropInt64("PickedVipItem", ref PickedVipItem);
        // Refreshes only the displayed page: e.g. with showVipLevel 3 a mask of 8 (bit 3) shows
        // the claimed marker instead of the claim button.
        Int64 value = PickedVipItem & (1 << showVipLevel);
        vipGetItemBtn.gameObject.SetActive(value == 0);
        haveGetBtn.SetActive(value != 0);
    }
    void BoughtVipItemChanged(IGameSceneObject sceneObj)
    {
        sceneObj.QueryPropInt64("BoughtVipItem", ref BoughtVipItem);
        Int64 value = BoughtVipItem & (1 << showVipLevel);
        vipBuyItemBtn.gameObject.SetActive(value == 0);
        haveBuyBtn.SetActive(value != 0);
    }

    void VipLevelChanged(IGameSceneObject sceneObj)
    {
        sceneObj.QueryPropInt("VipLevel", ref vipLevel);
        // The page jumps to the role's level on every level change; OnOpen then lifts a level 0
        // page to 1.
        showVipLevel = vipLevel;
    }

    protected override void OnOpen(params object[] showParams)
    {
        base.OnOpen(showParams);
        // Pages start at 1, so a role at VIP 0 opens on the VIP 1 page.
        if(showVipLevel < 1)
        {
            showVipLevel = 1;
        }
        ShowVipInfo();
    }

    void ShowVipInfo()
    {
        vipLevelText.text = vipLevel.ToString();
        //若是最大等级
        if (vipLevel >= vipData.GetAll().Length - 1)
        {
            this.pay.gameObject.SetActive(false);
            this.nextLevel.gameObject.SetActive(false);
            maxLevel.SetActive(true);
            progress.value = 1;
            progressValue.text = UtilTools.StringBuilder((vipData.GetTemplate(vipLevel)).UnlockPay, "/", (vipData.GetTemplate(vipLevel)).UnlockPay);
        }
        else
        {
            this.pay.gameObject.SetActive(true);
            this.nextLevel.gameObject.SetActive(true);
            maxLevel.SetActive(false);
            int nowPay = ObjectManager.mRole.TotalPay;
            int nextPay = (vipData.GetTemplate(vipLevel + 1)).UnlockPay;
            // Progress is measured toward the next level's UnlockPay: e.g. TotalPay 300 and a next
            // UnlockPay of 500 give 200 still to pay, a bar at 0.6 and the text 300/500.
            int leastPay = nextPay - nowPay;
            pay.text = string.Format(TextManager.GetUIString("VIPPanel_StatusDesc"), leastPay);
            nextLevel.text = (vipLevel + 1).ToString();
            progress.value = (float)nowPay / (float)nextPay;
            progressValue.text = UtilTools.StringBuilder(nowPay, "/", nextPay);
        }
        // Everything from here depends on showVipLevel, while the header above always reflects the
        // role's own level.
        vipRight.text = string.Format(TextManager.GetUIString("VIPPanel_Right"), UtilTools.StringBuilder("VIP", showVipLevel));
        //vip特权
        ShowVipRight();
        //vip礼包
        ShowVipGetItems();
    }

    void ShowVipRight()
    {
        RecycleVIPRightItems();
        // VipDesc is a comma-separated list; each entry is either a UI string key alone or
        // key:number, where the number must parse as a float or float.Parse throws.
        string[] rights = (vipData.GetTemplate(showVipLevel)).VipDesc.Split(new char[] { ',' });
        for (int i = 0; i < rights.Length; i++)
        {
            GameObject vipRight = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_VIPRightItem);
            vipRight.SetActive(true);
            vipRight.transform.AttachTo(rightItemContainer);
            Text rightText = vipRight.FindChild<Text>("VipRightDesc");
            vipRightItemList.Add(vipRight);
            // Exactly one colon selects the formatted form, e.g. an entry K:1.5 shows the K text
            // with 1.5 filled in; entries with no colon or more than one are used whole as a key.
            if (rights[i].Split(new char[] { ':' }).Length == 2)
            {
                string txtKey = rights[i].Split(new char[] { ':' })[0];
                float change = float.Parse(rights[i].Split(new char[] { ':' })[1]);
                rightText.text = string.Format(TextManager.GetUIString(txtKey), change);
            }
            else
            {
                string str = rights[i];
                rightText.text = TextManager.GetUIString(str);
            }
        }
        //按钮刷新
        if(showVipLevel <= 1)
        {
            leftBtn.gameObject.SetActive(false);
            rightBtn.gameObject.SetActive(true);
        }
        else if(showVipLevel > 1 && showVipLevel < vipData.GetAll().Length - 1)
        {
            leftBtn.gameObject.SetActive(true);
            rightBtn.gameObject.SetActive(true);
        }
        else if (showVipLevel >= vipData.GetAll().Length - 1)
        {
            leftBtn.gameObject.SetActive(true);
            rightBtn.gameObject.SetActive(false);
        }
    }

    void RecycleVIPRightItems()
    {
        // Returns every privilege row from the last redraw to its pool, so repeated page changes
        // reuse rows instead of piling them up.
        for(int i = 0; i < vipRightItemList.Count; i++)
        {
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_VIPRightItem, vipRightItemList[i]);
        }
        vipRightItemList.Clear();
    }

    void ShowVipGetItems()
    {
        RecycleNormalItem();
        ///已经领取
        Int64 getvalue = PickedVipItem & (1 << showVipLevel);
        haveGetBtn.SetActive(getvalue != 0);
        vipGetItemBtn.gameObject.SetActive(getvalue == 0);
        ///已购买
        Int64 buyvalue = BoughtVipItem & (1 << showVipLevel);
        haveBuyBtn.SetActive(buyvalue != 0);
        vipBuyItemBtn.gameObject.SetActive(buyvalue == 0);
        //领取物品
        vipGetItem.text = string.Format(TextManager.GetUIString("VIPPanel_GetItem"), UtilTools.StringBuilder("VIP", showVipLevel));
        vipGetItemMoney.text = vipData.GetTemplate(showVipLevel).VipGetItemMoney.ToString();
        //购买物品
        vipBuyItem.text = string.Format(TextManager.GetUIString("VIPPanel_BuyItem"), UtilTools.StringBuilder("VIP", showVipLevel));
        vipBuyItemMoney.text = (vipItemData.GetTemplate(showVipLevel)).Price.ToString();
        origionalPrice.text = (vipItemData.GetTemplate(showVipLevel)).OriginalPrice.ToString();
        // The discount is the price ratio rounded to two decimals times ten, e.g. Price 60 and
        // OriginalPrice 200 give 0.3 and the number 3 in the VipRight_Discount text.
        discount.text = string.Format(TextManager.GetUIString("VipRight_Discount"), (Math.Round((float)vipItemData.GetTemplate(showVipLevel).Price / vipItemData.GetTemplate(showVipLevel).OriginalPrice, 2) * 10));
        //领取物品
        System.Collections.Generic.List<PackDataViewBaseItem> vipGetItemList = AwardManager.ConvertToList(vipData.GetTemplate(showVipLevel).Award);
        for (int i = 0; i < vipGetItemList.Count; i++)
        {
            NormalItem item = UIManager.CreateNormalItem(vipGetItemList[i].itemInfo, 0, null, 0, string.Empty, true);
            item.gameObject.SetActive(true);
            item.transform.AttachTo(vipGetItemContainer);
            // Gift and pack icons share itemList, so one RecycleNormalItem call clears both
            // containers before the next page is drawn.
            itemList.Add(item.gameObject);
        }
        //购买物品
        System.Collections.Generic.List<PackDataViewBaseItem> vipBuyItemList = AwardManager.ConvertToList((vipItemData.GetTemplate(showVipLevel)).Award);
        for (int i = 0; i < vipBuyItemList.Count; i++)
        {
            NormalItem item = UIManager.CreateNormalItem(vipBuyItemList[i].itemInfo, 0, null, 0, string.Empty, true);
            item.gameObject.SetActive(true);
            item.transform.AttachTo(vipBuyItemContainer);
            itemList.Add(item.gameObject);
        }
    }
    void RecycleNormalItem()
    {
        for (int i = 0; i < itemList.Count; i++)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, itemList[i]);
        }
        itemList.Clear();
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        RecycleVIPRightItems();
        RecycleNormalItem();
        // The privilege pool made in OnInit is destroyed after its rows were pushed back above.
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_VIPRightItem);
        //移除
        BindPropManager.UnBindProp(ObjectManager.mRole, "VipLevel", VipLevelChanged);
        BindPropManager.UnBindProp(ObjectManager.mRole, "BoughtVipItem", BoughtVipItemChanged);
        BindPropManager.UnBindProp(ObjectManager.mRole, "PickedVipItem", PickedVipItemChanged);
        
    }
}
