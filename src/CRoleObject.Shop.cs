/*
 * Handles the role's shop, mall, commerce, payment and welfare server messages, and answers local
 * questions about the role's secret zones, card states, passive skills, meridians and skills. Each
 * OnMsg handler reads fields from a VarList, starting at the given index and advancing it once per
 * field in the order the server wrote them. The handlers update caches on the role such as
 * mShopGoods, payGoodInfoDic, commerceInfos and payShopTotalList. They then refresh whichever
 * panel is open or fire a registered callback. The skill and meridian lookups read currentData,
 * which InitLoadMainRoleCallBack must fill first.
 */
using UnityEngine;
using System.Collections.Generic;
using Galletro.Client;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;
using Logic;

public partial class CRoleObject : CGameObject
{
    /// <summary>
    /// Groups the secret-item templates by the scene mode of the scene each one points at. A
    /// template whose scene has no client template keeps the Normal mode and is ignored. Every
    /// SceneID must parse as an int, because int.Parse throws otherwise. m_dailyZones is rebuilt
    /// from empty on each call, but m_secretCloneChapters is only added to.
    /// </summary>
    private void InitLocalSecretData()
    {
        SecretItemTpl[] secretItems = TemplateManager.GetTemplateData<SecretItemData>().data;
        m_dailyZones.Clear();
        for (int i = 0; i < secretItems.Length; i++)
        {
            SecretItemTpl tpl = secretItems[i];
            SceneMode sceneType = SceneMode.Normal;
            if (TemplateManager.GetTemplateData<SceneClientData>().HasTemplate(int.Parse(tpl.SceneID)))
            {
                sceneType = GameSceneManager.GetSceneType(TemplateManager.GetTemplateData<SceneClientData>().GetTemplate(int.Parse(tpl.SceneID)).script);
            }

            // The first ScreenSecret or GuardSecret template seen for a chapter records that
            // chapter and goes no further. A later template for the same chapter falls through,
            // but its mode matches none of the daily modes below, so it is dropped.
            if (!m_secretCloneChapters.Contains(tpl.MixedCloneChapter))
            {
                if (sceneType == SceneMode.ScreenSecret || sceneType == SceneMode.GuardSecret)
                {
                    m_secretCloneChapters.Add(tpl.MixedCloneChapter);
                    continue;
                }
            }

            if (sceneType == SceneMode.AwardSecret ||
               sceneType == SceneMode.MoneySecret ||
               sceneType == SceneMode.ItemSecret ||
               sceneType == SceneMode.Swordsman ||
               sceneType == SceneMode.Meridian)
            {
                // Daily-zone templates are kept in template order under their scene mode. For
                // example, two MoneySecret items give one list of two entries.
                if (!m_dailyZones.ContainsKey(sceneType))
                    m_dailyZones.Add(sceneType, new List<SecretItemTpl>() { tpl });
                else
                    m_dailyZones[sceneType].Add(tpl);
            }
        }
    }

    private void InitLocalSecretPassDate()
    {
        SecretPassTpl[] passArray = TemplateManager.GetTemplateData<SecretPassData>().data;
        for (int i = 0; i < passArray.Length; i++)
        {
        }
    }

    /// <summary>
    /// Reads from ObjectManager.mRole, not from this object, so every CRoleObject reports the main
    /// role's value. flag starts at 0 and is returned unchanged unless the query writes it.
    /// </summary>
    public int sevenDailyChargeFlag
    {
        get
        {
            int flag = 0;
            ObjectManager.mRole.mDataObject.QueryPropInt("SevenDailyChargeFlag", ref flag);
            return flag;
        }
    }

    /// <summary>Fund flags: bit 0 is set once the fund is bought, bit n once fund item n is claimed.</summary>
    public int PlayerFundFlag
    {
        get
        {
            int flag = 0;
            mDataObject.QueryPropInt("PlayerFundFlag", ref flag);
            return flag;
        }
    }
    
    /// <summary>
    /// Like sevenDailyChargeFlag, these two flags and dailyPay come from the main role's data
    /// object and default to 0.
    /// </summary>
    public int sevenConChargeProFalg
    {
        get
        {
            int flag = 0;
            ObjectManager.mRole.mDataObject.QueryPropInt("SevenConChargeProFalg", ref flag);
            return flag;
        }
    }

    public int sevenConChargeGetFalg
    {
        get
        {
            int flag = 0;
            ObjectManager.mRole.mDataObject.QueryPropInt("SevenConChargeGetFalg", ref flag);
            return flag;
        }
    }

