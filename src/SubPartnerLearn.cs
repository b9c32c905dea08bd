/*
 * Drives the learn sub-panel of the partner panel. It shows eight gift slots for the selected
 * partner, with a lock button and the lock price, on the left. On the right it lists the gift
 * books taken from the pack. Opening registers data callbacks, then rebuilds the books, the slots
 * and the lock cost; closing unregisters them, closes the slots, returns the book items to the
 * pool and resets the selection. Clicking a slot or a book shows tips through the shared
 * PartnerPanel. The lock and learn buttons check the selection, ask for confirmation in a message
 * box and only then send a request through MessageHandler. Server changes to gift records, pack
 * contents or the chosen partner come back through the registered callbacks and trigger the
 * matching refresh.
 */
using System.Collections.Generic;
using Logic.View;
using NewResourceSolution;
using ProtoMsg;
using SG;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using Module.Log;
/// <summary>
/// 学习界面
/// </summary>
public class SubPartnerLearn : PartnerPanelLogic
{
    #region Instance

    #region GameObject

    private GameObject leftGO;
    private Transform giftItemParent;
    private Text textConsume;
    private Text textLockedCount;
    private Button btnLock;
    private Text textLock;
    private GameObject rightGO;
    private Transform bookItemParent;
    private Button btnLearn;
    private Transform bookSelectGo;
    private Transform bookPos;
    private Transform giftPos;
    private GameObject emptyTipGo;

    #endregion

    /// <summary>
    /// 当前选中礼品格子信息
    /// </summary>
    private PartnerGiftItem curSelectGiftItem;

    /// <summary>
    /// ID of the selected gift book; an empty string means no book is chosen, which OnClickLearnBtn
    /// checks before sending anything.
    /// </summary>
    private string curSelectBookItem = string.Empty;

    /// <summary>
    /// Book views keyed by item strID, so each book ID has at most one view; filled by
    /// RefreshBookItems and returned to the pool by ClearBookItems.
    /// </summary>
    private Dictionary<string, NormalItem> dicBookItems;

    /// <summary>
    /// Recounted by RefreshGiftItems from records whose giftState is 1; RefreshCostItem uses it to
    /// index the price table and OnClickLockBtn compares it with the configured maximum.
    /// </summary>
    private int lockCount = 0;//自己宝宝上锁个数
    /// <summary>
    /// Gold price of the next lock, set by RefreshCostItem and inserted into the lock confirmation
    /// text; it keeps its previous value while the maximum lock count is reached.
    /// </summary>
    private int curCostMoney = 0;

    #endregion

    #region FrameWork

    protected override void OnInit()
    {
        base.OnInit();

        dicBookItems = new Dictionary<string, NormalItem>();
        leftGO = gameObject.FindChild("Root/BG/Left");
        giftItemParent = leftGO.FindChild<Transform>("GiftItems");
        textConsume = leftGO.FindChild<Text>("Consume");
        textLockedCount = leftGO.FindChild<Text>("Tip");
        btnLock = leftGO.FindChild<Button>("BtnLock");
        textLock = leftGO.FindChild<Text>("BtnLock/Text");
        rightGO = gameObject.FindChild("Root/BG/Right");
        bookItemParent = rightGO.FindChild<Transform>("Scroll View/Viewport/Content");
        bookSelectGo = rightGO.FindChild<Transform>("BookSelect");
        btnLearn = rightGO.FindChild<Button>("BtnLearn");
        bookPos = gameObject.FindChild<Transform>("GiftBookLocation");
        giftPos = gameObject.FindChild<Transform>("GiftLoction");
        emptyTipGo = gameObject.FindChild("Scroll View/EmptyTip");

        // The background and the close button hide the sub-panel and clear the slot selection.
        // Root is bound to OnHide(false), which does nothing, so clicks on the content stop there
        // instead of reaching the background button.
        BindButton(gameObject.GetComponent<Button>(), () => OnHide(true), UIBase.ButtonAniType.none, true);

        BindButton(gameObject.FindChild<Button>("CloseBtn"), () => OnHide(true), UIBase.ButtonAniType.none, true);
        BindButton(btnLock, OnClickLockBtn, UIBase.ButtonAniType.none);
        BindButton(gameObject.FindChild<Button>("Root"), () => OnHide(false), UIBase.ButtonAniType.none, true);
        BindButton(gameObject.FindChild<Button>("BtnHelp"),()=>{
            PartnerPanel panel = partnerPublicData.PartnerPanel;
            if (panel != null)
            {
                panel.SetHelpText("PartnerHelpString4");
            }    
        },UIBase.ButtonAniType.shake);

    }

