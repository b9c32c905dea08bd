/*
 * Shows the current server day's daily-charge reward rows and daily gift rows, and lets the player
 * claim or buy them. Rows come from SevenDailyChargeData and SevenDailyGiftData filtered by
 * GetServerStartDays and are popped from prefab pools created in OnInit; their reward icons are
 * NormalItem objects from a shared pool. OnOpen first runs OnClear, then binds role properties and
 * the gift record event and builds both lists. OnHide runs OnClear again, which unbinds those
 * handlers and returns every row and icon to its pool. Charge button states follow role.dailyPay
 * and the bits of role.sevenDailyChargeFlag and are refreshed when either of them changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Galletro.CSV;
using Galletro.GameLogic;
using Galletro.Framework;
using Galletro.Template;
using Galletro.Client.Core;
using PureMVC.Patterns;
using Galletro.Client;

public class SevenDayChargePanel : SubPanelLogic
{
    /// <summary>
    /// Template objects under PoolPrefab, registered as pools in OnInit.
    /// </summary>
    GameObject chargeItem;
    GameObject giftItem;
    GameObject dailyItemGroup;
    GameObject dailyGiftGroup;

    /// <summary>
    /// NormalItem icons from both lists, all recycled in OnClear.
    /// </summary>
    List<NormalItem> normalItems;
    /// <summary>
    /// Charge rows in template order. OnDailyPropChangeCallBack treats index i as charge level i +
    /// 1.
    /// </summary>
    List<GameObject> dailyChargeItems;
    /// <summary>
    /// Gift rows. OnGiftCountChange looks a row up at index giftLv - 1.
    /// </summary>
    List<GameObject> dailyGiftItems;

    /// <summary>
    /// Set by SevenDayAwardPanel before Init and used to refresh that panel's red dots.
    /// </summary>
    public SevenDayAwardPanel sevenDayAwardPanel;
    SevenDailyChargeData sdcData;
    SevenDailyGiftData sdgData;
    private int curSelectDay = -1;

    protected override void OnInit()
    {
        base.OnInit();
        chargeItem = base.gameObject.FindChild("PoolPrefab/ChargeItem");
        giftItem = base.gameObject.FindChild("PoolPrefab/GiftItem");
        dailyItemGroup = base.gameObject.FindChild("Top/DailyCharge/DailyItemGroup");
        dailyGiftGroup = base.gameObject.FindChild("Bottom/DailyGift/DailyGiftGroup");
        sdcData = TemplateManager.GetTemplateData<SevenDailyChargeData>();
        sdgData = TemplateManager.GetTemplateData<SevenDailyGiftData>();

        // These keys must match the PopPrefab and PushPrefab calls below.
        PoolManagerUtils.CreatePrefabPool("ChargeItem", chargeItem, false);
        PoolManagerUtils.CreatePrefabPool("GiftItem", giftItem, false);
    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        // Clearing first removes any rows and handlers left over from an earlier open, so
        // reopening does not duplicate them.
        OnClear();

        //监听
        ObjectManager.mRole.BindProp("DailyPay", OnDailyPropChangeCallBack, false);
        // Both properties feed GetDailyBtnState, so a change to either one re-evaluates every
        // charge row.
        ObjectManager.mRole.BindProp("SevenDailyChargeFlag", OnDailyPropChangeCallBack, false);
        ObjectManager.mRole.sevenGiftRecordData.SevenGiftRecordChange.AppendCalls(OnGiftCountChange);

        //打开界面
        OpenDailyCharge();
        OpenDailyGift();
    }

    /// <summary>
    /// 打开日充界面
    /// </summary>
    void OpenDailyCharge()
    {
        // Only rows for the current server day are used. On a day with no template rows, the list
        // stays empty.
        int day = UtilTools.GetServerStartDays();

        //获取7日充值的数据
        SevenDailyChargeStruct[] chargeArr = sdcData.QueryAll(a => a.Day == day);

        // chargeCnt is the 1-based row position and is used as the level for the button state. The
        // click sends the row's own ChargeLevel. Example: three rows get states for levels 1, 2
        // and 3.
        int chargeCnt = 1;
        foreach (var charge in chargeArr)
        {
            GameObject go = PoolManagerUtils.PopPrefab("ChargeItem");
            // If a pop fails the row is skipped, but chargeCnt still advances, so positions stay
            // aligned with template order.
            if (go != null)
            {
                BtnType btnType = GetDailyBtnState(chargeCnt);
                Button btn = null;
                ChargeItemSetInfo(go, charge.Title, charge.Award, btnType, ref btn);

                if (btn != null)
                {
                    // Copied into a local so that each closure captures its own row's level.
                    int chargeLv = charge.ChargeLevel;
                    BindButton(btn, () =>
                    {
                        OnClickDailyChargeBtn(chargeLv);
                    });
                }

                go.transform.AttachTo(dailyItemGroup.transform);
                if (dailyChargeItems == null)
                {
                    dailyChargeItems = new List<GameObject>();
                }
                dailyChargeItems.Add(go);
            }

            ++chargeCnt;
        }
    }

    /// <summary>
    /// 打开日赠界面
    /// </summary>
    void OpenDailyGift()
    {
        int day = UtilTools.GetServerStartDays();

        //获取数据
        SevenDailyGiftStruct[] giftArr = sdgData.QueryAll(a => a.Day == day);

        foreach (var gift in giftArr)
        {
            GameObject go = PoolManagerUtils.PopPrefab("GiftItem");
            if (go != null)
            {
                Button btn = null;
                GiftItemSetInfo(go, gift, ref btn);

                if (btn != null)
                {
                    // Level and price are captured per row for the click handler.
                    int chargeLv = gift.ChargeLevel;
                    int price = gift.Price;
                    BindButton(btn, () =>
                    {
                        OnClickDailyGiftBtn(chargeLv, price);
                    });
                }

                go.transform.AttachTo(dailyGiftGroup.transform);
                if (dailyGiftItems == null)
                {
                    dailyGiftItems = new List<GameObject>();
                }
                dailyGiftItems.Add(go);
            }
        }
    }

    protected override void OnClose()
    {
        base.OnClose();
        Hide();
    }

    protected override void OnHide()
    {
        base.OnHide();

        isOpened = false;
        OnClear();
    }

    /// <summary>
    /// The three row states. SetBtnState shows exactly one matching child object for each.
    /// </summary>
    enum BtnType
    {
        UnComplete, //未完成
        Get,        //领取
        Completed   //已完成
    }

    /// <summary>
    /// Called from both OnOpen and OnHide. Each list is cleared after its objects go back to the
    /// pool, so a second call pushes nothing twice.
    /// </summary>
    private void OnClear()
    {
        //监听
        ObjectManager.mRole.UnBindProp("DailyPay", OnDailyPropChangeCallBack);
        ObjectManager.mRole.UnBindProp("SevenDailyChargeFlag", OnDailyPropChangeCallBack);
        ObjectManager.mRole.sevenGiftRecordData.SevenGiftRecordChange.RemoveCalls(OnGiftCountChange);

        //回收Item
        if (normalItems != null && normalItems.Count > 0)
        {
            for (int i = 0; i < normalItems.Count; i++)
            {
                if (normalItems[i] != null)
                {
                    // Icons go back to the shared NormalItem pool, not to the ChargeItem or
                    // GiftItem pools.
                    UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, normalItems[i].gameObject);
                }
            }
            normalItems.Clear();
        }

        if (dailyChargeItems != null)
        {
            foreach (var obj in dailyChargeItems)
            {
                PoolManagerUtils.PushPrefab("ChargeItem", obj);
            }
            dailyChargeItems.Clear();
        }

        if (dailyGiftItems != null)
        {
            foreach (var obj in dailyGiftItems)
            {
                PoolManagerUtils.PushPrefab("GiftItem", obj);
            }
            dailyGiftItems.Clear();
        }
    }

    void UpdateDailyGiftItem()
    {

    }

    void OnActivityList()
    {
        MessageHandler.OnLogicRequestWelfareState(1);
    }

    void ChargeItemSetInfo(GameObject go, string title, string awardId, BtnType btnType, ref Button btn)
    {
        go.SetActive(true);

        Text descText = go.FindChild<Text>("Desc");
        GameObject itemGrop = go.FindChild("root/Items/Group");
        // If either child is missing, the method returns with btn still null. No click is then
        // bound and the button state is left unset.
        if (descText == null || itemGrop == null)
            return;

        descText.text = TextManager.GetUIString(title);
        Dictionary<ItemInfo, int> dic = new Dictionary<ItemInfo, int>();
        // An award string that fails to parse also returns before SetBtnState and before the
        // button lookup.
        if (!UtilsProp.GetItemInfoByStr(awardId, ref dic))
            return;

        foreach (var kv in dic)
        {
            NormalItem normalItem = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
            NormalItem.NormalItemParam param = new NormalItem.NormalItemParam
            {
                itemInfo = kv.Key,
                num = kv.Value,
                showTip = true,
            };
            if (normalItem != null)
            {
                normalItem.Open(param);
                normalItem.transform.AttachTo(itemGrop.transform);

                if (normalItems == null)
                {
                    normalItems = new List<NormalItem>();
                }
                normalItems.Add(normalItem);
            }
        }

        //设置阶段及状态
        SetBtnState(go, btnType);

        Button getBtn = go.FindChild<Button>("root/Btns/GetBtn");
        if (getBtn != null)
        {
            btn = getBtn;
        }
    }

    void SetBtnState(GameObject go, BtnType btnType)
    {
        GameObject unCompleteBtn = go.FindChild("root/Btns/UnComplete");
        Button normalBtn = go.FindChild<Button>("root/Btns/GetBtn");
        GameObject completeBtn = go.FindChild("root/Btns/Completed");

        if (unCompleteBtn == null || normalBtn == null || completeBtn == null)
            return;

        switch (btnType)
        {
            case BtnType.UnComplete:
                unCompleteBtn.SetActive(true);
                normalBtn.gameObject.SetActive(false);
                completeBtn.SetActive(false);
                break;
            case BtnType.Get:
                unCompleteBtn.SetActive(false);
                normalBtn.gameObject.SetActive(true);
                completeBtn.SetActive(false);
                break;
            case BtnType.Completed:
                unCompleteBtn.SetActive(false);
                normalBtn.gameObject.SetActive(false);
                completeBtn.SetActive(true);
                break;
        }
    }

    void GiftItemSetInfo(GameObject go, SevenDailyGiftStruct award, ref Button btn)
    {
        go.SetActive(true);

        Text priceText = go.FindChild<Text>("root/Text/Price");
        GameObject itemGroup = go.FindChild("root/Items/Group");
        if (priceText == null || itemGroup == null)
            return;

        // The price is formatted into the localized template text.
        priceText.text = string.Format(TextManager.GetUIString("SevenDayCharge_gift_price"), award.Price);
        Dictionary<ItemInfo, int> dic = new Dictionary<ItemInfo, int>();
        if (!UtilsProp.GetItemInfoByStr(award.Award, ref dic))
            return;

        foreach (var kv in dic)
        {
            NormalItem normalItem = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
            NormalItem.NormalItemParam param = new NormalItem.NormalItemParam
            {
                itemInfo = kv.Key,
                num = kv.Value,
                showTip = true,
            };
            if (normalItem != null)
            {
                normalItem.Open(param);
                normalItem.transform.AttachTo(itemGroup.transform);

                if (normalItems == null)
                {
                    normalItems = new List<NormalItem>();
                }
                normalItems.Add(normalItem);
            }
        }

        //设置个数
        SetCountText(go, award);

        Button getBtn = go.FindChild<Button>("root/Btns/GetBtn");
        if (getBtn != null)
        {
            btn = getBtn;
        }
    }

    void SetCountText(GameObject go, SevenDailyGiftStruct award)
    {
        if (go == null)
        {
            return;
        }

        Text countText = go.FindChild<Text>("root/Text/Count");
        if (countText == null)
        {
            return;
        }

        // Shows the remaining count recorded for this level next to the template's Count.
        countText.text = string.Format(TextManager.GetUIString("SevenDayCharge_gift_count"),
            ObjectManager.mRole.sevenGiftRecordData.GetGiftCountByLv(award.ChargeLevel), award.Count);
    }

    void OnClickDailyChargeBtn(int chargeLv)
    {
        MessageHandler.OnLogicGetDailyCharge(chargeLv);
    }

    void OnClickDailyGiftBtn(int chargeLv, int price)
    {
        // A remaining count of zero or less stops here with a message; otherwise a confirm box
        // shows the price.
        if (ObjectManager.mRole.sevenGiftRecordData.GetGiftCountByLv(chargeLv) <= 0)
        {
            SystemText.ShowNoneSystemText(TextManager.GetSysString("EM_DAILY_CHARGE_LACK_TIMES"), true);
            return;
        }

        SystemPrompt.ShowMsgBox(TextManager.GetUIString("UI_Tips"), string.Format(TextManager.GetUIString("SevenDayCharge_buytips_desc"), price),
            PromptType.Style.CANCEL_OK,
            (data) =>
            {
                // The buy request is sent only if HaveEnoughMoney reports enough gold when OK is
                // pressed.
                if (ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_Gold, price))
                {
                    MessageHandler.OnLogicBuyGift(chargeLv);
                }
            });
    }

    /// <summary>
    /// Skips the rows while dailyChargeItems does not exist; row i is treated as
    /// level i + 1, as in OpenDailyCharge.
    /// </summary>
    void OnDailyPropChangeCallBack(IGameSceneObject sceneObj)
    {
        for (int i = 0; dailyChargeItems != null && i < dailyChargeItems.Count; i++)
        {
            BtnType btnType = GetDailyBtnState(i + 1);
            SetBtnState(dailyChargeItems[i], btnType);
        }

        RedPointHelp.UpdateRedPoint<SevenDayAwardPanel>(sevenDayAwardPanel);
    }

    BtnType GetDailyBtnState(int chargeLv)
    {
        //获取数据
        int day = UtilTools.GetServerStartDays();
        // Looks up the row for this day and level. A missing row gives UnComplete.
        SevenDailyChargeStruct charge = sdcData.Query(a => a.Day == day && a.ChargeLevel == chargeLv);
        if (charge == null)
        {
            return BtnType.UnComplete;
        }

        //判断玩家日成共计的充值是否达到
        if (ObjectManager.mRole.dailyPay >= charge.ChargeCount)
        {
            //判断玩家当前状态
            if ((ObjectManager.mRole.sevenDailyChargeFlag >> (chargeLv - 1) & 0x1) == 0)
            {
                // Reached when bit chargeLv - 1 of sevenDailyChargeFlag is clear. Example: with
                // flag 5 (binary 101) and enough daily pay, level 2 checks bit 1, which is 0, so
                // Get; level 3 checks bit 2, which is 1, so Completed.
                return BtnType.Get;
            }
            else
            {
                return BtnType.Completed;
            }
        }
        else
        {
            return BtnType.UnComplete;
        }
    }

    void OnGiftCountChange(params object[] vars)
    {
        // vars[0] is the changed record and vars[1] is its RecordMode. Only UPDATE refreshes a
        // row.
        if (vars.Length > 1)
        {
            SevenGiftRecordItem giftItem = (SevenGiftRecordItem)vars[0];
            RecordMode mode = (RecordMode)vars[1];
            if (mode == RecordMode.UPDATE)
            {
                // The row index is giftLv - 1, so this relies on gift rows being laid out in level
                // order. Example: giftLv 2 updates dailyGiftItems[1].
                if (dailyGiftItems != null && dailyGiftItems.Count > (giftItem.giftLv - 1))
                {
                    GameObject giftObj = dailyGiftItems[giftItem.giftLv - 1];
                    int day = UtilTools.GetServerStartDays();
                    SevenDailyGiftStruct gift = sdgData.Query(a => a.Day == day && a.ChargeLevel == giftItem.giftLv);
                    SetCountText(giftObj, gift);
                }
            }
        }
    }

    /// <summary>
    /// Static, so the award panel's red-point check can call it without an instance. It returns
    /// false below the configured open level.
    /// </summary>
    public static bool IsShowSevenDayChargeRedPoint(params object[] vars)
    {
        if (ObjectManager.mRole.mLevel < GameConfigManager.GetIntVal("SevenChargeOpenLevel"))
        {
            return false;
        }

        //获取数据列表
        SevenDailyChargeStruct[] arr = TemplateManager.GetTemplateData<SevenDailyChargeData>().QueryAll(a => a.Day == UtilTools.GetServerStartDays());
        if (arr == null)
        {
            return false;
        }

        for (int i = 0, imax = arr.Length; i < imax; i++)
        {
            if (ObjectManager.mRole.dailyPay >= arr[i].ChargeCount)
            {
                // Uses row position i as the flag bit, which matches GetDailyBtnState's bit
                // chargeLv - 1 when rows run in level order from 1. Example: if pay meets rows 0
                // and 1 and the flag is 1, row 1 has bit 1 clear, so the result is true.
                if (((ObjectManager.mRole.sevenDailyChargeFlag >> i) & 0x1) == 0)
                {
                    return true;
                }
            }
        }
        return false;
    }
}
