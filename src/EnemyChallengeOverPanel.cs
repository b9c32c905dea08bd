/*
 * Shows the result of a revenge arena challenge. An integer passed on open chooses the win or fail
 * frame and the matching reward list from the role's revenge arena config. Each reward becomes a
 * pooled NormalItem placed under the award root and kept in a list. OnClose returns those items to
 * the pool and empties the list, so the next open starts with no leftover items.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EnemyChallengeOverPanel : PanelLogic 
{
    private GameObject winPanel;
    private GameObject failPanel;
    private GameObject awardRoot;
    private List<NormalItem> awards;
    public EnemyChallengeOverPanel() : base("EnemyChallengeOverPanel")
    {
    }

    /// <summary>
    /// Panel初始化接口
    /// </summary>
    protected override void OnInit()
    {
        base.OnInit();
        winPanel = gameObject.FindChild("WinFrame");
        failPanel = gameObject.FindChild("FailFrame");
        awardRoot = gameObject.FindChild("Awards");
        awards = new List<NormalItem>();

        // The victory effect's UIDepth order takes this panel's uiFlag value, so it is layered
        // with the panel.
        var ordersFlag = gameObject.FindChild<UIDepth>("Root/WinFrame/Top/TitleBg/EUI_Victory/EUI_Victory");
        ordersFlag.order = uiFlag;
    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        // showParams[0] must be a boxed int. 1 shows only the win frame and 0 only the fail frame.
        // Any other value hides both.
        int result = (int)showParams[0];
        failPanel.SetActive(result == 0);
        winPanel.SetActive(result == 1);
        awardRoot = gameObject.FindChild("Awards");

        // Only a result of exactly 1 picks the win rewards, so 0 and every other value get the
        // lose reward list.
        List<PackDataViewBaseItem> rewards = AwardManager.ConvertToList(result == 1 ? 
            ObjectManager.mRole.RevengeArenaConfig.RevengeWinReward : ObjectManager.mRole.RevengeArenaConfig.RevengeLoseReward, true, 1.0f, null, true);
        foreach (var reward in rewards)
        {
            PackDataViewBaseItem item = reward;
            // Each item comes from the shared NormalItem pool and is added to awards, which lets
            // OnClose hand it back under the same key.
            NormalItem normalItem = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
            NormalItem.NormalItemParam container = new NormalItem.NormalItemParam
            {
                itemInfo = item.itemInfo,
                num = item.StackNumber,
                name = ObjectManager.mRole.GetColorName(item.itemInfo),
                showTip = true,
            };
            normalItem.Open(container);
            normalItem.transform.AttachTo(awardRoot.transform);
            normalItem.gameObject.SetActive(true);
            awards.Add(normalItem);
        }
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        foreach (var normalItem in awards)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, normalItem.gameObject);
        }

        // Clearing after recycling means a later close cannot push the same objects into the pool
        // a second time.
        awards.Clear();
    }
}
