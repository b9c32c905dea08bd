/*
 * Shows a pop-up that offers items from the package view one at a time. RefreshPackInfoDic builds
 * a queue from four package collections, leaving out items above the role's level. RefreshFastUse
 * shows the queue head and binds the use button by item kind. Each use, skip or countdown removes
 * the head and calls RefreshFastUse again until the queue is empty and the panel hides. The single
 * "FastEquip" timer is shared by every head, so it is destroyed before each new head and on close.
 */
using System.Collections.Generic;
using SimpleFramework.Manager;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
/// <summary>
/// 快速穿戴界面 物品使用
/// </summary>
public class FastUsePanel : PanelLogic
{
    private Text _mlblItemName;
    private Transform _mItemPoint;
    private Button _mbtnUse;
    private Text _mlblUse;

    /// <summary>
    /// Pooled icon for the current head; it is recycled both on refresh and on close.
    /// </summary>
    private NormalItem _mNormalItem;
    private Button _mbtnClosed;
    private Image _mimgMask;
    private Transform fastRoot;

    /// <summary>
    /// Ordered queue; index 0 is always the item on screen.
    /// </summary>
    public List<PackDataViewBaseItem> mItemInfoDic = new List<PackDataViewBaseItem>();

    public FastUsePanel()
        :base("FastUsePanel")
    {

    }

    protected override void OnInit()
    {
        base.OnInit();
        _mlblItemName = gameObject.FindChild<Text>("Root/Title");
        _mItemPoint = gameObject.FindChild<Transform>("Root/ItemPoint");
        _mbtnUse = gameObject.FindChild<Button>("Root/Button");
        _mlblUse = gameObject.FindChild<Text>("Root/Button/Text");
        _mbtnClosed = gameObject.FindChild<Button>("Root/ClosedBtn");
        _mimgMask = gameObject.FindChild<Image>("Mask");
        fastRoot = gameObject.FindChild<Transform>("Root");
    }

    public override void Open(params object[] paralist)
    {
        base.Open(paralist);
        // Scales the root from zero to full size over half a second as an open animation.
        fastRoot.localScale = Vector3.zero;
        fastRoot.DOScale(Vector3.one, 0.5f);
        RefreshPackInfoDic();

        //@快速使用界面特殊处理
        BindButton(_mbtnClosed, () =>
            {
                // Closing skips the current head rather than shutting the panel; the next item is
                // shown or the panel hides.
                mItemInfoDic.RemoveAt(0);
                RefreshFastUse();
            },ButtonAniType.shake,true,0,118);
    }