    public float dailyPay
    {
        get
        {
            float money = 0;
            ObjectManager.mRole.mDataObject.QueryPropFloat("DailyPay", ref money);
            return money;
        }
    }
    /// <summary>
    /// Fills the goods list for one shop type. The wire order is type, capital type, refresh count,
    /// refresh max, good count, and then eleven fields per good. refreshMax is read only so that
    /// the reads after it line up.
    /// </summary>
    public void OnMsgShowGoods(Galletro.Client.Core.Util.VarList args, int index)
    {
        MessageDefine.ShopType type = (MessageDefine.ShopType)args.GetInt32(index++);
        int capitalType = args.GetInt32(index++);
        int refreshCount = args.GetInt32(index++);
        int refreshMax = args.GetInt32(index++);

        List<MessageDefine.GoodInfo> goodInfos = new List<MessageDefine.GoodInfo>();

        int count = args.GetInt32(index++);

        for (int i = 0; i < count; ++i)
        {
            MessageDefine.GoodInfo goodInfo = new MessageDefine.GoodInfo();

            goodInfo.index = args.GetInt32(index++);
            goodInfo.strID = args.GetString(index++);
            int color = args.GetInt32(index++);
            // If any good names an item that UtilsProp cannot resolve, the whole message is
            // abandoned. Nothing is cached and no panel is updated.
            ItemInfo itemInfo = UtilsProp.GetItemInfo(goodInfo.strID, color);
            if (itemInfo == null)
            {
                LogSystem.LogWarning(string.Format("Shop get itemId:{0} is error", goodInfo.strID));
                return;
            }
            // Only equipment takes the colour sent by the server as its colour level. The colour
            // has already been passed to GetItemInfo either way.
            if (itemInfo.IsEquip)
                itemInfo.iColorLevel = color;
            goodInfo.ItemInfo = itemInfo;
            goodInfo.count = args.GetInt32(index++);
            goodInfo.costNomal = args.GetInt32(index++);
            goodInfo.costDiamond = args.GetInt32(index++);
            goodInfo.discount = args.GetFloat(index++);
            goodInfo.buyFlag = args.GetInt32(index++);
            goodInfo.showState = args.GetInt32(index++);
            goodInfos.Add(goodInfo);
        }

        // A shop type that has never been cached is stored only while ShopPanel or ComposePanel is
        // open. Once a type is cached, later messages for it always replace its goods, refresh
        // count and capital type.
        if (!mShopGoods.ContainsKey(type) && ! UIManager.HasPanel<ShopPanel>() && !UIManager.HasPanel<ComposePanel>())
        {
            return;
        }

        if (mShopGoods.ContainsKey(type))
            mShopGoods[type] = goodInfos;
        else
            mShopGoods.Add(type, goodInfos);

        if (mShopRefreshCountDic.ContainsKey(type))
            mShopRefreshCountDic[type] = refreshCount;
        else
            mShopRefreshCountDic.Add(type, refreshCount);

        if (mShopCapitalTypeDic.ContainsKey(type))
            mShopCapitalTypeDic[type] = (MoneyRecordData.CapitalType)capitalType;
        else
            mShopCapitalTypeDic.Add(type, (MoneyRecordData.CapitalType)capitalType);

        if (UIManager.HasPanel<ShopPanel>())
        {
            UIManager.GetPanelScript<ShopPanel>().ShowGoods(type, (MoneyRecordData.CapitalType)capitalType, goodInfos);
            UIManager.GetPanelScript<ShopPanel>().InitRefresh(type, refreshCount);
        }
    }

    /// <summary>
    /// Updates the remaining count of one good after a purchase. The message carries shop type,
    /// slot index, item id, remaining count and cost.
    /// </summary>
    public void OnMsgUpdateGood(Galletro.Client.Core.Util.VarList args, int index)
    {
        MessageDefine.ShopType type = (MessageDefine.ShopType)args.GetInt32(index++);
        int goodIndex = args.GetInt32(index++);
        string strID = args.GetString(index++);
        int remainCount = args.GetInt32(index++);
        int cost = args.GetInt32(index++);

        if (mShopGoods.ContainsKey(type))
        {
            foreach (MessageDefine.GoodInfo info in mShopGoods[type])
            {
                // Both the id and the slot index must match, because the same item can sit in more
                // than one slot of a shop. Only the first match is changed, and the success text
                // shows the item's coloured name and the cost.
                if (info.strID == strID && info.index == goodIndex)
                {
                    info.count = remainCount;
                    string text = string.Format(TextManager.GetString("ShopPanel_BuySuccess"), ObjectManager.mRole.GetColorName(info.ItemInfo), cost);
                    SystemText.ShowNoneSystemText(text, true);

                    if (UIManager.HasPanel<ShopPanel>())
                    {
                        UIManager.GetPanelScript<ShopPanel>().RefreshGood(info);
                    }

                    break;
                }
            }
        }
    }
    /// <summary>
    /// Passes the new free-refresh count to ShopPanel when it is open. Nothing is cached here, so
    /// mShopRefreshCountDic keeps its older value.
    /// </summary>
    public void OnMsgResetFree(Galletro.Client.Core.Util.VarList args, int index)
    {
        MessageDefine.ShopType type = (MessageDefine.ShopType)args.GetInt32(index++);
        int emFreeFreshCount = args.GetInt32(index++);
        if (UIManager.HasPanel<ShopPanel>())
            UIManager.GetPanelScript<ShopPanel>().InitRefresh(type, emFreeFreshCount);
    }
    /// <summary>
    /// Builds a three-line prompt for buying an extra shop refresh. The lines are the cost, the
    /// refreshes used so far, and the VIP level with its refresh limit.
    /// </summary>
    public void OnMsgBuyRefreshCount(Galletro.Client.Core.Util.VarList args, int index)
    {
        MessageDefine.ShopBuyCountType type = (MessageDefine.ShopBuyCountType)args.GetInt32(index++);
        int costDiamond = args.GetInt32(index++);
        int RefreshCount = args.GetInt32(index++);
        int VipRefreshCount = args.GetInt32(index++);
        VarList curList = VarList.GetVarList();
        // Every argument from index to the end of args is placed into curList. The confirm
        // callback sends that list back later with OnLogicBuyRefreshCount.
        UtilTools.CopyVarList(ref args, ref curList, index, args.GetCount() - index);
        string con1 = string.Format(TextManager.GetUIString(UtilTools.StringBuilder("ShopPanel_Tip", (int)type)), costDiamond);
        string con2 = string.Format(TextManager.GetUIString("ShopPanel_BuyNum1"), RefreshCount);
        string con3 = string.Format(TextManager.GetUIString("ShopPanel_Vip"), ObjectManager.mRole.VipLevel, VipRefreshCount);

        // Once RefreshCount reaches VipRefreshCount (for example, 5 used of 5), the cost line
        // becomes the "no more" text. The box then shows only OK and sends no request.
        if (RefreshCount >= VipRefreshCount)
        {
            con1 = TextManager.GetUIString("ShopPanel_NoNum");
        }

        string str = con1 + "\n" + con2 + "\n" + con3;
        if (RefreshCount < VipRefreshCount)
            SystemPrompt.ShowMsgBox(string.Empty, str, PromptType.Style.CANCEL_OK, (PromptType data) =>
            {
                MessageHandler.OnLogicBuyRefreshCount(type, curList);
            }
            , null, null, null, string.Empty, string.Empty, true);
        else
            SystemPrompt.ShowMsgBox(string.Empty, str, PromptType.Style.OK, null, null, null, null, string.Empty, string.Empty, true);
    }

