/*
 * Shows sweep rewards and starts a sweep. SetInfo parses a server VarList into money, experience
 * and reward pairs, merges duplicate item IDs and fills a looping scroll view with pooled
 * NormalItems. The start button resolves the scene's mode and sends either the daily sweep request
 * or the role's sweep handler.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine;
using Galletro.Client.Core.Util;

public class SecretSweepPanel : PanelLogic
{
    public LoopScrollRect mScrollRect;
    private Text mlabExp;
    private Text mLabMoney;
    private Button mBtnStart;
    private Button mBtnClose;
    private Button mMaskBtn;
    private string mSceneId;
    /// <summary>
    /// One slot per merged reward, filled as the scroll view renders each cell.
    /// </summary>
    private NormalItem[] mCurrentItems;

    private List<Item> mMainDatas = new List<Item>();

    public SecretSweepPanel()
        : base("SecretSweepPanel")
    {

    }

    protected override void OnInit()
    {
        mScrollRect = gameObject.FindChild<LoopScrollRect>("AllPanel/Content/ScrollView/Viewport/Content/template/ScrollView");
        mlabExp = GetText("AllPanel/Content/ScrollView/Viewport/Content/template/Intro/labExp");
        mLabMoney = GetText("AllPanel/Content/ScrollView/Viewport/Content/template/Intro/labMoney");
        mBtnStart = GetButton("BtnSweep");
        mBtnClose = gameObject.FindChild<Button>("AllPanel/BtnClose");
        mMaskBtn = GetButton("MaskImg");

        BindButton(mBtnClose, HideSelf, UIBase.ButtonAniType.shake);
        BindButton(mMaskBtn, delegate ()
        {
            HideSelf();
        }, UIBase.ButtonAniType.shake);
        BindButton(mBtnStart, OnClickBtnStartHandler);
    }

    protected override void OnOpen(object[] showParams)
    {

    }

    protected override void OnClose(bool pushSelf)
    {
        LoopScrollManager.Clear(mScrollRect);
        mlabExp = null;
        mLabMoney = null;
        mBtnStart = null;
        mBtnClose = null;
        mMaskBtn = null;
    }

    public void SetInfo(VarList args)
    {
        // Layout after the skipped entry 0: sceneId, money, exp, realMoney, vipTimes, count, then
        // count/2 pairs of (itemId, value). A count of 6 gives 3 items.
        int index = 1;
        int sceneId = args.GetInt32(index++);
        long money = args.GetInt64(index++);
        long exp = args.GetInt64(index++);
        int realMoney = args.GetInt32(index++);
        int vipTimes = args.GetInt32(index++);
        int count = args.GetInt32(index++);
        mSceneId = sceneId.ToString();

        mMainDatas.Clear();
        Item tempItem;
        for (int i = 0; i < count / 2; i++)
        {
            tempItem = new Item();
            tempItem.itemId = args.GetString(index++);
            tempItem.value = args.GetInt32(index++);
            mMainDatas.Add(tempItem);
        }

        // Merging runs before the array is sized and the grid starts, so the counts match the
        // merged list.
        CombineAward(ref mMainDatas);

        if (mMainDatas.Count > 0)
        {
            mCurrentItems = new NormalItem[mMainDatas.Count];
        }

        SetLabelInfo(money.ToString(), exp.ToString());
        InitGrid();
    }


    /// <summary>
    /// Keeps the first-seen order and adds each repeat's value to the first entry with that ID.
    /// [A5, B2, A3] becomes [A8, B2]. The first entries are the same objects, changed in place.
    /// </summary>
    private void CombineAward(ref List<Item> totleAwards)
    {
        List<Item> combineAwards = new List<Item>();
        for(int i = 0;i < totleAwards.Count;i++)
        {
            Item tempItem = CheckItemHave(combineAwards, totleAwards[i]);
            if(tempItem != null)
            {
                tempItem.value += totleAwards[i].value;
            }
            else
            {
                combineAwards.Add(totleAwards[i]);
            }
        }
        totleAwards = combineAwards;
    }

    /// <summary>
    /// Returns the first entry whose itemId is equal by ordinal string match, or null when there is
    /// none.
    /// </summary>
    private Item CheckItemHave(List<Item> totleAwards, Item award)
    {
        foreach(Item tempItem in totleAwards)
        {
            if(tempItem.itemId.Equals(award.itemId))
            {
                return tempItem;
            }
        }
        return null;
    }

    void InitGrid()
    {
        // One cell per merged reward. Cells are loaded from and recycled to the shared NormalItem
        // pool.
        LoopScrollManager.Start(mScrollRect,
            mMainDatas.Count,
            FreshPackItemsCallBack,
            delegate (Transform item, int index)
            {
                UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, item.gameObject);
            },
            delegate ()
            {
                return UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem).gameObject;
            });
    }

    void FreshPackItemsCallBack(GameObject item, int index, bool bRefresh)
    {
        NormalItem uiScript = item.GetComponent<NormalItem>();
        if (uiScript == null)
        {
            return;
        }
        // Records the script before the bounds check. Rewards whose item info lookup returns null
        // are left unopened.
        mCurrentItems[index] = uiScript;
        if (index < mMainDatas.Count)
        {
            Item tempData = mMainDatas[index];
            ItemInfo itemData = UtilsProp.GetItemInfo(tempData.itemId, tempData.value);
            if (itemData != null)
            {
                uiScript.Open(new NormalItem.NormalItemParam
                {
                    itemInfo = itemData,
                    num = tempData.value,
                    btnAction = delegate ()
                    {
                        Instance.Get<ShowTip>().ShowItemTip(itemData, ShowTip.OpenType.None);
                    }
                });
            }
        }
    }

    void SetLabelInfo(string money, string exp)
    {
        mLabMoney.text = string.Format(TextManager.GetUIString("SecretSweepPanel_Gold"), money);
        mlabExp.text = string.Format(TextManager.GetUIString("SecretSweepPanel_Exp"), exp);
    }

    void OnClickBtnStartHandler()
    {
        // Does nothing if the secret template or its scene template is missing.
        SecretItemTpl tempTemplate = TemplateManager.GetTemplateData<SecretItemData>().GetTemplate(mSceneId);
        if(tempTemplate != null)
        {
            SceneClient scTemp = TemplateManager.GetTemplateData<SceneClientData>().GetTemplate(UtilTools.IntParse(tempTemplate.SceneID));
            if(scTemp != null)
            {
                SceneMode sceneType = GameSceneManager.GetSceneType(scTemp.script);
                // These scene modes use the daily sweep request with the numeric ID, and any other
                // mode goes through the role's sweep handler.
                if (sceneType == SceneMode.MoneySecret || sceneType == SceneMode.ItemSecret 
                    || sceneType == SceneMode.Swordsman || sceneType == SceneMode.AwardSecret || sceneType == SceneMode.Meridian)
                {
                    MessageHandler.OnLogicRequestDailySecretSweep(UtilTools.IntParse(mSceneId));
                }
                else
                {
                    ObjectManager.mRole.OnClickSweepBtn(this, mSceneId);
                }
            }
        }
    }

    /// <summary>
    /// A mutable pair, so CombineAward can add values in place.
    /// </summary>
    private class Item
    {
        public string itemId;
        public int value;
    }
}
