/*
 * Top bar showing three currency amounts: trade silver, gold, and a switchable slot that starts as
 * copper. Amounts are pushed in through callbacks registered on the role's money data, so the
 * labels change without polling. OnClose and MineHide both unregister the same three callbacks.
 * ChangeCapitalType moves the switchable slot's callback to another currency and rebinds its add
 * button. On open the bar slides in with a tween, and MineHide slides it to a different offset.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using DG.Tweening;

public class MoneyTitlePanel : PanelLogic
{
    #region 成员变量

    private Text coinLab;
    private Text silverLab;
    private Text moneyLab;
    private Button moneyAddBtn;
    private Button silverAddBtn;
    private Button coinAddBtn;
    private UGUISprite coinSprite;

    RectTransform root;


    /// <summary>
    /// Currency shown in the switchable slot. ChangeCapitalType reads it to unregister the previous
    /// callback before registering the new one, so it has to match the callback that is live.
    /// </summary>
    MoneyRecordData.CapitalType curType;
    #endregion


    #region 构造和初始化

    public MoneyTitlePanel(string name) : base("MoneyTitlePanel")
	{
		
	}
	
	protected override void OnInit()
	{
		base.OnInit();
        coinLab = gameObject.FindChild<Text>("Root/Coin/Text");
        moneyLab = gameObject.FindChild<Text>("Root/Money/Text");
        silverLab = gameObject.FindChild<Text>("Root/Silver/Text");
        moneyAddBtn = gameObject.FindChild<Button>("Root/Money/btnAddCount");
        silverAddBtn = gameObject.FindChild<Button>("Root/Silver/btnAddCount");
        coinAddBtn = gameObject.FindChild<Button>("Root/Coin/btnAddCount");
        root = gameObject.FindChild<RectTransform>("Root");
        coinSprite = gameObject.FindChild<UGUISprite>("Root/Coin/Icon");
        UIManager.HidePanelIns(gameObject);
	}

	protected override void OnOpen(object[] showParams)
	{
        OnRefresh(showParams);
        PlayAnimation();
	}
    #endregion

    #region 逻辑处理

    void PlayAnimation()
    {
        // Slides the root to y -320 over 0.6 seconds with an ease that overshoots at both ends.
        root.DOAnchorPosY(-320, 0.6f).SetEase(DG.Tweening.Ease.InOutBack);
    }

    protected override void OnRefresh(object[] showParams)
    {
        // Without a role there is no money data to listen to, so nothing is bound.
        if (ObjectManager.mRole == null)
        {
            return;
        }
        BindAllBtn();
        ChangeCapitalType(MoneyRecordData.CapitalType.CAPITAL_COPPER);
        ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER, RefreshSilver, true);
        ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_Gold, RefreshMoney, true);
    }

    protected override void OnClose(bool pushSelf)
    {
        if (ObjectManager.mRole == null)
        {
            return;
        }
        // This unregisters curType rather than copper, because the slot may have been switched
        // after opening.
        ObjectManager.mRole.moneyData.UnRegistMoneyCallback(curType, RefreshCapital);
        ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_Gold, RefreshMoney);
        ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER, RefreshSilver);
    }

    #endregion

    #region 自定义函数

    void BindAllBtn()
    {
        BindButton(moneyAddBtn, delegate {
            UIManager.CreatePanel<PayShoppingPanel>(true, new object[] { ShopPanelTab.Charge });
        }, UIBase.ButtonAniType.shake);

        BindButton(silverAddBtn, delegate
        {
            UIManager.CreatePanel<ExchangePanel>(true, new object[] { MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER });
        }, UIBase.ButtonAniType.shake);
    }


    void RefreshCapital(Int64 value)
    {
        coinLab.text = value.ToString();
    }

    void RefreshSilver(Int64 value)
    {
        silverLab.text = value.ToString();
    }


    void RefreshMoney(Int64 value)
    {
        moneyLab.text = value.ToString();
    }



    /// <summary>
    /// Unregistering with the old curType first leaves only one slot callback live after a switch.
    /// Before the first call, curType holds the enum's default value.
    /// </summary>
    public void ChangeCapitalType(MoneyRecordData.CapitalType capitalType)
    {
        ObjectManager.mRole.moneyData.UnRegistMoneyCallback(curType, RefreshCapital);
        curType = capitalType;
        coinSprite.spriteName = ObjectManager.mRole.GetCapitalIcon(capitalType);
        ObjectManager.mRole.moneyData.RegistMoneyCallback(capitalType, RefreshCapital, true);
        // Copper opens the exchange panel. Any other currency opens an item tip for that
        // currency's item instead; that lambda reads curType at click time, so it follows later
        // switches.
        if (capitalType == MoneyRecordData.CapitalType.CAPITAL_COPPER)
        {
            BindButton(coinAddBtn, delegate
            {
                UIManager.CreatePanel<ExchangePanel>(true, new object[] { MoneyRecordData.CapitalType.CAPITAL_COPPER });
            }, UIBase.ButtonAniType.shake);
        }
        else
        {
            BindButton(coinAddBtn, delegate
            {
                UIManager.CreatePanel<ItemTipPanel>(true, new object[] { UtilsProp.GetItemInfo(ObjectManager.mRole.GetCapitalId(curType)), true });
            }, UIBase.ButtonAniType.shake);
        }

    }

    public void MineHide()
    {
        // Moves to -270, 50 units off the open position, then hides the panel and drops the same
        // three callbacks as OnClose.
        root.DOAnchorPosY(-270, 0.6f).SetEase(DG.Tweening.Ease.InOutBack);
        UIManager.HidePanelIns(gameObject);
        ObjectManager.mRole.moneyData.UnRegistMoneyCallback(curType, RefreshCapital);
        ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_Gold, RefreshMoney);
        ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER, RefreshSilver);
    }

    #endregion
}
