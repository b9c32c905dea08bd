/*
 * Drives the friend side of the social window. OnInit looks up its widgets once and subscribes to
 * the role's friend, enemy, blacklist, apply, recommendation, nearby and received-gift records,
 * and OnClose removes the same subscriptions. OnOpen builds the two social tabs and the ten friend
 * tabs, and every friend tab ends in SelectRecord. SelectRecord stores currentTab, moves the
 * selection markers, and then either opens the apprentice or marriage sub-panel or copies the
 * matching record into friendDatas, sorts it and restarts mainScroll over it. Row menus send
 * friend commands through GameCommand.SendCustom, and the send-gift and gift-history overlays
 * register their callbacks when shown and remove them when hidden.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using Galletro.CustomPacket;
using System.Linq;
using Galletro.Protocol;
using Galletro.Protocol.XmlProto;
using DG.Tweening;
using Galletro.Client.Core;
/// <summary>
/// Class FriendPanel.
/// </summary>
public partial class FriendPanel : PanelLogic
{
	public static int giftCount;

	/// <summary>
	/// The integer values are mapped to indexes into the action list from BindTabAction by
	/// TabActionIndex. blackList is pinned to 4, which leaves 3 unused and shifts every later member up by
	/// one.
	/// </summary>
	public enum FriendPanelTab{
        /// <summary>
        /// The friend.
        /// </summary>
		friend,
        /// <summary>
        /// The enemy.
        /// </summary>
		enemy,
        /// <summary>
        /// The nearby.
        /// </summary>
		nearby,
        /// <summary>
        /// The black list.
        /// </summary>
		blackList = 4,
        /// <summary>
        /// The friend apply.
        /// </summary>
		friendApply,
        /// <summary>
        /// The friend recommond.
        /// </summary>
		friendRecommond,
        /// <summary>
        /// The apprentice.
        /// </summary>
		apprentice,
        /// <summary>
        /// The sworn.
        /// </summary>
        sworn,
        /// <summary>
        /// The marriage.
        /// </summary>
        marriage,
		/// <summary>
		/// The none.
		/// </summary>
		none
	}

	/// <summary>
	/// Values index tabSocialAction directly, so their order must match the two ToggleTab entries
	/// built in InitTab (Friend first, Mail second).
	/// </summary>
	public enum SocialTab
	{
		Friend,
		Mail
	}

	/// <summary>
	/// Starts as none in OnInit, so the first SelectRecord call never hits its same-tab early
	/// return; the record callbacks read it to decide whether a change concerns the visible list.
	/// </summary>
	private FriendPanelTab currentTab;
    /// <summary>
    /// 好友列表
    /// </summary>
	LoopVerticalScrollRect mainScroll;
    /// <summary>
    /// 申请好友
    /// </summary>
	LoopVerticalScrollRect applyFriendScroll;
    /// <summary>
    /// 搜索好友
    /// </summary>
	LoopVerticalScrollRect searchFriendScroll;
    /// <summary>
    /// 历史记录
    /// </summary>
	LoopVerticalScrollRect giftHistoryScroll;
	LoopVerticalScrollRect swornFriendScroll;

    /// <summary>
    /// The friend datas.
    /// </summary>
	List<FriendRecordItem> friendDatas = null;
	List<FriendRecordItem> friendRecommendDatas = null;
    GameObject sendGiftPanel, giftHistoryHistoryPanel, marryListPanel,marryTypePanel;
	UGUISprite icon;
	UGUISprite myIcons;
	Text myName, mySumFlowerCount, myWeekFlowerCount;
	Text receiverName, receiverGuildName, sumFlowerCount, weekFlowerCount;
	/// <summary>
	/// giftBtns, gifts and giftids are parallel three-slot arrays: slot i holds button "G(i+1)",
	/// the NormalItem shown on it and the configured item id for it.
	/// </summary>
	Transform[] giftBtns;
	GameObject selectedGift;
	/// <summary>
	/// Zero-based slot in giftBtns; SendGift resets it to 0 and the gift items' click handlers set
	/// 0..2.
	/// </summary>
	int selectedGiftId = 0;
	FriendRecordItem sendGitfTarget;
	/// <summary>
	/// Set by ShowGift from the receiver's sex; ConfirmSend uses it to offset the gift number it
	/// sends.
	/// </summary>
	bool isman;
	NormalItem[] gifts;
	/// <summary>
	/// Filled by splitting the Gift_Man or Gift_Woman config string on commas; UpdateGifts reads
	/// the first three entries.
	/// </summary>
	string[] giftids;
	Text textNull;
	GameObject giftHistoryNull;
    /// <summary>
    /// 输入框
    /// </summary>
	InputField friendName;
	List<GiftHistoryRecordItem> giftHistory;
	/// <summary>
	/// none means the history overlay is closed or freshly reset, so the next
	/// SelectedGiftHistoryType call with receive or send always reloads.
	/// </summary>
	GiftHistoryType selectGiftHistoryType = GiftHistoryType.none;
    /// <summary>
    /// 新的好友红点
    /// </summary>
	GameObject applyPoint;
    /// <summary>
    /// 主界面好友栏红点
    /// </summary>
	GameObject giftPoint;
    /// <summary>
    /// 我的好友内赠送礼物按钮红点
    /// </summary>
	GameObject myFriendPoint;
    /// <summary>
    /// 社交栏红点
    /// </summary>
	GameObject tabPoint;
    /// <summary>
    /// 社交栏的Tab好友栏红点
    /// </summary>
	GameObject tabFriendPointGo;


	Button friend;
	Button giftHistoryBtn;
	Button testAddBtn;
	Button oneKeyADD;
	Button oneKeyRemove;
	Button changeRecommondBtn;

	enum GiftHistoryType{
		none,
		send,
		receive
	}

	Button selecteReceive;
	Button selecteSend;
	GameObject selecteHistory;

	Button hatredHelpBtn;
	Button intimacyHelpBtn;

	Text tipText;
	GameObject selectFriend;
	Button closeHelp;

	public UserDelegate giftBtnClick;

	RedPoint.FriendRequestRedPointTipper friendRequestRedPointTipper;
	RedPoint.FriendTabRedPointTipper friendTabPointTipper;
	RedPoint.FriendRedPointTipper friendPointTipper;
	RedPoint.FriendGiftPointTipper friendGiftPointTipper;
	RedPoint.MATestingRedPointTipper maTestingRedPointTipper;

	#region varieties

    /// <summary>
    /// 我的好友
    /// </summary>
	Button myFriendBtn;
    /// <summary>
    /// 申请好友
    /// </summary>
	Button applyFriendBtn;
    /// <summary>
    /// 搜索好友
    /// </summary>
	Button searchFriendBtn;
    /// <summary>
    /// 仇敌
    /// </summary>
	Button enemyBtn;
    /// <summary>
    /// 周围的人
    /// </summary>
	Button nearByBtn;
    /// <summary>
    /// 黑名单
    /// </summary>
	Button blacklistBrn;
    /// <summary>
    /// 婚恋
    /// </summary>
	Button marriageBtn;
    /// <summary>
    /// 左边栏选项界面
    /// </summary>
	GameObject selectedImage;
    /// <summary>
    /// 右上方显示字：显示社交界面的小类型
    /// </summary>
	Text selectedText;
    /// <summary>
    /// 右上方显示字：显示社交界面中，我的好友界面，申请好友，搜索好友的Tab选择界面显示名称
    /// </summary>
	Text selectedTabText;
    /// <summary>
    /// 右上方显示框：显示社交界面我的好友，申请好友，搜索好友段界面
    /// </summary>
	GameObject selectedTabImage;
    /// <summary>
    /// 师徒Btn
    /// </summary>
	Button btnApprenticed;
    /// <summary>
    /// 聊天各类好友Gao
    /// </summary>
	GameObject normalFriendListGo;
    /// <summary>
    /// 婚恋界面
    /// </summary>
	GameObject marryPanel;
    /// <summary>
    /// 非上次打开界面，则记录本次打开界面
    /// </summary>
	string saveKey;
	/// <summary>
	/// Rebuilt on every OnOpen from the current button references; OnOpen invokes entries by index
	/// to switch tabs.
	/// </summary>
	List<Action> tabSocialAction = null;
	List<Action> tabFriendActions = null;

	#endregion

	private Button swornBtn;
	public SubSwornPanel swornPanel;
	//社交界面下红点标志的物品
	GameObject maTabRedPoint=null;
	GameObject maTeamRedPoint=null;
	public SubMAPanel subMAPanel;

	public SubMarriagePanel subMarriagePanel;

    /// <summary>
    /// Initializes a new instance of the <see cref="FriendPanel"/> class.
    /// </summary>
    /// <param name="name">Name.</param>
    public FriendPanel(string name) : 
		base("FriendPanel")
	{
    }

    /// <param name="pushSelf">If set to <c>true</c> push self.</param>
    protected override void OnClose(bool pushSelf)
	{
		// Mail cleanup runs first, before the base close and before the friend pools are destroyed
		// further down.
		OnCloseMailPanel();
		base.OnClose(pushSelf);
		LoopScrollManager.Clear(mainScroll);
		LoopScrollManager.Clear(applyFriendScroll);
		LoopScrollManager.Clear(searchFriendScroll);
		LoopScrollManager.Clear(swornFriendScroll);
		
		// Removes exactly the seven record handlers appended in OnInit plus the gold callback;
		// leaving one attached would keep calling into a closed panel.
		ObjectManager.mRole.friendRecord.FriendRecordchange.RemoveCalls(UpdateFriendRecord);
        ObjectManager.mRole.enemyRecord.FriendRecordchange.RemoveCalls(UpdateEnemyRecord);
        ObjectManager.mRole.nearRecommendRecord.FriendRecordchange.RemoveCalls(UpdateNearByRecord);
        ObjectManager.mRole.blackListRecord.FriendRecordchange.RemoveCalls(UpdateBlackRecord);
		ObjectManager.mRole.applyRecord.FriendApplyRecordChange.RemoveCalls(UpdateApplyRecord);
		ObjectManager.mRole.friendRecommendRecord.FriendRecordchange.RemoveCalls(UpdateRecommondRecord);
		ObjectManager.mRole.receiveGiftHistory.OnRecordChange.RemoveCalls(UpdateGiftHistory);
		ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_Gold, OnUpdateSilver);

		ClearRedPoint();

		// subMAPanel only exists once the apprentice tab has been opened through InitMAPartner, so
		// it may still be null here.
		if (subMAPanel != null)
			subMAPanel.Close ();

		swornPanel.Close();

		// Cleared after closing so the next InitMarriagePanel fetches the component again from
		// marryPanel.
		if (subMarriagePanel != null)
		{
			subMarriagePanel.Close();
			subMarriagePanel = null;
		}
		// Destroys the seven friend and apprentice pools created in CreatePools; any rows still
		// held by mainScroll were already cleared above.
		ClearPools();
		// Closing through CloseSendGiftPanel removes the friendRecord and pack-data callbacks that
		// SendGift and ShowGift registered.
		if (sendGiftPanel.activeSelf)
			CloseSendGiftPanel();

		// Returns the three gift NormalItems to the shared NormalItem pool; slots stay null if the
		// send-gift panel was never opened.
		for (int i = 0; i < gifts.Length; i++) {
			if (gifts[i] != null) {
				UIManager.RecycleCommonUI (PoolManagerUtils.PoolKey.Prefab_NormalItem, gifts[i].gameObject);
			}
		}
	}

    /// <summary>
    /// Raises the init event.
    /// </summary>
    protected override void OnInit()
    {
		// Mail setup comes first so its widgets and pools exist before anything below can show the
		// mail tab.
		OnOpenMailPanel();
		// Three slots, matching the three gift buttons G1..G3 looked up later.
		gifts = new NormalItem[3];
		
		// Reset so that SelectRecord treats any first tab as a change and refreshes it.
		currentTab = FriendPanelTab.none;
		saveKey = "SelectedFriendPanel";

		// Paired with UnRegistMoneyCallback in OnClose.
		ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_Gold, OnUpdateSilver, true);
		icon = FindChild<UGUISprite>("sendIcon");
		mainScroll = FindChild<LoopVerticalScrollRect>("MainScroll");

		myIcons = FindChild<UGUISprite>("myIcon");
		myName = FindChild<Text>("MyName");
		receiverName = FindChild<Text>("ReceiverName");
		receiverGuildName = FindChild<Text>("ReceiverGuildName");
		sendGiftPanel = FindChild("SendGift");
		marryListPanel = FindChild ("MarryList");
		marryTypePanel = FindChild ("MarryType");
        mySumFlowerCount = FindChild<Text>("MySumFlowerCount");
        myWeekFlowerCount = FindChild<Text>("MyWeekFlowerCount");
		sumFlowerCount = FindChild<Text>("SumFlowerCount");
		weekFlowerCount = FindChild<Text>("WeekFlowerCount");
		applyFriendScroll = FindChild<LoopVerticalScrollRect>("ApplyFriendScroll");
		selecteHistory = FindChild("SelecteHistory");
		hatredHelpBtn = FindChild<Button>("HatredHelpBtn");
		intimacyHelpBtn = FindChild<Button>("IntimacyHelpBtn");

		// Both help buttons open the shared closeHelp overlay with a different text key through
		// ShowTips.
		BindButton(hatredHelpBtn, delegate {
			ShowTips("FriendPanel_HatredHelp");
		});
		BindButton(intimacyHelpBtn, delegate {
			ShowTips("FriendPanel_IntimacyHelp");
		});

		friendName = FindChild<InputField>("FriendName");

		tipText = FindChild<Text>("TipText");
		textNull = FindChild<Text>("Text_Null");
		giftHistoryNull = FindChild("GiftHistory_Null");
		applyPoint = FindChild("ApplyPoint");
		tabPoint = FindChild("FriendPoint");
		tabFriendPointGo = FindChild("TabGrid/FriendModuleTab/RedPoint");
		giftPoint = FindChild("GiftPoint");
		myFriendPoint = FindChild("MyFriendPoint");

		friend = FindChild<Button>("Friend");
		testAddBtn = FindChild<Button>("TestAddBtn");
        giftHistoryBtn = FindChild<Button>("GiftHistoryBtn");
		oneKeyADD = FindChild<Button> ("OneKeyAddBtn");
		changeRecommondBtn = FindChild<Button>("ChangeRecommondBtn");
		oneKeyRemove = FindChild<Button> ("OneKeyRemoveBtn");
		closeHelp = FindChild<Button>("CloseHelp");
		marryPanel = FindChild("Root/Bottom/Right/MarriagePanel");

		// Clicking either the overlay itself or its CloseBtn child hides the help overlay that
		// ShowTips shows.
		BindButton(closeHelp, delegate {
			closeHelp.gameObject.SetActive(false);
		});
		BindButton(closeHelp.FindChild<Button>("CloseBtn"), delegate {
			closeHelp.gameObject.SetActive(false);
		});
		// The same handler serves both buttons: true for the one-key add, false for the one-key
		// remove; OneKeyAdd ignores clicks outside the apply tab.
		BindButton(oneKeyADD, delegate {
			OneKeyAdd(true);
		});
		BindButton(oneKeyRemove, delegate {
			OneKeyAdd(false);
		});
		// Requests a new batch of recommendations with sub-command FRIEND_RECOMMEND; the reply
		// arrives through friendRecommendRecord and UpdateRecommondRecord redraws the list.
		BindButton(changeRecommondBtn, delegate {
            //换一批
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_FRIEND, new object[]
            {
                (int)CVariousSub.FRIEND_RECOMMEND,
                0,
                Galletro.Client.Core.WideStr.Make(string.Empty)
            });
        }, UIBase.ButtonAniType.none, true, 5f);
		// Both the mail module and the friend module have their own close button, and both hide
		// the whole panel.
		BindButton(FindChild<Button>("MailModule/CloseBtn"), HideSelf);

        BindButton(FindChild<Button>("FriendModule/Root/CloseBtn"), HideSelf);

		BindButton("SendGiftBtn", ConfirmSend);

        BindButton(giftHistoryBtn, ShowGiftHistory);

		selecteReceive = FindChild<Button>("SelecteReceive");
		selecteSend = FindChild<Button>("SelecteSend");

		// SelectedGiftHistoryType ignores a click on the type that is already shown.
		BindButton(selecteReceive, delegate {
			SelectedGiftHistoryType(GiftHistoryType.receive);
		});
		BindButton(selecteSend, delegate {
			SelectedGiftHistoryType(GiftHistoryType.send);
		});

		//魅力排行榜
		BindButton("CharmRank", OnClickCharmRankBtn);

		searchFriendScroll = FindChild<LoopVerticalScrollRect>("SearchFriendScroll");
		giftHistoryScroll = FindChild<LoopVerticalScrollRect>("GiftHistoryScroll");

		giftHistoryHistoryPanel = FindChild("GiftHistory");
		BindButton(giftHistoryHistoryPanel.FindChild<Button>("BG"), CloseGiftHistoryPanel);
		BindButton("CloseGiftHistory", CloseGiftHistoryPanel);
		BindButton("CloseGiftHistory2", CloseGiftHistoryPanel);

		// Child names are one-based ("G1".."G3") while the array is zero-based.
		giftBtns = new Transform[3];
		for (int i = 0; i < 3; i++) 
		{
			giftBtns[i] = FindChild<Transform> ("G" + (i + 1));
		}
		selectedGift = FindChild("GiftSelected");
		BindButton(sendGiftPanel.FindChild<Button>("BG"), CloseSendGiftPanel);
		BindButton("CloseSendGift", CloseSendGiftPanel);
		BindButton("CloseSendGift2", CloseSendGiftPanel);



		// Each handler redraws only when its record belongs to the visible tab; the apply handler
		// also updates the red point first.
		ObjectManager.mRole.friendRecord.FriendRecordchange.AppendCalls(UpdateFriendRecord);
        ObjectManager.mRole.enemyRecord.FriendRecordchange.AppendCalls(UpdateEnemyRecord);
        ObjectManager.mRole.blackListRecord.FriendRecordchange.AppendCalls(UpdateBlackRecord);
        ObjectManager.mRole.applyRecord.FriendApplyRecordChange.AppendCalls(UpdateApplyRecord);
		ObjectManager.mRole.friendRecommendRecord.FriendRecordchange.AppendCalls(UpdateRecommondRecord);
        ObjectManager.mRole.nearRecommendRecord.FriendRecordchange.AppendCalls(UpdateNearByRecord);
		ObjectManager.mRole.receiveGiftHistory.OnRecordChange.AppendCalls(UpdateGiftHistory);

		// Pools must exist before any scroll asks for rows, and InitLeftTab must run before
		// OnOpen, because BindTabAction captures the button fields it fills.
		CreatePools();
		InitLeftTab();

		swornBtn = FindChild<Button>("SwornBtn");
		// The sworn sub-panel is attached and initialised here, on every init, unlike the
		// apprentice and marriage panels, which are created on first use.
		swornPanel = FindChild("SwornPanel").AddComponent<SubSwornPanel>();
		swornFriendScroll = FindChild<LoopVerticalScrollRect>("SwornList");
		swornPanel.Init();

		// Sends FRIEND_ADD with the typed name only when the input is not empty.
		BindButton(testAddBtn, delegate {
            if(!string.IsNullOrEmpty(friendName.text))
			    GameCommand.SendCustom (CustomHeader.CLIENT_CUSTOMMSG_FRIEND, new object[] 
			    {
                    (int)CVariousSub.FRIEND_ADD, 
                    Galletro.Client.Core.WideStr.Make (friendName.text), 
                    0 
			}); 
		});

		// The apprentice tab button is hidden when the role has no master-apprentice relation
		// (NULL).
		MasterApprenticeCondition maCondition = ObjectManager.mRole.GetMasterPupilRela();
		btnApprenticed = FindChild<Button>("ShiTuBtn");
		btnApprenticed.gameObject.SetActive(maCondition != MasterApprenticeCondition.NULL);
		maTabRedPoint = btnApprenticed.FindChild("RedPoint");
		maTeamRedPoint = FindChild("Root/Bottom/Right/ShiTuMiddle/Top/MyShiMenBtn/RedPoint");

		// Runs after the red-point GameObjects are looked up, since the panel actions it registers
		// write to those objects.
		InitRedPoint();
	}

	/// <param name="showParams">Buttom bar button params.</param>
	protected override void OnOpen(params object[] showParams)
	{
		// Tab lists are rebuilt each time the panel opens, before any entry is invoked below.
		tabFriendActions = BindTabAction();
		tabSocialAction = InitTab();

		// Two params mean (SocialTab, FriendPanelTab); one param means a SocialTab with the friend
		// tab. The FriendPanelTab value is mapped by TabActionIndex into tabFriendActions, which
		// is ordered differently from the enum. Passing a value outside 0..9 throws.
		if (showParams.Length == 2)
		{		
			SocialTab _tabSocial = (SocialTab)(int)showParams[0];
			FriendPanelTab _tabFriend = (FriendPanelTab)(int)showParams[1];
            tabSocialAction[(int)_tabSocial]();
			tabFriendActions[TabActionIndex(_tabFriend)]();
		}
		else if(showParams.Length == 1)
		{
			SocialTab _tabSocial = (SocialTab)(int)showParams[0];
			FriendPanelTab _tabFriend = FriendPanelTab.friend;
			tabSocialAction[(int)_tabSocial]();
			tabFriendActions[TabActionIndex(_tabFriend)]();
		}
		else
		{
			//检查社交界面是否开启
			if (ObjectManager.mRole.CheckFuncActivity(CRoleObject.FuncType.Friends))
			{
				// Switches to the mail tab when at least one mail is unread (isRead 0) or has
				// hasAttachment 1; otherwise the friend tab is shown.
				bool haveNewMail=false;
				for (int i = 0; i < ObjectManager.mRole.mMailsData.Count; i++)
				{
					MailData _data = ObjectManager.mRole.mMailsData[ObjectManager.mRole.mMailsData.mList[i]];
					if(_data==null)
						continue;
					else
					{
						if (_data.isRead==0)
						{
							haveNewMail=true;
							break;
						}
						else if (_data.hasAttachment==1)
						{
							haveNewMail=true;
							break;
						}
					}
				}
				if (haveNewMail)
				{
					tabSocialAction[(int)SocialTab.Mail]();
				}
				else
				{
					tabSocialAction[(int)SocialTab.Friend]();
				}
			}
			else
			{
				// With the friends function locked the social tab header is hidden and only mail
				// is reachable.
				FindChild("FriendModuleTab").SetActive(false);
				tabSocialAction[(int)SocialTab.Mail]();
			}
			// Index 1 is the "my friend" tab, so a plain open always lands on the friend list.
			tabFriendActions[1]();
		}
	}

	private List<Action> InitTab()
	{
		// Array order defines the indexes of the returned action list and must stay in step with
		// SocialTab.
		var tabWidgets = new ToggleTab[2] 
		{
			//社交
			new ToggleTab () 
			{
				m_TabBtn=FindChild<Button>("TabGrid/FriendModuleTab"),
				m_TabText=FindChild<UIText>("TabGrid/FriendModuleTab/Text"),
				m_ActiveObj=FindChild("TabGrid/FriendModuleTab/FriendModuleSelected"),
				m_TabPanel=FindChild("FriendModule"),
				m_ProtectTime=0.8f,
				m_ToggleAction=delegate {
					// Remembers the last social tab under saveKey: 0 for friends, 1 for mail.
					PlayerPrefs.SetInt(saveKey,0);
				},
				m_ToggleEnableAction=delegate {
					//检查社交按钮可见性
					if (ObjectManager.mRole!=null)
					{
						// The friend tab is only enabled while a role exists and its friends
						// function is active.
						return ObjectManager.mRole.CheckFuncActivity(CRoleObject.FuncType.Friends);
					}
					return false;
				}
			},
			//邮件
			new ToggleTab () 
			{
				m_TabBtn=FindChild<Button>("TabGrid/MailModuleTab"),
				m_TabText=FindChild<UIText>("TabGrid/MailModuleTab/Text"),
				m_TabPanel=FindChild("MailModule"),
				m_ActiveObj=FindChild("TabGrid/MailModuleTab/MailModuleSelected"),
				m_ProtectTime=0.8f,
				m_ToggleAction=delegate {
					PlayerPrefs.SetInt(saveKey,1);
				}
			}
		};
		return BindTab(tabWidgets);
	}

	/// <summary>
	/// 刷新银币
	/// </summary>
    void OnUpdateSilver(long value)
    {
    }

    /// <summary>
    /// 好友列表更新时的回调
    /// </summary>
	void UpdateFriendRecord(params object[] args)
	{
		// A friend-record change also redraws the sworn tab, because that tab is fed from the
		// friend relation.
		if ((currentTab != FriendPanelTab.friend) && (currentTab != FriendPanelTab.sworn))
			return;
		UpdateRecord (currentTab);
	}

    /// <summary>
    /// 敌人列表更新时的回调
    /// </summary>
    void UpdateEnemyRecord(params object[] args)
    {
        if (currentTab != FriendPanelTab.enemy)
            return;
        UpdateRecord(currentTab);
    }

    /// <summary>
    /// 申请列表更新时的回调
    /// </summary>
	void UpdateApplyRecord(params object[] args)
	{
        // The apply red point is refreshed even when another tab is visible.
        ShowApplyRedPoint();
        if (currentTab != FriendPanelTab.friendApply)
			return;
		UpdateRecord (currentTab);
	}
	/// <summary>
	/// 推荐列表更新时的回调
	/// </summary>
	void UpdateRecommondRecord(params object[] args)
	{
		if (currentTab != FriendPanelTab.friendRecommond)
			return;
		UpdateRecord (currentTab);
	}
	/// <summary>
	/// 黑名单更新时的回调
	/// </summary>
	void UpdateBlackRecord(params object[] args)
	{
		if (currentTab != FriendPanelTab.blackList)
			return;
		UpdateRecord (currentTab);
	}
	/// <summary>
	/// 附近推荐列表更新时的回调
	/// </summary>
	void UpdateNearByRecord(params object[] args)
    {
        if (currentTab != FriendPanelTab.nearby)
            return;
        UpdateRecord(currentTab);
    }

    void SetTitle()
    {
    }
    #region
    void ShowApplyRedPoint()
	{
    }
    #endregion

	void CloseSendGiftPanel()
	{
		// Undoes the registrations made in SendGift and ShowGift; the panel is hidden in between.
		ObjectManager.mRole.friendRecord.UnRegistCallback (UpdateShowGiftCount); 
        sendGiftPanel.SetActive(false);
		ObjectManager.mRole.RemovePackDataUpdataCallBack (UpdateGifts);
    }

	void InitLeftTab()
	{
		normalFriendListGo = FindChild("Root/Bottom/Right/Middle");
		selectedImage = FindChild("SelectFriend");
		selectedText = FindChild<Text>("SelectedText");
		selectedTabText = FindChild<Text>("SelectedTabText");
		selectedTabImage = FindChild("SelectedTabImage");
		blacklistBrn = FindChild<Button>("BlackListBtn");
		myFriendBtn = FindChild<Button>("MyFriendBtn");
		applyFriendBtn = FindChild<Button>("ApplyFriendBtn");
		searchFriendBtn = FindChild<Button>("SearchFriendBtn");
		enemyBtn = FindChild<Button>("EnemyBtn");
		nearByBtn = FindChild<Button>("NearByBtn");
		marriageBtn = FindChild<Button>("MarriageBtn");
	}

	void OpenFriend()
	{
		// Toggles the friend group's height: exactly 62 expands to 250, and any other value,
		// including 250, collapses back to 62.
		var cur = ((RectTransform)friend.transform.parent).GetComponent<LayoutElement>().preferredHeight;
		if(cur == 62){
			((RectTransform)friend.transform.parent).GetComponent<LayoutElement>().preferredHeight = 250;
		}else{
			((RectTransform)friend.transform.parent).GetComponent<LayoutElement>().preferredHeight = 62;
		}
		// Opening the group also asks for fresh recommendations and then shows the recommendation
		// list.
		GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_FRIEND, new object[] 
		{
            (int)CVariousSub.FRIEND_RECOMMEND,
            0,
			Galletro.Client.Core.WideStr.Make(string.Empty) 
		});
		SelectRecord(FriendPanelTab.friendRecommond);
	}

	void CloseFriendTab(){
		// Forces the friend group collapsed; SelectRecord calls it for tabs outside that group.
		var lay =((RectTransform)friend.transform.parent).GetComponent<LayoutElement>();
		lay.preferredHeight = 62;
	}

    /// <summary>
    /// 选择列表
    /// </summary>
    /// <param name="type">Type.</param>
    public void SelectRecord(FriendPanelTab type)
    {
        // Reselecting the visible tab does nothing, so a list only refreshes on a tab change or a
        // record callback.
        if (type == currentTab)
            return;
        // Must be stored before SetSelectedState, which switches on currentTab rather than on
        // type.
        currentTab = type;
        SetSelectedState();
		// Each sub-panel is shown only for its own tab; null checks cover sub-panels not created
		// yet.
		if (swornPanel != null)
			swornPanel.gameObject.SetActive(type == FriendPanelTab.sworn);
        //师徒
        if (subMAPanel != null)
            subMAPanel.gameObject.SetActive(type == FriendPanelTab.apprentice);
        //社交分类界面
		if (normalFriendListGo != null) 
		{
			normalFriendListGo.SetActive (type!=FriendPanelTab.apprentice
			                              && type!=FriendPanelTab.apprentice
			                              &&type!=FriendPanelTab.marriage);
		}
        if (subMarriagePanel != null)
        {
            subMarriagePanel.gameObject.SetActive(type == FriendPanelTab.marriage);
        }
		//如果师门页面打开
		if (type == FriendPanelTab.apprentice) 
		{
			// subMAPanel and subMarriagePanel are created by InitMAPartner and InitMarriagePanel
			// in the tab actions just before SelectRecord, so these branches rely on that order.
			subMAPanel.Open ();
		}
        else if(type==FriendPanelTab.marriage)
        {
            subMarriagePanel.Open();
        }
        else
        {
			// Old rows go back to the pool before UpdateRecord restarts mainScroll with the new
			// count.
			LoopScrollManager.Clear (mainScroll);

			intimacyHelpBtn.gameObject.SetActive (type == FriendPanelTab.friend);
			hatredHelpBtn.gameObject.SetActive (type == FriendPanelTab.enemy);
			giftHistoryBtn.gameObject.SetActive (type == FriendPanelTab.friend);

			// Name input and add button only on the recommendation tab; one-key add and remove
			// only on the apply tab; help and gift history only on the matching list.
			friendName.gameObject.SetActive (type == FriendPanelTab.friendRecommond);
			testAddBtn.gameObject.SetActive (type == FriendPanelTab.friendRecommond);
			oneKeyADD.gameObject.SetActive (type == FriendPanelTab.friendApply);
			oneKeyRemove.gameObject.SetActive (type == FriendPanelTab.friendApply);
			//选择推荐列表时显示换一批按钮
			changeRecommondBtn.gameObject.SetActive(type == FriendPanelTab.friendRecommond);
			// Fills friendDatas for the tab and restarts the scroll; the list container is then
			// forced visible and the apprentice panel hidden.
			UpdateRecord (type);
			normalFriendListGo.SetActive (true);
			if (subMAPanel != null)
				subMAPanel.gameObject.SetActive (false);
		}

		// Every tab outside the friend group collapses the group opened by OpenFriend.
		if (type == FriendPanelTab.enemy ||
		    type == FriendPanelTab.nearby ||
		    type == FriendPanelTab.blackList ||
			type == FriendPanelTab.apprentice ||
			type==FriendPanelTab.marriage) 
		{
			CloseFriendTab ();
		}
    }

	void SetSelectedState()
	{
		// Reparents the highlight image and label under the chosen button; the three friend
		// subtabs also move the sub-tab marker. Tabs with no case (none) leave everything where it
		// was.
		switch (currentTab) 
		{
		case FriendPanelTab.friend:
			selectedImage.transform.AttachTo (friend.transform);
			selectedText.transform.AttachTo (friend.transform);
			selectedText.text = TextManager.GetString ("FriendPanel_Friend");
			selectedTabImage.transform.AttachTo (myFriendBtn.transform);
			selectedTabText.transform.AttachTo (myFriendBtn.transform);
			selectedTabText.text = TextManager.GetString ("FriendPanel_MyFriend");
			break;
		case FriendPanelTab.enemy:
			selectedImage.transform.AttachTo (enemyBtn.transform);
			selectedText.transform.AttachTo (enemyBtn.transform);
			selectedText.text = TextManager.GetString ("FriendPanel_Enemy");
			break;
		case FriendPanelTab.nearby:
			selectedImage.transform.AttachTo (nearByBtn.transform);
			selectedText.transform.AttachTo (nearByBtn.transform);
			selectedText.text = TextManager.GetString ("FriendPanel_Near");
			break;
		case FriendPanelTab.blackList:
			selectedImage.transform.AttachTo (blacklistBrn.transform);
			selectedText.transform.AttachTo (blacklistBrn.transform);
			selectedText.text = TextManager.GetString ("FriendPanel_BlackList");
			break;
		case FriendPanelTab.friendApply:
			selectedImage.transform.AttachTo (friend.transform);
			selectedText.transform.AttachTo (friend.transform);
			selectedText.text = TextManager.GetString ("FriendPanel_Friend");
			selectedTabImage.transform.AttachTo (applyFriendBtn.transform);
			selectedTabText.transform.AttachTo (applyFriendBtn.transform);
			selectedTabText.text = TextManager.GetString ("FriendPanel_Title_ApplyFriend");
			break;
		case FriendPanelTab.friendRecommond:
			selectedImage.transform.AttachTo (friend.transform);
			selectedText.transform.AttachTo (friend.transform);
			selectedText.text = TextManager.GetString ("FriendPanel_Friend");
			selectedTabImage.transform.AttachTo (searchFriendBtn.transform);
			selectedTabText.transform.AttachTo (searchFriendBtn.transform);
			selectedTabText.text = TextManager.GetString ("FriendPanel_Title_SearchFriend");
			break;
		case FriendPanelTab.apprentice:
			selectedImage.transform.AttachTo (btnApprenticed.transform);
			selectedText.transform.AttachTo (btnApprenticed.transform);
			selectedText.text = TextManager.GetString ("FriendPanel_ShiTu");
			break;
		case FriendPanelTab.sworn:
			selectedImage.transform.AttachTo (swornBtn.transform);
			selectedText.transform.AttachTo (swornBtn.transform);
			selectedText.text = TextManager.GetString ("FriendPanel_Sworn");
			break;
		case FriendPanelTab.marriage:
			selectedImage.transform.AttachTo (marriageBtn.transform);
			selectedText.transform.AttachTo (marriageBtn.transform);
			selectedText.text = TextManager.GetString ("FriendPanel_Marriage");
			break;
		}
		// Both markers become the first child so they render behind the button's own graphics;
		// selectedImage is also snapped to its new parent's anchor.
		selectedTabImage.transform.SetAsFirstSibling ();
		RectTransform _ins = (RectTransform)selectedImage.transform;
		_ins.anchoredPosition = Vector2.zero;
		_ins.SetAsFirstSibling ();
	}

    void UpdateRecord(FriendPanelTab type)
	{
		switch (type)
		{
            case FriendPanelTab.friend:
			    // Each case replaces friendDatas with a fresh list built from the record's values;
			    // other tab values leave friendDatas as it was.
			    friendDatas = ObjectManager.mRole.friendRecord.GetAllData().Values.ToList();
                break;
			case FriendPanelTab.enemy:
				friendDatas = ObjectManager.mRole.enemyRecord.GetAllData().Values.ToList();
                break;
            case FriendPanelTab.nearby:
			    friendDatas = ObjectManager.mRole.nearRecommendRecord.GetAllData().Values.ToList();
                break;
            case FriendPanelTab.blackList:
			    friendDatas = ObjectManager.mRole.blackListRecord.GetAllData().Values.ToList();
                break;
            case FriendPanelTab.friendApply:
				friendDatas = ObjectManager.mRole.applyRecord.GetAllData().Values.ToList();
                break;
            case FriendPanelTab.friendRecommond:
			    friendDatas = ObjectManager.mRole.friendRecommendRecord.GetAllData().Values.ToList();
                break;
			case FriendPanelTab.sworn:
				// Reuses friendDatas when an earlier tab filled it, and creates it otherwise.
				if (friendDatas == null)
					friendDatas = new List<FriendRecordItem>();
				// The sworn tab keeps mainScroll empty (count 0) and hands drawing to swornPanel.
				friendDatas.Clear();
				swornPanel.Open(this);
				break;
		}
        // Sorted on every refresh because the record dictionaries give no useful order.
        friendDatas.Sort(new Comparison<FriendRecordItem>(Compare));
        InitScroll(friendDatas.Count);
    }

    /// <summary>
    /// 排序算法
    /// </summary>
    static int Compare(FriendRecordItem a, FriendRecordItem b)
    {
        // Orders descending on online, then lastTime, then intimacyLevel, intimacyExp and hatred;
        // for example an online entry sorts before an offline one, and with equal online the
        // larger lastTime comes first. Entries equal on all five return 0.
        if (a.online > b.online)
        {
            return -1;
        }
        else if (a.online < b.online)
        {
            return 1;
        }
        else
        {
            if (a.lastTime > b.lastTime)
            {
                return -1;
            }
            else if (a.lastTime < b.lastTime)
            {
                return 1;
            }
            else
            {
                if (a.intimacyLevel > b.intimacyLevel)
                {
                    return -1;
                }
                else if (a.intimacyLevel < b.intimacyLevel)
                {
                    return 1;
                }
                else
                {
                    if (a.intimacyExp > b.intimacyExp)
                    {
                        return -1;
                    }
                    else if (a.intimacyExp < b.intimacyExp)
                    {
                        return 1;
                    }
                    else
                    {
                        if (a.hatred > b.hatred)
                        {
                            return -1;
                        }
                        else if (a.hatred < b.hatred)
                        {
                            return 1;
						}
                        else
                        {
                            return 0;
                        }
                    }
                }
            }
        }
    }
	/// <summary>
	/// 一键添加
	/// </summary>
	void OneKeyAdd(bool isadd){
		// Only acts on the apply tab; sends PLAYER_ONEKEYADD with 1 for add-all and 0 for
		// remove-all.
		if (currentTab != FriendPanelTab.friendApply)
			return;
		GameCommand.SendCustom (CustomHeader.CLIENT_CUSTOMMSG_FRIEND, new object[]
		{
			(int)CVariousSub.PLAYER_ONEKEYADD,
			isadd?1:0
		});
	}

    void InitScroll(int maxcount)
    {
        // An empty list shows textNull with a message chosen by currentTab; any other count hides
        // it. The scroll is started in both cases.
        if (maxcount == 0)
        {
            switch (currentTab)
            {
                case FriendPanelTab.friend:
                    textNull.text = TextManager.GetString("FriendPanel_NULL_Friend");
                    break;
                case FriendPanelTab.enemy:
                    textNull.text = TextManager.GetString("FriendPanel_NULL_Enemy");
                    break;
                case FriendPanelTab.nearby:
                    textNull.text = TextManager.GetString("FriendPanel_NULL_Nearby");
                    break;
                case FriendPanelTab.blackList:
                    textNull.text = TextManager.GetString("FriendPanel_NULL_BlackList");
                    break;
                case FriendPanelTab.friendApply:
                    textNull.text = TextManager.GetString("FriendPanel_NULL_FriendApply");
                    break;
                case FriendPanelTab.friendRecommond:
                    textNull.text = TextManager.GetString("FriendPanel_NULL_FriendRecommond");
                    break;
                case FriendPanelTab.sworn:
                    textNull.text = TextManager.GetString(string.Empty);
                    break;
            }
            textNull.gameObject.SetActive(true);
        }
        else
        {
            textNull.gameObject.SetActive(false);
        }
        // Rows are drawn by FreshFriendItemsCallBack, released back to and taken from the
        // FriendInfo pool by the two lambdas.
        LoopScrollManager.Start (mainScroll,
            maxcount,
            FreshFriendItemsCallBack,
            (item, index) => 
            {
                PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_FriendPanel_FriendInfo,item.gameObject);
            },
            () => 
            {
                return PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_FriendPanel_FriendInfo);
            },
            null);
    }

	void FreshFriendItemsCallBack(GameObject friendItem, int index, bool bRefresh)
    {
		// Indexes at or past the current count and null entries are skipped, since the scroll may
		// ask for a row after friendDatas shrank.
		if (index >= friendDatas.Count || friendDatas[index] == null)
			return;
		var _friendItem = friendItem.GetComponent<FriendItem>();
	    friendItem.SetActive (true);
		// A pooled row gets its FriendItem component once; InitUI runs only on that first attach,
		// later reuses keep it.
		if (_friendItem == null)
		{
			_friendItem = friendItem.AddComponent<FriendItem>();
			_friendItem.InitUI();
		}
		var record = friendDatas [index];
        // The row layout depends on currentTab; each closure captures its own record, so a click
        // acts on the entry the row was built for, even if friendDatas has since been replaced.
        switch (currentTab)
        {
            case FriendPanelTab.friend:
                _friendItem.InitFriendItem(record.job, record.sex, record.name, record.level, record.power,
                    record.intimacyLevel, record.intimacyExp, record.online == 1, record.lastTime, delegate
                {
                    FriendMore(record);
                });
                break;
            case FriendPanelTab.enemy:
                _friendItem.InitApplyEnemy(record.job, record.sex, record.name, record.level, record.power, record.hatred, delegate
                {
                    EnemyMore(record);

                });
                break;
            case FriendPanelTab.nearby:
                _friendItem.InitRecommondFriend(record.job, record.sex, record.name, record.level, record.power, delegate
                {
                    FriendRecommendMore(record);
                }, delegate
                {
                    OnClickAddFriend(record);
                });
                break;
            case FriendPanelTab.blackList:
                _friendItem.InitBlackList(record.job, record.sex, record.name, delegate
                {
                    BlackListMore(record);
                });
                break;
            case FriendPanelTab.friendApply:
                _friendItem.InitApplyFriend(record.job, record.sex, record.name, record.level, record.power, delegate
                {
                    FriendApplyMore(record);
                }, delegate
                {
                    OnClickConfirmApply(record);
                }, delegate
                {
                    OnClickRefuseApply(record);
                });
                break;
            case FriendPanelTab.friendRecommond:
                _friendItem.InitRecommondFriend(record.job, record.sex, record.name, record.level, record.power, delegate
                {
                    FriendRecommendMore(record);
                }, delegate
                {
                    OnClickAddFriend(record);
                });
                break;
        }
    }


    void FriendMore(FriendRecordItem record)
    {
        // Builds the friend menu; each handler receives an object that it casts to
        // FriendRecordItem, matching the record passed to CreatePanel.
        List<SystemBtnItem> itemlist = new List<SystemBtnItem>();
        itemlist.Add(new SystemBtnItem(TextManager.GetUIString("GuildInfoPanel_MemberSee"), OnClickLookRoleBtn));
        itemlist.Add(new SystemBtnItem(TextManager.GetUIString("GuildInfoPanel_MemberChat"), OnClickChatRoleBtn));
        itemlist.Add(new SystemBtnItem(TextManager.GetUIString("FriendPanel_Title_Gift"), OnClickGiftBtn));
        itemlist.Add(new SystemBtnItem(TextManager.GetUIString("FriendPanel_Title_GetTeam"), OnClickGetTeamBtn));
        itemlist.Add(new SystemBtnItem(TextManager.GetUIString("FriendPanel_Title_DeleteFriend"), OnClickDeleteFriendBtn));
        itemlist.Add(new SystemBtnItem(TextManager.GetUIString("FriendPanel_Title_BlackList"), OnClickBlackListBtn));
        Information info = null;
        info = new Information(record.name, 0, record.level, record.guildname, record.sex, record.job, false);
        UIManager.CreatePanel<SystemBtnList>(true, itemlist, info, record);
    }


    void EnemyMore(FriendRecordItem record)
    {
        // Challenge and wanted entries are added only when the EnemyChallenge function is active
        // and when the role level reaches the PlayerWantedLevel config value.
        List<SystemBtnItem> itemlist = new List<SystemBtnItem>();
        itemlist.Add(new SystemBtnItem(TextManager.GetUIString("GuildInfoPanel_MemberSee"), OnClickLookRoleBtn));
        itemlist.Add(new SystemBtnItem(TextManager.GetUIString("GuildInfoPanel_MemberChat"), OnClickChatRoleBtn));
        //敌人单挑开启
        if (ObjectManager.mRole.CheckFuncActivity(CRoleObject.FuncType.EnemyChallenge))
            itemlist.Add(new SystemBtnItem(TextManager.GetUIString("EnemyChallengePanel_Title"), OnClickEnemyChallengeBtn));
        //玩家等级达到通缉开放等级可出现通缉选项
        if (ObjectManager.mRole.mLevel >= GameConfigManager.GetIntVal("PlayerWantedLevel"))
            itemlist.Add(new SystemBtnItem(TextManager.GetUIString("WantedPanel_Button_PublishWanted"), OnClickPublishWantedBtn));
        itemlist.Add(new SystemBtnItem(TextManager.GetUIString("FriendPanel_Title_Remove"), OnClickDeleteEnemyBtn));
        itemlist.Add(new SystemBtnItem(TextManager.GetUIString("FriendPanel_Title_BlackList"), OnClickBlackListBtn));
        Information info = null;
        info = new Information(record.name, 0, record.level, record.guildname, record.sex, record.job, false);
        UIManager.CreatePanel<SystemBtnList>(true, itemlist, info, record);
    }

    void BlackListMore(FriendRecordItem record)
    {
        // Blacklisted players only get the view and remove entries.
        List<SystemBtnItem> itemlist = new List<SystemBtnItem>();
        itemlist.Add(new SystemBtnItem(TextManager.GetUIString("GuildInfoPanel_MemberSee"), OnClickLookRoleBtn));
        itemlist.Add(new SystemBtnItem(TextManager.GetUIString("FriendPanel_Title_Remove"), OnClickDeleteBlackListBtn));
        Information info = null;
        info = new Information(record.name, 0, record.level, record.guildname, record.sex, record.job, false);
        UIManager.CreatePanel<SystemBtnList>(true, itemlist, info, record);
    }

    void OnClickDeleteBlackListBtn(object data)
    {
        // The name is captured before the dialog so the confirm callback sends BLACKLIST_MOVEOUT
        // for this player even if the list changes meanwhile.
        var name = ((FriendRecordItem)data).name;
        SystemPrompt.ShowMsgBox(null, System.String.Format(TextManager.GetString("FriendPanel_Title_ConfirmMoveOutBlackList"), name),
                                    PromptType.Style.CANCEL_OK, (_data) =>
                            {
                                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_FRIEND, new object[]
                                        {
                                            (int)CVariousSub.BLACKLIST_MOVEOUT,
                                            Galletro.Client.Core.WideStr.Make(name)
                                        });
                            });
    }

    void OnClickGiftBtn(object data)
    {
		SendGift ((FriendRecordItem)data);
    }

    void OnClickGetTeamBtn(object data)
    {
        // Invites the friend by name to a new team.
        TeamPanel.InviteFriendCreateTeam(((FriendRecordItem)data).name);
    }

    void OnClickDeleteFriendBtn(object data)
    {
        // Nothing is sent unless the player confirms the CANCEL_OK dialog; FRIEND_DEL carries the
        // name as a wide string.
        var name = ((FriendRecordItem)data).name;
        SystemPrompt.ShowMsgBox(null, System.String.Format(TextManager.GetString("FriendPanel_Title_ConfirmDeleteFriend"), name),
                                    PromptType.Style.CANCEL_OK, (_data) =>
                            {
                                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_FRIEND, new object[]
                                        {
                                            (int)CVariousSub.FRIEND_DEL,
                                            Galletro.Client.Core.WideStr.Make(name)
                                        });
                            });
    }

    void OnClickDeleteEnemyBtn(object data)
    {
        var name = ((FriendRecordItem)data).name;
        SystemPrompt.ShowMsgBox(null, System.String.Format(TextManager.GetString("FriendPanel_Title_ConfirmDeleteEnemy"), name),
                                    PromptType.Style.CANCEL_OK, (_data) =>
                            {
                                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_FRIEND, new object[]
                                        {
                                            (int)CVariousSub.ENEMY_DEL,
                                            Galletro.Client.Core.WideStr.Make(name)
                                        });
                            });
    }

    void OnClickBlackListBtn(object data)
    {
        var name = ((FriendRecordItem)data).name;
        // Blacklisting goes through the role by name rather than through a direct command.
        ObjectManager.mRole.AddBlackList(name);
    }
    void OnClickEnemyChallengeBtn(object data)
    {
        // Passes the FriendPanel origin and the enemy name to the challenge panel, then hides this
        // panel.
        UIManager.CreatePanel<EnemyChallengePanel>(true, (int)EnemyChallengePanel.EnemyChallengeType.FriendPanel, ((FriendRecordItem)data).name);
		HideSelf();
	}
	void OnEnemychallengePanelOpen(PanelLogic view, params object[] args)
	{
		// Expects args[0] to be a FriendRecordItem and forwards its name to the challenge panel.
		if (view == null)
			return;
		EnemyChallengePanel _view = view as EnemyChallengePanel;
		FriendRecordItem item = args[0] as FriendRecordItem;
		_view.SelecteEnemy(item.name);
	}
    void OnClickPublishWantedBtn(object data)
    {
        // Creates the panel first, then queues OnWantedPublishPanelOpen with the record so the
        // panel gets the enemy as its target.
        UIManager.CreatePanel<WantedPublishPanel>(true, false);
        UIManager.CallPanelFunc<WantedPublishPanel>(new UIManager.OnCallView(OnWantedPublishPanelOpen), data);
		HideSelf();
    }

	void OnWantedPublishPanelOpen(PanelLogic view, params object[] args)
	{
        if (view == null)
            return;
        WantedPublishPanel _view = view as WantedPublishPanel;
        FriendRecordItem item = args[0] as FriendRecordItem;
        _view.SeleceCallbeck(item);
    }

    void OnClickCharmRankBtn()
    {
        // Opens the charm rank list and hides this panel with true.
        UIManager.CreatePanel<RankPanel>(true, "player_charm_rank");
        HideSelf(true);
    }

    void FriendApplyMore(FriendRecordItem record)
    {
        List<SystemBtnItem> itemlist = new List<SystemBtnItem>();
        itemlist.Add(new SystemBtnItem(TextManager.GetUIString("GuildInfoPanel_MemberSee"), OnClickLookRoleBtn));
        itemlist.Add(new SystemBtnItem(TextManager.GetUIString("GuildInfoPanel_MemberChat"), OnClickChatRoleBtn));
        Information info = null;
        info = new Information(record.name, 0, record.level, record.guildname, record.sex, record.job, false);
        UIManager.CreatePanel<SystemBtnList>(true, itemlist, info, record);
    }

    void OnClickLookRoleBtn(object data)
    {
        // Only a FriendRecordItem yields a name; any other data or an empty name opens nothing.
        var name = string.Empty;
        if (data is FriendRecordItem)
        {
            name = ((FriendRecordItem)data).name;
        }
        if (!string.IsNullOrEmpty(name))
        {
            ThirdRolePanel.Show(name);
        }
    }

    void OnClickChatRoleBtn(object data)
    {
        // The panel hides only when a private chat is actually opened.
        var name = string.Empty;
        if (data is FriendRecordItem)
        {
            name = ((FriendRecordItem)data).name;
        }
        if (!string.IsNullOrEmpty(name))
        {
            ChatModule.OpenChatForPrivate(name);
            HideSelf();
        }
    }

    void OnClickConfirmApply(object data)
    {
        // Accept and refuse identify the applicant by id, unlike delete and blacklist, which use
        // the name.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_FRIEND, new object[] 
        {
            (int)CVariousSub.FRIEND_AGREE,
            ((FriendRecordItem)data).id,
            0
        });
    }

    void OnClickRefuseApply(object data)
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_FRIEND, new object[] 
        {
            (int)CVariousSub.FRIEND_DISAGREE,
            ((FriendRecordItem)data).id,
            0
        });
    }

    void FriendRecommendMore(FriendRecordItem record)
    {
        List<SystemBtnItem> itemlist = new List<SystemBtnItem>();
        itemlist.Add(new SystemBtnItem(TextManager.GetUIString("GuildInfoPanel_MemberSee"), OnClickLookRoleBtn));
        itemlist.Add(new SystemBtnItem(TextManager.GetUIString("GuildInfoPanel_MemberChat"), OnClickChatRoleBtn));
        itemlist.Add(new SystemBtnItem(TextManager.GetUIString("FriendPanel_Title_GetTeam"), OnClickGetTeamBtn));
        itemlist.Add(new SystemBtnItem(TextManager.GetUIString("FriendPanel_Title_AddFriend"), OnClickAddFriend));
        Information info = null;
        info = new Information(record.name, 0, record.level, record.guildname, record.sex, record.job, false);
        UIManager.CreatePanel<SystemBtnList>(true, itemlist, info, record);
    }

    public void OnClickAddFriend(object data)
    {
        // Public so other code can add a friend from a record; the request is sent by name through
        // the role.
        ObjectManager.mRole.AddFriend(((FriendRecordItem)data).name);
    }

    void SelectedGift(int giftId)
    {
		// Moves the shared selection frame under the chosen gift button; giftId must be 0..2.
		selectedGift.transform.AttachTo (giftBtns [giftId]);
        selectedGiftId = giftId;
    }

    void ConfirmSend()
    {
		// Sends only with a target id and at least one of the selected gift item. The gift number
		// is (isman ? 0 : 3) + selectedGiftId + 1, so male receivers map to 1..3 and female to
		// 4..6; for example a female receiver with slot 2 gives 3 + 2 + 1 = 6.
		if (!string.IsNullOrEmpty (sendGitfTarget.id) && ObjectManager.mRole.HaveEnoughItem (giftids [selectedGiftId], 1, true, null)) 
		{
			GameCommand.SendCustom (CustomHeader.CLIENT_CUSTOMMSG_FRIEND, new object[] 
			{

				(int)CVariousSub.PLAYER_SEND_GIFT,//消息类型
				sendGitfTarget.id,
				(isman ? 0 : 3) + selectedGiftId + 1
			});
		}
    }

	void OnEffectedLoaded(object[] args)
    {
        GameObject effect = args[0] as GameObject;
        // The loaded effect is attached only while this panel and its GameObject still exist.
        if (this != null && base.gameObject != null)
        	effect.transform.AttachTo(base.transform);
    }

	//请求礼物信息
	public void SendGift(FriendRecordItem data)
	{
		// Paired with CloseSendGiftPanel, which removes this callback; the target must be set
		// before flower counts can be matched in UpdateShowGiftCount.
		ObjectManager.mRole.friendRecord.RegistCallback (UpdateShowGiftCount);
		sendGitfTarget = data;
		sendGiftPanel.SetActive (true);
		// sex 1 selects the Gift_Man list and sets isman true, which also decides the offset in
		// ConfirmSend.
		ShowGift (data.sex == 1);
		receiverName.text = data.name;
		receiverGuildName.text = UtilTools.StringBuilder(TextManager.GetString("SystemBtnList_BelongGuild"), string.IsNullOrEmpty (data.guildname) ? TextManager.GetString("null") : data.guildname);
		sumFlowerCount.text = data.sumFlower.ToString ();
		weekFlowerCount.text = data.weekFlower.ToString ();
		string strIconName = UtilTools.GetSpriteName (data.job, data.sex);
		if (!string.IsNullOrEmpty (strIconName)) 
		{
			icon.spriteName = strIconName;
		}
		// Each opening starts with the first gift selected.
		SelectedGift (0);
	}

	void UpdateShowGiftCount(RecordMode mode, string key, FriendRecordItem item)
	{
		// Only updates of the current receiver refresh the flower counts; adds, removes and other
		// players are ignored.
		if(mode == RecordMode.UPDATE && item.id.Equals(sendGitfTarget.id))
		{
			sumFlowerCount.text = item.sumFlower.ToString ();
			weekFlowerCount.text = item.weekFlower.ToString ();
		}
	}

	void ShowGift(bool isMan)
	{
		isman = isMan;
		// At least three comma-separated ids are needed, since UpdateGifts indexes giftids[0..2].
		giftids = GameConfigManager.GetStrVal (isMan ? "Gift_Man" : "Gift_Woman").Split (',');
		// Re-draws the gift slots whenever the pack changes, so owned counts stay current; removed
		// in CloseSendGiftPanel.
		ObjectManager.mRole.AddPackDataUpdataCallBack (UpdateGifts);
		UpdateGifts (UpdataType.CHANAGE);
	}

	void UpdateGifts(UpdataType updataType, string obj_index = null, string name = null)
	{
		for (int i = 0; i < gifts.Length; i++) {
			// A copy per iteration is needed because a C# for-loop variable is shared by all
			// closures; without j every click would select slot 3 and index out of range.
			var j = i;
			if (gifts[j] != null) {
				// Each refresh recycles the old slot item before loading a new one, so no item is
				// left orphaned under the button.
				UIManager.RecycleCommonUI (PoolManagerUtils.PoolKey.Prefab_NormalItem, gifts[j].gameObject);
			}
			var itemInfo = UtilsProp.GetItemInfo (giftids[j]);
			gifts [j] = UIManager.LoadCommonUIs<NormalItem> (PoolManagerUtils.PoolKey.Prefab_NormalItem);
			int count = ObjectManager.mRole.GetItemCountByItemId (giftids [j]);
			// Gifts with count 0 or below show a link instead of being simply selectable.
			var param = new NormalItem.NormalItemParam () 
			{
				itemInfo = itemInfo,
				num = count,
				btnAction = delegate {
					SelectedGift (j);
				},
				showLink = count <= 0,
			};
			gifts [j].Open (param);
			gifts [j].transform.AttachTo (giftBtns [j]);
			gifts [j].transform.SetAsFirstSibling ();
		}
	}

	void SumFlowerChanged(IGameSceneObject sceneObj)
	{

		int propValue = 0;
		// Reads the role's SumFlower property into propValue; the text is only written while the
		// label exists.
		ObjectManager._mRole.mDataObject.QueryPropInt ("SumFlower", ref propValue);
		if (mySumFlowerCount != null)
		{
            mySumFlowerCount.text = propValue.ToString();
		}
	}

    void WeekFlowerChanged(IGameSceneObject sceneObj)
    {
        int propValue = 0;
        ObjectManager._mRole.mDataObject.QueryPropInt("WeekFlower", ref propValue);
		myWeekFlowerCount.text = propValue.ToString();
    }

	public void ShowGiftHistory()
	{
		// Opening the history hides the gift red point.
		RedPoint.FriendGiftPointTipper _giftRedPointTipper = (RedPoint.FriendGiftPointTipper)Instance.Get<RedPointTiperManager> ().GetRedPointTipper (RedPointTiperManager.RedPointTippperKind.FriendGiftRedPointTipper);
		if (_giftRedPointTipper != null) 
		{
			_giftRedPointTipper.HideRedPoint ();
		}
		//当按到礼物的时候更新红点状态；
		string strIconName = UtilTools.GetSpriteName (ObjectManager.mRole.job, ObjectManager.mRole.sex);
		if (!string.IsNullOrEmpty (strIconName)) 
		{
			myIcons.spriteName = strIconName;
		}
		myName.text = ObjectManager.mRole.Name;

		// Counts are filled once now and then kept live by the property bindings, which
		// CloseGiftHistoryPanel removes.
		SumFlowerChanged (ObjectManager.mRole.mDataObject);
		WeekFlowerChanged (ObjectManager.mRole.mDataObject);
		BindPropManager.BindProp (ObjectManager.mRole, "SumFlower", SumFlowerChanged);
		BindPropManager.BindProp (ObjectManager.mRole, "WeekFlower", WeekFlowerChanged);
		// The overlay must be active first, because UpdateGiftHistory returns early while it is
		// inactive in the hierarchy.
		giftHistoryHistoryPanel.SetActive (true);
		SelectedGiftHistoryType (GiftHistoryType.receive);
	}

	void SelectedGiftHistoryType(GiftHistoryType _type)
	{
		// CloseGiftHistoryPanel resets the type to none so reopening with receive always reloads.
		if (selectGiftHistoryType == _type)
			return;
		selectGiftHistoryType = _type;
		UpdateGiftHistory ();
		selecteHistory.transform.AttachTo (_type == GiftHistoryType.receive ? selecteReceive.transform : selecteSend.transform);
		selecteHistory.transform.SetAsFirstSibling ();
	}

	void UpdateGiftHistory(params object[] args)
	{
		// Record changes arriving while the overlay is hidden are ignored; the list is rebuilt on
		// the next open.
		if (!giftHistoryHistoryPanel.activeInHierarchy)
			return;
		if (giftHistory == null)
			giftHistory = new List<GiftHistoryRecordItem> ();
		giftHistory.Clear ();
		switch (selectGiftHistoryType) 
		{
		case GiftHistoryType.none:
			giftHistory.Clear ();
			break;
		case GiftHistoryType.receive:
			giftHistory.AddRange (ObjectManager.mRole.receiveGiftHistory.GetListData ());
			break;
		case GiftHistoryType.send:
			giftHistory.AddRange (ObjectManager.mRole.sendGiftHistory.GetListData ());
			break;
		}
		// Rows show the record list in reverse order; an empty result shows the giftHistoryNull
		// placeholder.
		giftHistory.Reverse ();
		giftHistoryNull.SetActive (giftHistory.Count == 0);
		LoopScrollManager.Clear (giftHistoryScroll);
        LoopScrollManager.Start (giftHistoryScroll, 
            giftHistory.Count,
            FreshGiftHistoryCallBack,
            (item, index) => 
            {
                PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_FriendPanel_GiftHistory, item.gameObject);
            },
            () => 
            {
                return PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_FriendPanel_GiftHistory);
            },
            null);
	}

	void CloseGiftHistoryPanel()
	{
		if (giftHistory != null)
			giftHistory.Clear ();
		selectGiftHistoryType = GiftHistoryType.none;
		LoopScrollManager.Clear(giftHistoryScroll);
		giftHistoryHistoryPanel.SetActive (false);
		BindPropManager.UnBindProp (ObjectManager.mRole, "SumFlower", SumFlowerChanged);
		BindPropManager.UnBindProp (ObjectManager.mRole, "WeekFlower", WeekFlowerChanged);
	}

	void FreshGiftHistoryCallBack(GameObject friendItem, int index, bool bRefresh)
	{
		// Skips indexes past the list and entries whose Values fail IsValid.
		if (index >= giftHistory.Count || giftHistory [index].Values.IsValid () == false) 
		{
			return;
		}
		GiftHistoryRecordItem gift = giftHistory[index];
		string strIconName = UtilTools.GetSpriteName (gift.job, gift.sex);
		if (!string.IsNullOrEmpty (strIconName)) 
		{
			friendItem.FindChild<UGUISprite> ("HeadIcon").spriteName = strIconName;
		}
		//根据礼物盒类型及收受礼物实例组合文字信息
		if(selectGiftHistoryType == GiftHistoryType.receive){
			// Received gifts choose wine or flower wording from the role's own sex; sent gifts,
			// below, use the recipient's sex.
			friendItem.FindChild<Text> ("Desc").text = string.Format(TextManager.GetString ("FriendPanel_Title_ReceiveGiftDesc"), 
				gift.name,
				string.Format(TextManager.GetString (ObjectManager.mRole.sex == 1 ? "FriendPanel_Title_WineCount" : "FriendPanel_Title_FlowerCount"), gift.count)
			);
		}
		else
		{
			friendItem.FindChild<Text> ("Desc").text = string.Format(TextManager.GetString ("FriendPanel_Title_SendGiftDesc"), 
				gift.name,
				string.Format(TextManager.GetString (gift.sex == 1 ? "FriendPanel_Title_WineCount" : "FriendPanel_Title_FlowerCount"), gift.count)
			);
		}
		friendItem.FindChild<Text> ("GoOnBtnText").text = TextManager.GetString (selectGiftHistoryType == GiftHistoryType.receive ? "FriendPanel_Title_ReceiveGiftBtn" : "FriendPanel_Title_SendGiftBtn");
		FriendRecordItem friendEntry = null;
		// The button resends a gift only when gift.name is a key in the friend record; otherwise
		// it shows a tip instead.
		if (ObjectManager.mRole.friendRecord.GetAllData ().TryGetValue (gift.name, out friendEntry))
		{
			BindButton(friendItem.FindChild<Button>("GoOnBtn"), delegate {
				SendGift(friendEntry);
			}, UIBase.ButtonAniType.none);
		}
		else
		{
			BindButton(friendItem.FindChild<Button>("GoOnBtn"), delegate {
				SystemText.ShowMsgTips(TextManager.GetString ("sys_partner_002"));
			}, UIBase.ButtonAniType.none);
		}
	}

	public void InitRedPoint()
	{				
		// Each tipper found gets a panel action that drives one red point here and is asked for
		// its current state; missing tippers are skipped. ClearRedPoint detaches the same five.
		friendGiftPointTipper = (RedPoint.FriendGiftPointTipper)Instance.Get<RedPointTiperManager> ().GetRedPointTipper (RedPointTiperManager.RedPointTippperKind.FriendGiftRedPointTipper);
		if (friendGiftPointTipper != null) 
		{
			friendGiftPointTipper.SetPanelAction (UpdateGiftRedPoints);
			friendGiftPointTipper.ForceRefresh ();
		}
		friendRequestRedPointTipper = (RedPoint.FriendRequestRedPointTipper)Instance.Get<RedPointTiperManager> ().GetRedPointTipper (RedPointTiperManager.RedPointTippperKind.FriendRequestPointTipper);
		if (friendRequestRedPointTipper != null) 
		{
			friendRequestRedPointTipper.SetPanelAction (UpdateApplyRedPoints);
			friendRequestRedPointTipper.RequestRedPointState ();
		}
		friendTabPointTipper = (RedPoint.FriendTabRedPointTipper)Instance.Get<RedPointTiperManager> ().GetRedPointTipper (RedPointTiperManager.RedPointTippperKind.FriendTabRedPointTipper);
		if (friendTabPointTipper != null) 
		{
			friendTabPointTipper.SetPanelAction (UpdateTabRedPoints);
			friendTabPointTipper.RequestRedPointState ();
		}
		friendPointTipper = (RedPoint.FriendRedPointTipper)Instance.Get<RedPointTiperManager> ().GetRedPointTipper (RedPointTiperManager.RedPointTippperKind.FriendRedPointTipper);
		if (friendPointTipper != null) 
		{
			friendPointTipper.SetPanelAction (UpdateFriendRedPoints);
			friendPointTipper.RequestRedPointState ();
		}
		maTestingRedPointTipper = (RedPoint.MATestingRedPointTipper)Instance.Get<RedPointTiperManager> ().GetRedPointTipper (RedPointTiperManager.RedPointTippperKind.MATestingRedPointTipper);
		if (maTestingRedPointTipper != null) 
		{
			maTestingRedPointTipper.SetPanelAction (UpdateMATestingPart);
			maTestingRedPointTipper.GetRedPointsState ();
		}
	}

	public void ClearRedPoint()
	{
		// Calling SetPanelAction with no argument detaches the panel callbacks set in
		// InitRedPoint, so tippers stop writing to destroyed objects.
		if (friendRequestRedPointTipper != null) 
		{
			friendRequestRedPointTipper.SetPanelAction ();
		}
		if (friendTabPointTipper != null) 
		{
			friendTabPointTipper.SetPanelAction ();
		}
		if (friendGiftPointTipper != null) 
		{
			friendGiftPointTipper.SetPanelAction ();
		}
		if (maTestingRedPointTipper != null) 
		{
			maTestingRedPointTipper.SetPanelAction ();
		}
		if (friendPointTipper != null) 
		{
			friendPointTipper.SetPanelAction ();
		}
	}

	public void UpdateApplyRedPoints(bool stateBools)
	{
		if (applyPoint != null) 
		{
			applyPoint.SetActive (stateBools);
		}
	}

	public void UpdateTabRedPoints(bool stateBools)
	{
		if (tabPoint != null)
			tabPoint.SetActive(stateBools);
	}
	public void UpdateFriendRedPoints(bool stateBools)
	{
		if (tabFriendPointGo != null)
			tabFriendPointGo.SetActive(stateBools);
	}
	public void UpdateGiftRedPoints(bool stateBools)
	{
		// The gift state drives two points at once: the main friend-bar point and the one on the
		// send-gift button in my friends.
		if (giftPoint != null)
		{
			giftPoint.SetActive(stateBools);
		}
		if (myFriendPoint != null)
		{
			myFriendPoint.SetActive(stateBools);
		}
	}

	public void ShowTips(string text,params object[] vars)
	{
		// Shows the help overlay that the closeHelp buttons hide.
		closeHelp.gameObject.SetActive(true);
		// With params, a call without extra arguments passes an empty array, not null, so
		// ShowTips("FriendPanel_HatredHelp") still goes through FormatEx; only an explicit null
		// takes the plain path.
		tipText.text = vars == null ? TextManager.GetString(text) : System.SystemEx.FormatEx(TextManager.GetString(text),vars);
	}

	private static int TabActionIndex(FriendPanelTab tab)
	{
		// Maps a FriendPanelTab to its index in the BindTabAction list. For example blackList (4)
		// returns 6; apprentice, sworn and marriage (7, 8, 9) fall through to their own values,
		// which happen to match their slots.
		switch (tab)
		{
		case FriendPanelTab.friend: return 1;
		case FriendPanelTab.friendApply: return 2;
		case FriendPanelTab.friendRecommond: return 3;
		case FriendPanelTab.enemy: return 4;
		case FriendPanelTab.nearby: return 5;
		case FriendPanelTab.blackList: return 6;
		default: return (int)tab;
		}
	}

	List<System.Action> BindTabAction()
	{
		// The array order sets the action indexes that TabActionIndex returns: 0 friend group, 1
		// my friends, 2 apply, 3 search, 4 enemy, 5 nearby, 6 blacklist, 7 apprentice, 8 sworn, 9
		// marriage.
		var tabWidgets = new ToggleTab[10] 
		{
			new ToggleTab () {m_TabBtn=friend,m_ToggleAction=delegate {
					// The friend group button expands or collapses the group and shows the
					// recommendation list.
					OpenFriend();
				}
			},
			new ToggleTab () {m_TabBtn=myFriendBtn,m_ToggleAction=delegate {
				SelectRecord(FriendPanelTab.friend);
				}
			},
			new ToggleTab () {m_TabBtn=applyFriendBtn,m_ToggleAction=delegate {
					SelectRecord(FriendPanelTab.friendApply);
				}
			},
			new ToggleTab () {m_TabBtn=searchFriendBtn,m_ToggleAction=delegate {
					//换一批
					GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_FRIEND, new object[]
					{
					(int)CVariousSub.FRIEND_RECOMMEND,
					0,
						Galletro.Client.Core.WideStr.Make(string.Empty)
					});
					SelectRecord(FriendPanelTab.friendRecommond);
			}},
			new ToggleTab () {m_TabBtn=enemyBtn,m_ToggleAction=delegate {
					SelectRecord(FriendPanelTab.enemy);
				}
			},
			new ToggleTab () {m_TabBtn=nearByBtn,m_ToggleAction=delegate {
					// Asks for nearby players before selecting the tab; UpdateNearByRecord redraws
					// once the reply arrives.
					GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_FRIEND, new object[]
					{
						(int)CVariousSub.NEARBY_RECOMMEND
					});
				SelectRecord(FriendPanelTab.nearby);
				}
			},
			new ToggleTab () {m_TabBtn=blacklistBrn,m_ToggleAction=delegate {

					SelectRecord(FriendPanelTab.blackList);
				}
			},
			new ToggleTab () {m_TabBtn=btnApprenticed,m_ToggleAction=delegate {
					//师徒界面初始化
					InitMAPartner();
					// SelectRecord opens subMAPanel for this tab, so InitMAPartner must have
					// created it first.
					SelectRecord(FriendPanelTab.apprentice);
				}
			},
			new ToggleTab () {m_TabBtn=swornBtn,m_ToggleAction=delegate {
					SelectRecord(FriendPanelTab.sworn);
				}
			},
			new ToggleTab () {m_TabBtn=marriageBtn,m_ToggleAction=delegate {
                    // Same order for marriage: the sub-panel must exist before SelectRecord calls
                    // Open on it.
                    InitMarriagePanel();
                    SelectRecord(FriendPanelTab.marriage);
				}
			},
		};
		return BindTab(tabWidgets);
	}

	void CreatePools()
	{
		// Registers the hidden template rows as pool prefabs under their keys; ClearPools destroys
		// the same seven keys.
		PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_FriendPanel_FriendInfo,FindChild("FriendItem"));
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_FriendPanel_SwornFriendInfo, FindChild("SwornFriendItem"));
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_FriendPanel_GiftHistory, FindChild("GiftHistoryItem"));

		//社交师徒
		var _maitem=FindChild("MAMemberItem");
		// Each apprentice template gets its item component before it is registered, so rows taken
		// from the pool carry that component.
		_maitem.AddComponent<MasterApprenticeItem>();
		PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_SocialMAItem, _maitem);

		_maitem=FindChild("MATeamItem");
		_maitem.AddComponent<SubMATeamItem>();
		PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_SocialMATeamItem, _maitem);

		_maitem=FindChild("MAApplyItem");
		_maitem.AddComponent<SubMAApplyItem>();
		PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_SocialMAApplyItem, _maitem);

		_maitem = FindChild("MALifeItem");
		_maitem.AddComponent<SubMALifeItem>();
		PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_SocialMALifeItem, _maitem);
	}

	void ClearPools()
	{
		// Mirrors CreatePools; the mail-list pool is destroyed separately in OnCloseMailPanel.
		PoolManagerUtils.DestoryPools (PoolManagerUtils.PoolKey.Prefab_FriendPanel_FriendInfo);
		PoolManagerUtils.DestoryPools (PoolManagerUtils.PoolKey.Prefab_FriendPanel_GiftHistory);
        PoolManagerUtils.DestoryPools (PoolManagerUtils.PoolKey.Prefab_FriendPanel_SwornFriendInfo);
		PoolManagerUtils.DestoryPools (PoolManagerUtils.PoolKey.Prefab_SocialMAItem);
		PoolManagerUtils.DestoryPools (PoolManagerUtils.PoolKey.Prefab_SocialMATeamItem);
		PoolManagerUtils.DestoryPools (PoolManagerUtils.PoolKey.Prefab_SocialMAApplyItem);
		PoolManagerUtils.DestoryPools (PoolManagerUtils.PoolKey.Prefab_SocialMALifeItem);
	}
    /// <summary>
	/// 打开子界面，全局使用，其他地方调用
    /// </summary>
    /// <param name="type">Type.</param>
    /// <param name="args">Arguments.</param>
	public void OpenSubPanel(SubMAPanel.SubPanelType type,params object[] args)
	{
		// Forwards to the apprentice panel when it exists; before the apprentice tab has been
		// opened the call does nothing.
		if (subMAPanel != null) 
		{
			subMAPanel.OpenSubPanel (type, args);
		}
	}
	//全局红点控制
	void UpdateMAPart(bool state,List<string> addList,List<string> delList)
	{
		// Drives the apprentice tab's red point from the state alone; the lists are ignored.
		maTabRedPoint.gameObject.SetActive (state);
    }

	void UpdateMATestingPart(bool state,List<string> addList,List<string> delList)
    {
        // Sets both apprentice red points and forwards the add and delete lists to the team
        // sub-panel, if it has been created.
        maTabRedPoint.gameObject.SetActive(state);
		maTeamRedPoint.gameObject.SetActive (state);
		if (subMAPanel != null) 
		{
			var _subTeam=subMAPanel.GetSubUI<SubMATeamPanel> (SubMAPanel.SubPanelType.SubMATeamPanel);
			if (_subTeam != null) 
			{
				_subTeam.SetItemCanGetAward (addList, delList);
			}
		}
    }

	void InitMAPartner()
	{
		// Creates the apprentice panel only once; without a master-apprentice relation the
		// component is added but Init and the back reference are skipped.
		if (subMAPanel == null) 
		{
			MasterApprenticeCondition maCondition = ObjectManager.mRole.GetMasterPupilRela ();
			subMAPanel = FindChild("Root/Bottom/Right/ShiTuMiddle").AddComponent<SubMAPanel>();
			if (maCondition != MasterApprenticeCondition.NULL) 
			{
				subMAPanel.Init();

				subMAPanel.friendPanel = this;
			}
		}
	}

	void InitMarriagePanel()
	{
		if (subMarriagePanel == null && marryPanel != null)
		{
			// Reuses an existing SubMarriagePanel on marryPanel or adds one.
			subMarriagePanel = marryPanel.GetOrAddComponent<SubMarriagePanel>();
		}

		// Back reference and Init run on every marriage tab selection, not only on creation.
		subMarriagePanel.friendPanel = this;
		subMarriagePanel.Init();
	}
}
