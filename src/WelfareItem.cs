/*
 * Shows one reward entry in the welfare hall, in one of two modes chosen by the category ID of the
 * WelfareInfo passed in. Purchase categories show a discounted price, the original price and a
 * bought count, and the buy button opens a purchase prompt whose confirm callback sends the buy
 * request. The other categories show a receive button whose state comes from the role's activity
 * record, through RefreshBtnState. In both modes the reward items are pooled NormalItems, kept in
 * itemList and recycled on close.
 */
using System;
using UnityEngine.UI;
using UnityEngine;
using System.Collections.Generic;
using ClientDataModel;

/// <summary>
/// 福利大厅item
/// </summary>
public class WelfareItem : SubPanelLogic
{

    Transform awardList;            //奖励物品列表
    Text desc;                      //奖励描述
    Button receiveBtn;              //领取按钮
    GameObject notComnpleteBtn;     //未解锁按钮
    GameObject haveReceiveBtn;      //已领取按钮
    GameObject haveAwardBtn;        //已领取完

    public WelfareAward welfare;    //当前奖励

    public WelfareInfo info;        //当前类别

    Text awardNum;                   //当前奖励剩余数量

    List<GameObject> itemList;      //物品列表

    private Text discount;          //折扣（打几折）
    private Button buyItemBtn;      //购买物品按钮
    private Text buyItemText;       //价格
    private Text originalPriceTxt;  //原价
    private GameObject tag;         //英雄素材折扣标签


    protected override void OnInit()
    {
        base.OnInit();
        itemList = new List<GameObject>();
        discount = gameObject.FindChild<Text>("discount");
        haveAwardBtn = gameObject.FindChild("haveAwardBtn");
        awardList = gameObject.FindChild<Transform>("AwardList");
        desc = gameObject.FindChild<Text>("awardDesc");
        receiveBtn = gameObject.FindChild<Button>("receiveBtn");
        notComnpleteBtn = gameObject.FindChild("notComnpleteBtn");
        haveReceiveBtn = gameObject.FindChild("haveReceiveBtn");
        awardNum = gameObject.FindChild<Text>("awardNum");
        tag = gameObject.FindChild("Tag");
        buyItemBtn = gameObject.FindChild<Button>("buyItemBtn");
        buyItemText = gameObject.FindChild<Text>("buyItemText");
        originalPriceTxt = gameObject.FindChild<Text>("OldPrice");

        // Sends the category ID and the award ID, so both must be set by OnOpen before the button
        // can be used.
        BindButton(receiveBtn, () =>
        {
            MessageHandler.OnLogicRequestGetWelfareAward(info.ID, welfare.ID);
        }, UIBase.ButtonAniType.shake);
        BindButton(buyItemBtn, () =>
        {
            // The discounted price is cast to int when passed on, so the fraction is dropped: a
            // price of 99 at discount 0.5 gives 49.5, sent as 49.
            float discountPrice = welfare.price * welfare.discount;
            var callBack = new Action<int>(ConfirmCallBack);
            // The prompt receives, in order, the award name, the discounted price, the value 1,
            // the count left to buy (limitNum minus surplusNum), the confirm callback and the coin
            // type.
            object[] pars ={
           welfare.name,(int)discountPrice,1,welfare.limitNum-welfare.surplusNum,callBack,welfare.coinType
       };
            UIManager.CreatePanel<PurchasePromptPanel>(true, pars);
        }, UIBase.ButtonAniType.shake);
    }

    /// <summary>
    /// 刷新已购买物品的数量
    /// </summary>
    public void RefreshItemLimitNum(int num)
    {
        // Shows limitNum minus num against limitNum: with a limit of 5 and num 2 the text reads
        // 3/5.
        awardNum.text = string.Format(TextManager.GetUIString("Welfare_BuyItem"), welfare.limitNum - num + "/" + welfare.limitNum);
    }

