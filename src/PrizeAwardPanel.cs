/*
 * Shows a prize-draw result screen: purchased rewards are placed under a fixed point, and drawn
 * rewards are spawned hidden in a scroll view, then popped in one after another. OnOpen reads the
 * reward data and the draw settings from its parameters and starts the ShowAward coroutine.
 * ShowAward builds the items, and after a short pause TweenItem animates them in order, each one
 * starting the next when it finishes. OnClose and OnHide share OnClear, which stops tweens and
 * returns every spawned item to the pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PrizeAwardPanel : PanelLogic
{
    /// <summary>
    /// Length in seconds of both the scale-up and the rotation tween for each drawn item.
    /// </summary>
    private const float tweenTime = 0.3f;
    private Button againBtn;
    private Button confirmBtn;
    private Transform awardPointParent;
    private Transform buyItemPoint;
    private Text againText;
    private ScrollRect awardParent;
    private GameObject itemEff;

    private Dictionary<ItemInfo, int> buyAwardList;     //购买奖励
    private List<string> awardList;                     //奖励列表
    /// <summary>
    /// Positions in awardList whose items get the ItemEff effect attached.
    /// </summary>
    private List<int> bigIndexs;                        //大奖励下标
    private List<NormalItem> buyNormalList;             //购买奖励列表
    private List<NormalItem> normalList;
    
    private MessageDefine.PrizeType prizeType;
    private RectTransform itemPointCenter;

    public PrizeAwardPanel(string name) : base("PrizeAwardPanel")
    {

    }

    protected override void OnInit()
    {
        base.OnInit();
        againBtn = gameObject.FindChild<Button>("Root/Bottom/Again");
        confirmBtn = gameObject.FindChild<Button>("Root/Bottom/Confirm");
        awardParent = gameObject.FindChild<ScrollRect>("Root/Middle/Scroll View");
        itemPointCenter = gameObject.FindChild<RectTransform>("Root/Middle/Scroll View/Viewport/Content/ItemPointCenter");
        buyItemPoint = gameObject.FindChild<Transform>("Root/Middle/BuyItem/ItemPoint");
        againText = gameObject.FindChild<Text>("Root/Bottom/Again/Text");

        itemEff = gameObject.FindChild("Root/EUI_FirstPay01");
        // Pool for the effect template found above, which ShowAward pops from for big rewards.
        PoolManagerUtils.CreatePrefabPool("ItemEff", itemEff);
        
        BindButton(confirmBtn, HideSelf);
    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);

        //显示奖励
        if (showParams.Length < 5) return;
        buyAwardList = new Dictionary<ItemInfo, int>();
        UtilsProp.GetItemInfoByStr((string)showParams[0], ref buyAwardList);
        awardList = (List<string>)showParams[1];
        bigIndexs = (List<int>)showParams[2];
        // This local is what the Again handler captures, together with prizeCount.
        MessageDefine.PrizeType prizeType = (MessageDefine.PrizeType)((int)showParams[3]);
        int prizeCount = (int)showParams[4];

        StartCoroutine(ShowAward());

        //再次抽奖
        BindButton(againBtn, () =>
        {
            // Sends two prize messages in order, with sub-codes 1 (type and count) and 2 (type
            // only), before the panel hides.
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_PRIZE, 1, (int)prizeType, prizeCount);
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_PRIZE, 2, (int)prizeType);
            HideSelf();
        });
        
        BindText(againText, TextManager.GetUIString("PrizeAwardPanel_Again_Text").FormatEx(prizeCount));
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        OnClear();
    }

    protected override void OnHide()
    {
        base.OnHide();
        OnClear();
    }

    private void OnClear()
    {
        if (normalList != null)
        {
            // Tweens are killed before recycling so that a running scale or rotation can't keep
            // driving a pooled object.
            foreach (var a in normalList)
            {
                a.transform.DOKill(false);
                UIManager.RecycleCommonUI(PoolManagerUtils.PoolKey.Prefab_NormalItem, a.gameObject);
            }
            normalList.Clear();
        }
        if (buyNormalList != null)
        {
            foreach (var a in buyNormalList)
            {
                UIManager.RecycleCommonUI(PoolManagerUtils.PoolKey.Prefab_NormalItem, a.gameObject);
            }
            buyNormalList.Clear();
        }
        PoolManagerUtils.DestoryPools("ItemEff");
    }

    IEnumerator ShowAward()
    {
        if (awardList == null)
            awardList = new List<string>();
        if (normalList == null)
            normalList = new List<NormalItem>();
        // The lists are reused across openings and are cleared here.
        normalList.Clear();
        if (buyNormalList == null)
            buyNormalList = new List<NormalItem>();
        buyNormalList.Clear();
        

        //购买奖励
        foreach (var item in buyAwardList)
        {
            var itemRes = UIManager.CreateNormalItem(item.Key, item.Value, null, 0, string.Empty, true);
            itemRes.transform.AttachTo(buyItemPoint, true);
            buyNormalList.Add(itemRes);
        }
        

        foreach (var str in awardList)
        {
            // Each entry is expected as "id:count", e.g. "1001:5" gives count 5. Entries that
            // don't split into exactly two parts are skipped, and a non-numeric count makes
            // int.Parse throw.
            string[] idAndCount = str.Split(':');
            if (idAndCount.Length != 2)
                continue;
            var itemInfo = UtilsProp.GetItemInfo(idAndCount[0]);
            int count = int.Parse(idAndCount[1]);

            var item = UIManager.CreateNormalItem(itemInfo, count, null, 0, string.Empty, true);
            item.transform.AttachTo(awardParent.content, true);
            var itemRect = item.GetComponent<RectTransform>();
            if (itemRect != null)
            {
                // Anchors every item at the content's center with zero scale, so all items stack
                // there unseen until TweenItem shows them.
                var centerVec = Vector2.one * 0.5f;
                itemRect.anchorMin = centerVec;
                itemRect.anchorMax = centerVec;
                itemRect.anchoredPosition = Vector3.zero;
            }
            item.transform.localScale = Vector3.zero;
            if (bigIndexs.Count > 0)
            {
                // IndexOf returns the first match, so a repeated entry is checked at the position
                // of its first occurrence.
                if (bigIndexs.Contains(awardList.IndexOf(str)))
                {
                    var obj = PoolManagerUtils.PopPrefab("ItemEff");
                    obj.transform.AttachTo(item.transform);
                    obj.SetActive(true);
                }
            }
            normalList.Add(item);
        }

        // The first tween starts 0.1 seconds after all items exist.
        yield return new WaitForSeconds(0.1f);
        TweenItem(0);
    }

    /// <summary>
    /// Animates one item, then recurses from OnComplete, so items appear strictly in sequence. With
    /// three items, the last one settles about 0.9 s after the first starts.
    /// </summary>
    void TweenItem(int index)
    {
        if (index >= normalList.Count)
            return;
        float angle = 90f;
        var itemRect = normalList[index].GetComponent<RectTransform>();
        itemRect.transform.DOScale(Vector3.one, tweenTime).SetEase(Ease.OutBack);
        // Rotation runs from 90 to 0 degrees about Z while the scale grows from 0 to 1 with an
        // overshooting ease.
        DOTween.To(() => angle, x => angle = x, 0f, tweenTime)
                            .OnUpdate(() => {
                                itemRect.localEulerAngles = new Vector3(0, 0, angle);
                            })
                            .OnComplete(() =>
                            {
                                index++;
                                if (index < awardList.Count)
                                {
                                    TweenItem(index);
                                }
                            });
    }
}
