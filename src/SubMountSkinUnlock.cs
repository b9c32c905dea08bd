/*
 * Shows a sub-panel with up to two unlock options for a mount skin, each built from a pooled
 * "UnLockItem" prefab: one from the template's unlockItems text and one from OtherUnLock. Each
 * option shows the required item with owned versus needed counts and the fee from unlockFee,
 * colouring the fee red when the role's money of that type is lower. Confirm checks item and
 * money, then sends the unlock request with the option's type and hides. While registered, pack
 * changes to a matching item rebuild the rows, and hide or close returns pooled objects.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SubMountSkinUnlock : SubPanelLogic
{
    GameObject unLockItem;
    GameObject itemParent;
    NormalItem item;
    MountSkinUnlockItem preSkinItem;
    MountSkinUnlockTpl curTpl;
    public MountPanel mountPanel;
    List<GameObject> normalItems;
    List<GameObject> unLockItems;
    enum UnLockType
    {
        Normal = 1,
        Special = 2
    }

    protected override void OnInit()
    {
        normalItems = new List<GameObject>();
        unLockItems = new List<GameObject>();
        unLockItem = gameObject.FindChild("Root/Content/UnLockItem");
        itemParent = gameObject.FindChild("Root/Content");
        this.BindButton(gameObject.FindChild<Button>("Root/BG/Close"), Hide, UIBase.ButtonAniType.shake);
        // Registers the scene's UnLockItem child as the pool template, so RefreshUI can pop copies
        // of it.
        PoolManagerUtils.CreatePrefabPool("UnLockItem", unLockItem, false);
    }
    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);
        // The only argument is expected to be the skin unlock template; any other count hides the
        // panel at once.
        if (args.Length != 1)
        {
            LogSystem.Log("SubFashionBuy OpenParam Error");
            Hide();
            return;
        }
        // The pack callback is added only while isOpened is false, and it is removed in OnClose,
        // not OnHide.
        if(!this.isOpened)
        {
            this.RegistCallBack();
        }
        curTpl = args[0] as MountSkinUnlockTpl;
        RefreshUI();
    }
    protected override void OnHide()
    {
        base.OnHide();
        // Hiding returns all pooled objects but keeps the pack callback, so a hidden panel can
        // still rebuild on pack changes.
        RecyclyNormalItems();
        if (preSkinItem != null)
        {
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_MountSkinItem, preSkinItem.gameObject);
            preSkinItem.Close();
            preSkinItem = null;
        }
        if(unLockItems != null)
        {
            foreach (var item in unLockItems)
            {
                PoolManagerUtils.PushPrefab("UnLockItem", item);
            }
            unLockItems.Clear();
        }
    }

    protected override void OnClose()
    {
        base.OnClose();
        this.UnRegistCallBack();
        RecyclyNormalItems();
        if (preSkinItem != null)
        {
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_MountSkinItem, preSkinItem.gameObject);
            preSkinItem.Close();
            preSkinItem = null;
        }
        if (unLockItems != null)
        {
            foreach (var item in unLockItems)
            {
                PoolManagerUtils.PushPrefab("UnLockItem", item);
            }
            unLockItems.Clear();
        }
    }

    private void RefreshUI()
    {
        // Old icons and rows are pushed back first, so repeated refreshes from pack changes don't
        // stack rows under itemParent.
        RecyclyNormalItems();
        foreach (var oldItem in unLockItems)
        {
            PoolManagerUtils.PushPrefab("UnLockItem", oldItem);
        }
        unLockItems.Clear();
        GameObject go;
        // The Normal row is added before the Special row, and a row is skipped when its source
        // string is null or empty.
        if (!string.IsNullOrEmpty(curTpl.unlockItems))
        {
            go = PoolManagerUtils.PopPrefab("UnLockItem");
            LoadUnLockItem(go, UnLockType.Normal);
            go.transform.AttachTo(itemParent.transform);
            unLockItems.Add(go);
        }
        if (!string.IsNullOrEmpty(curTpl.OtherUnLock))
        {
            go = PoolManagerUtils.PopPrefab("UnLockItem");
            LoadUnLockItem(go, UnLockType.Special);
            go.transform.AttachTo(itemParent.transform);
            unLockItems.Add(go);
        }
    }
    private void LoadUnLockItem(GameObject go,UnLockType type)
    {
        go.SetActive(true);
        Text subTitle = go.FindChild<Text>("SubTitle");
        Transform items = go.FindChild<Transform>("Items");
        Text itemCount = go.FindChild<Text>("ItemCount");
        Text consumeItemTips = go.FindChild<Text>("ConsumeItemTips");
        Text consumeValue = go.FindChild<Text>("ConsumMoneyTips/ConsumeValue");
        Button confirmBtn = go.FindChild<Button>("ConfirmBtn");
        #region init UI
        string itemId = string.Empty;
        int needCount = 0;
        switch (type)
        {
            case UnLockType.Normal:
                subTitle.text = TextManager.GetUIString("MountPanel_UnLock_Type1");
                // The source string holds "id:count": "1001:5" gives itemId "1001" and needCount
                // 5.
                itemId = curTpl.unlockItems.Split(':')[0];
                needCount = int.Parse(curTpl.unlockItems.Split(':')[1]);
                break;
            case UnLockType.Special:
                subTitle.text = TextManager.GetUIString("MountPanel_UnLock_Type2");
                itemId = curTpl.OtherUnLock.Split(':')[0];
                needCount = int.Parse(curTpl.OtherUnLock.Split(':')[1]);
                break;
        }
        //init item
        ItemInfo iteminfo = UtilsProp.GetItemInfo(itemId, 0);
        // Owned count drives the icon's enough flag and the count text: 3 owned against 5 needed
        // gives bEnough false.
        int packItemCount = Instance.Get<PackageDataView>().GetPackItemCountByItemId(itemId);
        NormalItem item = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
        NormalItem.NormalItemParam nip = new NormalItem.NormalItemParam()
        {
            itemInfo = iteminfo,
            showLink = true,
            bEnough = packItemCount >= needCount
        };
        item.Open(nip);
        item.transform.AttachTo(items);
        // Each row adds one icon to normalItems, which RecyclyNormalItems returns to the common
        // pool.
        normalItems.Add(item.gameObject);
        //consum item and gold 
        BindText(consumeItemTips, string.Format(TextManager.GetUIString("FashionPanel_UnLockTip3"), TextManager.GetNameString(curTpl.ConfigID)));
        BindText(itemCount, UtilTools.BuildConsumeString(packItemCount, needCount));
        // The fee is "moneyType:amount"; these parts are also captured by the confirm button's
        // closure together with itemId, needCount and type.
        string[] cost = curTpl.unlockFee.Split(':');
        // The amount turns red only when it is strictly greater than the role's balance; an equal
        // balance shows it plain.
        consumeValue.text = long.Parse(cost[1]) > ObjectManager.mRole.moneyData.GetMoneyValueByType(int.Parse(cost[0])) ? LabelTool.RedString(cost[1].ToString()) : cost[1].ToString();
        //init confirm button
        BindButton(confirmBtn, () => { OnClickConfirmBtn(itemId, needCount, (MoneyRecordData.CapitalType)int.Parse(cost[0]), int.Parse(cost[1]), (int)type); }, UIBase.ButtonAniType.shake);
        #endregion
    }

    void RecyclyNormalItems()
    {
        foreach (var item in normalItems)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, item.gameObject);
        }
        normalItems.Clear();
    }

    void OnClickConfirmBtn(string itemId,int itemCount, MoneyRecordData.CapitalType costType,int costCount,int unLockType)
    {
        // The money check only runs after the item check passes, since && short-circuits. Both the
        // direct branch and the callback passed to HaveEnoughMoney send the same request with this
        // row's type and then hide the panel.
        if (ObjectManager.mRole.HaveEnoughItem(itemId, itemCount, true) &&
            ObjectManager.mRole.HaveEnoughMoney(costType, costCount, true, () =>
            {
                MessageHandler.OnLockMountSkin(curTpl.skinId, unLockType);
                Hide();
            }, true))
        {
            MessageHandler.OnLockMountSkin(curTpl.skinId, unLockType);
            Hide();
        }
    }

    void RegistCallBack()
    {
        // Passing the same method group here and in UnRegistCallBack lets the removal find this
        // handler.
        ObjectManager.mRole.AddPackDataUpdataCallBack(OnPackDataChange);
    }
    void UnRegistCallBack()
    {
        ObjectManager.mRole.RemovePackDataUpdataCallBack(OnPackDataChange);
    }
    void OnPackDataChange(UpdataType updataType, string obj_index, string name)
    {
        // The event gives the pack slot index as text, which is parsed before the lookup.
        var item = Instance.Get<PackageDataView>().GetPackItemByIndex(UtilTools.IntParse(obj_index));
        if (item != null)
        {
            // Entries are split on ',' and then ':', and only the id part before ':' is compared;
            // ids in OtherUnLock are not checked here.
            var itemIds = curTpl.unlockItems.Split(',');
            for (int i = 0; i < itemIds.Length; i++)
            {
                var id = itemIds[i].Split(':');
                if(item.itemInfo.strID == id[0])
                {
                    // One match is enough to rebuild both rows, so the loop stops there.
                    RefreshUI();
                    break;
                }
            }
        }
    }
}
