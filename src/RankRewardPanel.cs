/*
 * Lists the reward brackets of one ranking type in a pooled, looping vertical scroll and
 * highlights the bracket that holds the caller's rank. OnOpen takes the type and rank, loads that
 * type's templates and starts the scroll. The scroll calls FreshRankItemsCallBack to fill each row
 * with its rank label and reward items, and DespawnRankItemsCallBack to hand the items and the row
 * back to their pools. OnClose clears the scroll and destroys the row pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 排行奖励详情表
/// </summary>
public class RankRewardPanel : PanelLogic
{
    LoopVerticalScrollRect m_scrollRect = null;
    /// <summary>
    /// The rank given on open, used to pick which bracket row shows its selection image.
    /// </summary>
    RankRewardType curRankType = RankRewardType.None;
    List<RankRewardTpl> perRewards;
    Button maskBtn;
    Button closeBtn;

    int curRank;

    public RankRewardPanel(string prefabId)
        : base("RankRewardPanel")
    {
    }

    protected override void OnInit()
    {
        if (m_scrollRect == null)
        {
            m_scrollRect = this.gameObject.FindChild<LoopVerticalScrollRect>("AllPanel/RankReward/ScrollView");
        }
        // The row pool is created only when the scroll holds no items. Otherwise the method
        // returns before the close and mask buttons are bound.
        if (m_scrollRect.totalCount == 0)
        {
            //初始化预制体
            PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_ArenaReward_Info, gameObject.FindChild("RankReward/RankPrefab"));
        }
        else
        {
            return;
        }

        closeBtn = gameObject.FindChild<Button>("AllPanel/Root/CloseButton");
        maskBtn = gameObject.FindChild<Button>("AllPanel");

        BindButton(closeBtn, () =>
            {
                HideSelf(false);
            });

        BindButton(maskBtn, () =>
        {
            HideSelf(false);
        });
    }

    protected override void OnOpen(object[] showParams)
    {
        // Expects exactly two parameters: the RankRewardType and the player's rank as an int. The
        // arena panel passes Arena and its own rank. Any other count logs and hides the panel.
        if (showParams.Length != 2)
        {
            LogSystem.Log("RankRewardPanel OpenParam Error");
            HideSelf();
            return;
        }
        curRankType = (RankRewardType)showParams[0];
        curRank = (int)showParams[1];

        RankRewardData configData = TemplateManager.GetTemplateData<RankRewardData>();
        if (configData != null)
        {
            perRewards = configData.GetRankArrayByType((int)curRankType);
            // One scroll row per template of the requested type.
            InitArenaRewardScroll(perRewards.Count);
        }
    }

    protected override void OnClose(bool pushSelf)
    {
        // Also drops the scroll reference, so the next OnInit looks it up again.
        LoopScrollManager.Clear(m_scrollRect);
        this.perRewards = null;
        this.m_scrollRect = null;
        this.closeBtn = null;
        this.maskBtn = null;
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_ArenaReward_Info);
    }


    void InitArenaRewardScroll(int maxcount)
    {
        LoopScrollManager.Start(this.m_scrollRect, maxcount, this.FreshRankItemsCallBack, this.DespawnRankItemsCallBack,
            () => { return PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_ArenaReward_Info); });
    }

    void FreshRankItemsCallBack(GameObject rankItem, int index, bool bRefresh)
    {
        // Indexes past the list or null entries leave the row as it was.
        if (index >= perRewards.Count || perRewards[index] == null)
        {
            return;
        }

        RankRewardTpl curTemplate = perRewards[index];
        int lowerRank = curTemplate.LowerRank;
        int upperRank = curTemplate.UpperRank;
        Text rankNameLab = rankItem.FindChild<Text>("RankNameLab");
        GameObject selectImg = rankItem.FindChild("SelectImg");
        // Bounds are inclusive. Example: with curRank 7, the 4–10 row is selected and the 11–20
        // row is not. A single-rank row prints just one number instead of "lower-upper".
        if (curRank >= lowerRank && curRank <= upperRank)
        {
            selectImg.SetActive(true);
        }
        else
        {
            selectImg.SetActive(false);
        }
        if (lowerRank != upperRank)
        {
            rankNameLab.text = string.Format(TextManager.GetUIString("ArenaPanel_RewardRank"), UtilTools.StringBuilder(lowerRank, "-", upperRank));
        }
        else
        {
            rankNameLab.text = string.Format(TextManager.GetUIString("ArenaPanel_RewardRank"), lowerRank);
        }


        GameObject scrollRect = rankItem.FindChild("Scroll");

        // itemIDs and itemCnt are parallel, so the count for itemIDs[i] is itemCnt[i]. IDs with no
        // item info are skipped.
        if (curTemplate.itemIDs != null && curTemplate.itemIDs.Count > 0)
        {
            for (int i = 0; i < curTemplate.itemIDs.Count; ++i)
            {
                ItemInfo itemInfo = UtilsProp.GetItemInfo(curTemplate.itemIDs[i]);
                if (itemInfo != null)
                {
                    NormalItem normalItem = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);


                    NormalItem.NormalItemParam param = new NormalItem.NormalItemParam()
                    {
                        num = curTemplate.itemCnt[i],
                        itemInfo = itemInfo,
                        showTip = true,
                    };
                    normalItem.Open(param);
                    normalItem.transform.AttachTo(scrollRect.transform);
                }
            }
        }
    }

    void DespawnRankItemsCallBack(Transform rankItem, int index)
    {
        Transform scrollRect = rankItem.FindChild("Scroll");
        // The increment step leaves i at 0, so each pass recycles whatever child is currently
        // first. The loop ends when childCount reaches zero.
        for (int i = 0; i < scrollRect.childCount; --i, ++i)
        {
            GameObject itemBase = scrollRect.GetChild(i).gameObject;
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, itemBase);
        }
        // Returns the row itself to the row pool that InitArenaRewardScroll draws from.
        PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_ArenaReward_Info, rankItem.gameObject);
    }

}
