/*
 * Shows offline hang-up results from an OfflineInfo passed at open: experience, money and reward
 * items in one tab, and battle news in another. The reward tab turns each offItemInfo into a
 * pooled NormalItem under the grid. The battle tab joins the names in killedInfos into one text
 * and clones a row template for each entry of killInfos. The initReward and initFight flags let
 * each view fill once per info, and OnOpen clears both before it fills the reward view at once.
 * OnClose recycles award items, destroys tracked tip objects and drops the info.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OfflineHangUpPanel : PanelLogic
{
	private Button m_closedBtn;
    /// <summary>
    /// The panel's own copy of the current info's reward items, which ShowRewardItem renders.
    /// </summary>
    private List<offItemInfo> rewardList = new List<offItemInfo>();
    private GameObject m_rewardGrid;
    private Text m_exp;
    private Text m_money;


    private GameObject m_fightInfoItemObj;
    private GameObject m_fightInfoItemRoot;
    private Button m_comfireBtn;
    private OfflineInfo m_info;

    private List<FightTipObjectData> fightTipList = new List<FightTipObjectData>();

    private List<NormalItem> _mAwardItems = new List<NormalItem>();

    /// <summary>
    /// Each flag is set on a view's first fill and makes later tab clicks do nothing until OnOpen
    /// resets it.
    /// </summary>
    private bool initReward = false;
    private bool initFight = false;
    
    /// <summary>
    /// nothing shows when there are no reward entries; noKiller shows when killedInfos is empty.
    /// </summary>
    private GameObject nothing;
    private GameObject noKiller;
    private Text killerText;
	
	public OfflineHangUpPanel():base("OfflineHangUpPanel")
	{
		
	}
	
	#region implementation
	protected override void OnInit()
	{
		base.OnInit();
		
		m_closedBtn = gameObject.FindChild<Button>("ClosedBtn");
        m_rewardGrid = gameObject.FindChild("Tab/RewardsTab/Content/ItemScrollView/Viewport/Content");
		m_exp = gameObject.FindChild<Text>("Tab/RewardsTab/Content/ExpNum");
		m_money = gameObject.FindChild<Text>("Tab/RewardsTab/Content/MoneyNum");
        m_fightInfoItemObj = gameObject.FindChild("Tab/BattleNewsTab/KilledScrollView/Viewport/KilledItem");
        m_fightInfoItemRoot = gameObject.FindChild("Tab/BattleNewsTab/KilledScrollView/Viewport/Content");
        m_comfireBtn = gameObject.FindChild<Button>("Bottom/ComfireBtn");

        nothing = gameObject.FindChild("BG/Nothing");
        noKiller = gameObject.FindChild("BG/KillerInfo/NoKiller");
        killerText = gameObject.FindChild<Text>("BG/KillerInfo/Scroll View/Viewport/Content");
		
		// Buttons are bound and tab actions are built once here; the close and confirm buttons
		// both just hide the panel.
		BindBtnsEvent();
		InitTabDic();
	}

    private void BindBtnsEvent()
    {
        BindButton(m_closedBtn, OnClickClosedBtnHandler);
        BindButton(m_comfireBtn,OnClickClosedBtnHandler);
    }
	
	protected override void OnOpen(params object[] showParams)
	{
		base.OnOpen(showParams);
		// With no arguments, nothing is refreshed.
		if(showParams.Length > 0)
		{
			m_info = showParams[0] as OfflineInfo;	
            // New info fills both views again, as the hidden panel is reused.
            initReward = false;
            initFight = false;
            // Only the reward view is filled now; the battle view waits for its tab to be clicked.
            ShowRewardView();
		}
	}
	
	protected override void OnClose(bool pushSelf)
    { 
	
		base.OnClose(pushSelf);

        rewardList.Clear();

        m_info = null;

		m_closedBtn = null;
		m_exp = null;
		m_money = null;

        m_fightInfoItemObj = null;
        m_fightInfoItemRoot = null;
        DestoryTipObject();

        // Award icons go back to the shared NormalItem pool rather than being destroyed.
        for (int i = 0; i < _mAwardItems.Count; i++)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem,_mAwardItems[i].gameObject);
        }
        _mAwardItems.Clear();
	}
	#endregion
	
	#region Event
	private void OnClickClosedBtnHandler()
	{
		UIManager.HidePanel(this);
	}
	#endregion

    #region Init
    /// <summary>
    /// Tab 0 is rewards and tab 1 is battle news; both views fill once for each info.
    /// </summary>
    private List<System.Action> InitTabDic()
    {
        ToggleTab[] tab = new ToggleTab[2];
        var rewardTab = new ToggleTab();
        int i = 0;
        rewardTab.m_TabBtn = gameObject.FindChild<Button>("Tab/RewardsTab/RewardBtn");
        rewardTab.m_ActiveObj = gameObject.FindChild("Tab/RewardsTab/RewardBtn/Select");
        rewardTab.m_TabPanel = gameObject.FindChild("Tab/RewardsTab/Content");
        rewardTab.m_ToggleAction = ()=>
        {
            ShowRewardView();
        };
        tab[i] = rewardTab;

        i = 1;
        rewardTab = new ToggleTab()
        {
            m_TabBtn = gameObject.FindChild<Button>("Tab/BattleNewsTab/BattleNewsBtn"),
            m_ActiveObj = gameObject.FindChild("Tab/BattleNewsTab/BattleNewsBtn/Select"),
            m_TabPanel = gameObject.FindChild("Tab/BattleNewsTab/KilledScrollView"),
            m_ToggleAction = ()=>
            {
                ShowBattleInfoView();
            }
        };
        tab[i] = rewardTab;

        return BindTab(tab);
    }
    private void ShowRewardView()
    {
        // The flag is set before the null check, so a call with no info still counts as the one
        // fill for this info.
        if (!initReward)
        {
            initReward = true;
        }
        else
        {
            return;
        }
        if(m_info == null)
            return;

        m_exp.text = m_info.reward.exp.ToString();
        m_money.text = m_info.reward.money.ToString();

        // Entries are copied one by one, so OnClose can clear the panel's list without touching
        // the info's list.
        rewardList.Clear();
        for (int i = 0; i < m_info.reward.rewardItems.Count; i++)
        {
            rewardList.Add(m_info.reward.rewardItems[i]);
        }

        ShowRewardItem();
    }

    private void ShowRewardItem()
    {
        // The empty marker follows the count of entries, not of icons created, so an entry with an
        // unknown id hides the marker yet shows no icon.
        nothing.SetActive(rewardList.Count <= 0);
        // Old icons are recycled first so that repeated fills don't stack.
        for (int i = 0; i < _mAwardItems.Count; i++)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, _mAwardItems[i].gameObject);
        }
        _mAwardItems.Clear();
        var cnt = rewardList.Count;
        for (int i = 0; i < cnt; i++)
        {
             ItemInfo tempItem = UtilsProp.GetItemInfo(rewardList[i].id, rewardList[i].color);
             // Entries whose id and color give no ItemInfo are skipped.
             if (tempItem != null)
             {
                 var item = UIManager.CreateNormalItem(tempItem, rewardList[i].count);
                 item.transform.AttachTo(m_rewardGrid.transform);
                 _mAwardItems.Add(item);
             }
        }
    }

    private void ShowBattleInfoView()
    {
        if (!initFight)
        {
            initFight = true;
        }
        else
        {
            return;
        }
        // Returns without filling when there is no info or no killer text; the flag is already
        // set, so later clicks don't retry.
        if (m_info == null || killerText == null)
        {
            return;
        }

        noKiller.SetActive(m_info.killedInfos.Count == 0);
        string strKill = string.Empty;
        // Killer names become one text with a newline after each name; for example, units A and B
        // give "A\nB\n".
        for (int i = 0; i < m_info.killedInfos.Count; i++)
        {
            strKill += m_info.killedInfos[i].name + "\n";
        }

        killerText.text = strKill;

        // killInfos holds those the player defeated: one row each, with its count.
        for (int i = 0; i < m_info.killInfos.Count; i++)
        {
            CreateFightInfoObj(1, m_info.killInfos[i]);
        }
    }
    #endregion

    /// <summary>
    /// Reward totals and items; the constructor creates the item list so readers can loop over it
    /// without a null check.
    /// </summary>
    public class OfflineReward
    {
        public int exp;
        public int money;
        public List<offItemInfo> rewardItems;

        public OfflineReward()
        {
            rewardItems = new List<offItemInfo>();
        }
    }

    /// <summary>
    /// A named unit with a count and an item list, used for both killers and kills.
    /// </summary>
    public class FightUnit
    {
        public string name;
        public int count;
        public List<offItemInfo> items;

        public FightUnit()
        {
            items = new List<offItemInfo>();
        }
    }

    /// <summary>
    /// The constructor creates the reward and both lists, so a fresh info shows as empty views
    /// rather than failing.
    /// </summary>
    public class OfflineInfo
    {
        public OfflineReward reward;
        public List<FightUnit> killedInfos;
        public List<FightUnit> killInfos;

        public OfflineInfo()
        {
            reward = new OfflineReward();
            killedInfos = new List<FightUnit>();
            killInfos = new List<FightUnit>();
        }
    }

    public class offItemInfo : IComparable<offItemInfo>
    {
        public string id;
        public bool bEquip;
        public int count;
        public int color;
        public offItemInfo()
        {
        }

        /// <summary>
        /// For equipment this returns color in place of count; for example, equipment with color 4
        /// and count 1 gives 4.
        /// </summary>
        public int Count
        {
            get
            {
                if (bEquip)
                {
                    return color;
                }
                else
                {
                    return count;
                }
            }
        }
        /// <summary>
        /// Sorts higher color first, and at equal color puts equipment before other items;
        /// otherwise it returns 0. For example, color 3 against color 2 gives -1, so the color 3
        /// item sorts earlier.
        /// </summary>
        public int CompareTo(offItemInfo info)
        {
            if (color > info.color)
            {
                return -1;
            }
            else
            { 
                if (color == info.color)
                { 
                    if (bEquip)
                    { 
                        if (info.bEquip)
                        {
                            return 0;
                        }
                        else
                        {
                            return -1;
                        }
                    }
                    else
                    {
                        if (info.bEquip)
                        {
                            return 1;
                        }
                        else
                        {
                            return 0;
                        }
                    }
                }
                else
                {
                    return 1;
                }
            }
        }
    }

    /// <summary>
    /// Tracks a created tip object with its id and count so that DestoryTipObject can destroy it.
    /// </summary>
    private class FightTipObjectData
    {
        public GameObject item;
        public string id = string.Empty;
        public int count;
    }

    private void CreateFightInfoObj(int flag, FightUnit fUnit)
    {
        // Clones the row template; scale and local position are reset after parenting so the row
        // keeps unit size at the content root.
        GameObject infoObj = CacheObjects.Instantiate(m_fightInfoItemObj, default(Vector3), default(Quaternion)) as GameObject;
        infoObj.transform.parent = m_fightInfoItemRoot.transform;
        infoObj.transform.localScale = Vector3.one;
        infoObj.transform.localPosition = Vector3.zero;
        infoObj.SetActive(true);

        // Each label is filled only if it is found, so a template that lacks a child still gives a
        // row.
        Text killerName = Extensions.FindChild<Text>(base.gameObject, "KillerName", infoObj);
        if (killerName != null)
        {
            killerName.text = fUnit.name;
        }
        Text killedCount = Extensions.FindChild<Text>(base.gameObject, "KilledCount", infoObj);
        if (killedCount != null)
        {
            killedCount.text = fUnit.count.ToString();
        }
    }

    private void DestoryTipObject()
    {
        // Returns early once the list has been dropped, so a second call does nothing; otherwise
        // every tracked object is destroyed before the list is cleared and set to null.
        if (fightTipList == null)
        {
            return;
        }

        var fightTipCount = fightTipList.Count;
        for (int i = 0; i < fightTipCount; i++)
        {
            if (fightTipList[i] != null)
            {
                DestroyUtils.GameDestory(fightTipList[i].item);
                fightTipList[i].item = null;
            }
        }

        fightTipList.Clear();
        fightTipList = null;
    }
}
