/*
 * Runs a quick-purchase dialog for one item, sold either through commerce for trade silver or
 * through the shop for gold. OnOpen takes a template or its id, a required count and an optional
 * completion callback. It then either reads the commerce price and stock at once, or queries the
 * shops and waits for payShoppingCallBack to reach ShowMallInfo. Both paths end in ShowDetailInfo,
 * which shows the panel, fills the quantity and cost and subscribes the purchase and money
 * listeners that OnClose removes. The quantity lives only as text in lblInput and is parsed again
 * by every button, cost refresh and purchase.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FastShopPanel : PanelLogic
{
	private Button btnClosed;
	private Button btnClosed2;
	private Text lblLimit;
	private Button inputField;
	private Text lblInput;
	private Button btnMinus;
	private Button btnPlus;
	private Button btnAddTen;
	private Text lblCost;
	private UGUISprite costSprite;
	private Text lblOwn;
	private UGUISprite ownSprite;
	private Button btnExchange;
	private Transform itemPoint;
	private Text itemName;
	private Toggle autoExchange;
	private NormalItem normalItem;

	/// <summary>
	/// Upper bound for the quantity controls and the purchase check, set in ShowDetailInfo from the
	/// remaining stock or allowance; it is int.MaxValue for a shop good with no limit.
	/// </summary>
	private int limitNum;

	private int unitPrice;

	/// <summary>
	/// Count of the item the caller needs; ShowDetailInfo subtracts what the player already holds
	/// to prefill the quantity.
	/// </summary>
	private int reqNum;

	private FastShopTpl fastShopTpl;

	/// <summary>
	/// Optional action from the third open parameter, run after a successful purchase just before
	/// the panel hides.
	/// </summary>
	private Action mCompleteCallBack;

	public FastShopPanel() : base("FastShopPanel")
	{

	}

	/// <summary>
	/// Finds each widget by its path under the panel root. The buy button is not bound here,
	/// because ShowDetailInfo binds it to a handler chosen by the sale place.
	/// </summary>
	protected override void OnInit()
	{
		base.OnInit();
		this.lblLimit = Extensions.FindChild<Text>(base.gameObject, "BG/LimitBg/Title", null);
		this.inputField = Extensions.FindChild<Button>(base.gameObject, "BG/Num/InputField", null);
		this.lblInput = Extensions.FindChild<Text>(base.gameObject, "BG/Num/InputField/Text", null);
		this.btnMinus = Extensions.FindChild<Button>(base.gameObject, "BG/Num/Minus", null);
		this.btnPlus = Extensions.FindChild<Button>(base.gameObject, "BG/Num/Plus", null);
        this.btnAddTen = Extensions.FindChild<Button>(base.gameObject, "BG/Num/btnAddTen", null);
        this.lblCost = Extensions.FindChild<Text>(base.gameObject, "BG/CostBG/Num", null);
		this.costSprite = Extensions.FindChild<UGUISprite>(base.gameObject, "BG/CostBG/Icon", null);
		this.lblOwn = Extensions.FindChild<Text>(base.gameObject, "BG/OwnBG/Num", null);
		this.ownSprite = Extensions.FindChild<UGUISprite>(base.gameObject, "BG/OwnBG/Icon", null);
		this.itemPoint = Extensions.FindChild<Transform>(base.gameObject, "BG/ItemPoint", null);
		this.itemName = Extensions.FindChild<Text>(base.gameObject, "BG/ItemPoint/Name", null);
		this.btnExchange = Extensions.FindChild<Button>(base.gameObject, "btnBuy", null);
		this.autoExchange = Extensions.FindChild<Toggle>(base.gameObject, "BG/TradeSilverToggle", null);
        this.btnClosed = Extensions.FindChild<Button>(base.gameObject, "ClosedBtn", null);
		this.btnClosed2 = Extensions.FindChild<Button>(base.gameObject, "CloseBtn2", null);
        this.BindButtons();
	}

	protected override void OnOpen(params object[] showParams)
	{
		base.OnOpen(showParams);
        // Subscribed before any branch so that the shop query below can reach ShowMallInfo when
        // its reply arrives.
        ObjectManager.mRole.payShoppingCallBack.AppendCalls(new UserDelegate.OnCallBack(this.ShowMallInfo));
		// With fewer than two parameters, the template and required count keep the values from the
		// previous opening.
		if (showParams.Length >= 2)
		{
			if (showParams[0] is FastShopTpl)
			{
				this.fastShopTpl = (FastShopTpl)showParams[0];
			}
			else
			{
				// A first parameter that is not a template is cast to string and used as a
				// template id, so any other type throws here.
				this.fastShopTpl = TemplateManager.GetTemplateData<FastShopData>().GetTemplate((string)showParams[0]);
			}
			this.reqNum = (int)showParams[1];
		}
		if (this.fastShopTpl != null)
		{
			if (this.fastShopTpl.SalePlace != (int)FastShopPanel.EnumSalePlace.Commerce)
			{
				if (this.fastShopTpl.SalePlace != (int)FastShopPanel.EnumSalePlace.Shop)
				{
					// Any sale place other than Commerce or Shop closes the panel at once.
					this.HideSelf();
				}
				else
				{
					// The panel stays inactive until the shop list arrives, and ShowDetailInfo
					// then reactivates it.
					base.gameObject.SetActive(false);
					MessageHandler.OnQueryShops();
				}
			}
			else
			{
				base.gameObject.SetActive(false);
				long price;
				int leftCount;
				// Commerce price and stock are read from local role data, so the details show
				// immediately; the long price is narrowed to int.
				ObjectManager.mRole.GetCommerceInfo(this.fastShopTpl.ItemId, out price, out leftCount);
				this.ShowDetailInfo(leftCount, (int)price);
            }
        }
        else
		{
			this.HideSelf();
		}
		// Reset when absent, so a callback from an earlier opening is not run.
		if (showParams.Length >= 3)
		{
			this.mCompleteCallBack = (Action)showParams[2];
		}
		else
		{
			this.mCompleteCallBack = null;
		}
	}

	protected override void OnClose(bool pushSelf)
	{
		base.OnClose(pushSelf);
		// The pooled item view is only loaded when item info was found, so it may be null here.
		if (this.normalItem != null)
		{
			UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, this.normalItem.gameObject);
		}
        ObjectManager.mRole.payShoppingCallBack.RemoveCalls(new UserDelegate.OnCallBack(this.ShowMallInfo));
		ObjectManager.mRole.onCommerceBuySuccess.RemoveCalls(new UserDelegate.OnCallBack(this.OnCommerceBuySuccess));
		MessageHandler.onExchangeSuccess.RemoveCalls(new UserDelegate.OnCallBack(this.ExchangSuccess));
		ObjectManager.mRole.onMallBuySuccess.RemoveCalls(new UserDelegate.OnCallBack(this.OnMallBuySuccess));
		ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_Gold, new MoneyRecordData.DelegateFunction(this.OnMoneyCallback));
		ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER, new MoneyRecordData.DelegateFunction(this.OnMoneyCallback));
	}

	private void BindButtons()
	{
		this.BindButton(this.btnPlus, delegate
		{
			// Plus stops at limitNum, so with a limit of zero or less it never increments.
			if (int.Parse(this.lblInput.text) < this.limitNum)
			{
				this.lblInput.text = (int.Parse(this.lblInput.text) + 1).ToString();
				this.RefreshCost();
			}
		}, UIBase.ButtonAniType.shake, true, 0f, 118);
		this.BindButton(this.btnMinus, delegate
		{
			// Minus never takes the quantity below one.
			if (int.Parse(this.lblInput.text) > 1)
			{
				this.lblInput.text = (int.Parse(this.lblInput.text) - 1).ToString();
				this.RefreshCost();
			}
		}, UIBase.ButtonAniType.shake, true, 0f, 118);
		this.BindButton(this.btnAddTen, delegate
		{
			// Adds ten but clamps to the limit: 95 with a limit of 100 becomes 100, not 105.
			if (int.Parse(this.lblInput.text) + 10 > this.limitNum)
			{
				this.lblInput.text = this.limitNum.ToString();
			}
			else
			{
				this.lblInput.text = (int.Parse(this.lblInput.text) + 10).ToString();
			}
			this.RefreshCost();
		}, UIBase.ButtonAniType.shake, true, 0f, 118);
        this.BindButton(this.inputField, delegate
		{
			// The numeric input panel gets the same 1 to limitNum range as the buttons.
			NumInputPanel.ShowInputPanel(1, this.limitNum, delegate (int result)
			{
				this.lblInput.text = result.ToString();
				this.RefreshCost();
			}, false);
        }, UIBase.ButtonAniType.shake, true, 0f, 118);
		this.BindButton(this.btnClosed, new UnityEngine.Events.UnityAction(this.HideSelf), UIBase.ButtonAniType.shake, true, 0f, 118);
		this.BindButton(this.btnClosed2, new UnityEngine.Events.UnityAction(this.HideSelf), UIBase.ButtonAniType.shake, true, 0f, 118);
    }

    public void ShowMallInfo(object[] args)
    {
        MessageDefine.PayGoodInfo payGoodInfo = null;
        // Takes the first good whose strId matches the template item id across all lists; the
        // outer loop stops once a match is found.
        foreach (KeyValuePair<string, List<MessageDefine.PayGoodInfo>> keyValuePair in ObjectManager.mRole.payGoodInfoDic)
        {
            if (payGoodInfo != null)
            {
                break;
            }
            int index = 0;
            while (index < keyValuePair.Value.Count)
            {
                if (keyValuePair.Value[index].strId == this.fastShopTpl.ItemId)
                {
                    payGoodInfo = keyValuePair.Value[index];
                    break;
                }
                else
                {
                    index++;
                }
            }
        }
        if (payGoodInfo != null)
        {
            int leftNum = int.MaxValue;
            // A nonzero count means a total stock, so what remains is count minus sold. Otherwise
            // a nonzero dailyBuy is a per-player daily cap. If both are zero, the good has no limit.
            if (payGoodInfo.count != 0)
            {
                leftNum = payGoodInfo.count - payGoodInfo.sold;
            }
            else if (payGoodInfo.dailyBuy != 0)
            {
                leftNum = payGoodInfo.dailyBuy - payGoodInfo.myNum;
            }
            this.ShowDetailInfo(leftNum, payGoodInfo.price);
        }
        else
        {
            // The item is absent from the shop data, so the panel closes.
            this.HideSelf();
        }
    }

    private void ShowDetailInfo(int leftNum, int price)
	{
		base.gameObject.SetActive(true);
		this.limitNum = leftNum;
		this.unitPrice = price;
		// The prefill is the shortfall against reqNum, capped by the remaining count, which counts
		// as 1 when nothing is left. Needing 5 and owning 2 with 10 left shows 3; needing 5 with 0
		// left shows 1.
		int missing = this.reqNum - ObjectManager.mRole.GetItemCountByItemId(this.fastShopTpl.ItemId);
		int cap = (leftNum > 0) ? leftNum : 1;
		this.lblInput.text = ((missing > cap) ? cap.ToString() : missing.ToString());
		this.RefreshCost();
		// The sale place chooses the currency icons, whether the auto-exchange toggle shows, which
		// success and money listeners are added and which handler the buy button runs.
		if (this.fastShopTpl.SalePlace != (int)FastShopPanel.EnumSalePlace.Shop)
		{
			if (this.fastShopTpl.SalePlace == (int)FastShopPanel.EnumSalePlace.Commerce)
			{
				this.costSprite.spriteName = "money_16";
				this.ownSprite.spriteName = "money_16";
				this.autoExchange.gameObject.SetActive(true);
				ObjectManager.mRole.onCommerceBuySuccess.AppendCalls(new UserDelegate.OnCallBack(this.OnCommerceBuySuccess));
				MessageHandler.onExchangeSuccess.AppendCalls(new UserDelegate.OnCallBack(this.ExchangSuccess));
				ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER, new MoneyRecordData.DelegateFunction(this.OnMoneyCallback), true);
				this.BindButton(this.btnExchange, new UnityEngine.Events.UnityAction(this.OnCommerceBuy), UIBase.ButtonAniType.shake, true, 0f, 118);
			}
		}
		else
		{
			this.costSprite.spriteName = "buff_yuanbao";
			this.ownSprite.spriteName = "buff_yuanbao";
			this.autoExchange.gameObject.SetActive(false);
			ObjectManager.mRole.onMallBuySuccess.AppendCalls(new UserDelegate.OnCallBack(this.OnMallBuySuccess));
			ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_Gold, new MoneyRecordData.DelegateFunction(this.OnMoneyCallback), true);
			this.BindButton(this.btnExchange, new UnityEngine.Events.UnityAction(this.OnMallBuy), UIBase.ButtonAniType.shake, true, 0f, 118);
		}
		// The item preview and coloured name are only filled when item info exists for the id.
		ItemInfo itemInfo = UtilsProp.GetItemInfo(this.fastShopTpl.ItemId, 0);
		if (itemInfo != null)
		{
			this.normalItem = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
			NormalItem.NormalItemParam arg = new NormalItem.NormalItemParam
			{
				num = 0L,
				itemInfo = itemInfo,
				showTip = true
			};
			this.itemName.text = ObjectManager.mRole.GetColorName(itemInfo);
			this.normalItem.Open(new object[]
			{
				arg
			});
			Extensions.AttachTo(this.normalItem.transform, this.itemPoint, true);
		}
		this.lblLimit.text = string.Format(TextManager.GetUIString("FastShopPanel_Limit"), leftNum);
	}

	private void OnCommerceBuy()
	{
		// Shortfall of trade silver for the chosen quantity; zero or less means the balance
		// already covers the order.
		long num = (long)(this.unitPrice * int.Parse(this.lblInput.text) - (int)ObjectManager.mRole.moneyData.MCTradeSilver);
		if (num <= 0L)
		{
			// Quantities over the limit show a tip instead of sending the request.
			if (int.Parse(this.lblInput.text) > this.limitNum)
			{
				SystemText.ShowNoneSystemText(TextManager.GetUIString("FastShopPanel_Tip"), true);
			}
			else
			{
				MessageHandler.OnCommerceBuy(this.fastShopTpl.ItemId, UtilTools.IntParse(this.lblInput.text, 0));
			}
		}
		else if (this.autoExchange.isOn)
		{
			// With auto exchange on, the missing silver is bought with gold at the configured
			// rate; if no rate is found, nothing happens.
			CapitalExchangeTpl exchangeRatio = ObjectManager.mRole.GetExchangeRatio(MoneyRecordData.CapitalType.CAPITAL_Gold, MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER);
			if (exchangeRatio != null)
			{
				// Rounds up so the exchange yields at least the shortfall: 250 silver missing at a
				// rate of 100 needs 3 gold.
				int num2 = (int)Math.Ceiling((double)num / (double)exchangeRatio.ExchangeRate);
				if (num2 <= ObjectManager.mRole.moneyData.MGold)
				{
					// The purchase itself is sent later, from ExchangSuccess, once the exchange
					// reply comes back.
					MessageHandler.OnLogicExchange(exchangeRatio.ID, num2);
				}
				else
				{
					// Without enough gold either, the exchange panel opens with the full cost of
					// the order, not just the shortfall.
					UIManager.CreatePanel<ExchangePanel>(true, new object[]
					{
						MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER,
						this.unitPrice * int.Parse(this.lblInput.text)
					});
				}
			}
		}
		else
		{
			UIManager.CreatePanel<ExchangePanel>(true, new object[]
			{
				MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER,
				this.unitPrice * int.Parse(this.lblInput.text)
			});
		}
	}

	private void OnMallBuy()
	{
		// Same check in gold for shop goods. There is no automatic exchange here, and a shortfall
		// opens the charge tab of the payment panel.
		long num = (long)(this.unitPrice * int.Parse(this.lblInput.text) - (int)ObjectManager.mRole.moneyData.MGold);
		if (num <= 0L)
		{
			if (int.Parse(this.lblInput.text) > this.limitNum)
			{
				SystemText.ShowNoneSystemText(TextManager.GetUIString("FastShopPanel_Tip"), true);
			}
			else
			{
				MessageHandler.OnLogicShopping(this.fastShopTpl.ItemId, int.Parse(this.lblInput.text));
			}
		}
		else
		{
			UIManager.CreatePanel<PayShoppingPanel>(true, new object[]
			{
				ShopPanelTab.Charge
			});
		}
	}

	private void RefreshCost()
	{
		// Compares the cost with the balance of the sale place's currency and shows the cost in
		// red when it is higher. For any other sale place the balance stays 0.
		int cost = this.unitPrice * int.Parse(this.lblInput.text);
		int balance = 0;
		if (this.fastShopTpl.SalePlace != (int)FastShopPanel.EnumSalePlace.Shop)
		{
			if (this.fastShopTpl.SalePlace == (int)FastShopPanel.EnumSalePlace.Commerce)
			{
				balance = (int)ObjectManager.mRole.moneyData.MCTradeSilver;
			}
		}
		else
		{
			balance = (int)ObjectManager.mRole.moneyData.MGold;
		}
		if (cost > balance)
		{
			this.lblCost.text = LabelTool.RedString(cost.ToString());
		}
		else
		{
			this.lblCost.text = cost.ToString();
		}
		this.lblOwn.text = balance.ToString();
	}

	public void ExchangSuccess(object[] args)
	{
		int replyCode = (int)args[0];
		// Only a reply code of 7 for a commerce good continues the purchase started by
		// OnCommerceBuy, using the quantity in the input at that moment.
		if (this.fastShopTpl.SalePlace == (int)FastShopPanel.EnumSalePlace.Commerce && replyCode == 7)
		{
			MessageHandler.OnCommerceBuy(this.fastShopTpl.ItemId, UtilTools.IntParse(this.lblInput.text, 0));
		}
	}

	private void OnCommerceBuySuccess(object[] args)
	{
		// Only a first argument of zero counts as success; any other value leaves the panel open.
		if ((int)args[0] == 0)
		{
			if (this.mCompleteCallBack != null)
			{
				this.mCompleteCallBack();
			}
			this.HideSelf();
		}
	}

	private void OnMallBuySuccess(object[] args)
	{
		// Unlike the commerce path, every mall success notification runs the callback and closes
		// the panel.
		if (this.mCompleteCallBack != null)
		{
			this.mCompleteCallBack();
		}
		this.HideSelf();
	}

	private void OnMoneyCallback(long value)
	{
		// The new amount is ignored, because RefreshCost reads the balance again itself.
		this.RefreshCost();
	}

	/// <summary>
	/// Compared by integer value with the template's SalePlace: None is 0, Commerce 1 and Shop 2.
	/// </summary>
	public enum EnumSalePlace
	{
		None,
		Commerce,
		Shop
	}
}
