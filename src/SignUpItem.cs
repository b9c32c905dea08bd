/*
 * Shows one day of a sign-in reward grid and handles its click according to the state type passed
 * to Open. Type 2 sends a normal sign-in, type 3 offers a paid make-up sign-in after a cost
 * prompt, and any other type shows the reward item's tip. Type 1 also shows the GetBg overlay, and
 * type 3 shows the Supplement marker.
 */
using UnityEngine;
using UnityEngine.UI;

public class SignUpItem : SubPanelLogic
{
	public TplSignUp signUp;

	private UGUISprite frame;

	private GameObject vipBg;

	private Text vip;

	private GameObject buqian;

	private GameObject black;

	private Image icon;

	private Text count;

	private Button showBtn;

	private int type;

	protected override void OnInit()
	{
		base.OnInit();
		this.frame = base.gameObject.FindChild<UGUISprite>("ItemFrame", null);
		this.vip = base.gameObject.FindChild<Text>("vipText", null);
		this.vipBg = base.gameObject.FindChild("VIP", null);
		this.buqian = base.gameObject.FindChild("Supplement", null);
		this.black = base.gameObject.FindChild("GetBg", null);
		this.icon = base.gameObject.FindChild<Image>("ItemPic", null);
		this.count = base.gameObject.FindChild<Text>("ItemCount", null);
		this.showBtn = base.GetComponent<Button>();
		base.BindButton(this.showBtn, delegate
		{
			if (this.type == 2)
			{
				GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SIGN_IN, new object[]
				{
					1,
					0
				});
			}
			else if (this.type == 3)
			{
				// A make-up is allowed only when the activity panel's canSign is 0; otherwise the
				// Sign_Tip text appears.
				if (UIManager.GetPanelScript<WonderfulActivityPanel>().canSign == 0)
				{
					// The price grows with each make-up: curFillCheck 2 and a SignCost config
					// value of 10 give (2+1)*10 = 30 of CAPITAL_TRADE_SILVER.
					int cost = (ObjectManager.mRole.curFillCheck + 1) * int.Parse(GameConfigManager.GetConfigDataById("SignCost"));
					string message = string.Format(TextManager.GetUIString("SignCost" + string.Empty), cost);
					SystemPrompt.ShowMsgBox(string.Empty, message, PromptType.Style.CANCEL_OK, delegate(PromptType data)
					{
						// The request goes out at once when HaveEnoughMoney returns true; the
						// delegate handed to it sends the same request.
						if (ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER, cost, true, delegate
						{
							GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SIGN_IN, new object[]
							{
								1,
								1
							});
						}, true))
						{
							GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SIGN_IN, new object[]
							{
								1,
								1
							});
						}
					}, null, null, null, string.Empty, string.Empty, true, 0, null, PromptType.LimitTimeType.Sure);
				}
				else
				{
					SystemText.ShowNoneSystemText(TextManager.GetUIString("Sign_Tip"), true);
				}
			}
			else
			{
				Instance.Get<ShowTip>().ShowItemTip(UtilsProp.GetItemInfo(this.signUp.ItemId, 0), ShowTip.OpenType.Others, 0, false, true);
			}
		}, UIBase.ButtonAniType.none, true, 0f, 118);
	}

	protected override void OnOpen(params object[] args)
	{
		this.signUp = (TplSignUp)args[0];
		this.type = (int)args[1];
		this.black.SetActive(this.type == 1);
		this.buqian.SetActive(this.type == 3);
		// A VipMultiLevel of 0 hides the VIP badge; any other value is shown through the
		// SignPanel_Double text.
		if (this.signUp.VipMultiLevel == 0)
		{
			this.vipBg.SetActive(false);
		}
		else
		{
			this.vipBg.SetActive(true);
			this.vip.text = string.Format(TextManager.GetUIString("SignPanel_Double"), this.signUp.VipMultiLevel);
		}
		ItemInfo itemInfo = UtilsProp.GetItemInfo(this.signUp.ItemId, 0);
		if (itemInfo == null)
		{
			// With no item info, the icon, frame and count keep whatever an earlier open set.
			return;
		}
		base.BindImage(this.icon, UtilsProp.GetItemIconPath(itemInfo), null);
		// Fragments use a framed sprite name such as "pinzhi_03_1" for colour 3, while other items
		// use the colour number itself, such as "3".
		this.frame.spriteName = ((itemInfo.IsFrag == 1) ? string.Format("pinzhi_0{0}_1", itemInfo.iColorLevel) : itemInfo.iColorLevel.ToString());
		this.count.text = this.signUp.itemCnt.ToString();
	}
}
