/*
 * Lets the player exchange a higher currency for copper or trade silver, as shown by the template
 * ratios it reads. OnOpen takes the target currency, the amount wanted and an optional callback,
 * then pre-fills how many source units are needed. The plus, minus, number-input and toggle
 * handlers change the count held in lblInput's text. ShowExchangeInfo then redraws the icons, the
 * cost colour and the resulting amount, and stores the matching exchange template in
 * curExchangeTpl. The exchange button sends that template and count, and the success callback
 * reports the gain, may run the caller's callback and closes the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
public class ExchangePanel : PanelLogic
{
	#region 成员
	/// <summary>
	/// Upper bound for the source count, used by plus, typed input and currency switching; the
	/// count never goes below 1 through these controls.
	/// </summary>
	private const int MaxLimit = 99999;
	private Button btnClosed;  // 关闭按钮
	private Button btnClosed2;
	/// <summary>
	/// A button, not an input field: tapping it opens NumInputPanel, and the chosen number is
	/// written into lblInput.
	/// </summary>
	private Button inputField;  // 兑换货币数量input
	private Text lblInput;  // 兑换资金数量
	private Button btnMinus;
	private Button btnPlus;
	private ToggleGroup toggleGroup;  // toggle group
	private Toggle tradeSilverToggle;  // 交易献金
	private Toggle silverToggle;  // 银票
	private UGUISprite ImgCur; // 当前资金图标
	private Text lblCurNum;  // 当前资金
	private UGUISprite ImgNext;  // 下一资金图标
	private Text lblNextNum;  // 下一兑换资金
	private Button btnExchange;  // 购买按钮
	/// <summary>
	/// Template last chosen by ShowExchangeInfo or ToggleExchangeCopper; its ID is what the
	/// exchange button sends.
	/// </summary>
	private CapitalExchangeTpl curExchangeTpl;
	/// <summary>
	/// Currency the caller wants to obtain, set from showParams[0] in OnOpen.
	/// </summary>
	private MoneyRecordData.CapitalType capitalType;
	private int mTsToCRate;
	private int mSToCRate;
	private int mSToTsRate;
	private Action mCompleteCallBack;
	/// <summary>
	/// Amount of capitalType the caller needs; ExchangSuccess runs mCompleteCallBack only once the
	/// player holds at least this much.
	/// </summary>
	private int mCapitalNeed;
	#endregion

	#region 初始化
	public ExchangePanel() : base("ExchangePanel") { }

	protected override void OnInit()
	{
		base.OnInit();

		btnClosed = gameObject.FindChild<Button>("ClosedBtn");
		btnClosed2 = gameObject.FindChild<Button>("CloseBtn2");
		inputField = gameObject.FindChild<Button>("BG/Num/InputField");
		lblInput = gameObject.FindChild<Text>("BG/Num/InputField/Text");
		btnMinus = gameObject.FindChild<Button>("BG/Num/Minus");
		btnPlus = gameObject.FindChild<Button>("BG/Num/Plus");
		toggleGroup = gameObject.FindChild<ToggleGroup>("BG/ToggleGroup");
		tradeSilverToggle = gameObject.FindChild<Toggle>("BG/ToggleGroup/TradeSilverToggle");
		silverToggle = gameObject.FindChild<Toggle>("BG/ToggleGroup/SilverToggle");
		ImgCur = gameObject.FindChild<UGUISprite>("BG/ExchangeTip/CurCoin/Icon");
		lblCurNum = gameObject.FindChild<Text>("BG/ExchangeTip/CurCoin/Num");
		ImgNext = gameObject.FindChild<UGUISprite>("BG/ExchangeTip/NextCoin/Num/Icon");
		lblNextNum = gameObject.FindChild<Text>("BG/ExchangeTip/NextCoin/Num");
		btnExchange = gameObject.FindChild<Button>("BG/btnBuy");

		BindButtons();

		// Rates are read once at init: trade silver to copper, gold to copper and gold to trade
		// silver, in that order into the three rate fields.
		CapitalExchangeTpl exchangeTpl = ObjectManager.mRole.GetExchangeRatio(MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER, MoneyRecordData.CapitalType.CAPITAL_COPPER);
		mTsToCRate = exchangeTpl.ExchangeRate;
		exchangeTpl = ObjectManager.mRole.GetExchangeRatio(MoneyRecordData.CapitalType.CAPITAL_Gold, MoneyRecordData.CapitalType.CAPITAL_COPPER);
		mSToCRate = exchangeTpl.ExchangeRate;
		exchangeTpl = ObjectManager.mRole.GetExchangeRatio(MoneyRecordData.CapitalType.CAPITAL_Gold, MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER);
		mSToTsRate = exchangeTpl.ExchangeRate;
		// Registered here and removed in OnClose.
		MessageHandler.onExchangeSuccess.AppendCalls(ExchangSuccess);
	}
	#endregion

	#region 打开关闭
	protected override void OnOpen(object[] showParams)
	{
		if (showParams.Length < 1)
			return;
		// The capital type arrives boxed as an int, so it is unboxed to int before the enum cast.
		capitalType = (MoneyRecordData.CapitalType)(int)showParams[0];
		if (showParams.Length >= 2)
		{
			mCapitalNeed = (int)showParams[1];
			switch (capitalType)
			{
				default:
					break;
				case MoneyRecordData.CapitalType.CAPITAL_COPPER:
					// 选择高价货币
					int needCountTs = (int)Math.Ceiling((float)mCapitalNeed / (float)mTsToCRate);
					int needCount = (int)Math.Ceiling((float)mCapitalNeed / (float)mSToCRate);
					lblInput.text = needCountTs.ToString();
					if (ObjectManager.mRole.moneyData.MCTradeSilver < needCountTs)
					{
						lblInput.text = needCount.ToString();
						silverToggle.isOn = true;
						tradeSilverToggle.isOn = false;
					}
					break;
				case MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER:
					needCount = (int)Math.Ceiling((float)mCapitalNeed / (float)mSToTsRate);
					lblInput.text = needCount.ToString();
					break;
			}
			
			if (showParams.Length >= 3)
				mCompleteCallBack = (Action)showParams[2];
		}
		ShowExchangeInfo();
	}

	protected override void OnClose(bool pushSelf)
	{
		base.OnClose(pushSelf);
		MessageHandler.onExchangeSuccess.RemoveCalls(ExchangSuccess);
	}
	#endregion

	#region 按钮回调
	private void BindButtons()
	{
		BindButton(btnClosed, HideSelf);
		BindButton(btnClosed2, HideSelf);

		BindButton(btnExchange, () =>
		{
			switch (capitalType)
			{
				default:
					break;
				case MoneyRecordData.CapitalType.CAPITAL_COPPER:
					// A trade-silver count the player cannot afford switches the choice to gold,
					// and the gold check below then applies.
					if (tradeSilverToggle.isOn && ObjectManager.mRole.moneyData.MCTradeSilver < int.Parse(lblInput.text))
					{
						silverToggle.isOn = true;
					}
					// 是否能且只有购买金元
					if (silverToggle.isOn && !ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_Gold, int.Parse(lblInput.text), true))
					{
						HideSelf();
						return;
					}
					break;
				case MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER:
					if (!ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_Gold, int.Parse(lblInput.text), true))
					{
						HideSelf();
						return;
					}
					break;
			}			
			// Sends the count as written in lblInput together with the template picked by the last
			// refresh, so the request matches what the panel shows.
			MessageHandler.OnLogicExchange(curExchangeTpl.ID, int.Parse(lblInput.text));
		});

		BindButton(btnPlus, () =>
		{
			// Plus stops at MaxLimit and minus stops at 1, but both always refresh the display.
			if (int.Parse(lblInput.text) < MaxLimit)
			{
				lblInput.text = (int.Parse(lblInput.text) + 1).ToString();
			}
			ShowExchangeInfo();

		});

		BindButton(btnMinus, () =>
		{
			if (int.Parse(lblInput.text) > 1)
			{
				lblInput.text = (int.Parse(lblInput.text) - 1).ToString();
			}
			ShowExchangeInfo();
		});

		BindButton(inputField, () =>
		{
			// The typed amount is capped by the balance of the source currency picked by the
			// toggles; with no matching case the cap stays MaxLimit.
			int maxNum = MaxLimit;
			switch (capitalType)
			{
				default:
					break;
				case MoneyRecordData.CapitalType.CAPITAL_COPPER:
					if (tradeSilverToggle.isOn)
					{
						maxNum = (int)ObjectManager.mRole.moneyData.MCTradeSilver;
					}
					if (silverToggle.isOn)
					{
						maxNum = (int)ObjectManager.mRole.moneyData.MGold;
					}
					break;
				case MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER:
					maxNum = (int)ObjectManager.mRole.moneyData.MGold;
					break;
			}

			// Clamps the cap into 1..MaxLimit: a zero balance still allows 1, and a balance of
			// 150000 is capped at 99999.
			maxNum = maxNum == 0 ? 1 : maxNum;
			maxNum = maxNum > MaxLimit ? MaxLimit : maxNum;
			NumInputPanel.ShowInputPanel(1, maxNum, (result) =>
			{
				lblInput.text = result.ToString();
				ShowExchangeInfo();
			},false);
		});
	}
	#endregion

	#region 功能函数
	private void ShowExchangeInfo()
	{
		// The source-currency toggles apply only when copper is the target; trade silver always
		// costs gold.
		toggleGroup.gameObject.SetActive(capitalType == MoneyRecordData.CapitalType.CAPITAL_COPPER);

		// The count turns red when the player cannot pay it in the currency GetCurCapitalCost
		// returns.
		if (ObjectManager.mRole.HaveEnoughMoney(GetCurCapitalCost(), int.Parse(lblInput.text), false))
		{
			lblCurNum.text = lblInput.text;
		}
		else
		{
			// 变红
			lblCurNum.text = lblInput.text.RedString();
		}
		// 刷新 icon
		ShowCapitalIcon(capitalType, ImgNext);
		switch (capitalType)
		{
			default:
				break;
			case MoneyRecordData.CapitalType.CAPITAL_COPPER:
				// For copper, a change of the silver toggle converts the count into the other
				// source currency first, then picks the new template and redraws.
				BindToggle(silverToggle, (arg0) =>
				{
					SetExchangeCost();
					ToggleExchangeCopper();
					ShowExchangeInfo();
				});
				ToggleExchangeCopper();

				break;
			case MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER:
				CapitalExchangeTpl exchangeTpl = ObjectManager.mRole.GetExchangeRatio(MoneyRecordData.CapitalType.CAPITAL_Gold, MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER);
				ShowCapitalIcon(MoneyRecordData.CapitalType.CAPITAL_Gold, ImgCur);
				if (null != exchangeTpl)
				{
					this.curExchangeTpl = exchangeTpl;
					// Shows what the count yields: for example rate 10 and count 3 give 30,
					// formatted by GetBigNum.
					lblNextNum.text = (exchangeTpl.ExchangeRate * int.Parse(lblInput.text)).GetBigNum();
				}
				break;
		}
	}

	void SetExchangeCost()
	{
		// Keeps the copper value roughly the same when switching source. Example: 3 trade silver
		// at trade-silver rate 1000 is 3000 copper, which at gold rate 100 becomes 30 gold,
		// rounded up; the reverse branch divides by the trade-silver rate.
		int gold = 0;
		if (silverToggle.isOn)
		{
			// 转成铜钱数量
			gold = int.Parse(lblInput.text) * mTsToCRate;
			lblInput.text = ((int)Math.Ceiling((float)gold / (float)mSToCRate)).ToString();
		}
		if (tradeSilverToggle.isOn)
		{
			// 转成铜钱数量
			gold = int.Parse(lblInput.text) * mSToCRate;
			lblInput.text = ((int)Math.Ceiling((float)gold / (float)mTsToCRate)).ToString();
		}
		// A conversion into the cheaper currency can exceed MaxLimit, so the count is clamped.
		if (int.Parse(lblInput.text) > MaxLimit)
		{
			lblInput.text = MaxLimit.ToString();
		}
	}

	void ToggleExchangeCopper()
	{
		CapitalExchangeTpl exchangeTpl = null;
		// With the trade-silver toggle off, gold is taken as the source.
		if (tradeSilverToggle.isOn)
		{
			ShowCapitalIcon(MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER, ImgCur);
			exchangeTpl = ObjectManager.mRole.GetExchangeRatio(MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER, MoneyRecordData.CapitalType.CAPITAL_COPPER);
		}
		else
		{
			ShowCapitalIcon(MoneyRecordData.CapitalType.CAPITAL_Gold, ImgCur);
			exchangeTpl = ObjectManager.mRole.GetExchangeRatio(MoneyRecordData.CapitalType.CAPITAL_Gold, MoneyRecordData.CapitalType.CAPITAL_COPPER);
		}
		if (null != exchangeTpl)
		{
			this.curExchangeTpl = exchangeTpl;
			lblNextNum.text = (exchangeTpl.ExchangeRate * int.Parse(lblInput.text)).GetBigNum();
		}
	}

	void ShowCapitalIcon(MoneyRecordData.CapitalType capitalType, UGUISprite icon)
	{
		switch (capitalType)
		{
			case MoneyRecordData.CapitalType.CAPITAL_COPPER:
				icon.spriteName = "buff_tongqian01";
				break;
			case MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER:
				icon.spriteName = "money_16";
				break;
			case MoneyRecordData.CapitalType.CAPITAL_Gold:
				icon.spriteName = "buff_yuanbao";
				break;
		}
		icon.GetComponent<Image>().SetNativeSize();
	}


	/// <summary>
	/// Returns the currency spent for the current target and toggles; copper is the fallback when
	/// no case matches.
	/// </summary>
	private MoneyRecordData.CapitalType GetCurCapitalCost()
	{
		switch (capitalType)
		{
			default:
				break;
			case MoneyRecordData.CapitalType.CAPITAL_COPPER:
				if (tradeSilverToggle.isOn)
				{
					return MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER;
				}
				if (silverToggle.isOn)
				{
					return MoneyRecordData.CapitalType.CAPITAL_Gold;
				}
				break;
			case MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER:
				return MoneyRecordData.CapitalType.CAPITAL_Gold;
		}
		return MoneyRecordData.CapitalType.CAPITAL_COPPER;

	}
	#endregion

	#region 回调
	public void ExchangSuccess(object[] args)
	{
		// args[0] is the received currency type as an int and args[1] the amount received.
		int capitalType = (int)args[0]; // 兑换得到的货币类型
		int amount = (int)args[1];
		// 添加到物品获得界面
		ItemPickPanel pickPanel = ObjectManager.mRole.mItemPickPanel;
		if (null != pickPanel)
		{
			switch (capitalType)
			{
				default:
					break;
				case (int)MoneyRecordData.CapitalType.CAPITAL_COPPER:
					pickPanel.AddExpOrCopper(amount);
					break;
				case (int)MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER:
					pickPanel.AddItem("CapitalTradeSilver", amount);
					break;
			}
		}
		
		if(null != mCompleteCallBack)
		{
			// The caller's callback waits until the player actually holds mCapitalNeed of the
			// target currency; a smaller exchange only closes the panel.
			if (ObjectManager.mRole.HaveEnoughMoney(this.capitalType, mCapitalNeed))
			{
				mCompleteCallBack.Invoke();
			}
		}
		// If an EscortPanel is open, its escort start request is sent again after the exchange.
		if (UIManager.HasPanel<EscortPanel>())
		{
			EscortPanel panel = UIManager.GetPanelScript<EscortPanel>();
			panel.Request_Escort_Start();
		}
		HideSelf();
	}

	#endregion
}
