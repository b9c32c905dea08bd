/*
 * A confirmation popup for unlocking a fashion that costs items and copper. OnOpen takes one
 * FashionMainTpl, registers for pack updates and fills the UI from the template's UnlockFee and
 * UnlockItems strings, reusing pooled item widgets by position. Confirm checks the prerequisite
 * fashion, then each required item, then copper, and only then sends the unlock request. A pack
 * change to any required item rebuilds the display, and OnClose returns the pooled widgets and
 * removes the pack callback added on open.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>  
/// Description: 购买时消耗道具的弹窗  
/// </summary>
public class SubFashionBuy : SubPanelLogic {
    #region Define
    private Transform itemsParent;
    private Text textDesc;
    private Text textConsume;
    private Transform preItemParent;
    private Text textItemCount;
    List<NormalItem> listItems;
    private FashionItem preFashItem;
    private FashionMainTpl curTpl;
    #endregion Define

    #region Property
    public FashionPanel fashionPanel;
    #endregion

    #region Mono
    protected override void OnInit()
    {
        listItems = new List<NormalItem>();
        textDesc = gameObject.FindChild<Text>("Root/ConsumeItemTips");
        textConsume = gameObject.FindChild<Text>("Root/ConsumMoneyTips/ConsumeValue");
        itemsParent = gameObject.FindChild<Transform>("Root/Items");
        preItemParent = gameObject.FindChild<Transform>("Root/PreItem");
        textItemCount = gameObject.FindChild<Text>("Root/ItemCount");

        BindButton(gameObject.FindChild<Button>("Root/CanelBtn"), Hide, ButtonAniType.shake);
        BindButton(gameObject.FindChild<Button>("ConfirmBtn"), OnClickConfirmBtn, ButtonAniType.shake);
        BindButton(gameObject.GetComponent<Button>(), Hide, ButtonAniType.shake);
    }

    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);
        // Any argument count other than one logs and hides before the callback is registered or
        // the UI is refreshed.
        if (args.Length != 1)
        {
            LogSystem.Log("SubFashionBuy OpenParam Error");
            Hide();
            return;
        }
        // isOpened stops the pack callback from being registered twice when the popup is opened
        // while already open.
        if (!isOpened)
            RegistCallBack();
        // An argument that is not a FashionMainTpl leaves curTpl null.
        curTpl = args[0] as FashionMainTpl;
        RefreshUI();
    }
    protected override void OnClose()
    {
        base.OnClose();
        UnRegistCallBack();
        // Pooled NormalItems and the prerequisite FashionItem go back to their pools, so the next
        // open loads or pops them again.
        if (listItems != null && listItems.Count > 0)
        {
            for (int i = 0; i < listItems.Count; i++)
            {
                UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, listItems[i].gameObject);
            }
            listItems.Clear();
        }
        if (preFashItem != null)
        {
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_FashionItem, preFashItem.gameObject);
            preFashItem = null;
        }
    }

    #endregion Mono

    #region Function
    //刷新界面
    private void RefreshUI()
    {
        //描述
        BindText(textDesc, string.Format(TextManager.GetUIString("FashionPanel_UnLockTip3"), TextManager.GetNameString(curTpl.ConfigID)));

        //消耗铜钱        
        string[] moneyArr = curTpl.UnlockFee.Split(':');
        // UnlockFee holds a "type:amount" pair, and only the amount after the colon is shown.
        BindText(textConsume, moneyArr[1]);

        //物品
        string[] itemArr = curTpl.UnlockItems.Split(',');
        for (int i = 0; i < itemArr.Length; i++)
        {
            // Each entry is "itemId:count". An id with no item info is logged and skipped.
            string[] temp = itemArr[i].Split(':');
            ItemInfo tempItemInfo = UtilsProp.GetItemInfo(temp[0], 0);
            if (tempItemInfo == null)
            {
                LogSystem.LogError(temp[0] + "is Missing");
                continue;
            }

            NormalItem tempNormalItem = null;
            int pakageItemCount = Instance.Get<PackageDataView>().GetPackItemCountByItemId(temp[0]);
            int newUseItemCount = UtilTools.IntParse(temp[1]);
            // Widgets are reused by position. A new one is loaded from the pool only when the list
            // has no widget at this index yet.
            if (i > listItems.Count - 1)
            {
                tempNormalItem = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
                tempNormalItem.transform.AttachTo(itemsParent);
                listItems.Add(tempNormalItem);
            }
            else
            {
                tempNormalItem = listItems[i];
            }
            // bEnough is true when the pack holds at least the required count.
            NormalItem.NormalItemParam param = new NormalItem.NormalItemParam()
            {
                itemInfo = tempItemInfo,
                showLink = true,
                bEnough = pakageItemCount >= newUseItemCount,
            };
            tempNormalItem.Open(param);
            if (textItemCount != null)
            {
                // The single count text is rewritten on each pass, so it ends up showing the last
                // listed item's owned and required counts.
                BindText(textItemCount, UtilTools.BuildConsumeString(pakageItemCount, newUseItemCount));
            }
        }

        //需要解锁的时装
        if (!string.IsNullOrEmpty(curTpl.PreFashionID))
        {
            // With a prerequisite fashion, its item is shown and the cost items and count text
            // move right to x 120. Without one they sit at x 0.
            RefreshPreFashionItem();
            preItemParent.gameObject.SetActive(true);
            itemsParent.GetComponent<RectTransform>().anchoredPosition = new Vector2(120, 60);
            textItemCount.GetComponent<RectTransform>().anchoredPosition = new Vector2(120, 5);
        }
        else
        {
            preItemParent.gameObject.SetActive(false);
            itemsParent.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 60);
            textItemCount.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 5);
        }
    }

    //刷新前置时装
    void RefreshPreFashionItem()
    {
        //生成
        if (preFashItem == null)
        {
            // The prerequisite item is popped from the pool once and kept until OnClose pushes it
            // back.
            preFashItem = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_FashionItem).GetComponent<FashionItem>();
            preFashItem.fashionPanel = fashionPanel;
            preFashItem.Init();
            preFashItem.BPre = true;
            preFashItem.transform.AttachTo(preItemParent);
        }
        //刷新
        if (curTpl == null) return;
        FashionMainTpl mainTpl = TemplateManager.GetTemplateData<FashionMainData>().GetFashionTpl(curTpl.PreFashionID);
        if (mainTpl == null) return;

        bool isSuit = ObjectManager.mRole != null && ObjectManager.mRole.CheckFashionIsSuit(mainTpl.SexLimit, mainTpl.ClassLimit, mainTpl.CampLimit);

        if (isSuit && !string.IsNullOrEmpty(curTpl.PreFashionID))
        {
            // The prerequisite ConfigID is split into its first seven characters and a one-digit
            // level at index 7. For example, ABCDEFG3 opens config ABCDEFG at level 3.
            String configID = mainTpl.ConfigID.Substring(0, 7);
            int level = UtilTools.IntParse(mainTpl.ConfigID.Substring(7, 1));
            preFashItem.Open(new FashionInfo(configID, level));
        }
        else
        {
            // When the role does not suit the prerequisite, the item is only activated and gets no
            // new data.
            preFashItem.gameObject.SetActive(true);
        }
    }
    #endregion Function

    #region Events
    private void OnClickConfirmBtn()
    {
        if (curTpl == null) return;
        // UnlockItems is split into its "itemId:count" pairs, and every pair is checked below.
        string[] itemArr = curTpl.UnlockItems.Split(',');

        if (!string.IsNullOrEmpty(curTpl.PreFashionID))
        {
            // The prerequisite must be active in the role's unlock record. Otherwise a tip names
            // it and the purchase stops.
            bool isLock = ObjectManager.mRole.fashionUnLockRecordData.CheckFashionActive(curTpl.PreFashionID);
            if (!isLock)
            {
                SystemText.ShowNoneSystemText(string.Format(TextManager.GetUIString("FashionPanel_Tip1"), TextManager.GetNameString(curTpl.PreFashionID)));
                return;
            }
        }

        bool isEnough = true;
        for (int i = 0; i < itemArr.Length; i++)
        {
            string[] temp = itemArr[i].Split(':');
            // The loop stops at the first item the role lacks, and copper is checked only when
            // every item suffices.
            if (!ObjectManager.mRole.HaveEnoughItem(temp[0], UtilTools.IntParse(temp[1]), true))
            {
                isEnough = false;
                break;
            }
        }
        if (isEnough)
        {
            CheckMoneyEnough();
        }
    }

    void CheckMoneyEnough()
    {
        // Returns early when UnlockItems is empty, so a template without item costs never reaches
        // the copper check.
        if (curTpl == null || string.IsNullOrEmpty(curTpl.UnlockItems))
        {
            return;
        }
        string[] moneyArr = curTpl.UnlockFee.Split(':');
        // If HaveEnoughMoney returns true, the unlock is sent at once. The lambda passed to it
        // sends the same request if it is invoked. The popup hides either way.
        if (ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_COPPER, UtilTools.IntParse(moneyArr[1]), true, () =>
          {
              MessageHandler.OnLogicUnLockFashion(curTpl.ConfigID);
          }))
        {
            MessageHandler.OnLogicUnLockFashion(curTpl.ConfigID);
        }
        Hide();
    }
    #endregion
    void RegistCallBack()
    {
        ObjectManager.mRole.AddPackDataUpdataCallBack(OnPackDataChange);
    }

    void UnRegistCallBack()
    {
        ObjectManager.mRole.RemovePackDataUpdataCallBack(OnPackDataChange);
    }
    //刷新背包数据
    void OnPackDataChange(UpdataType updataType, string obj_index, string name)
    {
        // obj_index is parsed as the pack index. The UI refreshes only when the changed item's id
        // matches one of the unlock item ids.
        PackDataViewBaseItem packitem = Instance.Get<PackageDataView>().GetPackItemByIndex(UtilTools.IntParse(obj_index));
        if (packitem != null)
        {

            string[] itemArr = curTpl.UnlockItems.Split(',');
            for (int i = 0; i < itemArr.Length; i++)
            {
                string[] temp = itemArr[i].Split(':');
                if (packitem.itemInfo.strID == temp[0])
                {
                    RefreshUI();
                    break;
                }
            }
        }
    }
}
