/*
 * Shows the outcome of an escort run. The title comes from the AwardType passed in, the rewards
 * appear as pooled NormalItem icons, and a text line reports the remaining chances. Confirm hands
 * every non-Capital reward to the role's item pick panel before closing; Cancel only closes.
 * Closing returns all icons under Awards to the pool and sends the escort custom message with
 * argument 1. After a successful escort with chances left, it offers to path-find to the escort
 * activity and reopen EscortPanel.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class EscortAwardPanel : PanelLogic
{
    private Transform awards;

    private Text tite;

    private Text leftChance;

    /// <summary>
    /// Reward list from showParams[1], read again by the confirm handler.
    /// </summary>
    private List<PackDataViewBaseItem> awardItems;

    private Button commitBtn;

    /// <summary>
    /// Kept from showParams[0] so OnClose can decide whether to offer another run.
    /// </summary>
    private TaskAwardPanel.AwardType awardType;

    public EscortAwardPanel() : base("EscortAwardPanel")
	{
	}

    protected override void OnOpen(object[] showParams)
    {
        PlayerMainPanel mPlayerMainPanel = ObjectManager.mRole.mPlayerMainPanel;
        if (mPlayerMainPanel != null)
        {
            mPlayerMainPanel.SetPressState(false);
        }
        this.awards = base.gameObject.FindChild<Transform>("Awards");
        this.tite = base.gameObject.FindChild<Text>("PanelTitle");
        this.leftChance = base.gameObject.FindChild<Text>("LeftChance");
        this.commitBtn = base.gameObject.FindChild<Button>("ConfirmBtn");
        this.BindButton("CancelBtn", delegate()
        {
            this.HideSelf();
        });
        this.BindButton(this.commitBtn, delegate()
        {
            if (ObjectManager.mRole.mItemPickPanel != null)
            {
                ItemPickPanel mItemPickPanel = ObjectManager.mRole.mItemPickPanel;
                // Capital entries are left out and the rest go to the item pick panel; with no
                // pick panel nothing is handed over, but the panel still closes.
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
        });
        // Expected params are [0] the AwardType as an int, [1] a List<PackDataViewBaseItem>, and
        // [2] the value formatted into the remaining-chances text. With fewer than two params, no
        // title, items or count are set.
        if (showParams.Length >= 2)
        {
            this.awardType = (TaskAwardPanel.AwardType)(int)showParams[0];
            // Types without a case here leave the title text unchanged.
            switch (this.awardType)
            {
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
                case TaskAwardPanel.AwardType.ZhuZhenSuccess:
                    this.tite.text = TextManager.GetString("EscortAwardPanel_Success");
                    break;
                case TaskAwardPanel.AwardType.escortFree:
                    this.tite.text = TextManager.GetString("AwardPanel_EscortFree");
                    break;
            }
            List<PackDataViewBaseItem> list = (List<PackDataViewBaseItem>)showParams[1];
            this.awardItems = list;
            // ZhuZhenSuccess uses its own remaining-chances wording, and every other type uses
            // EscortAwardPanel_Left1.
            if (awardType == TaskAwardPanel.AwardType.ZhuZhenSuccess)
            {
                leftChance.text = string.Format(TextManager.GetString("EscortAwardPanel_Left2"), showParams[2]);
            }
            else
            {
                leftChance.text = string.Format(TextManager.GetString("EscortAwardPanel_Left1"), showParams[2]);
            }
            // A null list keeps the title and count text but adds no icons.
            if (list == null)
            {
                return;
            }
            // Icons are not tracked in a field; OnClose finds them as the children of awards.
            foreach (var current in list)
            {
                PackDataViewBaseItem item = current;
                NormalItem normalItem = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
                NormalItem.NormalItemParam param = new NormalItem.NormalItemParam
                {
                    itemInfo = item.itemInfo,
                    num = item.StackNumber,
                    ratio = item.ratio,
                    showTip = true
                };
                normalItem.Open(param);
                normalItem.transform.AttachTo(awards, true);
                normalItem.gameObject.SetActive(true);
            }
        }
    }

    protected override void OnClose(bool pushSelf)
    {
        //把图标塞回池子里
        //key = Prefab/NormalItem
        List<GameObject> list = new List<GameObject>();
        // Children are copied first and recycled afterwards, so the index loop runs over a fixed
        // snapshot of awards.
        for (int i = 0; i < awards.childCount; i++)
        {
            list.Add(awards.GetChild(i).gameObject);
        }
        foreach (var item in list)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, item);
        }
        list.Clear();
        // Sent on every close, whatever the award type.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_ESCORT, 1, string.Empty);
        //检查镖师再次押送
        if (awardType == TaskAwardPanel.AwardType.escortSuccess)
        {
            // Runs only after escortSuccess and only while leftEscortChance is positive; with 2
            // chances left, the prompt shows 2.
            if (ObjectManager.mRole.leftEscortChance > 0)
            {
                SystemPrompt.ShowMsgBox(string.Empty, string.Format(TextManager.GetString("EscortSuccess_Goon"), ObjectManager.mRole.leftEscortChance), PromptType.Style.CANCEL_OK, delegate (PromptType type)
                {
                    // Path-finds to the escort activity for the role's nation, and the panel is
                    // created when that callback runs.
                    ObjectManager.mRole.OnActivityPathFinding(TaskType.SubType.CRITERIA_TYPE_ESCORT, ObjectManager.mRole.Nation, delegate
                    {
                        UIManager.CreatePanel<EscortPanel>(true);
                    });
                });
            }
        }
    }
}
