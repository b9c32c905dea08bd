/*
 * Shows the results of a draw. The first item of the passed list goes to a fixed slot. The rest
 * are shuffled, loaded as pooled NormalItem views and animated into place, and items listed in the
 * "LuckyShowEffItems" config get a pooled highlight effect. OnOpen and OnRefresh both pass their
 * parameters to RefreshUI, which also sets up a buy-again button from one of two parameter
 * layouts. ClearPools returns effects and item views to their pools, and OnClose then destroys the
 * effect pool that OnInit creates.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// 抽奖展示界面
/// </summary>
public class LuckyRewardPanel : PanelLogic
{
    /// <summary>
    /// Seconds for each move, scale and rotate tween. TweenItemTen runs items one after another, so
    /// ten items take about two seconds in all.
    /// </summary>
    private const float tweenTime = .2f;

    #region UI
    private RectTransform baseItemPoint;                        //第一个奖励物品位置
    /// <summary>
    /// Holds ItemPoint1 to ItemPoint10 in order, and entry i is the target of the i-th shuffled
    /// reward.
    /// </summary>
    private List<RectTransform> tenItemPoint;                   //十个奖励物品位置
    private RectTransform itemCentrePoint;                      //奖励物品中心位置
    private Transform itemParent;                               //物品父节点
    private Button btnClosed;                                   //关闭按钮
    private Transform startPoint;
    private GameObject effectObj;

    private List<NormalItem> rewardItems;                       //奖励物品列表
    private NormalItem baseRewardItem;                          //第一个物品

    private Button buyAgainBtn;                                 //再买一次按钮
    private Text buyAgainTitle;                                 //再买一次标题
    private Text buyAgainMoneyNum;                              //再买一次金钱数量
    private UGUISprite buyAgainMoneyImg;                        //再买一次金钱图标
    private UGUISprite buyAgainBG;

    /// <summary>
    /// Used by the three-parameter layout of RefreshUI, while buyWishFunc belongs to the
    /// four-parameter layout.
    /// </summary>
    private Action<SnatchTresureTpl> buySnatchFunc;             //再买一次的委托
    private Action<int> buyWishFunc;

    private GameObject effTitleGo;
    /// <summary>
    /// Effects popped from the Prefab_LuckyEffItem pool in RefreshUI, which ClearPools pushes back.
    /// </summary>
    private List<GameObject> luckEffectList;

    #endregion

    /// <summary>
    /// 构造函数
    /// </summary>
    public LuckyRewardPanel(string name)
        : base("LuckyRewardPanel")
    {

    }

    /// <summary>
    /// 界面初始化
    /// </summary>
    protected override void OnInit()
    {
        luckEffectList = new List<GameObject>();
        btnClosed = gameObject.FindChild<Button>("AllPanel/CloseButton");
        startPoint = gameObject.FindChild<Transform>("AllPanel/RewardPanel/TopImg");
        baseItemPoint = gameObject.FindChild<RectTransform>("AllPanel/RewardPanel/BasicItemPoint");
        effectObj = gameObject.FindChild("AllPanel/EUI_FirstPay01");
        itemCentrePoint = gameObject.FindChild<RectTransform>("AllPanel/RewardPanel/ItemPoint/ItemCentrePoint");
        itemParent = gameObject.FindChild<Transform>("AllPanel/RewardPanel/ItemPoint");
        tenItemPoint = new List<RectTransform>();
        for (int i = 1; i <= 10; i++)
            tenItemPoint.Add(gameObject.FindChild<RectTransform>(string.Format("AllPanel/RewardPanel/ItemPoint/ItemPoint{0}", i)));

        buyAgainBG = gameObject.FindChild<UGUISprite>("AllPanel/OnceAgainBtn");
        buyAgainBtn = gameObject.FindChild<Button>("AllPanel/OnceAgainBtn");
        buyAgainTitle = gameObject.FindChild<Text>("AllPanel/OnceAgainBtn/Title");
        buyAgainMoneyNum = gameObject.FindChild<Text>("AllPanel/OnceAgainBtn/Cost");
        buyAgainMoneyImg = gameObject.FindChild<UGUISprite>("AllPanel/OnceAgainBtn/Cost/Icon");

        effTitleGo = gameObject.FindChild("AllPanel/RewardPanel/TopImg");

        BindButton(btnClosed, () =>
        {
            HideSelf();
        });

        // Gives the UIDepth on the first grandchild of TopImg this panel's uiFlag as its order.
        startPoint.GetChild(0).GetChild(0).GetComponent<UIDepth>().order = uiFlag;

        // createNow prepares the effect pool during init, using the effect child object as the
        // template.
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_LuckyEffItem, effectObj, createNow: true);
    }

    /// <summary>
    /// 打开面板
    /// </summary>
    /// <param name="showParams"></param>
    protected override void OnOpen(object[] showParams)
    {
        // With no parameters there is nothing to show, so the panel hides itself instead of
        // indexing an empty array.
        if (showParams.Length <= 0)
        {
            HideSelf();
            return;
        }
        RefreshUI(showParams);
    }



    /// <summary>
    /// 关闭面板
    /// </summary>
    /// <param name="pushSelf"></param>
    protected override void OnClose(bool pushSelf)
    {
        // The effect pool is destroyed after ClearPools pushes effects back into it.
        ClearPools();
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_LuckyEffItem);
        if (baseRewardItem != null)
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, baseRewardItem.gameObject);
    }

    /// <summary>
    /// 清除池中的物品
    /// </summary>
    private void ClearPools()
    {
        for (int i = 0; i < luckEffectList.Count; i++)
        {
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_LuckyEffItem, luckEffectList[i]);
        }
        luckEffectList.Clear();

        // rewardItems is still null if RefreshUI has never run, and in that case only the effects
        // are cleared.
        if (rewardItems == null)
            return;
        for (int i = 0; i < rewardItems.Count; i++)
        {
            // Entries whose component or object is already gone are skipped, and the bool cast
            // uses Unity's destroyed-object test. DOKill stops running tweens first, so a recycled
            // view is not moved later by a tween from this panel.
            if (rewardItems[i] != null && rewardItems[i].transform != null && (bool)rewardItems[i].gameObject)
            {
                rewardItems[i].transform.DOKill();
                UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, rewardItems[i].gameObject);
            }
        }
        rewardItems.Clear();
    }

    /// <summary>
    /// 更新界面
    /// </summary>
    /// <param name="showParams"></param>
    protected override void OnRefresh(object[] showParams)
    {
        base.OnRefresh(showParams);
        RefreshUI(showParams);
    }

    /// <summary>
    /// 刷新界面
    /// </summary>
    private void RefreshUI(object[] showParams)
    {
        // Turning the title off and on makes its components run OnDisable and OnEnable again,
        // replaying anything that starts on enable.
        effTitleGo.SetActive(false);
        effTitleGo.SetActive(true);
        // The first item is shown in baseItemPoint and then removed from this same list, so the
        // caller's list also loses its first element.
        List<PackDataViewBaseItem> baseItems = (List<PackDataViewBaseItem>)showParams[0];
        
        // In the three-parameter layout the entries are items, an Action<SnatchTresureTpl> and a
        // template. Otherwise indexes 1 to 3 are an Action<int>, a price and a type, so that
        // layout needs at least four entries.
        if (showParams.Length == 3)
        {
            buySnatchFunc = (Action<SnatchTresureTpl>)showParams[1];            //参数二委托
            var stTpl = (SnatchTresureTpl)showParams[2];                        //参数三花费
            if(stTpl != null)
            {
                // Count - 1 is read before RemoveAt(0), so it equals the number of grid items. For
                // example, 11 items give drawCount 10, which selects the ten-draw cost and title,
                // while 2 items give 1 and the single cost.
                UpdateBuyAgainBtn((MoneyRecordData.CapitalType)stTpl.SpendType, baseItems.Count - 1 > 1 ? stTpl.TenSpendValue : stTpl.OneSpendValue, baseItems.Count - 1);
            }
            
            // Hides the panel and then passes the same template to the callback. If stTpl was
            // null, the labels keep their old values but the callback still receives null.
            BindButton(buyAgainBtn, () => 
            {
                HideSelf();
                if (buySnatchFunc != null)
                    buySnatchFunc(stTpl);
            });
        }
        else
        {                          
            buyWishFunc = (Action<int>)showParams[1];
            int price = (int)showParams[2];
            int type = (int)showParams[3];

            UpdateBuyAgainBtn(type, price);
            BindButton(buyAgainBtn, () =>
            {
                // Type 0 closes the panel. Any other type keeps the panel open and only returns
                // the current rewards and effects to the pools before buyWishFunc is called with
                // the type.
                if (type == 0)
                {
                    HideSelf();
                }
                else
                {
                    ClearPools();
                }
                
                if (buyWishFunc != null)
                    buyWishFunc(type);
            });
        }

        var efGroup = GetEffItems();

        PackDataViewBaseItem baseItem1 = baseItems[0];

        // The base item view is loaded once and reused on later refreshes, with only its
        // parameters and parent changing.
        if (baseRewardItem == null)
        {
            baseRewardItem = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
        }
        NormalItem.NormalItemParam param = new NormalItem.NormalItemParam();
        param.name = ObjectManager.mRole.GetColorName(baseItem1.itemInfo);
        param.num = baseItem1.StackNumber;
        param.itemInfo = baseItem1.itemInfo;
        param.showTip = true;
        baseRewardItem.Open(param);
        baseRewardItem.transform.AttachTo(baseItemPoint);
        
        baseItems.RemoveAt(0);

        //随机排序
        var items = RandomList(baseItems);

        rewardItems = new List<NormalItem>();
        for (int i = 0; i < items.Count; i++)
        {
            NormalItem normolItem = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
            param = new NormalItem.NormalItemParam();
            param.name = ObjectManager.mRole.GetColorName(items[i].itemInfo);
            param.num = items[i].StackNumber;
            param.itemInfo = items[i].itemInfo;
            param.showTip = true;
            normolItem.Open(param);
            normolItem.transform.AttachTo(itemParent);
            // Each item starts at zero scale and stays invisible until a tween grows it to full
            // size.
            normolItem.transform.localScale = Vector3.zero;
            rewardItems.Add(normolItem);

            
            //添加特效
            if(efGroup.Count > 0 && efGroup.ContainsKey(items[i].itemInfo.strID))
            {
                // An effect is added when the item's strID is a config key whose value equals the
                // item's iColorLevel, or is 0, which matches any color level.
                if(efGroup[items[i].itemInfo.strID] == items[i].itemInfo.iColorLevel || efGroup[items[i].itemInfo.strID] == 0)
                {
                    var obj = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_LuckyEffItem);
                    obj.transform.AttachTo(normolItem.transform);
                    obj.gameObject.SetActive(true);
                    luckEffectList.Add(obj);
                }
            }
        }
        // A single item flies to the centre point. Two or more fill the ten slots one by one from
        // index 0.
        if (rewardItems.Count != 0)
        {
            if (rewardItems.Count == 1)
            {
                TweenItemOne();
            }
            else
            {
                TweenItemTen(0);
            }
        }

    }

    /// <summary>
    /// 动态展示一个物品
    /// </summary>
    private void TweenItemOne()
    {
        if (rewardItems == null || rewardItems.Count == 0)
            return;
        // angle is a local shared by both lambdas. DOTween.To moves it from -90 to 0 and OnUpdate
        // writes it to the z rotation, so the item turns upright while it moves and grows.
        float angle = -90f;
        var itemRect = rewardItems[0].GetComponent<RectTransform>();
        // With zero anchors, anchoredPosition is measured from the lower-left corner of the parent
        // before the target's anchoredPosition is applied.
        itemRect.anchorMax = Vector2.zero;
        itemRect.anchorMin = Vector2.zero;
        itemRect.DOAnchorPos(itemCentrePoint.anchoredPosition, tweenTime);
        itemRect.transform.DOScale(Vector3.one, tweenTime);
        DOTween.To(() =>
        {
            return angle;
        }, x => angle = x , 0, tweenTime)
            .OnUpdate(() => 
            {
                itemRect.localEulerAngles = new Vector3(0, 0, angle);
            });
    }

    /// <summary>
    /// 动态展示多个物品
    /// </summary>
    /// <param name="index"></param>
    private void TweenItemTen(int index)
    {
        // The chain stops once index passes the last reward or the last of the ten points. So at
        // most ten rewards animate, and any further ones stay at zero scale.
        if (rewardItems == null || index >= rewardItems.Count)
            return;
        if (tenItemPoint == null || index >= tenItemPoint.Count)
            return;

        float angle = -90f;
        var itemRect = rewardItems[index].GetComponent<RectTransform>();
        itemRect.anchorMax = Vector2.zero;
        itemRect.anchorMin = Vector2.zero;

        // The next item starts only when this move completes, which chains the items so they
        // arrive one at a time.
        itemRect.DOAnchorPos(tenItemPoint[index].anchoredPosition, tweenTime).OnComplete(() =>
        {
            index++;
            TweenItemTen(index);
        });
        itemRect.transform.DOScale(Vector3.one, tweenTime);
        DOTween.To(() =>
        {
            return angle;
        }, x => angle = x, 0, tweenTime)
            .OnUpdate(() =>
            {
                itemRect.localEulerAngles = new Vector3(0, 0, angle);
            });
    }

    /// <summary>
    /// 随机排序
    /// </summary>
    /// <param name="baseItems"></param>
    /// <returns></returns>
    List<PackDataViewBaseItem> RandomList(List<PackDataViewBaseItem> baseItems)
    {
        // Each source item is inserted at a random position from 0 to the current length. For
        // example, the first lands at 0, the second before or after it, and the third in any of
        // three gaps. The result is a new list, and the order of baseItems is left as it was.
        List<PackDataViewBaseItem> items = new List<PackDataViewBaseItem>();
        var ran = new System.Random();
        for (int i = 0; i < baseItems.Count; i++)
        {
            int index = ran.Next(items.Count + 1);
            items.Insert(index, baseItems[i]);
        }
        return items;
    }

    /// <summary>
    /// 获取特效组
    /// </summary>
    /// <returns></returns>
    private Dictionary<string,int> GetEffItems()
    {
        // The config is a comma-separated list whose entries are either "strID:level" or a bare
        // strID mapped to 0. For example, "a:3,b" yields a→3 and b→0. A repeated strID keeps its
        // last value, parts after a second colon are ignored, and a non-integer level makes
        // int.Parse throw.
        Dictionary<string, int> groups = new Dictionary<string, int>();
        string[] effStr = GameConfigManager.GetStrVal("LuckyShowEffItems").Split(',');
        for (int i = 0; i < effStr.Length; i++)
        {
            string[] strs = effStr[i].Split(':');
            if(strs.Length >= 2)
                groups[strs[0]] = int.Parse(strs[1]);
            else
                groups[effStr[i]] = 0;
        }
        return groups;
    }

    /// <summary>
    /// 再买一次更新按钮
    /// </summary>
    /// <param name="moneyType">钱类型</param>
    /// <param name="moneyNum">钱数量</param>
    /// <param name="drawCount">抽奖次数</param>
    private void UpdateBuyAgainBtn(MoneyRecordData.CapitalType moneyType, int moneyNum, int drawCount)
    {
        // A drawCount above 1 selects the ten-draw title.
        buyAgainTitle.text = TextManager.GetUIString( drawCount > 1 ? "LuckRewardPanel_TenAgain" : "LuckRewardPanel_OneAgain");
        var sprite = string.Empty;
        var backImage = string.Empty;
        // Only gold and trade silver set background and icon names here.
        switch (moneyType)
        {
            case MoneyRecordData.CapitalType.CAPITAL_Gold:
                backImage = "LotteryImage09";
                sprite = "buff_yuanbao";
                break;
            case MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER:
                backImage = "LotteryImage08";
                sprite = "money_16";
                break;
        }
        buyAgainBG.spriteName = backImage;
        buyAgainMoneyImg.spriteName = sprite;
        buyAgainMoneyNum.text = moneyNum.ToString();
    }
   
    /// <summary>
    /// Used by the four-parameter layout, where the icon sprite is left unchanged. Type 0 shows the
    /// price and other types show ten times it, so a price of 30 displays "300".
    /// </summary>
    private void UpdateBuyAgainBtn(int type, int price)
    {
        buyAgainBG.spriteName = "LotteryImage09";
        buyAgainTitle.text = TextManager.GetUIString(type > 0 ? "LuckRewardPanel_TenAgain" : "LuckRewardPanel_OneAgain");
        buyAgainMoneyNum.text = type == 0 ? price.ToString() : (10 * price).ToString();
    }
}