    protected override void OnOpen(params object[] args) 
    {
        base.OnOpen(args);
        // Callbacks are registered before the first refresh, so data changes that arrive while the
        // panel is open are reflected.
        FristOpen();
        bookSelectGo.gameObject.SetActive(false);
    }

    protected override void OnClose()
    {
        // Unregistering first keeps data callbacks from refreshing the panel while its slots and
        // books are being torn down.
        UnRegistCallBack();
        
        ResetSelectGo();
        if (giftItemParent != null)
        {
            int count = giftItemParent.childCount;
            // Closes each PartnerGiftItem under the slot parent, last child first.
            for (int i = count - 1; i >= 0; i--)
            {
                giftItemParent.GetChild(i).GetComponent<PartnerGiftItem>().Close();
            }
        }
        curSelectGiftItem = null;
        ClearBookItems();
        dicBookItems = null;
        curSelectBookItem = string.Empty;
        lockCount = 0;
    }

	#endregion

	#region Fun

    private void FristOpen()
    {
        RegistCallBack();
        RefreshBookItems();
        RefreshUI();
        RefreshCostItem();
    }

    /// <summary>
    /// Only a true argument acts: it deselects and forgets the current slot, then hides the panel.
    /// False is a no-op.
    /// </summary>
    private void OnHide(bool bHide)
    {
        if (bHide)
        {
            if (curSelectGiftItem != null)
            {
                curSelectGiftItem.SetSeletcted(false);
                curSelectGiftItem = null;
            }
            Hide();
        }
    }

    /// <summary>
    /// Clears only the book selection and hides its marker; the gift slot selection is left
    /// unchanged.
    /// </summary>
    private void HideGiftTips()
    {
        curSelectBookItem = string.Empty;
        bookSelectGo.gameObject.SetActive(false);
    }

