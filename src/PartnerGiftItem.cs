/*
 * A single pooled gift slot that shows a gift's icon, lock state and slot lock for the partner
 * currently selected in partnerPublicData. OnOpen reads an OpenParmas from a single argument, or
 * otherwise falls back to an empty, inactive slot, and then RefreshUI draws it. OnClose resets the
 * same fields and pushes the object back to its pool. A click marks the slot selected and passes
 * it to the callback, but only when both a callback and a gift id are set.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PartnerGiftItem : PartnerPanelLogic
{
    public class OpenParmas
    {
        public string giftID = string.Empty;
        public bool slotActive = true;
        public Action<PartnerGiftItem> callback = null;
        public bool bBaptize = true;
    }
    GameObject selectedGo = null;//选中标志

    private Image Icon = null;//伙伴头像
    GameObject lockGo = null;
    UGUISprite imageFrame = null;
    GameObject slotLock = null;

    public string giftID = string.Empty;
    bool slotActive = false;
    bool bBaptize = false;
    Action<PartnerGiftItem> OnClickSelfCallBack = null;

    protected override void OnInit()
    {
        base.OnInit();
        Icon = FindChild<Image>(gameObject , "Icon");
        selectedGo = FindChild(gameObject, "Selected");
        lockGo = FindChild(gameObject, "Locked");
        imageFrame = FindChild<UGUISprite>(gameObject , "Frame");
        slotLock = FindChild(gameObject , "Lock");

        BindButton(this.gameObject.GetComponent<Button>(), OnClickSelf, ButtonAniType.shake, true, 0f, 118);
    }
    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);
        if(args.Length == 1)
        {
            OpenParmas param = args[0] as OpenParmas;
            giftID = param.giftID;
            slotActive = param.slotActive;
            OnClickSelfCallBack = param.callback;
            bBaptize = param.bBaptize;
        }
        else
        {
            giftID = string.Empty;
            slotActive = false;
            OnClickSelfCallBack = null;
            bBaptize = true;
        }
        RefreshUI();
    }

    protected override void OnClose()
    {
        base.OnClose();
        giftID = string.Empty;
        slotActive = false;
        OnClickSelfCallBack = null;
        bBaptize = true;
        PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_PartnerGiftItem, this.gameObject);
    }

    void RefreshUI()
    {
        // An empty gift hides everything except the slot lock, which shows when the slot is
        // inactive.
        if (string.IsNullOrEmpty(giftID))
        {
            SetSeletcted(false);
            Icon.gameObject.SetActive(false);
            lockGo.SetActive(false);
            imageFrame.gameObject.SetActive(false);
            slotLock.gameObject.SetActive(!slotActive);
            return;
        }
        string icon = string.Empty;

        lockGo.SetActive(false);
        PartnerGiftRecordItem giftInfo = Instance.Get<PartnerDataView>().GetPartnerGiftByID(partnerPublicData.CurSelectPartnerData.id, giftID);
        if (giftInfo != null)
        {
            // A giftState of 1 means locked; a missing gift record leaves the lock hidden.
            lockGo.SetActive(giftInfo.giftState == 1 ? true : false);
        }
        PartnerGiftTpl partnerGiftTpl = TemplateManager.GetTemplateData<PartnerGiftData>().GetTpl(giftID);
        if (partnerGiftTpl == null)
            return;
        icon = partnerGiftTpl.Icon;

        BindImage(Icon, ResourceDefine.IconItemPath + icon, null);

        Icon.gameObject.SetActive(true);
        //根据决策书物id来判断品阶
        ItemInfo itemInfo = UtilsProp.GetItemInfo(partnerGiftTpl.Book, 0);
        // Without item info for the gift's Book item, the frame sprite and the slot lock are left
        // as they were.
        if (itemInfo == null)
            return;

        // Colour levels outside 0–4 fall back to 0. For example, 3 gives "3" and 7 gives "0".
        icon = (itemInfo.iColorLevel < 0 || itemInfo.iColorLevel > 4 ? 0 : itemInfo.iColorLevel).ToString();

        imageFrame.spriteName = icon;
        imageFrame.gameObject.SetActive(false);
        // On bools, & is a logical AND, so the lock stays visible only when bBaptize is true and
        // the gift was locked above.
        lockGo.SetActive(bBaptize & lockGo.activeSelf);
        slotLock.gameObject.SetActive(!slotActive);
    }

    void OnClickSelf() {
        if(OnClickSelfCallBack != null && !string.IsNullOrEmpty(giftID)) {
            SetSeletcted(true);
            if(OnClickSelfCallBack != null) {
                OnClickSelfCallBack(this);
            }
        }
    }
    public void  SetSeletcted(bool b)
    {
        if (selectedGo != null)
        {
            selectedGo.SetActive(b);
        }
    }
}