    /// <summary>
    /// Credits a mall purchase locally: myNum and sold of the matching good both rise by num. The
    /// item is also shown in the pick panel, and onMallBuySuccess is fired.
    /// </summary>
    public void OnMsgBuySuccess(Galletro.Client.Core.Util.VarList args, int index)
    {
        string id = args.GetString(index++);
        int num = args.GetInt32(index++);
        foreach (var elem in payGoodInfoDic)
        {
            // The inner break stops at the first match within one category. The outer loop still
            // visits every category, so a good listed under two categories is counted in both.
            for (int i = 0; i < elem.Value.Count; i++)
            {
                if (elem.Value[i].strId.Equals(id))
                {
                    elem.Value[i].myNum += num;
                    elem.Value[i].sold += num;
                    break;
                }
            }
        }
        ObjectManager.mRole.mItemPickPanel.AddItem(id, num);
        onMallBuySuccess.ExecuteCalls();
    }

    /// <summary>
    /// Rebuilds the mall catalogue. The first field is a version number; when it equals
    /// payShopVersion, nothing else is read and the callback fires with the cached goods.
    /// </summary>
    public void OnMsgShopping(Galletro.Client.Core.Util.VarList args, int index)
    {
        long shopVersion = args.GetInt64(index++);
        if (payShopVersion == shopVersion)
        {
            payShoppingCallBack.ExecuteCalls();
            return;
        }
        else
            payShopVersion = shopVersion;

        // Goods are regrouped from scratch. shopTypeDic is not cleared, so type names from earlier
        // versions stay and are overwritten by id.
        payGoodInfoDic.Clear();
        int shopTypeCount = args.GetInt32(index++);
        for (int i = 0; i < shopTypeCount; ++i)
        {
            int type = args.GetInt32(index++);
            string name = args.GetWideStr(index++);
            shopTypeDic[type] = name;
        }

        int goodCount = args.GetInt32(index++);
        for (int i = 0; i < goodCount; ++i)
        {
            MessageDefine.PayGoodInfo goodInfo = new MessageDefine.PayGoodInfo();
            goodInfo.strId = args.GetString(index++);
            goodInfo.name = args.GetWideStr(index++);
            goodInfo.introduce = args.GetWideStr(index++);
            goodInfo.goods = args.GetString(index++);
            goodInfo.color = args.GetInt32(index++);
            goodInfo.price = args.GetInt32(index++);
            goodInfo.count = args.GetInt32(index++);
            goodInfo.sold = args.GetInt32(index++);
            goodInfo.dailyBuy = args.GetInt32(index++);
            goodInfo.level = args.GetInt32(index++);
            goodInfo.vip = args.GetInt32(index++);
            goodInfo.discount = args.GetInt32(index++);
            goodInfo.type = args.GetInt32(index++);
            goodInfo.onTime = args.GetInt64(index++);
            goodInfo.offTime = args.GetInt64(index++);
            goodInfo.newGoods = args.GetInt32(index++);
            goodInfo.myNum = args.GetInt32(index++);
            // Goods whose off time is already before the current second count are skipped, though
            // all their fields have been read. This keeps index in step with the next good.
            if (goodInfo.offTime < UtilTools.GetSconds())
                continue;

            // Goods are keyed by the display name of their type, not by the type number. A good
            // whose type was not listed in this or an earlier message is dropped.
            if (shopTypeDic.ContainsKey(goodInfo.type))
            {
                if (payGoodInfoDic.ContainsKey(shopTypeDic[goodInfo.type]))
                    payGoodInfoDic[shopTypeDic[goodInfo.type]].Add(goodInfo);
                else
                    payGoodInfoDic.Add(shopTypeDic[goodInfo.type], new List<MessageDefine.PayGoodInfo> { goodInfo });
            }
        }
        payShoppingCallBack.ExecuteCalls();
    }

