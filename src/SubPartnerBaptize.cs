/*
 * Drives the partner gift "baptize" panel. The left side shows the selected partner's current
 * gifts and fight value, and the right side shows a candidate gift set with an estimated fight
 * value. On open, callbacks are registered once, ReSetUI reads the cost item from the partner's
 * gift template, and the left slots are filled. Two open arguments (partner id, comma-separated
 * gift ids) or a call to RefreshRightPart fill the right side. Save, cancel and close send save
 * requests with argument 0 or 1, and OnClose returns pooled items and clears all per-open state.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using GameUtils;
using LW;
using DG.Tweening;
using jaldaren;

public class SubPartnerBaptize : PartnerPanelLogic
{
    private GameObject leftGO;
    private Text textLeftName;
    private Text textRightName;
    private Text textLeftFightValue;
    private Text textRightFigthValue;
    private Transform leftGiftItemsParent;
    private Transform rightGiftItemsParent;

    private GameObject rightGiftPart;
    private GameObject rightEmptyPart;
    private Transform giftCostItem;
    private Text textGiftCostItemName;
    private Text textGiftCostItemNum;
    private Text textBtnBaptize;
    private Button btnSave;
    /// <summary>
    /// Animation on the upper area, played by OnSaveGiftSuccess.
    /// </summary>
    private Animation ani;
    private UGUISprite imageLeftHead;
    private UGUISprite imageRightHead;
    private Transform transLeftPos;
    private Transform transRightPos;

    private GameObject eff;

    /// <summary>
    /// Pooled cost item view, created lazily in RefreshCostItem and recycled in OnClose.
    /// </summary>
    private NormalItem costNormalItem;
    public PartnerPanel partnerPanel;

    /// <summary>
    /// Currently selected left and right gift items, remembered so the previous one can be
    /// deselected on a new click or on close.
    /// </summary>
    private PartnerGiftItem leftGiftItem;
    private PartnerGiftItem rightGiftItem;

    /// <summary>
    /// Cost item id and required count, parsed by ReSetUI from the template's "id:count" string.
    /// </summary>
    private string costItem = string.Empty;
    private int costCount;

    /// <summary>
    /// Passed to RefeshRightGiftItems when the gift string is empty, so all eight right slots
    /// render as empty.
    /// </summary>
    private string[] emptyArr = new string[0];
    /// <summary>
    /// Candidate gift ids shown on the right; they also feed RefreshRightFightValue.
    /// </summary>
    private string[] giftsArr;
    /// <summary>
    /// Set when a baptize request is sent and cleared when RefreshRightPart receives a result.
    /// While it is set, RefreshRightFightValue ignores giftsArr.
    /// </summary>
    private bool bBaptizing = false;

    /// <summary>
    /// Caches the panel's widgets by hierarchy path and binds its buttons. The right side has two
    /// alternative children, the gift part and the empty part, and only one of them is shown at a
    /// time.
    /// </summary>
    protected override void OnInit()
    {
        base.OnInit();

        leftGO = gameObject.FindChild("Root/BG/Up/Left");
        textLeftName = leftGO.FindChild<Text>("TextName");
        leftGiftItemsParent = leftGO.FindChild<Transform>("GiftItems");
        textLeftFightValue = leftGO.FindChild<Text>("FightValue");
        imageLeftHead = leftGO.FindChild<UGUISprite>("Partner/RoleIconImageMask/RoleIconImage");

        rightGiftPart = gameObject.FindChild("Root/BG/Up/Right/GiftPart");
        rightEmptyPart = gameObject.FindChild("Root/BG/Up/Right/EmptyPart");
        textRightName = rightGiftPart.FindChild<Text>("TextName");
        rightGiftItemsParent = rightGiftPart.FindChild<Transform>("GiftItems");
        textRightFigthValue = rightGiftPart.FindChild<Text>("FightValue");
        imageRightHead = rightGiftPart.FindChild<UGUISprite>("Partner/RoleIconImageMask/RoleIconImage");

        //下部BTN
        textGiftCostItemName = gameObject.FindChild<Text>("Root/BG/Down/ItemName");
        giftCostItem = gameObject.FindChild<Transform>("Root/BG/Down/ImageItem");
        textGiftCostItemNum = gameObject.FindChild<Text>("Root/BG/Down/ItemNum");
        btnSave = gameObject.FindChild<Button>("Root/BG/Down/BtnSave");
        textBtnBaptize = gameObject.FindChild<Text>("Root/BG/Down/BtnBaptize/Text");
        ani = gameObject.FindChild<Animation>("Root/BG/Up");
        transLeftPos = gameObject.FindChild<Transform>("LeftLocation");
        transRightPos = gameObject.FindChild<Transform>("RightLocation");

        BindButton(btnSave, OnClickSaveBtn, UIBase.ButtonAniType.none, true, 1f);
        BindButton(gameObject.FindChild<Button>("Root/BG/Down/BtnBaptize"), OnClickBaptizeBtn, UIBase.ButtonAniType.none, true, 0.5f);
        // The close button and the panel's own Button pass true and go through the save check. The
        // Root button passes false, which returns at once, so clicks on Root are taken without
        // closing.
        BindButton(gameObject.FindChild<Button>("CloseBtn"), () => OnClickCloseBtn(true), UIBase.ButtonAniType.none, true, 0);
        BindButton(gameObject.GetComponent<Button>(), () => OnClickCloseBtn(true), UIBase.ButtonAniType.none, true, 0);
        BindButton(gameObject.FindChild<Button>("Root"), () => OnClickCloseBtn(false), UIBase.ButtonAniType.none, true, 0);
        // The partner panel is looked up when the button is clicked and null-checked there.
        BindButton(gameObject.FindChild<Button>("BtnHelp"), () => {
            PartnerPanel panel = partnerPublicData.PartnerPanel;
            if (panel != null)
                panel.SetHelpText("PartnerHelpString3");
        }, UIBase.ButtonAniType.shake, true, 0);

        eff = gameObject.FindChild("Root/BG/Up/EUI_Partner01");
        // The effect's draw order is set one above the partner panel's UIFlag. It stays hidden
        // until RefeshRightGiftItems restarts it.
        eff.FindChild<UIDepth>("EUI_Partner01").order = partnerPublicData.PartnerPanel.UIFlag + 1;
        eff.SetActive(false);
    }


    /// <summary>
    /// Two arguments are read as (partner id, gift string) and also fill the right side. Any other
    /// count only resets the view and draws the left side.
    /// </summary>
    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);

        // isOpened is cleared in OnClose, so callbacks are registered again on the next open and
        // not twice in one open cycle.
        if (!isOpened)
        {
            FristOpen();
        }

        if (args.Length == 2)
        {
            string partnerId = args[0].ToString();
            string giftsStr = args[1].ToString();
            // ReSetUI must come first. It parses costItem and costCount, which RefreshCostItem
            // uses, and it switches the right side to empty before RefreshRightPart switches it
            // back.
            ReSetUI();
            RefreshLeftPart();
            RefreshRightPart(partnerId, giftsStr);
        }
        else
        {
            ReSetUI();
            RefreshLeftPart();
        }
    }

    /// <summary>
    /// Returns pooled views and resets every per-open field, so the next OnOpen starts from
    /// defaults.
    /// </summary>
    protected override void OnClose()
    {
        base.OnClose();

        if (costNormalItem != null)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, costNormalItem.gameObject);
        }
        costNormalItem = null;

        if (leftGiftItemsParent != null)
        {
            int childCount = leftGiftItemsParent.childCount;
            // Walking from the last child down keeps the remaining indices valid even if closing
            // an item takes it off the parent.
            for (int i = childCount - 1; i >= 0; i--)
            {
                leftGiftItemsParent.GetChild(i).GetComponent<PartnerGiftItem>().Close();
            }
        }
        if (rightGiftItemsParent != null)
        {
            int childCount = rightGiftItemsParent.childCount;
            for (int i = childCount - 1; i >= 0; i--)
            {
                rightGiftItemsParent.GetChild(i).GetComponent<PartnerGiftItem>().Close();
            }
        }
        // Callbacks are removed on close and isOpened is cleared, so the next open registers them
        // again through FristOpen.
        UnRegistCallBack();
        isOpened = false;
        leftGiftItem = null;
        rightGiftItem = null;

        costItem = string.Empty;
        emptyArr = new string[0];
        giftsArr = null;
        bBaptizing = false;
        costCount = 0;
    }

    #region 初始化数据
    private void FristOpen()
    {
        RegistCallBack();
    }
    /// <summary>
    /// Clears the candidate set before hiding, so it does not carry into a later open.
    /// </summary>
    private void HidePanel()
    {
        giftsArr = null;
        Hide();
    }

    /// <summary>
    /// The right side goes back to empty before the record check, so it resets even with no
    /// selected partner.
    /// </summary>
    private void ReSetUI()
    {
        rightEmptyPart.SetActive(true);
        rightGiftPart.SetActive(false);

        PartnerRecordItem record = partnerPublicData.CurSelectPartnerData;
        if (record == null)
            return;

        PartnerGiftMainTpl mainTpl = TemplateManager.GetTemplateData<PartnerGiftMainData>().GetTpl(record.id);
        if (mainTpl == null)
        {
            LogSystem.Log("PartnerMainGiftData Data is Null:" + record.id);
            return;
        }

        // CostItem must split into exactly two parts. For example, "X:3" gives costItem "X" and
        // costCount 3. Any other shape logs and hides the whole partner panel.
        string[] costArr = mainTpl.CostItem.Split(':');
        if (costArr.Length != 2)
        {
            LogSystem.Log("GameConfig PartnerGiftBaptizeItem Error");
            partnerPublicData.PartnerPanel.HideSelf();
            return;
        }

        costItem = costArr[0];
        costCount = UtilTools.IntParse(costArr[1],0);
        RefreshBaseInfo();
        BindText(textBtnBaptize, TextManager.GetUIString("PartnerGiftBaptizeTitle"));
        // The save button stays hidden until RefreshRightPart shows a candidate set.
        btnSave.gameObject.SetActive(false);
    }


    /// <summary>
    /// Both sides show the same partner's name and head. The record is not null-checked here; its
    /// only caller, ReSetUI, checks it first.
    /// </summary>
    private void RefreshBaseInfo()
    {
        PartnerRecordItem record = partnerPublicData.CurSelectPartnerData;
        string name = TextManager.GetNameString(record.GetTpl().partnerName);
        BindText(textLeftName, name);
        BindText(textRightName, name);
        imageLeftHead.spriteName = record.id;
        imageRightHead.spriteName = record.id;
        RefreshCostItem();
        BindText(textGiftCostItemName, ObjectManager.mRole.GetColorName(UtilsProp.GetItemInfo(costItem)));

    }
    private void RefreshLeftPart()
    {
        RefreshLeftFightValue();
        RefreshLeftGiftItems();
    }

    private void RefreshLeftFightValue()
    {
        PartnerRecordItem record = partnerPublicData.CurSelectPartnerData;
        if (record == null)
            return;

        // The left value is the partner's current score as stored on its data object.
        float fightValue = record.GetPartnerVo().score;
        BindText(textLeftFightValue, fightValue.ToString());
    }

    /// <summary>
    /// Estimated score = current score − PartnerScore of the partner's present gifts + PartnerScore
    /// of the candidate ids. For example, 1000 − (30+20) + (40+25) = 1015. Ids without a template
    /// add nothing.
    /// </summary>
    private void RefreshRightFightValue()
    {
        PartnerRecordItem record = partnerPublicData.CurSelectPartnerData;
        if (record == null)
            return;
        PartnerGiftTpl giftTpl = null;
        int giftsFightValue = 0;
        int tempGiftFightValue = 0;
        List<PartnerGiftRecordItem> gifts = Instance.Get<PartnerDataView>().GetPartnerGiftsByID(record.id);
        for (int i = 0; i < gifts.Count; i++)
        {
            giftTpl = gifts[i].GetTpl();
            if (giftTpl == null)
                continue;
            giftsFightValue += giftTpl.PartnerScore;
        }

        if (giftsArr != null && bBaptizing == false)
        {
            for (int i = 0; i < giftsArr.Length; i++)
            {
                giftTpl = TemplateManager.GetTemplateData<PartnerGiftData>().GetTpl(giftsArr[i]);
                if (giftTpl == null)
                    continue;
                tempGiftFightValue += giftTpl.PartnerScore;
            }
        }

        float fightValue = record.GetPartnerVo().score - giftsFightValue + tempGiftFightValue;
        BindText(textRightFigthValue, fightValue.ToString());
    }

    /// <summary>
    /// Collects only gifts whose slotState is 1. They are laid out in the dictionary's enumeration
    /// order across eight slots.
    /// </summary>
    private void RefreshLeftGiftItems()
    {
        PartnerRecordItem record = partnerPublicData.CurSelectPartnerData;
        if (record == null || record.GetPartnerVo() == null)
            return;

        List<PartnerGiftRecordItem> giftArr = new List<PartnerGiftRecordItem>();
        if(record.GetPartnerVo()!=null)
        {
            foreach (KeyValuePair<int, PartnerGiftRecordItem> item in record.GetPartnerVo().dicGiftRecord)
            {
                if (item.Value.slotState == 1)
                    giftArr.Add(item.Value);
            }
        }

        for (int i = 0; i < 8; i++)
        {
            PartnerGiftItem script = null;
            // With no children, each pass pops a new pooled item until the eighth makes childCount
            // 8. Later calls reuse those eight by index.
            if (leftGiftItemsParent.childCount != 8)
            {
                script = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_PartnerGiftItem).GetComponent<PartnerGiftItem>();
                script.transform.AttachTo(leftGiftItemsParent);
                script.Init(partnerPublicData);
            }
            else
            {
                script = leftGiftItemsParent.GetChild(i).GetComponent<PartnerGiftItem>();
            }

            // Filled slots get the left click callback and bBaptize true. The remaining slots are
            // opened without parameters.
            if (i < giftArr.Count)
            {
                PartnerGiftItem.OpenParmas param = new PartnerGiftItem.OpenParmas
                {
                    bBaptize = true,
                    callback = OnClickLeftGiftItem,
                    slotActive = giftArr[i].slotState == 1,
                    giftID = giftArr[i].id
                };
                script.Open(param);
            }
            else
            {
                script.Open();
            }
        }
    }

    /// <summary>
    /// Shows owned versus required counts and the cost item view. The view is created once and
    /// attached under giftCostItem.
    /// </summary>
    private void RefreshCostItem()
    {
        ItemInfo costInfo = null;

        PartnerRecordItem record = partnerPublicData.CurSelectPartnerData;
        if (record == null)
            return;

        int costItemCount = ObjectManager.mRole.GetItemCountByItemId(costItem);
        string costCountStr = UtilTools.BuildConsumeString(costItemCount, costCount);
        BindText(textGiftCostItemNum, costCountStr);

        costInfo = UtilsProp.GetItemInfo(costItem);


        if (costNormalItem == null)
        {
            costNormalItem = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
            costNormalItem.transform.AttachTo(giftCostItem);
        }

        // When the item info is missing, the view exists but is not opened with data.
        if (costInfo == null)
            return;

        // bEnough compares owned to costCount. For example, owning 2 against a cost of 3 marks it
        // not enough.
        NormalItem.NormalItemParam param = new NormalItem.NormalItemParam
        {
            itemInfo = costInfo,
            showLink = true,
            bEnough = costItemCount >= costCount
        };
        costNormalItem.Open(param);
    }

    /// <summary>
    /// Results for any partner other than the selected one are ignored. Otherwise the right gift
    /// part and the save button are shown, and the baptize button switches to its continue label.
    /// </summary>
    public void RefreshRightPart(string partnerID, string gifts)
    {
        PartnerRecordItem record = partnerPublicData.CurSelectPartnerData;
        if (record == null)
            return;

        if (partnerID != record.id)
            return;

        bBaptizing = false;

        rightEmptyPart.SetActive(false);
        rightGiftPart.SetActive(true);
        btnSave.gameObject.SetActive(true);
        BindText(textBtnBaptize, TextManager.GetUIString("PartnerGiftBaptizeContinue"));
        RefreshCostItem();

        // For example, "a,b,c" fills the first three right slots with those ids and leaves five
        // empty. A null or empty string leaves all eight empty.
        if (!string.IsNullOrEmpty(gifts))
        {
            giftsArr = gifts.Split(',');
            RefeshRightGiftItems(giftsArr);
        }
        else
        {
            RefeshRightGiftItems(emptyArr);
        }

        RefreshRightFightValue();
    }

    private void RefeshRightGiftItems(string[] gifts)
    {
        PartnerRecordItem record = partnerPublicData.CurSelectPartnerData;
        if (record == null)
            return;

        // Turning the effect off and then on restarts it each time the right slots are redrawn.
        eff.SetActive(false);
        eff.SetActive(true);

        // The slot-state array must have exactly eight entries. Otherwise no right slot is drawn,
        // though the effect has already restarted.
        int[] state = Instance.Get<PartnerDataView>().GetPartnerSlotStateByID(record.id);
        if (state.Length != 8)
            return;

        for (int i = 0; i < 8; i++)
        {
            PartnerGiftItem script = null;
            if (rightGiftItemsParent.childCount != 8)
            {
                script = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_PartnerGiftItem).GetComponent<PartnerGiftItem>();
                script.transform.AttachTo(rightGiftItemsParent);
                script.Init(partnerPublicData);
            }
            else
            {
                script = rightGiftItemsParent.GetChild(i).GetComponent<PartnerGiftItem>();
            }

            PartnerGiftItem.OpenParmas param = new PartnerGiftItem.OpenParmas();
            param.bBaptize = false;
            // Slot activity comes from the partner's slot state, not from whether a gift fills it.
            // Slots past the gift count get no callback and an empty id.
            param.slotActive = state[i] == 1;
            if (i < gifts.Length)
            {
                param.callback = OnClickRightGiftItem;
                param.giftID = gifts[i];
            }
            else
            {
                param.callback = null;
                param.giftID = string.Empty;
            }
        

            script.Open(param);
        }


    }
    #endregion

    #region 事件
    /// <summary>
    /// Clicking a new item deselects the old one. Clicking the same item again only shows its tip
    /// again. The tip is anchored at the right-side location.
    /// </summary>
    private void OnClickLeftGiftItem(PartnerGiftItem item)
    {
        if (leftGiftItem != item)
        {
            if (leftGiftItem != null)
                leftGiftItem.SetSeletcted(false);

            leftGiftItem = item;
        }
      
        partnerPublicData.PartnerPanel.ShowGiftTips(transRightPos, leftGiftItem.giftID, false);
    }

    /// <summary>
    /// Mirrors the left handler, but the tip is anchored at the left-side location.
    /// </summary>
    private void OnClickRightGiftItem(PartnerGiftItem item)
    {
        if (rightGiftItem != item)
        {
            if (rightGiftItem != null)
                rightGiftItem.SetSeletcted(false);

            rightGiftItem = item;
        }

        partnerPublicData.PartnerPanel.ShowGiftTips(transLeftPos, rightGiftItem.giftID, false);
    }

    /// <summary>
    /// If CheckGiftLocked reports locked gifts for the partner, the player confirms first. OK sends
    /// save argument 0, and cancel goes through OnClickCancelBtn, which sends 1 and hides.
    /// Otherwise 0 is sent directly.
    /// </summary>
    private void OnClickSaveBtn()
    {
        if (Instance.Get<PartnerDataView>().CheckGiftLocked(partnerPublicData.CurSelectPartnerData.id) == true)
        {
            SystemPrompt.ShowMsgBox(TextManager.GetUIString("PartnerBaptizeGiftTip"), TextManager.GetUIString("PartnerBaptizeGiftTipContenet"), PromptType.Style.CANCEL_OK, delegate (PromptType args)
            {
                MessageHandler.OnLogicRequestPartnerLearnGiftSave(0);
            }, null, delegate (PromptType args)
            {
                OnClickCancelBtn();
            });
        }
        else
        {
            MessageHandler.OnLogicRequestPartnerLearnGiftSave(0);
        }

        //保存替换时刷新能否洗练的判断
        ObjectManager.mRole.giftBaptizeSaveed = false;
    }

    /// <summary>
    /// The role must hold the cost item (count argument 1) before the request is sent. bBaptizing
    /// then marks a request in flight.
    /// </summary>
    private void OnClickBaptizeBtn()
    {
        PartnerRecordItem record = partnerPublicData.CurSelectPartnerData;
        if (record == null || record.GetPartnerVo() == null)
            return;

        if (ObjectManager.mRole.HaveEnoughItem(costItem, 1, true))
        {
            bBaptizing = true;
            MessageHandler.OnLogicRequestPartnerGraspGift(record.id);
        }
    }

    /// <summary>
    /// A false argument does nothing. Otherwise both selections are cleared, and an unsaved result
    /// triggers a prompt. OK runs the save flow without hiding the panel, and cancel sends 1 and
    /// hides.
    /// </summary>
    private void OnClickCloseBtn(bool bHide)
    {
        if (!bHide)
        {
            return;
        }

        if (leftGiftItem != null)
        {
            leftGiftItem.SetSeletcted(false);
            leftGiftItem = null;
        }

        if (rightGiftItem != null)
        {
            rightGiftItem.SetSeletcted(false);
            rightGiftItem = null;
        }

        if (ObjectManager.mRole.giftBaptizeSaveed == false)
        {
            SystemPrompt.ShowMsgBox(TextManager.GetUIString("PartnerSaveGiftTip"), TextManager.GetUIString("PartnerSaveGiftContent"), PromptType.Style.CANCEL_OK, delegate (PromptType args)
            {
                OnClickSaveBtn();
            }, null, delegate (PromptType args)
            {
                OnClickCancelBtn();
            }, null, string.Empty, string.Empty, false);
        }
        else
        {
            HidePanel();
        }

    }

    /// <summary>
    /// Sends save argument 1 and then hides the panel.
    /// </summary>
    private void OnClickCancelBtn()
    {
        MessageHandler.OnLogicRequestPartnerLearnGiftSave(1);
        HidePanel();
    }


    #endregion

    #region 回调
    //数据回掉
    private void RegistCallBack()
    {
        // Both registrations are undone in UnRegistCallBack, which OnClose calls.
        ObjectManager.mRole.AddPackDataUpdataCallBack(OnPackDataChange);
        partnerPublicData.RegistPartnerVoChangeCallBack(OnPartnerViewChange);
    }

    private void UnRegistCallBack()
    {
        ObjectManager.mRole.RemovePackDataUpdataCallBack(OnPackDataChange);
        partnerPublicData.RemovePartnerVoChangeCallBack(OnPartnerViewChange);
    }

    /// <summary>
    /// The changed pack slot index is parsed from obj_index. The cost display is refreshed only
    /// when that slot holds the cost item.
    /// </summary>
    private void OnPackDataChange(UpdataType updataType, string obj_index, string name)
    {
        PackDataViewBaseItem basaeItem = Instance.Get<PackageDataView>().GetPackItemByIndex(UtilTools.IntParse(obj_index));
        if (basaeItem != null && basaeItem.itemInfo.strID == costItem)
        {
            RefreshCostItem();
        }
    }

    /// <summary>
    /// Only the "PetScore" key refreshes the left fight value. args must contain at least one
    /// element.
    /// </summary>
    private void OnPartnerViewChange(params object[] args)
    {
        string key = args[0].ToString();
        if (key == "PetScore")
        {
            RefreshLeftFightValue();
        }
    }

    #endregion

    #region 保存
    /// <summary>
    /// Plays the upper animation, then resets to the empty right side and redraws the left side
    /// with the saved gifts.
    /// </summary>
    public void OnSaveGiftSuccess()
    {
        if (ani != null)
            ani.Play();

        ReSetUI();
        RefreshLeftPart();
    }
    #endregion
}
