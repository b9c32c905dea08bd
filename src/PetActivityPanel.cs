/*
 * Shows pet-activity rank rewards, split into local and cross-server lists. OnOpen builds a pool
 * from the Rank child object and fills the scroll content with one pooled row per
 * PetActivityRewardTpl of the chosen type. Each row holds NormalItem icons parsed from its
 * ItemReward string. itemRewards maps each row to its icons so that ClearRankList can return both
 * to their pools before any rebuild. The server buttons rebuild only when the type changes, and
 * OnClose destroys the rank pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PetActivityPanel : PanelLogic
{
    private Button closeBtn;
    private Button localServerBtn;
    private Button crossServerBtn;
    private Button oneBtn;
    private Button tenBtn;

    /// <summary>
    /// Last list shown; it defaults to Local (0) until ShowRankList sets it at the end of a build.
    /// </summary>
    RankType curRankType;
    private GameObject playerRank;
    private PetActivityRewardTpl[] rankDatas;
    GameObject rankContent;
    /// <summary>
    /// Maps each rank row object to its reward icons; ShowRankList fills it and ClearRankList
    /// empties it.
    /// </summary>
    Dictionary<GameObject, List<NormalItem>> itemRewards;

    public PetActivityPanel(string name) : base("PetActivityPanel")
    {

    }

    protected override void OnInit()
    {
        base.OnInit();
        itemRewards = new Dictionary<GameObject, List<NormalItem>>();
        playerRank = FindChild(gameObject, "Rank");
        rankDatas = TemplateManager.GetTemplateData<PetActivityRewardData>().GetAll();
        rankContent = FindChild(gameObject, "PlayerAwards/ServerRank/PlayerScrollView/Viewport/Content");

        closeBtn = FindChild<Button>(gameObject, "CloseBtn");
        localServerBtn = FindChild<Button>(gameObject, "LocalServerBtn");
        crossServerBtn = FindChild<Button>(gameObject, "CrossServerBtn");
        oneBtn = FindChild<Button>(gameObject, "OneBtn");
        tenBtn = FindChild<Button>(gameObject, "TenBtn");

        BindAllButton();
    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        // The Rank child is the template for the pool, which must exist before ShowRankList pops
        // rows from it.
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_PetActivityRank, playerRank, false);
        ShowRankList(RankType.Local);
    }
    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_PetActivityRank);
    }

    void ShowRankList(RankType type)
    {
        // Old rows and icons go back to their pools first, so switching type never stacks two
        // lists.
        ClearRankList();
        foreach (var data in rankDatas)
        {
            if(data.RankType != (int)type)
            {
                continue;
            }
            var pRank = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_PetActivityRank);
            pRank.SetActive(true);
            pRank.transform.AttachTo(rankContent.transform, true);
            var contentText = FindChild<Text>(pRank, "Text");
            var itemContent = FindChild(pRank, "Content");
            // The row label is a localized template with data.Name put in {0}.
            string rankString = string.Format(TextManager.GetUIString("di {0} ming"), data.Name);
            contentText.text = rankString;

            var Rewards = new Dictionary<string, int>();
            // ItemReward is a list of name:count pairs separated by commas; for example, a:2,b:5
            // gives a→2 and b→5. int.Parse throws on a count that is not a number, and Rewards.Add
            // throws when a name repeats.
            foreach (var item in data.ItemReward.Split(','))
            {
                var itemName = item.Split(':')[0].ToString();
                var itemCount = int.Parse(item.Split(':')[1]);

                Rewards.Add(itemName, itemCount);
            }

            //NormalItem group
            var normalItems = new List<NormalItem>();
            foreach (var reward in Rewards)
            {
                // One NormalItem per reward, taken from the shared NormalItem pool and parented
                // under the row's Content.
                var item = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
                item.gameObject.SetActive(true);
                item.transform.AttachTo(itemContent.transform, true);

                var param = new NormalItem.NormalItemParam();               
                param.itemInfo = UtilsProp.GetItemInfo(reward.Key);
                param.num = reward.Value;
                // Each loop pass creates a new param, so every icon's tip shows its own item.
                param.btnAction = () =>
                {
                    Instance.Get<ShowTip>().ShowItemTip(param.itemInfo, ShowTip.OpenType.Others);
                };
                item.Open(param);

                normalItems.Add(item);
            }

            // Checks for the key before adding, so the map keeps exactly one entry per row object.
            if (itemRewards.ContainsKey(pRank))
            {
                itemRewards[pRank] = normalItems;
            }
            else
            {
                itemRewards.Add(pRank, normalItems);
            }
        }
        curRankType = type;
    }
    void ClearRankList()
    {
        // Nothing to recycle on the first build.
        if (itemRewards.Count == 0)
        {
            return;
        }

        foreach(var item in itemRewards)
        {
            foreach (var awardItem in item.Value)
            {
                UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, awardItem.gameObject);
            }

            // A row goes back to its pool only after its icons have been recycled; the map is
            // cleared after the loop because it cannot change while being enumerated.
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_PetActivityRank, item.Key);
        }
        itemRewards.Clear();
    }

    void BindAllButton()
    {
        BindButton(closeBtn, HideSelf);
        BindButton(localServerBtn, () =>
        {
            // Pressing the button for the list already shown does nothing.
            if (curRankType != RankType.Local)
            {
                ShowRankList(RankType.Local);
            }
        });
        BindButton(crossServerBtn, () =>
        {
            if (curRankType != RankType.Cross)
            {
                ShowRankList(RankType.Cross);
            }
        });
        BindButton(oneBtn, () => { });
        BindButton(tenBtn, () => { });
    }

    /// <summary>
    /// Local (0) and Cross (1) are compared with each template's integer RankType.
    /// </summary>
    enum RankType
    {
        Local,
        Cross,
    }
}
