/*
 * Shows the limited-time gift offers for the current server day with a countdown, and lets the
 * player buy each one with gold. Opening binds the role's PlayerGlobalFlag property, and each
 * change reads the flag and rebuilds the list. An offer is marked buyable when its bit is set, and
 * buyable offers are placed first. Each offer is a pooled panel filled with prices, a gift icon
 * and award icons. The panels are kept by template in giftPrefabList and the icons in normalList,
 * so both can be recycled on rebuild or close. RefreshItemState marks one offer bought without a
 * rebuild, and a named timer hides the panel when the remaining seconds run out.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine;
using Galletro.Client.Core;

/// <summary>
/// 限时礼包界面
/// </summary> 
public class TimeLimitGiftPanel : PanelLogic
{
    private Button closeBtn;//关闭当前窗口的按钮；
    private List<GameObject> normalList;//用来创造物品框
    private TplLimitGift data;
    private GameObject giftPrefab;
    private Transform giftPrefabContainer;
    /// <summary>
    /// Maps each shown template to its panel so RefreshItemState can find it; templates must be
    /// unique, since Dictionary.Add throws on a repeated key.
    /// </summary>
    private Dictionary<TplLimitGift, GameObject> giftPrefabList;
    private Text timeDown;

    /// <summary>
    /// Offset of the first gift's bit in PlayerGlobalFlag: gift i in the day's list reads bit i +
    /// 3.
    /// </summary>
    private const int GIFT_INDEX_OF_PLAYER_GLBAL_FLAG = 3;
    private long PlayerGlobalFlag;

    public TimeLimitGiftPanel(string name)
        : base("TimeLimitGiftPanel") { }
    protected override void OnInit()
    {
        giftPrefabList = new Dictionary<TplLimitGift, GameObject>();
        normalList = new List<GameObject>();
        base.OnInit();

        closeBtn = gameObject.FindChild<Button>("CloseBtn");
        giftPrefab = gameObject.FindChild("AllPanel");
        giftPrefabContainer = gameObject.FindChild<Transform>("Content");
        timeDown = gameObject.FindChild<Text>("ActivityTime");
        // The template object becomes the pool source for gift panels; OnClose destroys the pool.
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_TimeLimitGiftItem, giftPrefab, false);
    }

    protected override void OnOpen(params object[] showParams)
    {
        base.OnOpen(showParams);

        BindButton(closeBtn, HideSelf, ButtonAniType.shake);

        // Gift panels are drawn only from this callback; OnOpen creates none directly.
        BindPropManager.BindProp(ObjectManager.mRole, "PlayerGlobalFlag", PlayerGlobalFlagCallBack);

        timeDown.text = string.Format(TextManager.GetUIString("TimeLimitGiftPanel_TimeRemaining"), UtilTools.ChangeSecsToTime(ObjectManager.mRole.mPlayerMainPanel.limitGiftSurplusTime));
        // The callback gets the remaining count; at zero or below it hides the panel but still
        // writes the label.
        TimerManager.AddTimerCount("LimitGiftPanelTimeDown", ObjectManager.mRole.mPlayerMainPanel.limitGiftSurplusTime, (int count, object[] args) =>
        {
            if (count <= 0)
            {
                HideSelf();
            }
            timeDown.text = string.Format(TextManager.GetUIString("TimeLimitGiftPanel_TimeRemaining"), UtilTools.ChangeSecsToTime(count));
        }
            );
    }
    /// <summary>
    /// 限时礼包的标志发生变化
    /// </summary>
    /// <param name="sceneObj"></param>
    private void PlayerGlobalFlagCallBack(IGameSceneObject sceneObj)
    {
        sceneObj.QueryPropInt64("PlayerGlobalFlag", ref PlayerGlobalFlag);
        ShowGiftList();
    }

    /// <summary>
    /// 显示限时礼包列表
    /// </summary>
    private void ShowGiftList()
    {
        int day = ServerCustom.day;

        RecycleGiftPrefab();

        //筛选出当前可以购买的限时礼包
        List<TplLimitGift> allList = TemplateManager.GetTemplateData<LimitGiftData>().GetLimitGiftList(day);
        List<TplLimitGift> list = ListPool<TplLimitGift>.Get();
        for (int i = 0; i < allList.Count; i++)
        {
            TplLimitGift tpl = allList[i];
            // Null entries are skipped but i still advances, so each later gift keeps the bit of
            // its position in the full list.
            if (tpl == null) continue;

            int bitNum = i + GIFT_INDEX_OF_PLAYER_GLBAL_FLAG;
            // Example: flag 40 is binary 101000, so bits 3 and 5 are set and gifts 0 and 2 are
            // buyable, while gift 1 (bit 4) is not.
            tpl._CanBuy = (((PlayerGlobalFlag >> bitNum) & 1) == 1);
            list.Add(tpl);
        }
        // 按钮可点击的排在前面（包括没有购买的）
        list.Sort((x, y) =>
        {
            int x_val = x._CanBuy ? 1 : 0;
            int y_val = y._CanBuy ? 1 : 0;

            // Returning 1 puts x after y, so an x that cannot be bought goes behind a buyable y;
            // List.Sort is unstable, so equal entries may change order.
            if (x_val < y_val)
                return 1;
            else if (x_val == y_val)
                return 0;
            else
                return -1;
        }
        );
        for (int i = 0; i < list.Count; i++)
        {
            ShowGiftItem(list[i]);
        }

        // Only the temporary list goes back to ListPool; the templates stay referenced as keys in
        // giftPrefabList.
        ListPool<TplLimitGift>.Recycle(list);
    }

    /// <summary>
    /// 生成一个限时礼包
    /// </summary>
    /// <param name="data"></param>
    private void ShowGiftItem(TplLimitGift data)
    {
        if (data == null) return;

        // The panel comes from the pool created in OnInit and goes back in RecycleGiftPrefab.
        GameObject go = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_TimeLimitGiftItem);
        go.SetActive(true);
        go.transform.AttachTo(giftPrefabContainer);

        Text giftTitle = go.FindChild<Text>("TitleText");
        giftTitle.text = string.Format(TextManager.GetUIString("TimeLimitGiftPanel_Title"), data.Discount);

        Text giftDiscount = go.FindChild<Text>("discount");
        giftDiscount.text = string.Format(TextManager.GetUIString("PayShoppingPanel_Discount"), data.Discount);

        Text oldPriceText = go.FindChild<Text>("OldPrice");
        oldPriceText.text = data.Price.ToString();

        Text costText = go.FindChild<Text>("Cost");
        costText.text = data.RealPrice.ToString();

        Transform sencondPrefabContainer = go.FindChild<Transform>("GiftItemIcon");
        NormalItem normalItem = UIManager.CreateNormalItem(UtilsProp.GetItemInfo(data.GiftId), 0, null, 0, string.Empty);
        normalItem.gameObject.SetActive(true);
        normalItem.transform.AttachTo(sencondPrefabContainer);
        // The gift icon and award icons go into normalList so RecycleNormalItem can return them to
        // the NormalItem pool.
        normalList.Add(normalItem.gameObject);

        Transform itemPrefabContainer = go.FindChild<Transform>("Content");
        List<PackDataViewBaseItem> list = AwardManager.ActivityToAward(data.Items);
        for (int i = 0; i < list.Count; ++i)
        {
            NormalItem tempItem = UIManager.CreateNormalItem(list[i].itemInfo, list[i].StackNumber);
            tempItem.gameObject.SetActive(true);
            tempItem.transform.AttachTo(itemPrefabContainer);
            normalList.Add(tempItem.gameObject);
        }
        Button btnGo = go.FindChild<Button>("BuyGiftBtn");
        BindButton(btnGo, () =>
        {
            SystemPrompt.ShowMsgBox(string.Empty, TextManager.GetUIString("TimeLimitPurchaseTip"),
                PromptType.Style.CANCEL_OK, (args) =>
                {
                    // Gold is checked against RealPrice; both the callback given to
                    // HaveEnoughMoney and the true branch send 1 with the template's Day and
                    // Index.
                    if (ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_Gold, (int)data.RealPrice, true, () => { GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_LIMIT_GIFT, 1, data.Day, data.Index); }))
                        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_LIMIT_GIFT, 1, data.Day, data.Index);
                }
                ,
                null, null, null);
        }, ButtonAniType.shake);

        UnityEngine.Debug.Log("player global flag is " + PlayerGlobalFlag);

        //是否可领取赠品
        GameObject obj = go.FindChild("HaveBuyGiftBtn");
        // An offer that cannot be bought shows the bought marker instead of the buy button, and
        // its label gets 1, 1 instead of 0, 1.
        obj.SetActive(!data._CanBuy);
        btnGo.gameObject.SetActive(data._CanBuy);

        Text giftCountLeft = go.FindChild<Text>("BuyLimitedDesc");
        if (data._CanBuy)
            giftCountLeft.text = string.Format(TextManager.GetUIString("TimeLimitGiftPanel_BuyLimitedDesc"), 0, 1);
        else
            giftCountLeft.text = string.Format(TextManager.GetUIString("TimeLimitGiftPanel_BuyLimitedDesc"), 1, 1);

        giftPrefabList.Add(data, go);
    }

    /// <summary>
    /// 刷新限时礼包
    /// </summary>
    /// <param name="day">第几天</param>
    /// <param name="index">第几个限时礼包</param>
    public void RefreshItemState(int day, int index)
    {
        // A matching panel is switched to the same bought state ShowGiftItem uses when _CanBuy is
        // false; with no match every panel stays as it is.
        TplLimitGift tpl = TemplateManager.GetTemplateData<LimitGiftData>().GetLimitData(day, index);
        foreach (var item in giftPrefabList)
        {
            if (item.Key == tpl)
            {
                Button btnGo = item.Value.FindChild<Button>("BuyGiftBtn");
                GameObject obj = item.Value.FindChild("HaveBuyGiftBtn");
                obj.SetActive(true);
                btnGo.gameObject.SetActive(false);

                Text giftGount = item.Value.FindChild<Text>("BuyLimitedDesc");
                giftGount.text = string.Format(TextManager.GetUIString("TimeLimitGiftPanel_BuyLimitedDesc"), 1, 1);
            }
        }
    }

    /// <summary>
    /// 清除显示
    /// </summary>
    private void RecycleGiftPrefab()
    {
        // Icons are returned before the panels that hold them.
        RecycleNormalItem();
        foreach (var item in giftPrefabList)
        {
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_TimeLimitGiftItem, item.Value);
        }
        giftPrefabList.Clear();
    }

    public void RefreshLimitAmount(int count)
    {
        // Hides the panel once the given count reaches the template's Amount.
        if (count >= data.Amount)
        {
            HideSelf();
        }
    }


    /// <summary>
    /// 清除所有的objList内的物体
    /// </summary>
    private void RecycleNormalItem()
    {
        int count = normalList.Count;
        // Walks backward; the list is cleared only after every icon has been returned.
        for (int i = count - 1; i >= 0; i--)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, normalList[i]);
        }
        normalList.Clear();
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        RecycleNormalItem();
        // Stops the countdown and unbinds the flag so neither callback fires after close; the gift
        // pool is destroyed last.
        TimerManager.Destroy("LimitGiftPanelTimeDown");
        BindPropManager.UnBindProp(ObjectManager.mRole, "PlayerGlobalFlag", PlayerGlobalFlagCallBack);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_TimeLimitGiftItem);
    }
}