    private void ConfirmCallBack(int num)
    {
        MessageHandler.OnLogiBuyWelfareAward(info.ID, welfare.ID, num);
    }

    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);
        // The first argument must be the WelfareAward and the second the WelfareInfo; both are
        // used without a null check below.
        welfare = args[0] as WelfareAward;
        info = args[1] as WelfareInfo;


        //设置对应的描述
        int unlockNum = welfare.unLockNum;
        // For categories 3 and 9 the unlock value is multiplied by the level display factor, and
        // for category 6 by the power factor, before it is put into the description; other
        // categories show the raw value.
        if (info.ID == 3 || info.ID == 9)
        {
            unlockNum *= UIHelp.UIShowLevelTimes;
        }
        if (info.ID == 6)
        {
            unlockNum *= UIHelp.UIShowPowerTimes;
        }
        desc.text = SystemEx.FormatEx(TextManager.GetUIString(welfare.name), unlockNum);
        // Categories 15, 14, 13 and 19 take the purchase layout: the three receive-state buttons
        // are hidden and the buy button, prices, discount and bought count are shown.
        if (info.ID == 15 || info.ID == 14 || info.ID == 13 || info.ID == 19)
        {
            //设置如果是购买礼包种类
            if (tag != null)
            {
                tag.SetActive(true);
            }
            discount.gameObject.SetActive(true);
            receiveBtn.gameObject.SetActive(false);
            notComnpleteBtn.SetActive(false);
            haveReceiveBtn.SetActive(false);
            buyItemBtn.gameObject.SetActive(true);
            float discountPrice = welfare.price * welfare.discount;
            buyItemText.text = ((int)discountPrice).ToString();
            originalPriceTxt.gameObject.SetActive(true);
            originalPriceTxt.text = welfare.price.ToString();
            awardNum.gameObject.SetActive(true);
            // The discount factor is multiplied by 10 for display, so a factor of 0.8 is shown as
            // 8.
            discount.text = string.Format(TextManager.GetUIString("VipRight_Discount"), welfare.discount * 10);
            // Shows limitNum minus surplusNum against limitNum: a limit of 5 with 2 left reads
            // 3/5.
            awardNum.text = string.Format(TextManager.GetUIString("Welfare_BuyItem"), (welfare.limitNum - welfare.surplusNum) + "/" + welfare.limitNum);
        }
        else
        {
            if (tag != null)
            {
                tag.SetActive(false);
            }
            originalPriceTxt.gameObject.SetActive(false);
            //关闭购买按钮
            discount.gameObject.SetActive(false);
            buyItemBtn.gameObject.SetActive(false);
            RefreshBtnState();
            // The remaining-count label is shown only when totalNum is above 0.
            awardNum.gameObject.SetActive(welfare.totalNum > 0);
            // The remaining count is shown as the server reports it.
            awardNum.text = string.Format(TextManager.GetUIString("Welfare_AwardNum"), welfare.surplusNum + "/" + welfare.totalNum);
        }
        //设置奖励
        List<PackDataViewBaseItem> awardItemList = AwardManager.ConvertToList(welfare.awardItems);
        for (int i = 0; i < awardItemList.Count; i++)
        {
            NormalItem item = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
            item.gameObject.SetActive(true);
            item.transform.AttachTo(awardList, true);
            NormalItem.NormalItemParam param = new NormalItem.NormalItemParam();
            param.itemInfo = awardItemList[i].itemInfo;
            param.num = awardItemList[i].StackNumber;
            // Each pass creates its own param, so each click shows the tip for that item's info
            // and not for the last one.
            param.btnAction = () =>
            {
                Instance.Get<ShowTip>().ShowItemTip(param.itemInfo, ShowTip.OpenType.Others, 0, false, true);
            };
            item.Open(param);
            // Recorded so that OnClose can return the item to the NormalItem pool.
            itemList.Add(item.gameObject);
        }
    }

    /// <summary>
    /// 刷新按钮
    /// </summary>
    public void RefreshBtnState()
    {
        //设置领取按钮
        if (info.awardGrant == 0)
        {
            // Used only when awardGrant is 0; the state is read per category ID and award ID from
            // the role's record.
            int activityState = ObjectManager.mRole.dynamicActivityRecordData.GetAwardState(info.ID, welfare.ID);

            // State 3 shows the receive button, 1 the not-unlocked button and 2 the received
            // button; any other value hides all three.
            receiveBtn.gameObject.SetActive(activityState == 3);
            notComnpleteBtn.SetActive(activityState == 1);
            haveReceiveBtn.SetActive(activityState == 2);
            // When the stock is used up the used-up marker replaces the receive button even if
            // state 3 allows a claim; a totalNum of 0 is never treated as used up.
            if (welfare.surplusNum <= 0 && welfare.totalNum > 0)
            {
                haveAwardBtn.SetActive(true);
                receiveBtn.gameObject.SetActive(false);
            }
            else
            {
                haveAwardBtn.SetActive(false);
            }
        }
        else
        {
            // A non-zero awardGrant hides all four state buttons.
            receiveBtn.gameObject.SetActive(false);
            notComnpleteBtn.SetActive(false);
            haveReceiveBtn.SetActive(false);
            haveAwardBtn.SetActive(false);
        }
    }

    protected override void OnClose()
    {
        base.OnClose();
        for (int i = 0; i < itemList.Count; i++)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, itemList[i]);
        }
        itemList.Clear();
    }
}