    /// <summary>
    /// Parses the leveling-reward activity: name, introduction, on and off times, then six fields
    /// per reward tier. A tier can be picked only when the role's level is at least the tier level,
    /// picked is below count, and the picked flag (1) is not set. For example, a level-30 role, a
    /// tier at level 20, count 1, picked 0 and flag 0 gives bCanPick true.
    /// </summary>
    public void OnMsgLevelingBack(Galletro.Client.Core.Util.VarList args, int index)
    {
        MessageDefine.WelfareActivity activity = new MessageDefine.WelfareActivity();
        List<MessageDefine.ActivitySubItem> subItems = new List<MessageDefine.ActivitySubItem>();
        string name = args.GetWideStr(index++);
        string introduce = args.GetWideStr(index++);
        long onTime = args.GetInt32(index++);
        long offTime = args.GetInt32(index++);
        int subItemCount = args.GetInt32(index++);
        for (int i = 0; i < subItemCount; i++)
        {
            MessageDefine.ActivitySubItem subitem = new MessageDefine.ActivitySubItem();
            subitem.level = args.GetInt32(index++);
            subitem.introduce = args.GetWideStr(index++);
            subitem.count = args.GetInt32(index++);
            subitem.picked = args.GetInt32(index++);
            subitem.bPicked = args.GetInt32(index++) == 1;
            subitem.awards = args.GetString(index++);
            if (ObjectManager.mRole.mLevel >= subitem.level && subitem.count > subitem.picked && !subitem.bPicked)
            {
                subitem.bCanPick = true;
            }
            subItems.Add(subitem);
        }
        activity.name = name;
        activity.introduce = introduce;
        activity.onTime = onTime;
        activity.offTime = offTime;
        activity.ActivitySubItems = subItems;
    }

    /// <summary>
    /// A result of 0 asks the server for the leveling data again so the tiers show their new picked
    /// state. Any other result is ignored.
    /// </summary>
    public void OnMsgReceiveLevelingBack(Galletro.Client.Core.Util.VarList args, int index)
    {
        int resultNum = args.GetInt32(index++);
        if (resultNum == 0)
        {
            MessageHandler.OnQueryLeveling();
        }
    }

    /// <summary>
    /// Shows the text tip for each known card-pick result. A value outside these five shows
    /// nothing.
    /// </summary>
    public void OnMsgReceivePickWelfareCardBack(Galletro.Client.Core.Util.VarList args, int index)
    {
        int pickResult = args.GetInt32(index++);
        switch ((MessageDefine.EmPickWelfareResult)pickResult)
        {
            case MessageDefine.EmPickWelfareResult.EM_PICK_WELFARE_RESULT_SUCCEED:
                SystemText.ShowMsgTips("TextPickCardSucceed", PromptType.Style.OK);
                break;
            case MessageDefine.EmPickWelfareResult.EM_PICK_WELFARE_RESULT_NO_CARD:
                SystemText.ShowMsgTips("TextPickNoCard", PromptType.Style.OK);
                break;
            case MessageDefine.EmPickWelfareResult.EM_PICK_WELFARE_RESULT_PICKED:
                SystemText.ShowMsgTips("TextPickCardPicked", PromptType.Style.OK);
                break;
            case MessageDefine.EmPickWelfareResult.EM_PICK_WELFARE_RESULT_FAILED:
                SystemText.ShowMsgTips("TextPickCardFailed", PromptType.Style.OK);
                break;
            case MessageDefine.EmPickWelfareResult.EM_PICK_WELFARE_RESULT_BAG_FULL:
                SystemText.ShowMsgTips("TextPickCardBagFull", PromptType.Style.OK);
                break;
        }
    }

    /// <summary>
    /// Returns the current commerce price and the quantity left for one item. Both stay 0 when the
    /// item has no rate entry or no CommerceItem template. The price is the template price scaled
    /// by (1 + rate) and truncated. For example, 200 with a rate of 0.25 gives 250.
    /// </summary>
    public void GetCommerceInfo(string itemId, out long price, out int count)
    {
        price = 0;
        count = 0;
        CRoleObject.CommerceInfo info = null;
        if (ObjectManager.mRole.commerceInfos.TryGetValue(itemId, out info))
        {
            CommerceItem item = TemplateManager.GetTemplateData<CommerceItemData>().GetTemplate(itemId);
            if (item != null)
            {
                price = (long)(item.ItemPrice * (1 + info.rate));
                CommerceRecordItem recordInfo;
                // The quantity left is SaleAbleNum minus the role's recorded purchases of this
                // item, or the full SaleAbleNum when no purchase record exists.
                if (ObjectManager.mRole.commerceRecordData.GetAllData().TryGetValue(itemId, out recordInfo))
                    count = item.SaleAbleNum - recordInfo.buyCount;
                else
                    count = item.SaleAbleNum;
            }
        }
    }

