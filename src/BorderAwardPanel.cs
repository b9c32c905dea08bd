/*
 * Shows the border ranking reward tiers. On open it takes the player's rank, finds the reward row
 * whose rank range contains it, and shows that row's items as pooled NormalItem icons. The left
 * and right buttons page to the row with the previous or next ID. ShowReward redraws the title,
 * items and arrow visibility for whichever row is current. objs holds the current page's icons so
 * that each page change and OnClose can return them to the Prefab_NormalItem pool.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BorderAwardPanel : PanelLogic
{
    private Transform awards;

    private Text tite;

    private Button commitBtn;

    private Button leftBtn;

    private Button rightBtn;

    /// <summary>
    /// Row count of BorderRankRewardsData, used as the upper bound that decides whether the right
    /// arrow is shown.
    /// </summary>
    private int maxLine;

    /// <summary>
    /// ID of the reward row now on screen; the arrows look up the IDs one below and one above it.
    /// </summary>
    private int currentLine;

    /// <summary>
    /// Icons now under awards, kept so they can go back to the pool on a page change or on close.
    /// </summary>
    private List<GameObject> objs;

    public BorderAwardPanel() : base("BorderAwardPanel")
	{
	}

    protected override void OnOpen(object[] showParams)
    {
        // showParams[0] must be the player's rank as a boxed int.
        int curRank = (int)showParams[0];
        BindText("MyRank", string.Format(TextManager.GetString("MyRank"), curRank), false);
        BorderRankRewards rankReward = null;
        // Created before the possible early return below, so OnClose always has a list to iterate.
        objs = new List<GameObject>();
        maxLine = TemplateManager.GetTemplateData<BorderRankRewardsData>().data.Length;
        // The first row whose inclusive MinRank..MaxRank range contains the rank wins; for
        // example, rank 7 matches a 4–10 row.
        foreach (var item in TemplateManager.GetTemplateData<BorderRankRewardsData>().GetAll())
        {
            if (curRank >= item.MinRank && curRank <= item.MaxRank)
            {
                rankReward = item;
                break;
            }
        }
        // With no matching row the panel logs an error and stays open with only the rank text set
        // and no buttons bound.
        if (rankReward == null)
        {
            LogSystem.LogError("borderRankRewards has no data with rank:"+curRank);
            return;
        }
        awards = this.gameObject.FindChild<Transform>("Awards");
        leftBtn = this.gameObject.FindChild<Button>("Left");
        rightBtn = this.gameObject.FindChild<Button>("Right");
        tite = this.gameObject.FindChild<Text>("PanelTitle");
        commitBtn = this.gameObject.FindChild<Button>("ConfirmBtn");
        this.BindButton(commitBtn, delegate()
        {
            this.HideSelf();
        });
        this.BindButton("CancelBtn", base.HideSelf, UIBase.ButtonAniType.shake, false, false, 118);
        this.BindButton(leftBtn, delegate()
        {
            // Looks up the neighbouring ID; a null result leaves the page as it is.
            BorderRankRewards nextConfig = TemplateManager.GetTemplateData<BorderRankRewardsData>().GetTemplate(this.currentLine - 1);
            if (nextConfig == null)
            {
                return;
            }
            this.ShowReward(nextConfig);
        });
        this.BindButton(rightBtn, delegate()
        {
            BorderRankRewards nextConfig = TemplateManager.GetTemplateData<BorderRankRewardsData>().GetTemplate(this.currentLine + 1);
            if (nextConfig == null)
            {
                return;
            }
            this.ShowReward(nextConfig);
        });
        ShowReward(rankReward);
    }

    private void ShowReward(BorderRankRewards borderRankRewards)
    {
        currentLine = borderRankRewards.ID;
        List<PackDataViewBaseItem> list = AwardManager.ConvertToList(borderRankRewards.GlobalRankRewards, true, 1f, null, true);
        if (list == null)
        {
            return;
        }
        // The previous page's icons go back to the pool before the new page is built.
        foreach (var item in objs)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, item);
        }
        objs.Clear();
        string range;
        // A single-rank row shows "3", and a range row shows "4-10".
        if (borderRankRewards.MinRank == borderRankRewards.MaxRank)
        {
            range = borderRankRewards.MinRank.ToString();
        }
        else
        {
            range = UtilTools.StringBuilder(borderRankRewards.MinRank, "-", borderRankRewards.MaxRank);
        }
        tite.text = string.Format(TextManager.GetString("AwardPanel_borderShow"), range);
        foreach (var item in list)
        {
            NormalItem normalItem = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
            NormalItem.NormalItemParam param = new NormalItem.NormalItemParam
            {
                itemInfo = item.itemInfo,
                num = item.StackNumber,
                name = ObjectManager.mRole.GetColorName(item.itemInfo),
                showTip = true
            };
            objs.Add(normalItem.gameObject);
            normalItem.Open(param);
            normalItem.transform.AttachTo(awards, true);
            normalItem.gameObject.SetActive(true);
        }
        CheckLRBtnState();
    }

    private void CheckLRBtnState()
    {
        // For example, with 5 rows, ID 1 hides the left arrow and ID 5 hides the right one.
        leftBtn.gameObject.SetActive(currentLine > 1);
        rightBtn.gameObject.SetActive(currentLine < maxLine);
    }

    protected override void OnClose(bool pushSelf)
    {
        //把图标塞回池子里
        //key = Prefab/NormalItem
        foreach (var item in objs)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, item);
        }
        objs.Clear();
    }
}
