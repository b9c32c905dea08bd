/*
 * Drives the bounty panel. Three list views (bounties that can be taken, bounties the player
 * published, and bounties the player took) share one looping scroll view, and two ranking views
 * share a second one. Choosing a view stores it in curActivePanel, registers a result callback on
 * ObjectManager.mRole and sends a request. The callback gets a row count and rebuilds the scroll
 * view from the matching role list. OnMsgWanted patches or refetches those lists after server
 * results, and OnUpdateTask rebinds the accept button when offer-quest records change; static
 * helpers compute timer intervals and level colors.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Galletro.Client.Core.Util;
using Galletro.Client.Logic.Data;
//using TaskType = MessageDefine.TaskType;

public class WantedPanel : PanelLogic
{
    #region Nested Types

    /// <summary>
    /// Which list or ranking view is active. none means no list view has been chosen yet, so OnOpen
    /// and the player tab fall back to WantedList.
    /// </summary>
    private enum SubPanel
    {
        none,
        WantedList,
        WantedRank,
        RewardRank,
        MyWanted,
        MyReward,
        worldWanted
    };

    /// <summary>
    /// Negative IDs that the left rank tabs in InitRankLeftTab pass to QueryWantedList and
    /// QueryRewardList, each with its own result callback.
    /// </summary>
    public enum WantedLocalCallBackID : int
    {
        WantedRankList = -2,   
        RewardRankList = -1,         
    }

    #endregion

    #region Fields

    UnityEngine.UI.Button btnClose;
    UnityEngine.UI.Button btnPublish;
    /// <summary>
    /// Shared by the WantedList, MyWanted and MyReward views. Each result callback clears it and
    /// then starts it with its own item pool and row filler.
    /// </summary>
    UnityEngine.UI.LoopScrollRect mLoopScrollRect;

    /// <summary>
    /// Shared by both ranking views, which also share one row type, one template and one pool key.
    /// </summary>
    UnityEngine.UI.LoopScrollRect rankLoopScrollRect;
    /// <summary>
    /// Empty-list message for the three list views. Each callback sets its text before showing it.
    /// </summary>
    UnityEngine.UI.Text txtNull;
    UnityEngine.UI.Text rankTxtNull;

    /// <summary>
    /// Set by SelectList and by the rank tabs. OnMsgWanted reads it to decide whether a server
    /// result should refetch or redraw anything.
    /// </summary>
    SubPanel curActivePanel;

    private UIText txtYuanbao;

    GameObject mRewardRankTitle;
    GameObject mWantedRankTitle;

    GameObject wantedDetailRoot;

    List<GameObject> targetJobIcon;

    List<GameObject> publisherJobIcon;

    GameObject systemWanted;
    GameObject playerWanted;

    /// <summary>
    /// Hidden by every SelectList call and by the system tab, and shown by the PopupBtn binding.
    /// </summary>
    GameObject popupMenu;
    UnityEngine.UI.Text selectTitle;

    /// <summary>
    /// Templates used to create the prefab pools in the Show and Callback methods. OnClose destroys
    /// those pools by key.
    /// </summary>
    GameObject wantedItemObj;
    GameObject myWantedItemObj;
    GameObject myRewardItemObj;
    GameObject wantedRankItemObj;

    UnityEngine.UI.Button systemBtn;
    UnityEngine.UI.Button playerBtn;
    /// <summary>
    /// The selection marker and its label are reparented under whichever of systemBtn or playerBtn
    /// was pressed last.
    /// </summary>
    GameObject selectedImage;
    UnityEngine.UI.Text selectedText;

    UnityEngine.UI.Button closeBgBtn;
    /// <summary>
    /// Both closeBg, found as MonsterBg, and closeBgBtn only deactivate the MonsterBg object.
    /// </summary>
    UnityEngine.UI.Button closeBg;

    UnityEngine.UI.Button applyButton;
    UnityEngine.UI.Text dayChaseNum;

	#endregion

	WantedPanel(string name) : base("WantedPanel") {

	}

	/// <summary>
	/// Undoes what OnInit and the result callbacks set up. Both scroll views are cleared first,
	/// then the task record callback registered in OnInit is removed, and the four prefab pools are
	/// destroyed last.
	/// </summary>
	protected override void OnClose (bool pushSelf)
	{
		if(mLoopScrollRect != null)
		{
			LoopScrollManager.Clear(mLoopScrollRect);
		}
		if(rankLoopScrollRect != null)
		{
			LoopScrollManager.Clear(rankLoopScrollRect);
		}

		ObjectManager.mRole.taskRecordData.UnRegistCallback(OnUpdateTask);

        UIManager.DestroyPrefabPool(PoolManagerUtils.PoolKey.Prefab_WantedItem);
		UIManager.DestroyPrefabPool(PoolManagerUtils.PoolKey.Prefab_WantedRewardItem);
        UIManager.DestroyPrefabPool(PoolManagerUtils.PoolKey.Prefab_MyWantedItem);
        UIManager.DestroyPrefabPool(PoolManagerUtils.PoolKey.Prefab_MyRewardItem);
	}

	/// <summary>
	/// Each open resets the tab row to the player view and reselects the list view. When
	/// curActivePanel already holds that view, SelectList only hides the popup, so no new request
	/// is sent from here.
	/// </summary>
	protected override void OnOpen(params object[] showParams)
	{
        int eType = 0;
		BindAll();

        selectedImage.transform.AttachTo(playerBtn.transform, true);
        selectedText.transform.AttachTo(playerBtn.transform, true);
        selectedText.text = TextManager.GetString("WantedPanel_PlayerWanted");

        systemWanted.SetActive(false);
        playerWanted.SetActive(true);
		if(curActivePanel == SubPanel.none)
		{
			SelectList(SubPanel.WantedList);
		}
		else
		{
			SelectList(curActivePanel);
		}

        if (showParams.Length == 1)
        {
            eType = (int)showParams[0];
            eType = Mathf.Clamp(eType, 0, 4);
        }
	}

	/// <summary>
	/// Resets curActivePanel to none, finds every widget and binds the tab, popup and close
	/// controls. It then asks for offer-quest detail info, hooks OnUpdateTask to the role's task
	/// records, and binds the rank tabs.
	/// </summary>
	protected override void OnInit()
	{
        curActivePanel = SubPanel.none;
        closeBg = FindChild<UnityEngine.UI.Button>("MonsterBg");

        closeBgBtn = FindChild<UnityEngine.UI.Button>("BtnClose");
        selectedImage = FindChild("BgSelected");
        selectedText = FindChild<UnityEngine.UI.Text>("TextSelected");

        systemWanted = FindChild("TeamWanted");
        playerWanted = FindChild("PlayerWanted");
        selectTitle = FindChild<UnityEngine.UI.Text>("SelectTitle");
        wantedItemObj = FindChild("WantedItem");
        myWantedItemObj = FindChild("MyWantedItem");
        myRewardItemObj = FindChild("MyRewardItem");
        wantedRankItemObj = FindChild("WantedRankItem");

        applyButton = FindChild<UnityEngine.UI.Button>("AcceptTask");
        dayChaseNum = FindChild<UnityEngine.UI.Text>("dayChaseNum");

        systemBtn = FindChild<UnityEngine.UI.Button>("Button0");
        playerBtn = FindChild<UnityEngine.UI.Button>("Button1");

        // The system tab only swaps the visible root and moves the marker. Unlike the player tab,
        // it neither changes curActivePanel nor requests data.
        BindButton(systemBtn, () => {
            systemWanted.SetActive(true);
            playerWanted.SetActive(false);
            selectedImage.transform.AttachTo(systemBtn.transform, true);
            selectedText.transform.AttachTo(systemBtn.transform, true);
            selectedText.text = TextManager.GetString("WantedPanel_SystemWanted");
            popupMenu.SetActive(false);
        });

        BindButton(applyButton, () =>
        {
            MessageHandler.OnLogicAcceptTask(TaskType.Type.QUEST_TYPE_OFFER);
        });

        // Mirrors OnOpen: it shows the player root and reselects the current list view, defaulting
        // to WantedList.
        BindButton(playerBtn, () => {
            selectedImage.transform.AttachTo(playerBtn.transform, true);
            selectedText.transform.AttachTo(playerBtn.transform, true);
            selectedText.text = TextManager.GetString("WantedPanel_PlayerWanted");
            systemWanted.SetActive(false);
            playerWanted.SetActive(true);
            if (curActivePanel == SubPanel.none)
            {
                SelectList(SubPanel.WantedList);
            }
            else
            {
                SelectList(curActivePanel);
            }
        });

        BindButton(closeBg, () => {
            closeBg.gameObject.SetActive(false);
        });

        BindButton(closeBgBtn, () => {
            closeBg.gameObject.SetActive(false);
        });

        // The same CloseBtn child is also bound by name below to HideSelf, and BindAll binds
        // btnClose to UIManager.HidePanel on every open.
        btnClose = FindChild<UnityEngine.UI.Button>("CloseBtn");
        btnPublish = FindChild<UnityEngine.UI.Button>("Button_Publish");
        mLoopScrollRect = FindChild<UnityEngine.UI.LoopVerticalScrollRect>("LoopScrollView");
        rankLoopScrollRect = FindChild<UnityEngine.UI.LoopVerticalScrollRect>("RankLoopScrollView");

        popupMenu = FindChild("PopupMenu");

        BindButton("ClosePopMenu", () =>
        {
            popupMenu.SetActive(false);
        });

        BindButton("PopupBtn", () =>
        {
            popupMenu.SetActive(true);
        });

        BindToggle("Wanted", (bool selected) => {
            if (selected)
            {
                SelectList(SubPanel.WantedList);
            }
        });

        BindToggle("MyWanted", (bool selected) => {
            if (selected)
            {
                SelectList(SubPanel.MyWanted);
            }
        });

        BindToggle("MyReward", (bool selected) => {
            if (selected)
            {
                SelectList(SubPanel.MyReward);
            }
        });

        mRewardRankTitle = FindChild("Root/Rank/Right/Middle/RewardRank_Title");
        mWantedRankTitle = FindChild("Root/Rank/Right/Middle/WantedRank_Title");

        txtNull = FindChild<UnityEngine.UI.Text>("Text_Null");
        rankTxtNull = FindChild<UnityEngine.UI.Text>("RankText_Null");

        BindButton("CloseBtn", () =>
        {
            HideSelf();
        });

        MessageHandler.OnLogicRequestDetialInfo(TaskType.Type.QUEST_TYPE_OFFER);

        ObjectManager.mRole.taskRecordData.RegistCallback(new RecordCallbac<int, TaskRecordItem>(OnUpdateTask));

        // Shows the role's daily chase count, with the literal 10 as the second format argument of
        // the DayChaseNum string.
        dayChaseNum.text = string.Format(TextManager.GetUIString("DayChaseNum"), ObjectManager.mRole.dayChaseNum, 10);
        // Runs the task handler once with ADD, key 0 and a new record. An UPDATE call would return
        // before reaching RefreshTaskState.
        OnUpdateTask(RecordMode.ADD, 0, new TaskRecordItem());

        // The reward sort tabs are bound once here. The rank result callbacks bind their sort tabs
        // again every time data arrives.
        InitRewardRankTab();
        InitRankLeftTab();
	}

	/// <summary>
	/// Called from OnOpen, so these two bindings are applied on every open and not only once at
	/// init.
	/// </summary>
	void BindAll()
	{
		BindButton(btnClose, () => {
            UIManager.HidePanel(this);
		});

		BindButton(btnPublish, () => {
            UIManager.CreatePanel<WantedPublishPanel>();
		});
	}
	
	/// <summary>
	/// Hides the popup first, so even a repeated selection closes it. For the three list views it
	/// registers that list's result callback and sends the request, and the reply count lands in
	/// CallBackWantedInit, CallbackMyWanted or CallbackMyReward. Any other SubPanel value only
	/// updates curActivePanel.
	/// </summary>
	void SelectList(SubPanel type)
	{
        popupMenu.SetActive(false);

		// Choosing the active view again stops here, so a repeated toggle event does not send
		// another request.
		if(type == curActivePanel)
		{
			return;
		}
		curActivePanel = type;

		switch(type)
		{
		case SubPanel.WantedList:
            selectTitle.text = TextManager.GetString("WantedPanel_Button_WantedList");
			// The callback is registered before the request is sent, so it is already in place
			// whenever the reply is handled.
			ObjectManager.mRole.RegistCallback((int)CRoleObject.Callback_WantedResult.CallbackWantedListFinish, CallBackWantedInit);
			MessageHandler.OnLogicWantedRequestWantedList();
			break;

		case SubPanel.MyWanted:
            selectTitle.text = TextManager.GetString("WantedPanel_Button_MyWanted");
			ObjectManager.mRole.RegistCallback((int)CRoleObject.Callback_WantedResult.CallbackMyWanted, CallbackMyWanted);
			MessageHandler.OnLogicWantedRequestMyWantedList();
			break;

		case SubPanel.MyReward:
            selectTitle.text = TextManager.GetString("WantedPanel_Button_MyReward");
			ObjectManager.mRole.RegistCallback((int)CRoleObject.Callback_WantedResult.CallbackMyReward, CallbackMyReward);
			MessageHandler.OnLogicWantedRequestMyRewardList();
			break;
		}
	}

	/// <summary>
	/// Builds the two left rank tabs with a protect time of 0.8. Each tab sets curActivePanel to
	/// its ranking view and queries the role with its negative local ID, so the reply goes to
	/// CallbackWantedRankInit or CallbackRewardInit. The action list from BindTab is returned.
	/// </summary>
	List<Action> InitRankLeftTab()
	{
		UnityEngine.UI.Image mImage = FindChild<UnityEngine.UI.Image>("Root/Rank/Left/Bottom/Button1/Image");
        UIText mTabText = FindChild<UIText>("Root/Rank/Left/Bottom/Button1/TextSelected");
		ToggleTab[] tabs = new ToggleTab[2];
		tabs[0] = new ToggleTab
		{
			m_TabBtn = FindChild<UnityEngine.UI.Button>("Root/Rank/Left/Bottom/Button1"),
            m_TabText = FindChild<UIText>("Root/Rank/Left/Bottom/Button1/Text"),
			m_ProtectTime = 0.8f,
			m_ToggleAction = () => {
				curActivePanel = SubPanel.WantedRank;
				ObjectManager.mRole.QueryWantedList((int)WantedLocalCallBackID.WantedRankList, CallbackWantedRankInit);
			},
		};

		tabs[1] = new ToggleTab
		{
			m_TabBtn = FindChild<UnityEngine.UI.Button>("Root/Rank/Left/Bottom/Button2"),
            m_TabText = FindChild<UIText>("Root/Rank/Left/Bottom/Button2/Text"),
			m_ProtectTime = 0.8f,
			m_ToggleAction = () =>{
				curActivePanel = SubPanel.RewardRank;
				ObjectManager.mRole.QueryRewardList((int)WantedLocalCallBackID.RewardRankList, CallbackRewardInit);
			},
		};

		return BindTab( tabs, mImage, mTabText);
	}

	/// <summary>
	/// Handles bounty results from the server. The first int is the OfferRewardS2CMsg code, and any
	/// later fields depend on it. Most branches act only when curActivePanel is the affected view.
	/// A completed task is removed from myRewardItemList whatever the active view is.
	/// </summary>
	public void OnMsgWanted(int nid, Galletro.Client.Core.Util.VarList args) 
	{
		int offset = 0;
		int mType = args.GetInt32(offset++, 0);
		switch((MessageDefine.OfferRewardS2CMsg)mType)
		{
		// After a successful give-up, the MyReward list is fetched again instead of being patched
		// locally.
		case MessageDefine.OfferRewardS2CMsg.OFFER_REWARD_SC_GIVE_UP_TASK_SUC:
			if(curActivePanel == SubPanel.MyReward)
			{
				ObjectManager.mRole.RegistCallback((int)CRoleObject.Callback_WantedResult.CallbackMyReward, CallbackMyReward);
				MessageHandler.OnLogicWantedRequestMyRewardList();
			}
			break;
		case MessageDefine.OfferRewardS2CMsg.OFFER_REWARD_SC_ISSUE_TASK_SUC:
			if(curActivePanel == SubPanel.MyWanted)
			{
				ObjectManager.mRole.RegistCallback((int)CRoleObject.Callback_WantedResult.CallbackMyWanted, CallbackMyWanted);
				MessageHandler.OnLogicWantedRequestMyWantedList();
			}
			break;
		// The only remaining field is the uid of the accepted bounty to drop from the local list.
		// The rows are redrawn only while that sub panel is showing.
		case MessageDefine.OfferRewardS2CMsg.OFFER_REWARD_SC_TASK_COMPLETE:
			// offset is still 1 here. It is not advanced because no later field is read.
			string uid = args.GetString(offset, string.Empty);
			if(ObjectManager.mRole.myRewardItemList != null)
			{
				foreach(MessageDefine.MyRewardItemData target in ObjectManager.mRole.myRewardItemList)
				{
					if(target.uid == uid)
					{
						// The break right after Remove matters, because changing a List<T> inside
						// foreach makes the next enumerator step throw InvalidOperationException.
						// Only the first row with that uid is removed.
						ObjectManager.mRole.myRewardItemList.Remove(target);
						break;
					}
				}
				if(curActivePanel == SubPanel.MyReward)
				{
					// The new count picks between drawing the rows and showing the empty-list
					// text.
					CallbackMyReward(ObjectManager.mRole.myRewardItemList.Count);
				}
			}
			break;
		case MessageDefine.OfferRewardS2CMsg.OFFER_REWARD_SC_ADD_TASK_REWARD_SUC:
			if(curActivePanel == SubPanel.MyWanted && ObjectManager.mRole.myWantedItemList != null)
			{
				// uid is declared in the TASK_COMPLETE section. C# scopes it to the whole switch
				// block, and each section assigns it before reading. The fields here are uid and
				// then the amount added, so a row with awardNum 500 and add 200 shows 700 after
				// the redraw.
				uid = args.GetString(offset++, string.Empty);
				int add = args.GetInt32(offset++, 0);
				foreach(MessageDefine.MyWantedItemData target in ObjectManager.mRole.myWantedItemList)
				{
					if(target.uID == uid)
					{
						target.awardNum += add;
						break;
					}
				}
				CallbackMyWanted(ObjectManager.mRole.myWantedItemList.Count);
			}
			break;
		case MessageDefine.OfferRewardS2CMsg.OFFER_REWARD_SC_TAKE_TASK_SUC:
			switch(curActivePanel)
			{
			case SubPanel.MyReward:
				ObjectManager.mRole.RegistCallback((int)CRoleObject.Callback_WantedResult.CallbackMyReward, CallbackMyReward);
				MessageHandler.OnLogicWantedRequestMyRewardList();
				break;
			case SubPanel.WantedList:
				// Only the first tracked record's taskUID is used, taken as whichever entry
				// GetAllData enumerates first. The matching wanted row gets localState 0 and the
				// list is redrawn.
				if(ObjectManager.mRole.wantedTrackRecordData.GetAllData().Count > 0)
				{
					uid = ObjectManager.mRole.wantedTrackRecordData.GetAllData().Values.ToList()[0].taskUID;
					for(int i = 0; i < ObjectManager.mRole.wantedItemList.Count; ++i)
					{
						if(ObjectManager.mRole.wantedItemList[i].uID == uid)
						{
							ObjectManager.mRole.wantedItemList[i].localState = 0;
							break;
						}
					}
					CallBackWantedInit(ObjectManager.mRole.wantedItemList.Count);
				}
				break;
			}
			break;
		// No fields are read. The MyWanted rows are redrawn from the local list.
		case MessageDefine.OfferRewardS2CMsg.OFFER_REWARD_SC_NOTICE_ISSUER_TASK_SUC:
			if(curActivePanel == SubPanel.MyWanted)
			{
				CallbackMyWanted(ObjectManager.mRole.myWantedItemList.Count);
			}
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Result callback for the WantedList request. It returns once the panel is gone or the scroll
	/// view is unset. Otherwise count only picks between drawing the rows and the empty text, and
	/// the row total is read from wantedItemList.
	/// </summary>
	void CallBackWantedInit (int count) 
	{
		if(!UIManager.HasPanel<WantedPanel>() || mLoopScrollRect == null) {
			return;
		}
		LoopScrollManager.Clear(mLoopScrollRect);
		if(count > 0)
		{
			ShowWantedListPanel();
            txtNull.gameObject.SetActive(false);
		}
		else
		{
			txtNull.text = TextManager.GetUIString("WantedPanel_Null_WantedList");
            txtNull.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Creates the WantedItem pool from wantedItemObj and starts the scroll view with one row per
	/// wantedItemList entry. Rows are filled by WantedLoopScrollViewCallback, returned to the pool
	/// when recycled, and taken from the pool when the view needs another.
	/// </summary>
	void ShowWantedListPanel()
	{
		LoopScrollManager.Clear(mLoopScrollRect);

		UIManager.CreateUIPrefabPool<WantedItem>(PoolManagerUtils.PoolKey.Prefab_WantedItem, wantedItemObj);

		LoopScrollManager.Start(mLoopScrollRect, ObjectManager.mRole.wantedItemList.Count, WantedLoopScrollViewCallback, 
		                        (item, index) => {
									UIManager.RecycleCommonUI<WantedItem>(PoolManagerUtils.PoolKey.Prefab_WantedItem, item.gameObject);
								}, 
		                        () => {
									return UIManager.LoadCommonUIs<WantedItem>(PoolManagerUtils.PoolKey.Prefab_WantedItem).gameObject;
								});
	}

    /// <summary>
    /// Fills one WantedItem row. The click lambdas capture index and read wantedItemList[index]
    /// when they run, so they act on whatever entry sits at that position then. Taking a bounty
    /// sends OnLogicWantedGetTask only after the CANCEL_OK box confirms it. The detail action opens
    /// ThirdRolePanel for the target and hides this panel with true.
    /// </summary>
    void WantedLoopScrollViewCallback(UnityEngine.GameObject item, int index, bool bRefresh)
	{
        WantedItem mWantedItemInfo = item.GetComponent<WantedItem>();

        if (mWantedItemInfo == null && index >= ObjectManager.mRole.wantedItemList.Count)
            return;

        item.name = "wantedItem_" + index;

        WantedItem.WantedItemParam param = new WantedItem.WantedItemParam
        {
            data = ObjectManager.mRole.wantedItemList[index],
            action = () =>
            {
                SystemPrompt.ShowMsgBox(TextManager.GetUIString("WantedPanel_MsgBox_ConfirmTitle"), string.Format(TextManager.GetUIString("WantedPanel_MsgBox_ConfirmContent"), ObjectManager.mRole.wantedItemList[index].targetName, ObjectManager.mRole.wantedItemList[index].award),
                PromptType.Style.CANCEL_OK, (data) => {
                    MessageHandler.OnLogicWantedGetTask(ObjectManager.mRole.wantedItemList[index].uID);
                });
            },
            detailAction = () =>
            {
                ThirdRolePanel.Show(ObjectManager.mRole.wantedItemList[index].targetName);
                HideSelf(true);
            }
        };

        // A row whose uid matches a tracked record has localState set to 0 before it is drawn.
        // OnMsgWanted applies the same reset after a take-task success.
        foreach (KeyValuePair<int, WantedTrackRecordItem> kv in ObjectManager.mRole.wantedTrackRecordData.GetAllData())
        {
            if (kv.Value.taskUID == param.data.uID)
            {
                param.data.localState = 0;
                break;
            }
        }

        // The rank label is 1-based, so index 0 shows "1".
        mWantedItemInfo.Open(param, (index + 1).ToString());
	}

    /// <summary>
    /// Result callback for the wanted-rank query. It always hides the reward title. When there are
    /// rows, it rebinds the wanted-rank sort tabs and invokes the first returned action, and the
    /// empty-text path hides both titles.
    /// </summary>
    void CallbackWantedRankInit(int count)
	{
		if(!UIManager.HasPanel<WantedPanel>() || rankLoopScrollRect == null) {
			return;
		}
		mRewardRankTitle.SetActive(false);
		LoopScrollManager.Clear(rankLoopScrollRect);
		if(count > 0)
		{
			mWantedRankTitle.SetActive(true);
			InitWantedRankTab()[0].Invoke();
            rankTxtNull.gameObject.SetActive(false);
		}
		else
		{
			mWantedRankTitle.SetActive(false);
			rankTxtNull.text = TextManager.GetUIString("WantedPanel_Null_WantedRankList");
            rankTxtNull.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Binds the two sort buttons of the wanted-rank title with a protect time of 0.2. Each sorts
	/// wantedRankItemList in place with its comparer and then rebuilds the rows.
	/// </summary>
	List<Action> InitWantedRankTab()
	{
		UnityEngine.UI.Image mHigh = FindChild<UnityEngine.UI.Image>("Root/Rank/Right/Middle/WantedRank_Title/Image");
        UIText mHighText = FindChild<UIText>("Root/Rank/Right/Middle/WantedRank_Title/Text");
		ToggleTab[] tabs = new ToggleTab[2];
		tabs[0] = new ToggleTab
		{
			m_TabBtn = FindChild<UnityEngine.UI.Button>("Root/Rank/Right/Middle/WantedRank_Title/Num/Button"),
            m_TabText = FindChild<UIText>("Root/Rank/Right/Middle/WantedRank_Title/Num/Button/Text"),
			m_ProtectTime = 0.2f,
			m_ToggleAction = () => {
				ObjectManager.mRole.wantedRankItemList.Sort(MessageDefine.WantedRankItemData.ConpareToByWantedAmount);
				ShowWantedRankListPanel();
			},
		};

		tabs[1] = new ToggleTab
		{
			m_TabBtn = FindChild<UnityEngine.UI.Button>("Root/Rank/Right/Middle/WantedRank_Title/Award/Button"),
            m_TabText = FindChild<UIText>("Root/Rank/Right/Middle/WantedRank_Title/Award/Button/Text"),
			m_ProtectTime = 0.2f,
			m_ToggleAction = () => {
				ObjectManager.mRole.wantedRankItemList.Sort(MessageDefine.WantedRankItemData.ConpareToByAwardAmount);
				ShowWantedRankListPanel();
			},
		};

		return BindTab( tabs, mHigh, mHighText);
	}

	/// <summary>
	/// Both ranking views use the WantedRankItem type, the wantedRankItemObj template and the
	/// Prefab_WantedRewardItem pool key. Only the source list and the fill callback differ.
	/// </summary>
	void ShowWantedRankListPanel()
	{
		LoopScrollManager.Clear(rankLoopScrollRect);

		UIManager.CreateUIPrefabPool<WantedRankItem>(PoolManagerUtils.PoolKey.Prefab_WantedRewardItem, wantedRankItemObj);

		LoopScrollManager.Start(rankLoopScrollRect, ObjectManager.mRole.wantedRankItemList.Count, WantedRankLoopScrollViewCallback, 
		                        (item, index) => {
									UIManager.RecycleCommonUI<WantedRankItem>(PoolManagerUtils.PoolKey.Prefab_WantedRewardItem, item.gameObject);
								}, 
		                        () => {
									return UIManager.LoadCommonUIs<WantedRankItem>(PoolManagerUtils.PoolKey.Prefab_WantedRewardItem).gameObject;
								});
	}

    /// <summary>
    /// Maps a wantedRankItemList entry to the shared row param: money comes from awardAmount and
    /// times from wantedTimesAmount.
    /// </summary>
    void WantedRankLoopScrollViewCallback(UnityEngine.GameObject item, int index, bool bRefresh)
	{
        WantedRankItem mWantedRankItem = item.GetComponent<WantedRankItem>();

        if (mWantedRankItem == null && index >= ObjectManager.mRole.wantedItemList.Count)
            return;

        item.name = "WantedRankItem_" + index;

        var param = new WantedRankItemParam();
        param.name = ObjectManager.mRole.wantedRankItemList[index].name;
        param.job = ObjectManager.mRole.wantedRankItemList[index].job;
        param.money = ObjectManager.mRole.wantedRankItemList[index].awardAmount;
        param.times = ObjectManager.mRole.wantedRankItemList[index].wantedTimesAmount;

        mWantedRankItem.Open(param, (index + 1).ToString());
	}

    /// <summary>
    /// Mirror of CallbackWantedRankInit for the reward ranking. It swaps which title is shown and
    /// uses the reward sort tabs.
    /// </summary>
    void CallbackRewardInit(int count)
	{
		if(!UIManager.HasPanel<WantedPanel>() || rankLoopScrollRect == null) {
			return;
		}
		mWantedRankTitle.SetActive(false);
		LoopScrollManager.Clear(rankLoopScrollRect);
		if(count > 0)
		{
			mRewardRankTitle.SetActive(true);
			InitRewardRankTab()[0].Invoke();
            rankTxtNull.gameObject.SetActive(false);
		}
		else
		{
			mRewardRankTitle.SetActive(false);
            rankTxtNull.text = TextManager.GetUIString("WantedPanel_Null_RewardRankList");
            rankTxtNull.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Same layout as InitWantedRankTab, but it sorts rewardRankItemList with the
	/// RewardRankItemData comparers and rebuilds through ShowRewardListPanel.
	/// </summary>
	List<Action> InitRewardRankTab()
	{
		UnityEngine.UI.Image mHigh = FindChild<UnityEngine.UI.Image>("Root/Rank/Right/Middle/RewardRank_Title/Image");
		UIText mHighText = FindChild<UIText>("Root/Rank/Right/Middle/RewardRank_Title/Text");
		ToggleTab[] tabs = new ToggleTab[2];
		tabs[0] = new ToggleTab
		{
			m_TabBtn = FindChild<UnityEngine.UI.Button>("Root/Rank/Right/Middle/RewardRank_Title/Num/Button"),
			m_TabText = FindChild<UIText>("Root/Rank/Right/Middle/RewardRank_Title/Num/Button/Text"),
			m_ProtectTime = 0.2f,
			m_ToggleAction = () => {
				ObjectManager.mRole.rewardRankItemList.Sort(MessageDefine.RewardRankItemData.ConpareToByWantedAmount);
				ShowRewardListPanel();
			},
		};

		tabs[1] = new ToggleTab
		{
			m_TabBtn = FindChild<UnityEngine.UI.Button>("Root/Rank/Right/Middle/RewardRank_Title/Award/Button"),
			m_TabText = FindChild<UIText>("Root/Rank/Right/Middle/RewardRank_Title/Award/Button/Text"),
			m_ProtectTime = 0.2f,
			m_ToggleAction = () => {
				ObjectManager.mRole.rewardRankItemList.Sort(MessageDefine.RewardRankItemData.ConpareToByAwardAmount);
				ShowRewardListPanel();
			},
		};

		return BindTab( tabs, mHigh, mHighText);
	}

	void ShowRewardListPanel()
	{
		LoopScrollManager.Clear(rankLoopScrollRect);

		UIManager.CreateUIPrefabPool<WantedRankItem>(PoolManagerUtils.PoolKey.Prefab_WantedRewardItem, wantedRankItemObj);

		LoopScrollManager.Start(rankLoopScrollRect, ObjectManager.mRole.rewardRankItemList.Count, RewardLoopScrollViewCallback, 
		                        (item, index) => {
									UIManager.RecycleCommonUI<WantedRankItem>(PoolManagerUtils.PoolKey.Prefab_WantedRewardItem, item.gameObject);
								}, 
		                        () => {
									return UIManager.LoadCommonUIs<WantedRankItem>(PoolManagerUtils.PoolKey.Prefab_WantedRewardItem).gameObject;
								});
	}

    /// <summary>
    /// Same mapping as the wanted-rank rows, except that times comes from rewardTimesAmount.
    /// </summary>
    void RewardLoopScrollViewCallback(UnityEngine.GameObject item, int index, bool bRefresh)
	{
        WantedRankItem mRewardRankItem = item.GetComponent<WantedRankItem>();

        if (mRewardRankItem == null && index >= ObjectManager.mRole.wantedItemList.Count)
            return;

        item.name = "RewardItem_" + index;

        var param = new WantedRankItemParam();
        param.name = ObjectManager.mRole.rewardRankItemList[index].name;
        param.job = ObjectManager.mRole.rewardRankItemList[index].job;
        param.money = ObjectManager.mRole.rewardRankItemList[index].awardAmount;
        param.times = ObjectManager.mRole.rewardRankItemList[index].rewardTimesAmount;

        mRewardRankItem.Open(param, (index + 1).ToString());
	}

	/// <summary>
	/// Result callback for the MyWanted request, also called by OnMsgWanted to redraw after local
	/// changes. The pool is created before the count check, and the row total is read from
	/// myWantedItemList, not from count.
	/// </summary>
	public void CallbackMyWanted(int count)
	{
		if(!UIManager.HasPanel<WantedPanel>() || mLoopScrollRect == null) {
			return;
		}
		LoopScrollManager.Clear(mLoopScrollRect);
		UIManager.CreateUIPrefabPool<MyWantedItem>(PoolManagerUtils.PoolKey.Prefab_MyWantedItem, myWantedItemObj);
		if(count > 0)
		{
            txtNull.gameObject.SetActive(false);
			LoopScrollManager.Start(mLoopScrollRect, ObjectManager.mRole.myWantedItemList.Count, MyWantedLoopScrollViewCallback, 
			                        (item, index) => {
										UIManager.RecycleCommonUI<MyWantedItem>(PoolManagerUtils.PoolKey.Prefab_MyWantedItem, item.gameObject);
									}, 
			                        () => {
										return UIManager.LoadCommonUIs<MyWantedItem>(PoolManagerUtils.PoolKey.Prefab_MyWantedItem).gameObject;
									});
		}
		else
		{
			txtNull.text = TextManager.GetUIString("MyWantedItem_Null");
            txtNull.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// addFunc first checks the role's gold against amount through HaveEnoughMoney and sends
	/// OnLogicWantedAddReward only when that returns true. getFunc uses the uid the row passes in,
	/// while addFunc and detailFunc read myWantedItemList[index] at click time.
	/// </summary>
	void MyWantedLoopScrollViewCallback(GameObject item, int index, bool bRefresh)
	{
        MyWantedItem mToMyWantedItem = item.GetComponent<MyWantedItem>();
        if (mToMyWantedItem == null && index >= ObjectManager.mRole.myWantedItemList.Count)
            return;

        item.name = "myWantedItem_" + index;

        var param = new MyWantedItem.MyWantedItemParam
        {
            data = ObjectManager.mRole.myWantedItemList[index],

            addFunc = (amount) =>
            {
                if (ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_Gold, amount, true, null, true))
                {
                    MessageHandler.OnLogicWantedAddReward(ObjectManager.mRole.myWantedItemList[index].uID, amount);
                }
            },
            getFunc = (uid) =>
            {
                MessageHandler.OnLogicWantedGetReward(uid);
            },
            detailFunc = (uid) =>
            {
                ThirdRolePanel.Show(ObjectManager.mRole.myWantedItemList[index].targetName);
            }
        };

        mToMyWantedItem.Open(param);
	}

	/// <summary>
	/// Result callback for the MyReward request, also called from OnMsgWanted after a completed
	/// task is removed. It has the same shape as CallbackMyWanted but uses the MyRewardItem pool
	/// and template.
	/// </summary>
	void CallbackMyReward(int count)
	{
		if(!UIManager.HasPanel<WantedPanel>() || mLoopScrollRect == null) {
			return;
		}
		LoopScrollManager.Clear(mLoopScrollRect);
		UIManager.CreateUIPrefabPool<MyRewardItem>(PoolManagerUtils.PoolKey.Prefab_MyRewardItem, myRewardItemObj);
		if(count > 0)
		{
            txtNull.gameObject.SetActive(false);

            LoopScrollManager.Start(mLoopScrollRect, ObjectManager.mRole.myRewardItemList.Count, MyRewardLoopScrollViewCallback, 
			                        (item, index) => {
										UIManager.RecycleCommonUI<MyRewardItem>(PoolManagerUtils.PoolKey.Prefab_MyRewardItem, item.gameObject);
									}, 
			                        () => {
										return UIManager.LoadCommonUIs<MyRewardItem>(PoolManagerUtils.PoolKey.Prefab_MyRewardItem).gameObject;
									});
		}
		else
		{
			txtNull.text = TextManager.GetUIString("MyReawrdItem_Null");
            txtNull.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Row actions read myRewardItemList[index] when clicked. Contacting the publisher opens a
	/// private chat by publisherName and hides the panel. Giving up only sends the request, and the
	/// list is fetched again if GIVE_UP_TASK_SUC arrives while MyReward is active.
	/// </summary>
	void MyRewardLoopScrollViewCallback(GameObject item, int index, bool bRefresh)
	{
        MyRewardItem mToMyRewardItem = item.GetComponent<MyRewardItem>();

        if (mToMyRewardItem == null && index >= ObjectManager.mRole.myRewardItemList.Count)
            return;

        item.name = "myRewardItem_" + index;

        var param = new MyRewardItem.MyRewardDataParam
        {
            data = ObjectManager.mRole.myRewardItemList[index],

            callPublisherFunc = () =>
            {
                ChatModule.OpenChatForPrivate(ObjectManager.mRole.myRewardItemList[index].publisherName);

                HideSelf();
            },
            detailFunc = () =>
            {
                ThirdRolePanel.Show(ObjectManager.mRole.myRewardItemList[index].targetName);
                HideSelf(true);
            },
            giveUpFunc = () =>
            {
                MessageHandler.OnLogicWantedGiveUpTask(ObjectManager.mRole.myRewardItemList[index].uid);
            }
        };

        mToMyRewardItem.Open(param);
	}

	/// <summary>
	/// Registers a repeating timer under key with the interval from GetRepeatDuration, and passes
	/// time - duration and key as the next arguments. For example, time 3725 gives 125 and 3600,
	/// and time 90 gives 30 and 60. When duration is zero or less, every timer whose key starts
	/// with key is cleared instead.
	/// </summary>
	public static void AddRepeat(string key, long time, TimerManager.TimerManagerHandler handler)
	{
		long duration = GetRepeatDuration(time);
		if(duration <= 0)
		{
			TimerManager.ClearTimerWithPrefix(key);
		}
		else
		{
			TimerManager.AddTimerRepeat(key, duration, handler, time - duration, key);
		}
	}

	/// <summary>
	/// Returns the seconds past the last whole hour when secend is at least 3600, and otherwise the
	/// seconds past the last whole minute, so 3725 gives 125 and 90 gives 30. An exact positive
	/// boundary returns 1 instead of 0, so 7200 and 120 both give 1. Only secend &lt;= 0 yields 0
	/// or a negative remainder, such as -5.
	/// </summary>
	static long GetRepeatDuration(long secend)
	{
		long duration = secend;
		int hour = (int)secend / 3600;
		if(hour > 0)
		{
			duration = secend % 3600;
			if(duration == 0)
			{
				duration = 1;
			}
		}
		else
		{
			duration = secend % 60;
			if(secend > 0 && duration == 0)
			{
				duration = 1;
			}
		}

		return duration;
	}

	/// <summary>
	/// Maps a WantedColorLevel value to a color. level_low and any value outside the listed levels
	/// give white.
	/// </summary>
	public static Color GetColor(int colorLevel)
	{
		Color mColor = Color.white;
		switch((MessageDefine.WantedColorLevel)colorLevel)
		{
		case MessageDefine.WantedColorLevel.level_low:
		default:
			mColor = Color.white;
			break;
		case MessageDefine.WantedColorLevel.level_high:
			mColor = ColorDefine.Green;
			break;
		case MessageDefine.WantedColorLevel.level_rare:
			mColor = ColorDefine.Blue;
			break;
		case MessageDefine.WantedColorLevel.level_epic:
			mColor = Color.magenta;
			break;
		case MessageDefine.WantedColorLevel.level_lenged:
			mColor = ColorDefine.Orange;
			break;
		}
		return mColor;
	}

	/// <summary>
	/// Task record callback. UPDATE events are ignored. A record whose Values pass IsValid must
	/// name a known template whose TaskStar does not exceed the WantedMaxTime config value, or the
	/// event is dropped. Otherwise the binding is rebuilt from the role's current offer-quest list,
	/// not from the record passed in.
	/// </summary>
	void OnUpdateTask(RecordMode mode, int key, TaskRecordItem data)
	{
		if(mode == RecordMode.UPDATE)
		{
			return;
		}

		if(data.Values.IsValid())
		{
			Task task = TemplateManager.GetTemplateData<TaskData>().GetTemplate(data.taskNo);
			if(task == null)
			{
				return;
			}
			if(task.TaskStar > GameConfigManager.GetIntVal("WantedMaxTime"))
			{
				return;
			}
		}

		List<TaskRecordItem> tasks = ObjectManager.mRole.taskRecordData.GetTaskList(TaskType.Type.QUEST_TYPE_OFFER);
		RefreshTaskState(tasks);
	}

	/// <summary>
	/// When an offer quest already exists, the accept binding is replaced by one that resumes the
	/// first such quest. With an empty list, the button is bound to accept a new one again.
	/// </summary>
	void RefreshTaskState(List<TaskRecordItem> list)
	{
		if(list.Count != 0)
		{
			Task task = TemplateManager.GetTemplateData<TaskData>().GetTemplate(list[0].taskNo);

			BindButton(applyButton, ()=>{
				// Runs at click time and uses list[0] as it is then. Stage 0 looks up
				// task.SimpleDesc directly, and any other stage appends "_" and the stage, so
				// stage 2 looks up SimpleDesc + "_2". The looked-up string goes through
				// GetUrlValue before StartTask receives it.
				string des = UtilTools.GetUrlValue(TaskManager.GetString(list[0].taskStage == 0 ? task.SimpleDesc : UtilTools.StringBuilder(task.SimpleDesc, "_", list[0].taskStage)));
				ObjectManager.mRole.StartTask(des, list[0].taskNo, (TaskStages)list[0].taskStage);

                HideSelf();
            });
		}
		else
		{
			BindButton(applyButton, () =>
			{
				MessageHandler.OnLogicAcceptTask(TaskType.Type.QUEST_TYPE_OFFER);
			});
		}
	}

	/// <summary>
	/// Map panel view callback. When view is a MapPanel, args[0] is unboxed to a Vector3 for
	/// SetWantedUI, so args must be non-empty and hold a boxed Vector3. A null view or any other
	/// panel type is ignored.
	/// </summary>
	static void OnCallMapPanelViewPanel(PanelLogic view, params object[] args)
	{
		if(view != null)
		{
            MapPanel mLookMap = view as MapPanel;
			if(mLookMap != null)
			{
				mLookMap.SetWantedUI((Vector3)args[0]);
			}
		}
	}
}
