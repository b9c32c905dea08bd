/*
 * Shows the marriage panel, with reward items on one side and past marriages on the other. OnInit
 * looks up the child widgets, turns the scene's HistoryItem object into a prefab pool and binds
 * the buttons. Each OnOpen fills the reward area from every MarryData template row and then sends
 * a lovers custom message. MarryHistoryCallBack builds the history rows from a VarList. The
 * objects both lists take from pools are handed back by OnClear whenever the panel hides or
 * closes.
 */
using System.Collections.Generic;
using Galletro.Client;
using Galletro.CommonDefine;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Galletro.Framework;
using WRTemplate;
using Galletro.Client.Core.Util;

public class MarryPanel : PanelLogic
{
    private Button closeBtn = null;
    private Button marrybtn = null;

    ///时装展示
    private GameObject awardParent = null;
    //结婚历史记录
    private GameObject historyItem = null;
    private GameObject historyParent = null;
    private GameObject noHistory = null;
    //记录当前打开的资源缓存
    List<GameObject> historyList = null;
    /// <summary>
    /// Tracks the NormalItems taken from the common UI pool, so that OnClear can recycle every one
    /// of them.
    /// </summary>
    List<NormalItem> awardList = null;

    private static UnityAction coa = null;
	public MarryPanel() : base("MarryPanel")
	{
    }

    protected override void OnInit()
    {
        base.OnInit();
        closeBtn = this.FindChild<Button>(gameObject, "closeBtn");
        marrybtn = this.FindChild<Button>(gameObject, "Panel/MarryBtn");
        awardParent = this.FindChild(gameObject, "Panel/All/Left/Award/Scroll View/Viewport/Content");
        historyItem = this.FindChild(gameObject, "Panel/All/Right/Scroll View/Viewport/HistoryItem");
        historyParent = this.FindChild(gameObject, "Panel/All/Right/Scroll View/Viewport/Content");
        noHistory = this.FindChild(gameObject, "Panel/All/Right/Scroll View/Viewport/NoHistory");
        historyList = new List<GameObject>();
        awardList = new List<NormalItem>();
        // Registers the scene's HistoryItem object under the key "HistoryItem".
        // MarryHistoryCallBack pops rows from this pool and OnClear pushes them back, so all three
        // key strings must match.
        PoolManagerUtils.CreatePrefabPool("HistoryItem", historyItem, false);

        this.BindAllButtons();
    }
    protected override void OnOpen(params object[] showParams)
    {
        base.OnOpen(showParams);

        this.ShowAward();
        //8代表打开婚姻界面需要查看历史消息
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_LOVERS, 8);
    }

 
    private void BindAllButtons()
    {
        BindButton(closeBtn, HideSelf, UIBase.ButtonAniType.shake, true, 0, 118);
        // Opens FriendPanel with the Friend social tab and its marriage sub-tab selected.
        BindButton(marrybtn, () =>
        {
            UIManager.CreatePanel<FriendPanel>(true, FriendPanel.SocialTab.Friend, FriendPanel.FriendPanelTab.marriage);
        }, UIBase.ButtonAniType.shake, true, 0, 118);
    }

    private void ShowAward()
    {           
        // Gathers the distinct ItemInfos from each row's AwardItem string and ignores the counts.
        // For example, rows giving {X, Y} and {Y, Z} yield X, Y, Z in that order.
        List<ItemInfo> itemInfoList = new List<ItemInfo>();
        MarryStruct[] marrydatas = TemplateManager.GetTemplateData<MarryData>().GetAll();
        foreach (var marry in marrydatas)
        {       
            // A fresh dictionary is made for each row, and a row whose string fails to parse adds
            // nothing.
            Dictionary<ItemInfo, int> dicItem = new Dictionary<ItemInfo, int>();
            //1.增加道具
            if (UtilsProp.GetItemInfoByString(marry.AwardItem, ref dicItem))
            {
                foreach (var dicinfo in dicItem)
                {
                    if (itemInfoList.Contains(dicinfo.Key))
                    {
                        continue;
                    }
                    itemInfoList.Add(dicinfo.Key);
                }
            }          
        }
        //时装礼包显示
        foreach (var itemInfo in itemInfoList)
        {
            // Each distinct item takes its own pooled NormalItem. If awardParent is missing, the
            // item stays unparented but is still tracked so it can be recycled.
            NormalItem item = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
            NormalItem.NormalItemParam param = new NormalItem.NormalItemParam() { itemInfo = itemInfo, showTip = true };
            item.Open(param);
            if (awardParent != null)
            {
                item.transform.AttachTo(awardParent.transform, true);
            }
            if (!awardList.Contains(item))
            {
                awardList.Add(item);
            }

        }

    }

    public void MarryHistoryCallBack(VarList args)
    {
        if (historyParent == null || noHistory == null)
            return;

        // Index 1 holds the record count, and index 0 is not read. Each record is then two wide
        // strings, man first and woman second. With total 2, indices 2 and 3 hold the first pair
        // and indices 4 and 5 the second.
        int arg = 1;
        int total = args.GetInt32(arg++,0);
        // With zero or a negative count, the empty-state object is shown instead of the list and
        // the loop below does not run.
        if (total < 1)
        {
            //没有历史记录信息
            historyParent.SetActive(false);
            noHistory.SetActive(true);
        }else
        {
            historyParent.SetActive(true);
            noHistory.SetActive(false);
        }

        for (int i = 0; i < total; i ++)
        {
            GameObject itemgo = PoolManagerUtils.PopPrefab("HistoryItem");
            if (itemgo != null)
            {
                itemgo.SetActive(true);
                Text manName = this.FindChild<Text>(itemgo,"ManName");
                Text womanName = this.FindChild<Text>(itemgo, "WomanName");
                string manStr = args.GetWideStr(arg++, string.Empty);
                string womanStr = args.GetWideStr(arg++, string.Empty);
                if (manName != null && womanName != null)
                {
                    manName.text = manStr;
                    womanName.text = womanStr;
                }                     
                if (historyParent != null)
                {
                    itemgo.transform.AttachTo(historyParent.transform, true);
                }                 
                // The row is kept so that OnClear can return it to the "HistoryItem" pool.
                if (!historyList.Contains(itemgo))
                    historyList.Add(itemgo);
            }
        }
    }

    protected override void OnHide()
    {
        base.OnHide();
        // ShowAward runs on every open, so the objects must go back to their pools here or rewards
        // would pile up each time the panel reopens.
        this.OnClear();
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        this.OnClear();
    }

    /// <summary>
    /// Both lists are cleared after the return so that a later hide or close does not push the same
    /// objects twice.
    /// </summary>
    private void OnClear()
    {
        //缓存对象池
        foreach (var item in awardList)
        {
            UIManager.RecycleCommonUI(PoolManagerUtils.PoolKey.Prefab_NormalItem, item.gameObject);
        }
        awardList.Clear();

        foreach (var item in historyList)
        {
            PoolManagerUtils.PushPrefab("HistoryItem", item);
        }
        historyList.Clear();
    }
}
