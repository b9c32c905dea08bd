/*
 * Reward popup whose title and visible buttons depend on an AwardType. OnOpen binds the buttons
 * and forwards its parameters to RefreshAwardItems, which is public and can also be called on an
 * open panel to replace its contents. Confirm can pass the non-Capital rewards to the role's item
 * pick panel. The try-get button, set up only for wantedCanReceive, sends a custom reward message.
 * normalItems holds the icons so that each refresh and OnClose return them to the pool.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TaskAwardPanel : PanelLogic
{
	/// <summary>
	/// Also used by EscortAwardPanel. Values arrive as ints cast by declaration order, so inserting
	/// a member shifts every later value.
	/// </summary>
	public enum AwardType
	{
		taskAward,
		escortSuccess,
		escortOverTime,
		escortBeDestory,
		escortRub,
		escortFree,
		campBattle,
		rank,
		mailReward,
		sign,
		wanted,
		borderShowAward,
		activity,
		getAward,
		wantedCanReceive,
		wantedCannotReceive,
		Worship,
		ZhuZhenSuccess,
		ZhuZhenFale
	}

	private Transform awards;

	private Text tite;

	private List<PackDataViewBaseItem> awardItems;

	/// <summary>
	/// When false, Confirm just closes, with no sound and no hand-off to the item pick panel.
	/// </summary>
	private bool addToHeadFlow;

	private Button tryGetBtn;

	private Button commitBtn;

	private TaskAwardPanel.AwardType type;

    /// <summary>
    /// Icons now shown, returned to the pool on every refresh and on close.
    /// </summary>
    private List<NormalItem> normalItems = new List<NormalItem>();

	public TaskAwardPanel() : base("TaskAwardPanel")
	{
	}

	protected override void OnOpen(object[] showParams)
	{
		PlayerMainPanel mPlayerMainPanel = ObjectManager.mRole.mPlayerMainPanel;
		if (mPlayerMainPanel != null)
		{
			mPlayerMainPanel.SetPressState(false);
		}
		// Reset to true on each open; only a bool in showParams[2] overrides it.
		this.addToHeadFlow = true;
		this.awards = base.gameObject.FindChild<Transform>("Awards");
		this.tite = base.gameObject.FindChild<Text>("PanelTitle");
		this.tryGetBtn = base.gameObject.FindChild<Button>("TryGetBtn");
		this.commitBtn = base.gameObject.FindChild<Button>("ConfirmBtn");
		this.BindButton("CancelBtn", new UnityAction(this.HideSelf), UIBase.ButtonAniType.shake, false, false, 118);
		this.BindButton(this.commitBtn, delegate()
		{
			// The sound and the hand-off of non-Capital rewards happen only with the flag set and
			// a pick panel present; the panel closes either way.
			if (this.addToHeadFlow && ObjectManager.mRole.mItemPickPanel != null)
			{
                SoundControl.PlayUIAudio(122);
				ItemPickPanel mItemPickPanel = ObjectManager.mRole.mItemPickPanel;
				if (this.awardItems != null && this.awardItems.Count > 0)
				{
					for (int i = 0; i < this.awardItems.Count; i++)
					{
						if (this.awardItems[i].itemInfo.itemType != ItemInfoType.Capital)
						{
							mItemPickPanel.AddItem(this.awardItems[i]);
						}
					}
				}
			}
			this.HideSelf();
		}, UIBase.ButtonAniType.shake, true, 0f, 0);
		// With fewer than two params the panel opens empty, keeping the prefab's title and
		// buttons.
		if (showParams.Length >= 2)
		{
			this.RefreshAwardItems(showParams);
		}
	}

	protected override void OnClose(bool pushSelf)
	{
        for (int i = 0; i < normalItems.Count; i++)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, normalItems[i].gameObject);
        }
        normalItems.Clear();
	}

    public void RefreshAwardItems(object[] showParams)
    {
        for (int i = 0; i < normalItems.Count; i++)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, normalItems[i].gameObject);
        }
        normalItems.Clear();
        // Params are [0] the reward list, [1] the AwardType as an int, an optional [2] bool for
        // addToHeadFlow, and [3] the range text for borderShowAward.
        List<PackDataViewBaseItem> list = (List<PackDataViewBaseItem>)showParams[0];
        this.awardItems = list;
        // A null list returns right after the old icons are cleared, so the type, title and
        // buttons from before stay as they were.
        if (list == null)
        {
            return;
        }
        // Any value in [2] that is not a bool, for example null, keeps the current flag.
        if (showParams.Length >= 3 && showParams[2] is bool)
        {
            this.addToHeadFlow = (bool)showParams[2];
        }
        foreach (var current in list)
        {
            PackDataViewBaseItem item = current;
            NormalItem normalItem = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
            NormalItem.NormalItemParam param = new NormalItem.NormalItemParam
            {
                itemInfo = item.itemInfo,
                name = ObjectManager.mRole.GetColorName(item.itemInfo),
                num = item.StackNumber,
                ratio = item.ratio,
                showTip = true
            };
            normalItem.Open(param);
            normalItem.transform.AttachTo(awards, true);
            normalItem.gameObject.SetActive(true);
            normalItems.Add(normalItem);
        }
        this.type = (TaskAwardPanel.AwardType)((int)showParams[1]);
        // ZhuZhenSuccess and ZhuZhenFale have no case and keep the previous title;
        // wantedCanReceive and wantedCannotReceive share one string.
        switch (this.type)
        {
            case TaskAwardPanel.AwardType.taskAward:
                this.tite.text = TextManager.GetString("AwardPanel_TaskAward");
                break;
            case TaskAwardPanel.AwardType.escortSuccess:
                this.tite.text = TextManager.GetString("AwardPanel_EscortSuccess");
                break;
            case TaskAwardPanel.AwardType.escortOverTime:
                this.tite.text = TextManager.GetString("AwardPanel_EscortOverTime");
                break;
            case TaskAwardPanel.AwardType.escortBeDestory:
                this.tite.text = TextManager.GetString("AwardPanel_EscortBeDestory");
                break;
            case TaskAwardPanel.AwardType.escortRub:
                this.tite.text = TextManager.GetString("AwardPanel_EscortRub");
                break;
            case TaskAwardPanel.AwardType.campBattle:
                this.tite.text = TextManager.GetString("CampBattle_Title");
                break;
            case TaskAwardPanel.AwardType.rank:
                this.tite.text = TextManager.GetString("RankTitle");
                break;
            case TaskAwardPanel.AwardType.mailReward:
                this.tite.text = TextManager.GetString("AwardPanel_Mail");
                break;
            case TaskAwardPanel.AwardType.sign:
                this.tite.text = TextManager.GetString("Sign_Award");
                break;
            case TaskAwardPanel.AwardType.wanted:
                this.tite.text = TextManager.GetString("TaskAwardPanel_wanted");
                break;
            case TaskAwardPanel.AwardType.escortFree:
                this.tite.text = TextManager.GetString("AwardPanel_EscortFree");
                break;
            case TaskAwardPanel.AwardType.borderShowAward:
                // Only this type reads showParams[3], formatting it into the title, for example a
                // rank range such as "4-10".
                this.tite.text = string.Format(TextManager.GetString("AwardPanel_borderShow"), showParams[3]);
                break;
            case TaskAwardPanel.AwardType.activity:
                this.tite.text = TextManager.GetString("Activity_Award");
                break;
            case TaskAwardPanel.AwardType.getAward:
                this.tite.text = TextManager.GetString("AwardTitle");
                break;
            case TaskAwardPanel.AwardType.wantedCanReceive:
                this.tite.text = TextManager.GetString("WantedReward");
                break;
            case TaskAwardPanel.AwardType.wantedCannotReceive:
                this.tite.text = TextManager.GetString("WantedReward");
                break;
            case TaskAwardPanel.AwardType.Worship:
                this.tite.text = TextManager.GetString("WorshipReward_Title");
                break;
        }
        // Only getAward and wantedCanReceive change button visibility; other types keep whatever
        // state the prefab or an earlier refresh left.
        if (this.type == TaskAwardPanel.AwardType.getAward)
        {
            this.tryGetBtn.gameObject.SetActive(false);
            this.commitBtn.gameObject.SetActive(true);
        }
        if (this.type == TaskAwardPanel.AwardType.wantedCanReceive)
        {
            this.tryGetBtn.gameObject.SetActive(true);
            this.commitBtn.gameObject.SetActive(false);
            // Sends the reward message with argument 11, then closes without passing items to the
            // pick panel.
            this.BindButton(this.tryGetBtn, delegate()
            {
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_OFFER_REWARD, 11);
                this.HideSelf();
            }, UIBase.ButtonAniType.shake, true, 0f, 118);
        }
    }
}