    /// <summary>
    /// Lists the priced commerce items of one item type, in the dictionary's order, with prices
    /// computed as in GetCommerceInfo but truncated to int. Jewels at limitLevel or above are left
    /// out.
    /// </summary>
    public List<CommerceItemInfo> GetCommerceInfoByType(int iItemType, int limitLevel)
    {
        List<CommerceItemInfo> result = new List<CommerceItemInfo>();
        foreach (var pair in ObjectManager.mRole.commerceInfos)
        {
            ItemInfo item = UtilsProp.GetItemInfo(pair.Key);
            if (item.iItemType == iItemType)
            {
                if (item is JewelItemInfo && ((JewelItemInfo)item).iLevel >= limitLevel)
                {
                    continue;
                }

                CommerceItem jewelItem = TemplateManager.GetTemplateData<CommerceItemData>().GetTemplate(pair.Key);
                if (jewelItem != null)
                {
                    int price = (int)(jewelItem.ItemPrice * (1 + pair.Value.rate));
                    int count = 0;
                    CommerceRecordItem recordInfo;
                    // Unlike GetCommerceInfo, a purchase record counts here only when its Values
                    // pass IsValid; otherwise the full SaleAbleNum is reported.
                    if (ObjectManager.mRole.commerceRecordData.GetAllData().TryGetValue(pair.Key, out recordInfo) && recordInfo.Values.IsValid())
                        count = jewelItem.SaleAbleNum - recordInfo.buyCount;
                    else
                        count = jewelItem.SaleAbleNum;
                    result.Add(new CommerceItemInfo { strId = pair.Key, price = price, count = count });
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Merges one page of commerce rates into commerceInfos and stores the next refresh time. Ids
    /// already present keep their entry, and only the rate is changed.
    /// </summary>
    public void OnMsgCommerceListData(Galletro.Client.Core.Util.VarList args, int index)
    {
        this.nextRefreshTime = args.GetInt64(index++);
        long count = args.GetInt32(index++);
        for (int i = 0; i < count; i++)
        {
            string itemId = args.GetString(index++);
            CommerceInfo info = null;
            if (commerceInfos.TryGetValue(itemId, out info))
                info.rate = args.GetFloat(index++);
            else
            {
                info = new CommerceInfo();
                info.rate = args.GetFloat(index++);
                commerceInfos[itemId] = info;
            }
        }

        // A full page means more may follow, so the next page number is the number of cached
        // entries divided by the page size. For example, a page size of 20 and 20 entries after
        // the first page requests page 1. A short page ends the paging and fires
        // commerceListDataOver.
        if (count == GameConfigManager.GetIntVal("CommerceItemPerPage"))
            MessageHandler.OnCommerceList(commerceInfos.Count / GameConfigManager.GetIntVal("CommerceItemPerPage"));
        else
            commerceListDataOver.ExecuteCalls();
    }

    /// <summary>
    /// Listeners on onCommerceBuySuccess receive the raw result before any UI work. Result 0 is a
    /// success, 4 is handled silently, and any other value shows the tip whose key is built from
    /// "CommerceResult" and the code.
    /// </summary>
    public void OnMsgCommerceBuyResult(Galletro.Client.Core.Util.VarList args, int index)
    {
        int result = args.GetInt32(index++);
        string hintMessage = string.Empty;
        if (onCommerceBuySuccess != null)
            onCommerceBuySuccess.ExecuteCalls(result);

        if (result == 0)
        {
            PayShoppingPanel panel = UIManager.GetPanelScript<PayShoppingPanel>();
            if (panel != null)
            {
                panel.RefreshBuyItems();
                panel.SetOwnItem();
                panel.DefultBuy();
            }

            // The bought item id and count follow the result only on success, so they are read
            // only in this branch.
            string itemId = args.GetString(index++);
            int count = args.GetInt32(index++);
            ItemPickPanel pickPanel = ObjectManager.mRole.mItemPickPanel;
            if (pickPanel != null)
                pickPanel.AddItem(itemId, count);

        }
        else if (result == 4)
        {
            return;
        }
        else
        {
            hintMessage = UtilTools.StringBuilder("CommerceResult", result);
            SystemText.ShowMsgTips(hintMessage, PromptType.Style.OK);
        }
    }

    /// <summary>
    /// Result 0 shows CommerceResult0_2 and refreshes the owned items and sell defaults of
    /// PayShoppingPanel when it exists. Result 4 returns with no tip. Any other result shows the
    /// result-keyed tip.
    /// </summary>
    public void OnMsgCommerceSellResult(Galletro.Client.Core.Util.VarList args, int index)
    {
        int result = args.GetInt32(index++);
        string hintMessage = string.Empty;
        if (result == 0)
        {
            hintMessage = "CommerceResult0_2";
            if (result == 0)
            {
                PayShoppingPanel panel = UIManager.GetPanelScript<PayShoppingPanel>();
                if (panel != null)
                {
                    panel.SetOwnItem();
                    panel.DefultSell();
                }
            }
        }
        else if (result == 4)
        {
            return;
        }
        else
            hintMessage = UtilTools.StringBuilder("CommerceResult", result);
        SystemText.ShowMsgTips(hintMessage, PromptType.Style.OK);
    }

    /// <summary>
    /// Only result 1 shows the first-pay popup; every other result is ignored.
    /// </summary>
    public void OnMsgGetFirstPayRewardResult(Galletro.Client.Core.Util.VarList args, int index)
    {
        int result = args.GetInt32(index++);
        if (result == 1)
        {
            SystemPrompt.ShowMsgBox(string.Empty, TextManager.GetString("FirstPayPanel_PopupDesc01"), PromptType.Style.OK, null, null, null, null, string.Empty, string.Empty, true);
        }
    }

    public void CorrectCardTime()
    {
        BindPropManager.CallBackProp(this, "CardPickedFlag");
    }

    /// <summary>
    /// Works out a card's state in two steps. A card with no active duration is NoBuy. Otherwise
    /// the card type's enum value is used as a bit position in CardPickedFlag: a clear bit means
    /// NoGet and a set bit means Get. For example, enum value 2 tests mask 4.
    /// </summary>
    public PayShoppingPanel.CardState GetCardState(MessageDefine.EmCardType nCardId)
    {
        long pickedFlag = 0L;
        long utcTime = UtilTools.GetUTCTime();
        long durationTime = 0L;
        int iState = 0;
        bool hasDuration = false;

        mDataObject.QueryPropInt64("CardPickedFlag", ref pickedFlag);
        switch (nCardId)
        {
            case MessageDefine.EmCardType.EM_CARD_MONTH:
                // A month card counts only while its end date is later than the current UTC time.
                // A forever card counts when its state is above 0. Any other card type leaves
                // hasDuration false and so reports NoBuy.
                hasDuration = mDataObject.QueryPropInt64("MonthCardEndDate", ref durationTime) && durationTime > utcTime;
                break;
            case MessageDefine.EmCardType.EM_CARD_FORERVER:
                hasDuration = mDataObject.QueryPropInt("ForeverCardState", ref iState) && iState > 0;
                break;
        }

        if (!hasDuration)
        {
            return PayShoppingPanel.CardState.NoBuy;
        }

        if (((pickedFlag >> (int)nCardId) & 1) == 0)
        {
            return PayShoppingPanel.CardState.NoGet;
        }
        return PayShoppingPanel.CardState.Get;
    }

    /// <summary>
    /// Rebuilds the paid-product lists from the server's product list. Each product carries eight
    /// fields; the last three are award strings converted into item lists.
    /// </summary>
    public void OnMsgGetShopProducts(Galletro.Client.Core.Util.VarList args, int index)
    {
        payShopsInfo.Clear();
        payDailyInfo.Clear();
        payShopCardList.Clear();
        payShopTotalList.Clear();
        int count = args.GetInt32(index++);
        Debug.Log("OnMsgGetShopProducts Count:" + count);

        for (int i = 0; i < count; ++i)
        {
            string productId = args.GetString(index++);
            float itemPrice = args.GetFloat(index++);
            int totalBuyNum = args.GetInt32(index++);
            int allNum = args.GetInt32(index++);
            int curBuyNum = args.GetInt32(index++);
            List<PackDataViewBaseItem> subItems = AwardManager.ConvertToList(args.GetString(index++), true);
            List<PackDataViewBaseItem> giveItems = AwardManager.ConvertToList(args.GetString(index++), true);
            List<PackDataViewBaseItem> firstItems = AwardManager.ConvertToList(args.GetString(index++), true);
            MessageDefine.PayShopItem msgItem = new MessageDefine.PayShopItem()
            {
                productId = productId,
                itemPrice = itemPrice,
                curBuyNum = curBuyNum,
                totalBuyNum = totalBuyNum,
                allNum = allNum,
                subItems = subItems,
                giveItems = giveItems,
                firstItems = firstItems
            };

            // Products with a card template go to payShopCardList. Products whose PayShopClient
            // template has IsItem 1 go to payDailyInfo, and those with any other template go to
            // payShopsInfo. A product with neither template is stored only in payShopTotalList.
            if (TemplateManager.GetTemplateData<CardClientData>().HasTemplate(productId))
            {
                payShopCardList.Add(msgItem);
            }
            else
            {
                Debug.Log("Add Pay Item:" + msgItem.productId);
                var payShopCliTpl = TemplateManager.GetTemplateData<PayShopClientData>().GetTemplate(productId);
                if (payShopCliTpl != null && payShopCliTpl.IsItem == 1)
                {
                    payDailyInfo.Add(msgItem);
                }
                else
                {
                    if (payShopCliTpl != null)
                        payShopsInfo.Add(msgItem);
                    Debug.Log("add itemm to my role data:" + payShopCliTpl);
                }
            }

            // payShopTotalList keeps the first entry for each product id. It is the lookup used
            // when an order is placed and when a purchase is credited.
            if (!payShopTotalList.ContainsKey(productId))
            {
                payShopTotalList.Add(productId, msgItem);
            }
        }

        // Shop products are ordered by ascending price for display. The card and daily lists keep
        // the server order.
        payShopsInfo.Sort((MessageDefine.PayShopItem a, MessageDefine.PayShopItem b) => { return a.itemPrice.CompareTo(b.itemPrice); });

        // For the IAP payment method, the store is asked about the shop products and the cards,
        // but not the daily items.
        if (PlatformUtils.payMethod == PlatformPayMethod.IAP)
        {
            List<string> iapProductList = new List<string>();
            for (int i = 0; i < ObjectManager.mRole.payShopsInfo.Count; i++)
            {
                iapProductList.Add(ObjectManager.mRole.payShopsInfo[i].productId);
            }
            for (int i = 0; i < ObjectManager.mRole.payShopCardList.Count; i++)
            {
                iapProductList.Add(ObjectManager.mRole.payShopCardList[i].productId);
            }
            PayManager.RequestIAPProducts(iapProductList);
        }
    }

    /// <summary>
    /// Reacts to the server's order result. On success, it reads the transaction id, product id,
    /// attachment and price, then starts the platform payment. Whatever the outcome, the buying
    /// countdown timer is destroyed and the loading panel is hidden at the end.
    /// </summary>
    public void OnMsgOrderCallBack(Galletro.Client.Core.Util.VarList args, int index)
    {
        MessageDefine.EmPayOrderResult payRet = (MessageDefine.EmPayOrderResult)args.GetInt32(index++);
        if (payRet == MessageDefine.EmPayOrderResult.EM_PAY_ORDER_RESULT_SUCEED)
        {
            Debug.Log("game server pay order establish");
            string transId = args.GetString(index++);
            string productId = args.GetString(index++);
            string attach = args.GetString(index++);
            float price = args.GetFloat(index++);

            Dictionary<string, object> payParamMap = null;
            // The attachment is parsed as JSON into a parameter map only when it is non-empty.
            // Otherwise null is passed on.
            if (!string.IsNullOrEmpty(attach))
            {
                payParamMap = GameDataEditor.MiniJSON.Json.Deserialize(attach) as Dictionary<string, object>;
            }

            // Payment starts only for a product already listed by OnMsgGetShopProducts. It passes
            // both the cached item price and the price from this message. An unknown product shows
            // the cancel text.
            if (payShopTotalList.ContainsKey(productId))
            {
                string productName = TextManager.GetUIString(productId);
                PlatformUtils.instance.PayOrder(transId, productId, productName, payShopTotalList[productId].itemPrice, 1, ObjectManager.mRole.mstrUid, ObjectManager.mRole.Name, Config.mCurServerInfo.serverId, Config.mCurServerInfo.Name, Config.gameId.ToString(), price, payParamMap);
            }
            else
            {
                SystemText.ShowNoneSystemText(TextManager.GetUIString("RechargePanel_Cancel"), true);
            }
        }
        else if (payRet == MessageDefine.EmPayOrderResult.EM_PAY_ORDER_RESULT_PAYED)
        {
            SystemText.ShowNoneSystemText(TextManager.GetUIString("RechargePanel_Success"), true);
        }
        else
        {
            SystemText.ShowNoneSystemText(TextManager.GetUIString("RechargePanel_Cancel"), true);
        }


        TimerManager.Destroy("BuyingTimerCountDown");
        UIManager.HideUILoadingPanel(false);
    }
    /// <summary>
    /// Counts one more purchase on the product's cached entry, raising both curBuyNum and allNum,
    /// and tells an open PayShoppingPanel that its data changed.
    /// </summary>
    public void OnMsgBugSuccessCallBack(Galletro.Client.Core.Util.VarList args, int index)
    {
        string productId = args.GetString(index++);
        string giveId = args.GetString(index++);
        if (payShopTotalList.ContainsKey(productId))
        {
            payShopTotalList[productId].curBuyNum++;
            payShopTotalList[productId].allNum++;
        }

        if (UIManager.HasPanel<PayShoppingPanel>())
        {
            UIManager.GetPanelScript<PayShoppingPanel>().OnInfoChanged();
        }
    }
    /// <summary>
    /// Decides whether a passive skill can be learned or raised, using the grade info from the
    /// first lookup. When the skill is unlearned, it qualifies if it has no prerequisite or if the
    /// prerequisite skill is learned at preSkillLv or higher.
    /// </summary>
    public bool CanGradeUp(PassiveSkill passiveSkill)
    {
        PassiveSkillLvUpTemplate nextLvInfo = TemplateManager.GetTemplateData<PassiveSkillLvUpData>().GetPassivitySkillGradeInfo(passiveSkill.id, 1);

        PassiveSkillInfo info = ObjectManager.mRole.passiveSkillRecordData.GetPassiveSkillInfoByID(passiveSkill.id);
        if (info == null)
        {
            //第一次学习技能
            if (nextLvInfo.preSkillId == 0)
            {
                return true;
            }
            else
            {
                PassiveSkillInfo preSkillinfo = ObjectManager.mRole.passiveSkillRecordData.GetPassiveSkillInfoByID(nextLvInfo.preSkillId);
                if (preSkillinfo == null)
                {
                    return false;
                }
                else if (preSkillinfo.level >= nextLvInfo.preSkillLv)
                {
                    return true;
                }
            }
        }
        else
        {
            //非第一次学习技能
            if (nextLvInfo.preSkillId == 0 && info.level < passiveSkill.maxLv)
            {
                return true;
            }

            PassiveSkillInfo preSkillinfo = ObjectManager.mRole.passiveSkillRecordData.GetPassiveSkillInfoByID(nextLvInfo.preSkillId);
            if (preSkillinfo == null)
            {
                return false;
            }
            else if (preSkillinfo.level >= nextLvInfo.preSkillLv)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Sorts upgradable skills first. Within each group, a higher index comes first. For example,
    /// indexes 1, 3 and 2 with the same upgrade state sort as 3, 2, 1. Equal indexes never return
    /// 0.
    /// </summary>
    private int SortPassiveSkill(PassiveSkill skill01, PassiveSkill skill02)
    {
        //可升级技能优先
        if (CanGradeUp(skill01) && !CanGradeUp(skill02))
        {
            return -1;
        }
        else if (!CanGradeUp(skill01) && CanGradeUp(skill02))
        {
            return 1;
        }
        else if (CanGradeUp(skill01) && CanGradeUp(skill02))
        {
            if (skill01.index > skill02.index)
            {
                return -1;
            }
            else
            {
                return 1;
            }
        }
        else if (!CanGradeUp(skill01) && !CanGradeUp(skill02))
        {
            if (skill01.index > skill02.index)
            {
                return -1;
            }
            else
            {
                return 1;
            }
        }
        return 0;
    }

    /// <summary>
    /// Returns the top skill of a type after sorting with SortPassiveSkill, so an upgradable skill
    /// wins if any exists. At least one passive skill of the type must exist, or skills[0] throws.
    /// </summary>
    public PassiveSkill GetCanUpgradePassiveSkill(int type)
    {
        List<PassiveSkill> skills = new List<PassiveSkill>();
        for (int i = 0; i < currentData.passiveSkills.Count; i++)
        {
            if (currentData.passiveSkills[i].type == type)
                skills.Add(currentData.passiveSkills[i]);
        }
        skills.Sort(SortPassiveSkill);
        return skills[0];
    }
    /// <summary>
    /// Sets currentData to the skill data of the current player's job, which comes from the
    /// player's Resource property through RoleInfo. If the Resource property is missing, the job
    /// stays 0 and the lookup uses job 0.
    /// </summary>
    public void InitLoadMainRoleCallBack()
    {
        int jobID = 0;

        Galletro.Client.Logic.Game game = Instance.Get<Galletro.Client.Logic.Game>();
        IGameSceneObject obj = game.GetCore().GetCurrentPlayer();
        string resource = string.Empty;
        if (obj.QueryPropString("Resource", ref resource))
        {
            RoleInfoTpl roleInfoTpl = TemplateManager.GetTemplateData<RoleInfoData>().GetTemplate(resource);
            if (roleInfoTpl != null)
                jobID = roleInfoTpl.Job;
            else
            {
                // An unknown resource stops here, so currentData and hangUpSetting keep their
                // earlier values.
                LogSystem.LogError(new object[] { "模型编号错误，roleinfo配置表仔细核对" });
                return;
            }
        }

        SkillBaseData skillBaseData = TemplateManager.GetTemplateData<SkillBaseData>();
        if (skillBaseData != null && skillBaseData.HasTemplate(jobID))
        {
            currentData = skillBaseData.GetTemplate(jobID);
        }
        // currentData is replaced only when the job has a template. If an earlier call had already
        // set it, that value stays and no error is logged.
        if (currentData == null)
        {
            LogSystem.LogError(new object[] { "模型编号错误，roleinfo配置表仔细核对" });
            return;
        }
        HangUpSkillSettingData settingData = TemplateManager.GetTemplateData<HangUpSkillSettingData>();
        if (settingData != null && settingData.HasTemplate(jobID))
        {
            // The hang-up setting template for the job is reset every time the main role finishes
            // loading.
            hangUpSetting = settingData.GetTemplate(jobID);
            hangUpSetting.Reset();
        }
    }

    /// <summary>
    /// Linear search by id. Returns null when no skill data is loaded or no skill matches.
    /// </summary>
    public PassiveSkill GetPassivitySkill(int id)
    {
        if (currentData == null)
        {
            return null;
        }
        foreach (PassiveSkill skill in currentData.passiveSkills)
        {
            if (skill.id == id)
            {
                return skill;
            }
        }
        return null;
    }

    /// <summary>
    /// Finds a meridian by type and index. Unlike GetPassivitySkill, it does not check currentData,
    /// so InitLoadMainRoleCallBack must have run first.
    /// </summary>
    public Meridian GetAcupointInfo(int type, int index)
    {
        foreach (Meridian item in currentData.meridians)
        {
            if (item.type == type && item.index == index)
            {
                return item;
            }
        }
        return null;
    }

    public Meridian GetMeridianInfo(int id)
    {
        foreach (Meridian item in currentData.meridians)
        {
            if (item.ID == id)
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// Sums, by attribute name, the first attribute of each passive skill of the given type, using
    /// the grade info from the lookup with argument 3. Grade infos with no first attribute name are
    /// skipped. The returned dictionary is the shared field, cleared on every call, so a caller
    /// holding it sees it change on the next call.
    /// </summary>
    public Dictionary<string, int> GetTotalPassiveSkillProp(int type)
    {
        pasiveSkillPropDic.Clear();
        List<PassiveSkill> skills = new List<PassiveSkill>();
        for (int i = 0; i < currentData.passiveSkills.Count; i++)
        {
            if (currentData.passiveSkills[i].type == type)
                skills.Add(currentData.passiveSkills[i]);
        }

        for (int i = 0; i < skills.Count; i++)
        {
            PassiveSkillLvUpTemplate info = TemplateManager.GetTemplateData<PassiveSkillLvUpData>().GetPassivitySkillGradeInfo(skills[i].id, 3);
            if (info == null || info.attrNames.Count == 0 || string.IsNullOrEmpty(info.attrNames[0]))
                continue;

            if (pasiveSkillPropDic.ContainsKey(info.attrNames[0]))
            {
                pasiveSkillPropDic[info.attrNames[0]] += info.attrValues[0];
            }
            else
            {
                pasiveSkillPropDic[info.attrNames[0]] = info.attrValues[0];
            }
        }

        return pasiveSkillPropDic;
    }

    /// <summary>
    /// 根据技能ID获取类型
    /// </summary>
    public int GetTypeByPassiveSkillID(int id)
    {
        // Returns 0 when no passive skill has this id.
        for (int i = 0; i < currentData.passiveSkills.Count; i++)
        {
            if (id == currentData.passiveSkills[i].id)
            {
                return currentData.passiveSkills[i].type;
            }
        }
        return 0;
    }

    /// <summary>
    /// Maps the type numbers 0, 1 and 2 to their UI names. Any other type gives an empty string.
    /// </summary>
    public string GetMaiName(int type)
    {
        string name = string.Empty;
        switch (type)
        {
            case 0:
                name = TextManager.GetUIString("RenMai");
                break;
            case 1:
                name = TextManager.GetUIString("DuMai");
                break;
            case 2:
                name = TextManager.GetUIString("DaiMai");
                break;
        }
        return name;
    }

    public PassiveSkill GetPassivitySkill(int type, int index)
    {
        if (currentData == null)
        {
            return null;
        }
        foreach (PassiveSkill skill in currentData.passiveSkills)
        {
            if (skill.type == type && skill.index == index)
            {
                return skill;
            }
        }

        return null;
    }

    /// <summary>
    /// 获取玩家技能信息
    /// </summary>
    /// <param name="skillID">技能ID</param>
    /// <returns>技能信息</returns>
    public Skill GetSkillInfo(string skillID)
    {
        // Compares skillID with each skill's oldSkillID, not with any other id. Returns null when
        // none matches.
        foreach (Skill skill in currentData.skills)
        {
            if (skillID.Equals(skill.oldSkillID))
            {
                return skill;
            }
        }

        return null;
    }

    /// <summary>
    /// 通过索引取得玩家技能
    /// </summary>
    /// <param name="index">技能索引</param>
    /// <returns>玩家技能</returns>
    public Skill GetSkillInfo(int index)
    {
        // Returns null for an index outside the skill list instead of throwing.
        if (index >= 0 && index < currentData.skills.Count)
        {
            return currentData.skills[index];
        }

        return null;
    }
}
