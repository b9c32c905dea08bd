/*
 * Builds the death prompt. OnOpen needs at least six parameters; otherwise it hides the panel.
 * Outside camp battles it creates one revive button per comma-separated option code. In camp
 * battles it uses two fixed buttons and a short countdown that sends the revive request
 * automatically. Three call-for-help buttons each send a request, then stay disabled until a
 * per-helper cooldown timer, started in ShowCD, reaches zero. OnClose cancels only the team-zone
 * revive countdown.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DeadPromptPanel : PanelLogic
{
	Text friendHelpCost;
	public Text m_reviveText;
	public Text m_killedContent;
	public Button m_safeReviveBtn;
	public Button m_placeReviveBtn;
	Button helper01Btn;
	Button helper02Btn;
	Button helper03Btn;
	Text masterCDTxt;
	Text swornCDTxt;
	Text friendCDTxt;
	public GameObject btnPrefab;
	RectTransform btnRoot;
	/// <summary>
	/// Starting count for the "ButtonUnClick" timer, used only in camp battle scenes. The safe
	/// revive button stays non-interactable until the count reaches zero.
	/// </summary>
	int reviveCountdown = 2;
	/// <summary>
	/// Integer codes parsed from the comma-separated option string in ShowKilledContent. Each code
	/// chooses a button label and the code sent with the relive request.
	/// </summary>
	public enum ReviveButtonType
	{
		LOCAL_REVIVE = 0,
		NEAR_REVIVE = 1,
		KING_CITY_REVIVE = 2,
		CANCEL = 3,
		NO_REVIVE = 4,
		EXIT_SECRET = 5,
		REVIVE_MAX = 6,
	}

	GameObject helpListObj;

	public DeadPromptPanel()
		: base("DeadPromptPanel")
	{
	}

	protected override void OnInit()
	{
		base.OnInit();
		friendHelpCost = this.gameObject.FindChild<UIText>("FirendHelpCost");
		selectPoint = this.gameObject.FindChild("SelectPoint");
		m_reviveText = this.gameObject.FindChild<Text>("SafeBtn/Lbl_Revive");
		m_killedContent = this.gameObject.FindChild<Text>("Description");
		m_safeReviveBtn = this.gameObject.FindChild<Button>("SafeBtn");
		m_placeReviveBtn = this.gameObject.FindChild<Button>("PlaceBtn");
		btnPrefab = this.gameObject.FindChild("ButtonPrefab");
		btnRoot = this.gameObject.FindChild<RectTransform>("Buttons");
		helper01Btn = this.gameObject.FindChild<Button>("Helper01");
		helper02Btn = this.gameObject.FindChild<Button>("Helper02");
		helper03Btn = this.gameObject.FindChild<Button>("Helper03");
		masterCDTxt = helper01Btn.transform.FindChild<Text>("Lbl_Revive");
		swornCDTxt = helper02Btn.transform.FindChild<Text>("Lbl_Revive");
		friendCDTxt = helper03Btn.transform.FindChild<Text>("Lbl_Revive");
		helpListObj = this.gameObject.FindChild("HelpList");
		Button cloesBtn = this.gameObject.FindChild<Button>("ClosedBtn");
		BindButton(cloesBtn, delegate ()
		{
		}, UIBase.ButtonAniType.none);
		// The help list is hidden when the scene ID is above 500 or the role's groupID is above
		// -1. In that case the description text moves to y = 0; otherwise it sits at y = 65.
		if (GameSceneManager.sceneID > 500 || ObjectManager.mRole.groupID > -1)
		{
			helpListObj.SetActive(false);
			m_killedContent.rectTransform.localPosition = new Vector3(m_killedContent.rectTransform.localPosition.x, 0, 0);
		}
		else
		{
			helpListObj.SetActive(true);
			m_killedContent.rectTransform.localPosition = new Vector3(m_killedContent.rectTransform.localPosition.x, 65, 0);
		}
		// Each helper button sends its call-help request, shows the success text in its own label
		// and disables itself. The matching countdown handler is what turns it back on.
		BindButton(helper02Btn, delegate ()
		{
			MessageHandler.OnLogicRequestCallHelp(CallTypeDefine.CALL_TYPE_SWORN);
			swornCDTxt.text = TextManager.GetString("CallHelpSuccess");
			helper02Btn.interactable = false;
		});
		BindButton(helper01Btn, delegate ()
		{
			MessageHandler.OnLogicRequestCallHelp(CallTypeDefine.CALL_TYPE_MASTERAPRTC);
			masterCDTxt.text = TextManager.GetString("CallHelpSuccess");
			helper01Btn.interactable = false;
		});
		BindButton(helper03Btn, delegate ()
		{

			// Friend help costs copper, taken from the "CallHelpCost" config value.
			// SendHelpToFriend runs directly when HaveEnoughMoney returns true, and it is also
			// passed to HaveEnoughMoney as its callback.
			if(ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_COPPER , GameConfigManager.GetIntVal("CallHelpCost") , true ,delegate () 
			{   
				SendHelpToFriend();
			}))
			{
				SendHelpToFriend();
			}
				
					
		});
		// The three respawn points send the relive request with 1 and the point index. These
		// buttons sit under selectPoint, which is shown for a near revive in Border mode.
		BindButton("Point1", delegate ()
		{
			GameCommand.SendCustom(CustomHeader.CH_CLIENT_CUSTOMMSG_REQUEST_RELIVE, 1, 1);
		});
		BindButton("Point2", delegate ()
		{
			GameCommand.SendCustom(CustomHeader.CH_CLIENT_CUSTOMMSG_REQUEST_RELIVE, 1, 2);
		});
		BindButton("Point3", delegate ()
		{
			GameCommand.SendCustom(CustomHeader.CH_CLIENT_CUSTOMMSG_REQUEST_RELIVE, 1, 3);
		});
		btnPrefab.SetActive(false);
	}

	void SendHelpToFriend()
	{
		MessageHandler.OnLogicRequestCallHelp(CallTypeDefine.CALL_TYPE_FRIEND);
		friendCDTxt.text = TextManager.GetString("CallHelpSuccess");
		helper03Btn.interactable = false;
	}

	/// <summary>
	/// Parameter layout: option string, long time, int flag, content string, long cost, int nation,
	/// and an optional int count of revives already used. Each value is cast directly, so a wrong
	/// type throws.
	/// </summary>
	protected override void OnOpen(params object[] showParams)
	{
		base.OnOpen(showParams);
		if (showParams.Length < 6)
		{
			HideSelf();
			return;
		}
		friendHelpCost.text = GameConfigManager.GetStrVal("CallHelpCost");
		if (showParams.Length >= 6)
		{
			if (showParams.Length >= 7)
			{
				ShowKilledContent((string)showParams[0], (long)showParams[1], (int)showParams[2], (string)showParams[3], (long)showParams[4], (int)showParams[5], (int)showParams[6]);
			}
			else
			{
				ShowKilledContent((string)showParams[0], (long)showParams[1], (int)showParams[2], (string)showParams[3], (long)showParams[4], (int)showParams[5]);
			}
		}
		// The countdown timers read SkillControl.GetSkillCD, while interactability comes from the
		// Visible checks, which read skillCDData on the role.
		ShowCD();
		helper02Btn.interactable = VisibleSwornHelperBtn();
		helper01Btn.interactable = VisibleMasterHelperBtn();
		helper03Btn.interactable = VisibleFriendHelperBtn();
	}

	/// <summary>
	/// Enabled only when skill 221 has no remaining cooldown and at least one master-apprentice
	/// entry has offline == 0.
	/// </summary>
	private bool VisibleMasterHelperBtn()
	{
		float cd = ObjectManager.mRole.skillCDData.GetSkillCd(221);
		if (cd > 0)
		{
			return false;
		}
		var offlineList = ObjectManager.mRole.masterApprenticeReccord.GetOfficeMAList();
		if (offlineList.Count == 0)
		{
			return false;
		}
		int activeMentors = offlineList.Count(x => x.offline == 0);
		if (activeMentors <= 0)
		{
			return false;
		}
		return true;
	}

	private bool VisibleSwornHelperBtn()
	{
		float cd = ObjectManager.mRole.skillCDData.GetSkillCd(222);
		if (cd > 0)
		{
			return false;
		}
		// Sworn partners are friend records with relation == 1. A partner is ready when
		// sowrnAisTime is at or before UtilTools.tick and online == 1.
		FriendRecordItem[] friends = ObjectManager.mRole.friendRecord.GetAllData().Values.Where(x => x.relation == 1).ToArray();
		int swornCount = friends.Count();
		if (swornCount == 0)
		{
			return false;
		}
		int readySworn = friends.Where(x => x.sowrnAisTime - UtilTools.tick <= 0 && x.online == 1).Count();
		if (readySworn <= 0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Enabled only when skill 223 has no remaining cooldown and at least one friend record has
	/// online == 1.
	/// </summary>
	private bool VisibleFriendHelperBtn()
	{
		float cd = ObjectManager.mRole.skillCDData.GetSkillCd(223);
		if (cd > 0)
		{
			return false;
		}
		int friendCount = ObjectManager.mRole.friendRecord.GetAllData().Values.Count;
		if (friendCount == 0)
		{
			return false;
		}
		int onlineFriends = ObjectManager.mRole.friendRecord.GetAllData().Values.Count(x => x.online == 1);
		if (onlineFriends <= 0)
		{
			return false;
		}
		return true;
	}
		
	/// <summary>
	/// A count timer is started only for a helper whose cooldown is positive. The per-helper timer
	/// names let each handler destroy its own timer once the count reaches zero.
	/// </summary>
	private void ShowCD()
	{
		float cd1 = SkillControl.GetSkillCD(221);
		if (cd1 > 0)
		{
			TimerManager.AddTimerCount("CallHelp_Master", SkillControl.GetSkillCD(221), OnMasterCountDownHandler);
		}
		float cd2 = SkillControl.GetSkillCD(222);
		if (cd2 > 0)
		{
			TimerManager.AddTimerCount("CallHelp_Sworn", SkillControl.GetSkillCD(222), OnSwornCountDownHandler);
		}
		float cd3 = SkillControl.GetSkillCD(223);
		if (cd3 > 0)
		{
			TimerManager.AddTimerCount("CallHelp_Friend", SkillControl.GetSkillCD(223), OnFriendCountDownHandler);
		}
	}

	/// <summary>
	/// While the count is above zero the label shows the formatted time. At zero the label text is
	/// restored, the button is re-enabled and the timer is destroyed. The sworn and friend handlers
	/// below follow the same steps.
	/// </summary>
	void OnMasterCountDownHandler(int count, params object[] args)
	{
		if (masterCDTxt != null)
		{
			if (count > 0)
			{
				masterCDTxt.text = UtilTools.TimeFormat(count);

			}
			else
			{
				masterCDTxt.text = TextManager.GetUIString("CallHelpMaster");
				helper01Btn.interactable = true;
				TimerManager.Destroy("CallHelp_Master");
			}
		}
	}

	void OnSwornCountDownHandler(int count, params object[] args)
	{
		if (swornCDTxt != null)
		{
			if (count > 0)
			{
				swornCDTxt.text = UtilTools.TimeFormat(count);

			}
			else
			{
				swornCDTxt.text = TextManager.GetUIString("CallHelpSworn");
				helper02Btn.interactable = true;
				TimerManager.Destroy("CallHelp_Sworn");
			}
		}
	}

	void OnFriendCountDownHandler(int count, params object[] args)
	{
		if (friendCDTxt != null)
		{
			if (count > 0)
			{
				friendCDTxt.text = UtilTools.TimeFormat(count);

			}
			else
			{
				friendCDTxt.text = TextManager.GetUIString("CallHelpFriend");
				helper03Btn.interactable = true;
				TimerManager.Destroy("CallHelp_Friend");
			}
		}
	}

	/// <summary>
	/// Ticks of the camp-battle "ButtonUnClick" timer. A count of 2 shows the label followed by
	/// "(2)". At zero the timer is destroyed, the button is re-enabled and the same camp-battle
	/// message with 1 that the safe button sends is sent automatically.
	/// </summary>
	private void OnReviveNearly(int count, params object[] args)
	{
		if (count == 0)
		{
			TimerManager.Destroy("ButtonUnClick");

			if (m_safeReviveBtn != null)
			{
				m_safeReviveBtn.interactable = true;
			}

			if (m_reviveText != null)
			{
				m_reviveText.text = TextManager.GetUIString("DeadPromptPanel_SafeResurgence");
			}
			GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_CAMP_BATTLE_LOGIC, new object[] { 1 });
		}
		else
		{
			if (m_reviveText != null)
			{
				m_reviveText.text = UtilTools.StringBuilder(TextManager.GetUIString("DeadPromptPanel_SafeResurgence"), "(", count.ToString(), ")");
			}
		}
	}

	/// <summary>
	/// 弹出死亡提醒提示框
	/// </summary>
	public void ShowKilledContent(string result, long time, int flag, string content, long cost, int nation, int times = 0)
	{
		bool bCost = false;
		// Outside the two camp battle modes, buttons are built from the option list. Otherwise the
		// else branch wires the fixed safe and place buttons.
		if (GameSceneManager.GetSceneMode() != SceneMode.CampBattle && GameSceneManager.GetSceneMode() != SceneMode.SingleCampBattleScene)
		{
			m_safeReviveBtn.gameObject.SetActive(false);
			m_placeReviveBtn.gameObject.SetActive(false);

			SceneMode mode = GameSceneManager.GetSceneMode();

			// For example, "0,2" gives two clones: LOCAL_REVIVE and KING_CITY_REVIVE. A code that
			// matches no case falls to default and gets an empty label.
			string[] optionResult = result.Split(',');
			for (int i = 0; i < optionResult.Length; i++)
			{
				GameObject instantiateObj = GameObject.Instantiate(btnPrefab) as GameObject;
				instantiateObj.transform.AttachTo(btnRoot, true);
				instantiateObj.SetActive(true);
				Button reviveBtn = instantiateObj.GetComponent<Button>();
				Text btnText = this.gameObject.FindChild<Text>("Text", instantiateObj);

				string option = optionResult[i];
				int intType = UtilTools.IntParse(option);
				string label = string.Empty;

				instantiateObj.FindChild("YuanBao").SetActive(false);

				switch (intType)
				{
					case (int)ReviveButtonType.LOCAL_REVIVE:
						{
							if (GameSceneManager.IsSecretScene())
							{
								bCost = true;
								label = TextManager.GetUIString("DeadPromptPanel_COIN_REVIVE");
							}
							else 
							{
								// Revives already used (times) are subtracted from the VIP
								// free-revive maximum. With a maximum of 3 and times = 1, two
								// remain, so bCost is false. With times = 3 and cost = 50, bCost
								// becomes true. A cost of 0 is always free.
								int maxReviveTimes = (int)TemplateManager.GetTemplateData<VipRightData>().GetFloatVipMaxTimes("free_revive_times", ObjectManager.mRole.VipLevel);
								int totalReviveTimes = maxReviveTimes - times;
								if (totalReviveTimes > 0 || cost == 0)
								{
									bCost = false;
								}
								else
								{
									bCost = true;
								}
								label = TextManager.GetUIString("DeadPromptPanel_LOCAL_REVIVE");
							}
							// The YuanBao badge shows the cost whenever cost is above zero, even
							// if free revives remain.
							if (cost > 0)
							{
								instantiateObj.FindChild("YuanBao").SetActive(true);
								instantiateObj.FindChild<Text>("YuanBao/Value").text = cost.ToString();

							}
						}
						break;
					case (int)ReviveButtonType.NEAR_REVIVE:
						label = TextManager.GetUIString("DeadPromptPanel_NEAR_REVIVE");
						break;
					case (int)ReviveButtonType.KING_CITY_REVIVE:
						{
							if (GameSceneManager.IsSecretScene())
							{
								label = TextManager.GetUIString("DeadPromptPanel_CANCEL");

							}
							else
							{
								label = TextManager.GetUIString("DeadPromptPanel_KING_CITY_REVIVE");

							}

						}
						break;
					case (int)ReviveButtonType.CANCEL:
						label = TextManager.GetUIString("DeadPromptPanel_CANCEL");
						break;
					case (int)ReviveButtonType.NO_REVIVE:
						{
							// Restarts the 10-count "TeamZoneRevive" timer and passes this clone's
							// text. Each tick, TeamZoneReivie overwrites the empty label with the
							// countdown.
							if (TimerManager.IsHaveTimer("TeamZoneRevive"))
							{
								TimerManager.Destroy("TeamZoneRevive");
							}
							TimerManager.AddTimerCount("TeamZoneRevive", 10f, TeamZoneReivie, btnText);
						}
						break;
					case (int)ReviveButtonType.EXIT_SECRET:
						label = TextManager.GetUIString("DeadPromptPanel_ExitSecret");
						break;
					default:
						break;
				}
				btnText.text = label;

				// Both branches handle LOCAL_REVIVE the same way: the gold check sends the
				// request, and failing it deactivates the panel object. Only the else branch turns
				// a NEAR_REVIVE in Border mode into showing the respawn-point picker. intType is
				// declared inside the loop, so each closure keeps its own code.
				if (mode == SceneMode.ScreenSecret && intType != (int)ReviveButtonType.CANCEL && intType != (int)ReviveButtonType.KING_CITY_REVIVE &&  intType != (int)ReviveButtonType.EXIT_SECRET)
				{

					BindButton(reviveBtn, delegate ()
					{
						if (intType == (int)ReviveButtonType.LOCAL_REVIVE)
						{
							if(ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_Gold, (int)cost ,true ))
							{
							GameCommand.SendCustom(CustomHeader.CH_CLIENT_CUSTOMMSG_REQUEST_RELIVE,intType);
							}
							else
							{
								this.gameObject.SetActive(false);
							}
						}
						else
						{
							GameCommand.SendCustom(CustomHeader.CH_CLIENT_CUSTOMMSG_REQUEST_RELIVE, intType);
						}
					});
				}
				else
				{
					BindButton(reviveBtn, delegate ()
					{
						if(GameSceneManager.GetSceneMode() == SceneMode.Border && intType == (int)ReviveButtonType.NEAR_REVIVE)
						{
							selectPoint.gameObject.SetActive(true);
						}
						else
						{
							if (intType == (int)ReviveButtonType.LOCAL_REVIVE)
							{
								if(ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_Gold, (int)cost ,true))
								{
								GameCommand.SendCustom(CustomHeader.CH_CLIENT_CUSTOMMSG_REQUEST_RELIVE,intType);
								}
								else
								{
									this.gameObject.SetActive(false);
								}
							}
							else
							{
								GameCommand.SendCustom(CustomHeader.CH_CLIENT_CUSTOMMSG_REQUEST_RELIVE, intType);
							}
						}
					});
				}

				// In TeamWork mode the NO_REVIVE button is also bound to HideSelf.
				if (mode == SceneMode.TeamWork && intType == (int)ReviveButtonType.NO_REVIVE)
				{
					BindButton(reviveBtn, delegate()
					{
						HideSelf();
					});
				}
			}

			string npcName = string.Empty;
			// When flag is 2, content is shown as given. Otherwise content is treated as a key and
			// looked up with GetNameString.
			if (flag == 2)
			{
				npcName = content;
			}
			else
			{
				npcName = TextManager.GetNameString(content);
			}
			if (m_killedContent != null)
			{
				m_killedContent.text = string.Format(TextManager.GetSysString("DeadPrompt_killed"), npcName);
				// Nothing is appended when the revive costs money (bCost is set by the
				// LOCAL_REVIVE option). At or below the "ReviveLevel" config level, the no-cost
				// text is appended. Otherwise the remaining free revives are appended, but only
				// when some remain.
				if (cost > 0 && bCost == true)
				{
				}else if (ObjectManager.mRole.mLevel <= GameConfigManager.GetIntVal("ReviveLevel"))
				{
					m_killedContent.text += TextManager.GetString("DeadPrompt_cost_none");
				}
				else
				{
					int maxReviveTimes = (int)TemplateManager.GetTemplateData<VipRightData>().GetFloatVipMaxTimes("free_revive_times", ObjectManager.mRole.VipLevel);
					int totalReviveTimes = maxReviveTimes - times;
					if (totalReviveTimes > 0)
					{
						m_killedContent.text = m_killedContent.text + string.Format(TextManager.GetUIString("TotayLeftReviveTime"), totalReviveTimes, maxReviveTimes);
					}
				}
			}

		}
		else
		{
			// In camp battles the safe button starts disabled for reviveCountdown counts and sends
			// message 1. The place button sends message 2 only after the gold check succeeds.
			m_safeReviveBtn.interactable = false;
			TimerManager.AddTimerCount("ButtonUnClick", reviveCountdown, OnReviveNearly);
			BindButton(m_safeReviveBtn, delegate ()
			{
				GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_CAMP_BATTLE_LOGIC, new object[] { 1 });
			});
			BindButton(m_placeReviveBtn, delegate ()
			{
				if(ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_Gold, (int)cost ,true ))
					{
					GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_CAMP_BATTLE_LOGIC, new object[] { 2 });
					}
					else
					{
						this.gameObject.SetActive(false);
					}
			});


			m_killedContent.text = string.Format(TextManager.GetString("CampBattle_Tip2"), cost);


		}

		if (ObjectManager.mRole == null)
		{
			return;
		}

		// Stops the role's dynamic unit, if it has one, once the prompt has been filled in.
		if (ObjectManager.mRole.mDynamicUnit != null)
		{
			ObjectManager.mRole.mDynamicUnit.Stop();

		}
	}

	/// <summary>
	/// The first argument is the button text passed when the timer was added. At zero the timer is
	/// destroyed and the panel hides itself.
	/// </summary>
	void TeamZoneReivie(int count, params object[] args)
	{
		if (count > 0)
		{
			if (args.Length > 0)
			{
				Text text = args[0] as Text;
				text.text = string.Format(TextManager.GetUIString("DeadPromptPanel_NO_REVIVE"), count);
			}
		}
		else
		{
			if (TimerManager.IsHaveTimer("TeamZoneRevive"))
			{
				TimerManager.Destroy("TeamZoneRevive");
			}
			HideSelf();
		}
	}

	protected override void OnClose(bool pushSelf)
	{
		base.OnClose(pushSelf);
		// Destroys "TeamZoneRevive" so a countdown started in ShowKilledContent cannot hide the
		// panel after it has closed.
		if (TimerManager.IsHaveTimer("TeamZoneRevive"))
		{
			TimerManager.Destroy("TeamZoneRevive");
		}
	}

	#region 死亡点

	/// <summary>
	/// Respawn-point picker found in OnInit. It is shown when a near revive is chosen in Border
	/// mode.
	/// </summary>
	private GameObject selectPoint = null;

	#endregion
}