    private void ClearBookItems()
    {
        if (dicBookItems != null && dicBookItems.Count > 0)
        {
            // Returns each book view to the NormalItem pool through UIManager, then empties the
            // dictionary so RefreshBookItems can rebuild it.
            var ator = dicBookItems.GetEnumerator();
            while (ator.MoveNext())
            {
                var item = ator.Current;
                UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, item.Value.gameObject);
            }
            dicBookItems.Clear();
        }
    }

    #endregion     

    #region UI  

    /// <summary>
    /// Only the gift slots are refreshed here; the book list and the lock cost have their own
    /// refresh methods.
    /// </summary>
    private void RefreshUI()
    {
        RefreshGiftItems();
    }

    /// <summary>
    /// 刷新天赋格子
    /// </summary>
    private void RefreshGiftItems()
    {
        // Without a partner or partner data this returns before lockCount or any slot is touched.
        PartnerRecordItem serverData = partnerPublicData.CurSelectPartnerData;
        if (serverData == null || serverData.GetPartnerVo() == null)
            return;
        lockCount = 0;
        List<PartnerGiftRecordItem> canOpenGiftRecordItems = new List<PartnerGiftRecordItem>();//可开启天赋格子
        if (serverData.GetPartnerVo() != null)
        {
            //计算可开启天赋格子
            var ator = serverData.GetPartnerVo().dicGiftRecord.GetEnumerator();
            // One pass counts locked gifts over all records and collects the records with
            // slotState 1, in dictionary enumeration order; that order decides which slot shows
            // which gift.
            while (ator.MoveNext())
            {
                var item = ator.Current;
                if (item.Value.slotState == 1)
                    canOpenGiftRecordItems.Add(item.Value);//添加所有已开启的天赋裕兴
                if (item.Value.giftState == 1)
                    lockCount++;
            }
        }

        PartnerGiftItem giftItem = null;
        // Always lays out eight slots. New slots are popped from the pool until the parent holds
        // eight children, after which children are reused by index. For example, from zero
        // children all eight are created on the first refresh and reused on every later one.
        for (int i = 0; i < 8; i++)
        {
            if (giftItemParent.childCount != 8)
            {
                giftItem = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_PartnerGiftItem).GetComponent<PartnerGiftItem>();
                giftItem.transform.AttachTo(giftItemParent);
                giftItem.Init(partnerPublicData);
            }
            else
            {
                giftItem = giftItemParent.GetChild(i).GetComponent<PartnerGiftItem>();
            }
            // The first canOpenGiftRecordItems.Count slots get a gift ID and the click callback,
            // and the rest open empty. slotActive is always true here, because the list holds only
            // records with slotState 1.
            if (i < canOpenGiftRecordItems.Count)
            {
                PartnerGiftItem.OpenParmas param = new PartnerGiftItem.OpenParmas();
                param.bBaptize = true;
                param.callback = OnClickGiftItem;
                param.slotActive = canOpenGiftRecordItems[i].slotState == 1 ? true : false;
                param.giftID = canOpenGiftRecordItems[i].id;
                giftItem.Open(param);
            }
            else
            {
                giftItem.Open();
            }
        }
    }
    
    /// <summary>
    /// Moves the selection marker back under the right column and hides it, so it is not recycled
    /// together with a book view it was attached to.
    /// </summary>
    private void ResetSelectGo()
    {
        bookSelectGo.AttachTo(rightGO.transform);
        bookSelectGo.gameObject.SetActive(false);
    }

    private void RefreshBookItems()
    {
        // ResetSelectGo has to run before ClearBookItems, which returns the book views to the
        // pool.
        ResetSelectGo();
        ClearBookItems();
        // Reads the pack items of kind 884; OnPackDataChange triggers this rebuild for items whose
        // strID starts with "Item884".
        DictionaryEx<string, PackDataViewBaseItem> giftBookItems = Instance.Get<PackageDataView>().GetSubCertainKindOfItems(884);
        var ator = giftBookItems.GetEnumerator();
        while (ator.MoveNext())
        {
            var item = ator.Current;
            // Several stacks of the same book produce one view, which shows the StackNumber of the
            // first stack met.
            if (!dicBookItems.ContainsKey(item.Value.itemInfo.strID))
            {
                NormalItem prefab = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
                prefab.transform.AttachTo(bookItemParent);
                NormalItem.NormalItemParam param = new NormalItem.NormalItemParam();
                param.itemInfo = item.Value.itemInfo;
                param.num = item.Value.StackNumber;
                // item is declared inside the loop body, so each click callback keeps its own book
                // ID.
                param.btnAction = () =>
                {
                    OnClickBookItem(item.Value.itemInfo.strID);
                };
                prefab.Open(param);
                dicBookItems.Add(item.Value.itemInfo.strID, prefab);
            }
        }
        // With no books, the learn button turns into a get button that opens the configured book's
        // item tip, and the empty tip is shown. Otherwise the button learns.
        if (dicBookItems.Count == 0)
        {
            BindButton(btnLearn, OnClickGetWayBtn, UIBase.ButtonAniType.none);
            BindText(btnLearn.gameObject.FindChild<Text>("Text"), TextManager.GetUIString("MountPanel_Get"));
            emptyTipGo.SetActive(true);
        }
        else
        {
            BindButton(btnLearn, OnClickLearnBtn, UIBase.ButtonAniType.none);
            BindText(btnLearn.gameObject.FindChild<Text>("Text"), TextManager.GetUIString("PartnerGiftLearn"));
            emptyTipGo.SetActive(false);
        }
    }

    /// <summary>
    /// 刷新锁 的消耗
    /// </summary>
    private void RefreshCostItem()
    {
        PartnerRecordItem serverData = partnerPublicData.CurSelectPartnerData;
        PartnerGiftMainTpl mainTpl = TemplateManager.GetTemplateData<PartnerGiftMainData>().GetTpl(serverData.id);
        // Index into the price table, clamped to its last entry. With 2 locks held, the price of the
        // third lock is lockCapitalsArr[2].
        int showLen = lockCount >= mainTpl.lockCapitalsArr.Length ? mainTpl.lockCapitalsArr.Length - 1 : lockCount;
        // At exactly the maximum lock count the price is hidden. The counter below reads, for
        // example, "1/3" with one lock and a configured maximum of 3.
        int maxLockCount = GameConfigManager.GetIntVal("PartnerGiftMaxLockCount");
        if (lockCount == maxLockCount)
        {
            textConsume.gameObject.SetActive(false);
        }
        else
        {
            textConsume.gameObject.SetActive(true);
            BindText(textConsume, mainTpl.lockCapitalsArr[showLen]);
            // The price shown and the price charged come from the same table string; int.Parse
            // throws if that string is not an integer.
            curCostMoney = int.Parse(mainTpl.lockCapitalsArr[showLen]);
        }
        BindText(textLockedCount, string.Format("{0}/{1}", lockCount, GameConfigManager.GetStrVal("PartnerGiftMaxLockCount")));
    }

    #endregion

    #region UIEvent

    /// <summary>
    /// 点击某一个天赋
    /// </summary>
    /// <param name="item"></param>
    private void OnClickGiftItem(PartnerGiftItem item)
    {
        if (item == null)
            return;
        // Clicking another slot deselects the previous one. Clicking the same slot again just
        // reruns the tips and the label update below.
        if (curSelectGiftItem != item)
        {
            if (curSelectGiftItem != null)
                curSelectGiftItem.SetSeletcted(false);
            curSelectGiftItem = item;
        }
        HideGiftTips();
        partnerPublicData.PartnerPanel.ShowGiftTips(giftPos, curSelectGiftItem.giftID, false);
        PartnerGiftRecordItem giftRecordItem = Instance.Get<PartnerDataView>().GetPartnerGiftByID(partnerPublicData.CurSelectPartnerData.id, curSelectGiftItem.giftID);
        // The lock button label follows the gift's giftState: 0 shows the lock text, any other
        // value shows the cancel text.
        BindText(textLock, giftRecordItem.giftState == 0 ? TextManager.GetUIString("PetPanel_BtnLock") : TextManager.GetUIString("PetPanel_BtnLockCancel"));
    }

    /// <summary>
    /// 点击某一个天赋书
    /// </summary>
    private void OnClickBookItem(string id)
    {
        // The marker is parented to the book view so it shows on it. The slot is only deselected
        // visually, so curSelectGiftItem is kept and the lock button still targets it. An unknown
        // id still shows tips for the previous curSelectBookItem.
        if (dicBookItems.ContainsKey(id))
        {
            bookSelectGo.AttachTo(dicBookItems[id].transform);
            bookSelectGo.gameObject.SetActive(true);//禁用或启用 一个游戏对象
            curSelectBookItem = id;//赋值 bookID  
            if (curSelectGiftItem != null)
            {
                curSelectGiftItem.SetSeletcted(false);
            }
        }
        partnerPublicData.PartnerPanel.ShowGiftTips(bookPos, curSelectBookItem, true);
    }

    /// <summary>
    /// 点击镶嵌/取消按钮
    /// </summary>
    private void OnClickLockBtn()
    {
        PartnerRecordItem serverRecordData = partnerPublicData.CurSelectPartnerData;
        if (serverRecordData == null || serverRecordData.GetPartnerVo() == null)
            return;
        if (curSelectGiftItem == null)
        {
            SystemText.ShowNoneSystemText(TextManager.GetUIString("PartnerLockGiftTipNull"));
            return;
        }
        PartnerGiftRecordItem giftRecordItem = Instance.Get<PartnerDataView>().GetPartnerGiftByID(partnerPublicData.CurSelectPartnerData.id, curSelectGiftItem.giftID);
        int state = giftRecordItem.giftState == 1 ? 0 : 1; //由于 在服务端为模拟所以取反改变上锁状态 1为锁定 0为非锁定 //这里为了兼容处理 
        // Only locking is limited by the maximum count and costs gold; unlocking skips both
        // checks.
        if (state == 1 && lockCount >= GameConfigManager.GetIntVal("PartnerGiftMaxLockCount"))
        {
            SystemText.ShowNoneSystemText(TextManager.GetUIString("PartnerLockGiftTipCountMax"));
            return;
        }
        if (state == 1)
        {
            // The confirmation opens directly when HaveEnoughMoney returns true; the same call is
            // also passed to HaveEnoughMoney as its callback.
            if (ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_Gold, curCostMoney, true, () => { OnClickSureLockBtn(serverRecordData.id, curSelectGiftItem.giftID, state); }))
            {
                OnClickSureLockBtn(serverRecordData.id, curSelectGiftItem.giftID, state);
            }
        }
        else
        {
            OnClickSureLockBtn(serverRecordData.id, curSelectGiftItem.giftID, state);
        }
        // The book selection is cleared as soon as the button is handled, before the player
        // answers the message box.
        HideGiftTips();
    }

    /// <summary>
    /// Both branches show a CANCEL_OK box and send the engrave request only from its callback. The
    /// lock text includes curCostMoney, and the gift name is looked up as giftID plus "Name".
    /// </summary>
    private void OnClickSureLockBtn(string id, string giftID, int state)
    {
        if (state == 1)
        {
            SystemPrompt.ShowMsgBox(TextManager.GetUIString("PartnerLockGiftTip"),
                                                string.Format(TextManager.GetUIString("PartnerLearnGiftTipContenet"), curCostMoney, TextManager.GetNameString(giftID + "Name")),
                                                PromptType.Style.CANCEL_OK, (args_) =>
                                                {
                                                    MessageHandler.OnLogicRequestPartnerGiftEngrave(id, giftID, state);
                                                });
        }
        else
        {
            SystemPrompt.ShowMsgBox(TextManager.GetUIString("PartnerLearnGiftTip"),
                                                string.Format(TextManager.GetUIString("PartnerLearnGiftTipContenet1"), TextManager.GetNameString(giftID + "Name")),
                                                PromptType.Style.CANCEL_OK, (args_) =>
                                                {
                                                    MessageHandler.OnLogicRequestPartnerGiftEngrave(id, giftID, state);
                                                });
        }
    }

    private void OnClickGetWayBtn()
    {
         // Opens the item tip for the configured book item; this is the button action while the
         // pack holds no books.
         UIManager.CreatePanel<ItemTipPanel>(true,new object[] { UtilsProp.GetItemInfo(GameConfigManager.GetStrVal("PartnerGiftBookNoramlItem")), true});
    }

    private void OnClickLearnBtn()
    {
        PartnerRecordItem serverRecordData = partnerPublicData.CurSelectPartnerData;
        if (serverRecordData == null || serverRecordData.GetPartnerVo() == null)
            return;
        if (string.IsNullOrEmpty(curSelectBookItem))
        {
            SystemText.ShowNoneSystemText(TextManager.GetUIString("PartnerLearnGiftTipNull"));
            return;
        }
        // If the partner already has giftIDArr[0], learning is refused with a message. If it has
        // giftIDArr[1] instead, a warning naming both gifts must be confirmed first. Otherwise the
        // request is sent at once.
        string[] giftIDArr = TemplateManager.GetTemplateData<PartnerGiftData>().GetGiftsByBookID(curSelectBookItem);
        if (giftIDArr != null)
        {
            if (Instance.Get<PartnerDataView>().GetPartnerGiftByID(serverRecordData.id, giftIDArr[0]) != null)
            {
                SystemText.ShowNoneSystemText(TextManager.GetSysString("sysinfo_str_pet_022"));
            }
            else
            {
                if (Instance.Get<PartnerDataView>().GetPartnerGiftByID(serverRecordData.id, giftIDArr[1]) != null)
                {
                    SystemPrompt.ShowMsgBox(TextManager.GetUIString("PartnerLearnGiftTip"),
                                        string.Format(TextManager.GetUIString("PartnerGiftCapWarning"), TextManager.GetNameString(giftIDArr[0] + "Name"), TextManager.GetNameString(giftIDArr[1] + "Name")),
                                        PromptType.Style.CANCEL_OK, (args_) =>
                                        {
                                            // curSelectBookItem is read when the player confirms,
                                            // not when the box opens.
                                            MessageHandler.OnLogicRequestPartnerLearnGift(serverRecordData.id, curSelectBookItem);
                                            HideGiftTips();
                                        });
                }
                else
                {
                    MessageHandler.OnLogicRequestPartnerLearnGift(serverRecordData.id, curSelectBookItem);
                    HideGiftTips();
                }
            }
        }
    }

    #endregion

    #region DelegateCallBack

    /// <summary>
    /// Each registration here has a matching removal in UnRegistCallBack, and OnClose relies on
    /// that pairing to detach every handler.
    /// </summary>
    private void RegistCallBack()
    {
        partnerPublicData.RegistPartnerGiftRecordAdd(OnPartnerGiftsRecordAdd);
        partnerPublicData.RegistPartnerGiftRecordRemove(OnPartnerGiftsRemoveRemove);
        partnerPublicData.RegistPartnerGiftRecordChange(OnPartnerGiftsRecordChange);
        partnerPublicData.RegistChoosePartnerCallBack(OnChangePartner);
        ObjectManager.mRole.AddPackDataUpdataCallBack(OnPackDataChange);
    }

    private void UnRegistCallBack()
    {
        partnerPublicData.UnRegistPartnerGiftRecordAdd(OnPartnerGiftsRecordAdd);
        partnerPublicData.UnRegistPartnerGiftRecordRemove(OnPartnerGiftsRemoveRemove);
        partnerPublicData.UnRegistPartnerGiftRecordChange(OnPartnerGiftsRecordChange);
        partnerPublicData.RemoveChoosePartnerCallBack(OnChangePartner);
        ObjectManager.mRole.RemovePackDataUpdataCallBack(OnPackDataChange);
    }

    private void OnPackDataChange(UpdataType updataType, string obj_index, string name)
    {
        // obj_index is parsed to look up the pack slot. Only items whose strID starts with
        // "Item884" rebuild the book list; other pack changes are ignored.
        PackDataViewBaseItem item = Instance.Get<PackageDataView>().GetPackItemByIndex(UtilTools.IntParse(obj_index));
        if (item != null && item.itemInfo.strID.StartsWith("Item884"))
        {
            RefreshBookItems();
        }
    }

    /// <summary>
    /// Added or removed gift records rebuild only the slots and lockCount; the price text is
    /// refreshed elsewhere.
    /// </summary>
    private void OnPartnerGiftsRecordAdd(params object[] args)
    {
        RefreshUI();
    }

    private void OnPartnerGiftsRemoveRemove(params object[] args)
    {
        RefreshUI();
    }

    /// <summary>
    /// Runs a full partner refresh first. args[0] is then the partner ID and args[1] a boxed int
    /// record index. If the changed record holds the selected slot's gift, OnClickGiftItem reruns
    /// to update the tips and the lock label.
    /// </summary>
    private void OnPartnerGiftsRecordChange(params object[] args)
    {
         // 第一次初始化 hashtable中还没缓存pet数据需要这只一下
        OnChangePartner(new object[0]);
        string petID = args[0].ToString();
        int serverRecordIndex = (int)args[1];
        Dictionary<string, PartnerDataViewObjectItem> dicServerPetViewData = Instance.Get<PartnerDataView>().dicPartnerDataViewObject;
        if (dicServerPetViewData.ContainsKey(petID) && dicServerPetViewData[petID].dicGiftRecord.ContainsKey(serverRecordIndex))
        {
            string giftID = dicServerPetViewData[petID].dicGiftRecord[serverRecordIndex].id;
            if (curSelectGiftItem != null && giftID == curSelectGiftItem.giftID)
                OnClickGiftItem(curSelectGiftItem);
        }
    }

    /// <summary>
    /// RefreshUI must precede RefreshCostItem, which reads the lockCount that RefreshGiftItems
    /// recounts.
    /// </summary>
    private void OnChangePartner(params object[] args)
    {
        RefreshUI();
        RefreshBookItems();
        RefreshCostItem();
        HideGiftTips();
    }

	#endregion
}