    protected override void OnClose(bool pushSelf)
    {
        if (_mNormalItem != null)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, _mNormalItem.gameObject);
            _mNormalItem = null;
        }
        // Clearing fastEquipDic as well keeps skipped equipment from being offered again the next
        // time the panel opens.
        mItemInfoDic.Clear();
        Instance.Get<PackageDataView>().fastEquipDic.Clear();
        TimerManager.Destroy("FastEquip");

    }

    /// <summary>
    /// Queue order is mustUstItems, fastEquipDic, fastPackItems, then fastEnchantDic. Items whose
    /// iLimitLevel is above the role level are skipped; an equal level is allowed.
    /// </summary>
    public void RefreshPackInfoDic()
    {
        mItemInfoDic.Clear();
        for (int i = 0; i < Instance.Get<PackageDataView>().mustUstItems.Count; i++)
        {
            if (Instance.Get<PackageDataView>().mustUstItems[i].itemInfo.iLimitLevel > ObjectManager.mRole.mLevel)
            {
                continue;
            }
            
            mItemInfoDic.Add(Instance.Get<PackageDataView>().mustUstItems[i]);
        }
        foreach (var item in Instance.Get<PackageDataView>().fastEquipDic)
        {
            if (item.Value.itemInfo.iLimitLevel > ObjectManager.mRole.mLevel)
            {
                continue;
            }
            mItemInfoDic.Add(item.Value);
        }
        for (int i = 0; i < Instance.Get<PackageDataView>().fastPackItems.Count; i++)
        {
            if (Instance.Get<PackageDataView>().fastPackItems[i].itemInfo.iLimitLevel > ObjectManager.mRole.mLevel)
            {
                continue;
            }
            mItemInfoDic.Add(Instance.Get<PackageDataView>().fastPackItems[i]);
        }
        foreach (var item in Instance.Get<PackageDataView>().fastEnchantDic)
        {
            if (item.Value.itemInfo.iLimitLevel > ObjectManager.mRole.mLevel)
            {
                continue;
            }
            mItemInfoDic.Add(item.Value);
        }
        RefreshFastUse();
    }

    public void RefreshFastUse()
    {
        // An empty queue hides the panel, which ends the refresh cycle.
        if (mItemInfoDic.Count <= 0)
        {
            HideSelf();
            return;
        }
        if (_mNormalItem != null)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, _mNormalItem.gameObject);
        }
        
        _mlblItemName.text = ObjectManager.mRole.GetColorName(mItemInfoDic[0].itemInfo);
        _mNormalItem = UIManager.CreateNormalItem(mItemInfoDic[0].itemInfo, Instance.Get<PackageDataView>().GetPackItemCountByItemId(mItemInfoDic[0].itemInfo.strID));
        _mNormalItem.transform.AttachTo(_mItemPoint);
        _mimgMask.gameObject.SetActive(false);
        _mbtnClosed.gameObject.SetActive(true);

        // Stops any countdown left from the previous head so it cannot fire against the new one.
        TimerManager.Destroy("FastEquip");

        // These two ids force a choice: close is hidden, the mask is shown, and after a 5-count
        // countdown one copy is used automatically.
        if (mItemInfoDic[0].itemInfo.strID.Equals("Item3050001") || mItemInfoDic[0].itemInfo.strID.Equals("Item_yunying_shizhuang_1"))//大乱斗卡牌
        {
            _mbtnClosed.gameObject.SetActive(false);
            _mimgMask.gameObject.SetActive(true);

            TimerManager.AddTimerCount("FastEquip", 5, (count, args) =>
            {
                _mlblUse.text = TextManager.GetString("FastUsePanel_ItemUse") + string.Format(TextManager.GetString("FastUsePanel_ItemTime"), count.ToString());
                // The timer callback redraws the remaining count each tick and uses the item once
                // the count reaches zero or below.
                if (count <= 0)
                {
                    var usedItem = mItemInfoDic[0];
                    FastUseItem(usedItem,1);
                    // FastUseItem has already removed the head of the local queue; this also drops
                    // the same entry from mustUstItems.
                    Instance.Get<PackageDataView>().mustUstItems.RemoveAll(x => x == usedItem);
                }
            });

            BindButton(_mbtnUse, () =>
            {
                var usedItem = mItemInfoDic[0];
                FastUseItem(usedItem,1);
                Instance.Get<PackageDataView>().mustUstItems.RemoveAll(x => x == usedItem);
                
            }, ButtonAniType.shake, true, 0, 118);
        }
        else if (mItemInfoDic[0].itemInfo.itemType == ItemInfoType.Equip)
        {
            // Equipment is handled the same way: no close button, and the item is worn
            // automatically when the countdown runs out.
            _mbtnClosed.gameObject.SetActive(false);
            _mimgMask.gameObject.SetActive(true);
            _mlblUse.text = TextManager.GetString("FastUsePanel_EquipUse");
            TimerManager.AddTimerCount("FastEquip", 5, (count, args) =>
            {
                _mlblUse.text = TextManager.GetString("FastUsePanel_EquipUse") + string.Format(TextManager.GetString("FastUsePanel_ItemTime"), count.ToString());
                if (count <= 0)
                {
                    DressEquip(mItemInfoDic[0]);
                    mItemInfoDic.RemoveAt(0);
                    RefreshFastUse();
                }
            });
            BindButton(_mbtnUse, () =>
            {
                DressEquip(mItemInfoDic[0]);
                mItemInfoDic.RemoveAt(0);
                RefreshFastUse();
            }, ButtonAniType.shake, true, 0, 118);
        }
        else if (mItemInfoDic[0].itemInfo.itemType == ItemInfoType.Enchanting)
        {
            
            SoundControl.PlayUIAudio(140);
            _mlblUse.text = TextManager.GetString("FastUsePanel_ItemEnchant");
            BindButton(_mbtnUse, () =>
            {
                // Only a single-item stack can be applied; for larger stacks the button does
                // nothing. The target slot comes from the enchant's equip type.
                if(mItemInfoDic[0].StackNumber == 1)
                {
                    int nPos = UtilsProp.GetEquipPosition((mItemInfoDic[0].itemInfo as EnchantingInfo).strEquipType);
                    MessageHandler.OnLogicEnchanting(mItemInfoDic[0].index, nPos);
                    mItemInfoDic.RemoveAt(0);
                    RefreshFastUse();
                }
            }, ButtonAniType.shake, true, 0, 118);
        }
        else
        {
            SoundControl.PlayUIAudio(140);
         
            _mlblUse.text = TextManager.GetString("FastUsePanel_ItemUse");
            BindButton(_mbtnUse, () =>
            {
                // Other items use the whole stack in one message.
                FastUseItem(mItemInfoDic[0], mItemInfoDic[0].StackNumber);
            }, ButtonAniType.shake, true, 0, 118);
        }
    }

    private void FastUseItem(PackDataViewBaseItem itemInfo, int count)
    {
        // The server request carries the item's uniqueId and count. The method then always drops
        // index 0, so callers must pass the current head.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TOOL_BOX, (int)CustomSubClientMsg.REMOVE_TOOL, itemInfo.uniqueId, count,(int)LogOpType.ItemUse);
        mItemInfoDic.RemoveAt(0);
        RefreshFastUse();
    }

    private void HandleFastEquip(PackDataViewBaseItem itemInfo)
    {
        _mbtnClosed.gameObject.SetActive(true);
        _mlblUse.text = TextManager.GetString("FastUsePanel_EquipUse");
        BindButton(_mbtnUse, () =>
        {
            DressEquip(itemInfo);             
            mItemInfoDic.RemoveAt(0);
            RefreshFastUse();
        }, ButtonAniType.shake, true, 0, 118);
    }

    public void DressEquip(PackDataViewBaseItem itemInfo)
    {
        // A missing equip template only logs; callers still remove the head, so the item is
        // skipped.
        EquipItemInfo pEquipItemInfo = TemplateManager.GetTemplateData<EquipClientData>().GetEquipItemInfo(itemInfo.itemInfo.strID);

        if (pEquipItemInfo == null)
        {
            LogSystem.Log("item info error");
            return;
        }

        int equipIndex = UtilsProp.GetEquipPosition(pEquipItemInfo.strEquipType);
        // Removes this slot's pending entry so the same equipment is not queued again.
        Instance.Get<PackageDataView>().fastEquipDic.Remove(equipIndex);

        // An unlocked orange item asks for confirmation first; it is worn only from inside the
        // prompt callback.
        if (itemInfo.bLock == false && itemInfo.itemInfo.quality == ItemQuality.Orange)
        {
            SystemPrompt.ShowMsgBox(string.Empty, TextManager.GetUIString("Tip_tip1"), PromptType.Style.CANCEL_OK, (PromptType data) =>
            {
                MessageHandler.OnLogicDressEquip(itemInfo, equipIndex);
            });
        }
        else
        {
            MessageHandler.OnLogicDressEquip(itemInfo, equipIndex);
        }
    }
}
