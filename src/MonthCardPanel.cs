/*
 * Shows the month card: it finds the card among the role's pay-shop entries, shows its description
 * and daily rewards, counts down to its expiry, and drives one charge button through buy, claim
 * and claimed states. The button state is worked out again whenever the role's MonthCardEndDate or
 * CardPickedFlag property changes, and each state binds the matching click handler. The countdown
 * timer and the reward items are released in OnClose.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;

public class MonthCardPanel : PanelLogic
{
    Button closeBtn;
    Button chargeBtn;
    Text chargeText;
    Text monthCardDate;
    Text cardDesc;

    Transform awardsParent;
    List<NormalItem> awardList;

    MessageDefine.PayShopItem monthPayItem;
    CardTpl monthCardClient;

    public MonthCardPanel(string name) : base("MonthCardPanel")
    {

    }

    /// <summary>
    /// Setting the state stores it first. Then, only when both button widgets were found, it binds
    /// the buy or claim handler and sets the label. Received disables the button and binds nothing
    /// new.
    /// </summary>
    private ChargeState curState
    {
        get { return _curState; }
        set
        {
            _curState = value;
            if (chargeText == null || chargeBtn == null)
                return;
            switch (value)
            {
                case ChargeState.Charge:
                    {
                        chargeBtn.interactable = true;
                        BindButton(chargeBtn, OnBuyMonthCard);
                        chargeText.text = TextManager.GetUIString("MonthPanel_chargeBtn_state_1");
                        break;
                    }
                case ChargeState.Award:
                    {
                        chargeBtn.interactable = true;
                        BindButton(chargeBtn, OnReciveMonthAward);

                        chargeText.text = TextManager.GetUIString("MonthPanel_chargeBtn_state_2");

                        break;
                    }
                case ChargeState.Received:
                    {
                        chargeBtn.interactable = false;
                        chargeText.text = TextManager.GetUIString("MonthPanel_chargeBtn_state_3");
                        break;
                    }            
            }
        }
    }
    private ChargeState _curState;
    //月卡失效日期
    private long monthDate
    {
        get
        {
            // Starts at 0, so if the query leaves it unchanged the card counts as expired in
            // ChangeChargeBtnState.
            long monthDate = 0;
            ObjectManager.mRole.mDataObject.QueryPropInt64("MonthCardEndDate",ref monthDate);
            return monthDate;
        }
    }
    //领取的领取标志
    private int pickFlag
    {
        get {
            int pickflag = 0;
            ObjectManager.mRole.mDataObject.QueryPropInt("CardPickedFlag", ref pickflag);
            return pickflag;
        }        
    }

    protected override void OnInit()
    {
        base.OnInit();
        awardList = new List<NormalItem>();
        monthCardDate = gameObject.FindChild<Text>("MonthCardDate");
        closeBtn = gameObject.FindChild<Button>("CloseBtn");
        chargeBtn = gameObject.FindChild<Button>("chargeBtn");
        chargeText = gameObject.FindChild<Text>("Root/Middle/chargeBtn/Text");
        cardDesc = gameObject.FindChild<Text>("Root/Middle/CardDesc");
        awardsParent = gameObject.FindChild<Transform>("Root/Middle/AwardPanel/Scroll View/Viewport/Content");

        // The first click handler opens the charge tab of the shop panel. Later curState
        // assignments from the property bindings bind the buy or claim handler to the same button.
        BindButton(chargeBtn, () =>
        {
            HideSelf();
            UIManager.CreatePanel<PayShoppingPanel>(true, ShopPanelTab.Charge);
        });

        BindButton(closeBtn, HideSelf);
        if (ObjectManager.mRole.payShopCardList != null)
        {
            // When several entries have a CardType 2 template, the loop keeps the last one. If
            // none match, monthCardClient stays null and no description or rewards are shown.
            foreach (MessageDefine.PayShopItem item in ObjectManager.mRole.payShopCardList)
            {
                CardTpl cardClient = TemplateManager.GetTemplateData<CardClientData>().GetTemplate(item.productId);
                if (cardClient != null && cardClient.CardType == 2)
                {
                    //判断是否是月卡找到月卡
                    monthCardClient = cardClient;
                    monthPayItem = item;
                }
            }
            
        }
        //ui数据绑定
        BindPropManager.BindProp(ObjectManager.mRole, "MonthCardEndDate", ChangeChargeBtnState);
        BindPropManager.BindProp(ObjectManager.mRole, "CardPickedFlag", ChangeChargeBtnState);

        if (CRoleObject.HaveMonthCard())
        {            
            // The countdown length is the end date minus the current UTC time. The callback shows
            // the remaining time while the count is positive and hides the label once it reaches
            // zero or below.
            TimerManager.AddTimerCount("MonthTimer", monthDate - UtilTools.GetUTCTime(), (count, args) =>
            {
                if (count > 0)
                {
                    monthCardDate.text = UtilTools.HandleTime(count);
                    monthCardDate.gameObject.SetActive(true);
                }
                else
                {
                    monthCardDate.gameObject.SetActive(false);
                }
            });
        }
        else
        {
            monthCardDate.gameObject.SetActive(false);
        }
        if (monthCardClient != null)
        {
            BindText(cardDesc, TextManager.GetUIString(monthCardClient.CardDesc));
            
        }
    }  
    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        ShowDailyAward();       
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        // OnOpen adds a new set of reward items on each open, so they are returned here. Clearing
        // the list keeps the same items from being recycled again on the next close.
        TimerManager.Destroy("MonthTimer");
        foreach (NormalItem item in awardList)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, item.gameObject);
        }
        awardList.Clear();
    }

    private void ChangeChargeBtnState(Galletro.Client.Core.IGameSceneObject sceneObj)
    {
        
        // An end date before now means there is no active card, so the button offers buying. An
        // end date equal to now still counts as active.
        if (monthDate < UtilTools.GetUTCTime())
        {
            curState = ChargeState.Charge;
        }
        else
        {
            // Only the bits above the lowest two are tested. For non-negative flags, 3 >> 2 is 0
            // and gives Award, while 4 >> 2 is 1 and gives Received.
            if (pickFlag >> 2 == 0)
            {
                curState = ChargeState.Award;
            }
            else
            {
                curState = ChargeState.Received;
            }                
        }       
    }

    void OnReciveMonthAward()
    {
        //通知服务器告诉我领取月卡奖励
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SHOP, new object[] { 10, 2});
    }

    void OnBuyMonthCard()
    {
        // monthPayItem is the entry matched to the card template in OnInit.
        MessageHandler.OnLogicShopOrder(monthPayItem.productId);
    }

    private void ShowDailyAward()
    {
        if (monthCardClient == null)
        {
            return;
        }
        Dictionary<ItemInfo, int> keyValuePairs = new Dictionary<ItemInfo, int>();
        // Awards is parsed into item and count pairs. Each pair becomes a NormalItem under the
        // scroll content and is tracked in awardList so that OnClose can recycle it.
        if (UtilsProp.GetItemInfoByStr(monthCardClient.Awards, ref keyValuePairs))
        {
            foreach (KeyValuePair<ItemInfo, int> keyValue in keyValuePairs)
            {
                NormalItem item = UIManager.CreateNormalItem(keyValue.Key, keyValue.Value);
                item.transform.AttachTo(awardsParent);
                awardList.Add(item);
            }
        }
        
    }

    /// <summary>
    /// The three values select the three button labels, state_1 to state_3, and the buy, claim or
    /// disabled behaviour in curState.
    /// </summary>
    private enum ChargeState
    {
        Charge = 1,
        Award = 2,
        Received = 3,
    }
}
