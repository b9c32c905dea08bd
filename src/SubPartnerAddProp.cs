/*
 * Shows a partner's property change as previous and current property texts and fight values, with
 * a gift section shown only for type 2. OnInit looks up the child objects and both text lists
 * once. OnOpen reads the type from its arguments and fills the gift part when needed. It then
 * registers partner data callbacks and calls RefreshUI, which fills the texts and starts a
 * two-second delay timer that hides the panel. Record-change callbacks reset the type to 0 and
 * refresh again, and closing removes the callbacks and destroys the timer.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SubPartnerAddProp : PartnerPanelLogic
{
    /// <summary>
    /// Key of the auto-hide delay timer; RefreshUI, HidePanel and OnClose all use it, so destroying
    /// by this key cancels the pending Hide.
    /// </summary>
    private const string SUBPARTNERADDPROPDEALY = "SubPartnerAddPropDealy";

    // 属性
    private GameObject propGo = null;

    // 属性加成界面
    private GameObject propAddGo = null;

    // 之前的属性列表
    private List<Text> lastPropertyList = null;

    // 现在的属性列表
    private List<Text> curPropertyList = null;

    // 之前的战力Text
    private Text textLastFightValue = null;

    // 现在的战力Text
    private Text textCurFightValue = null;

    // 赠礼部分
    GameObject giftGo = null;
    Image imageGift = null;
    Text textGiftDes = null;

    /// <summary>
    /// Cast to PartnerShowType in RefreshPropAdd; 0 hides the PropAdd block and 2 enables the gift
    /// section; reset to 0 on close and by the record callbacks.
    /// </summary>
    private int curType;

    #region Main
    protected override void OnInit()
    {
        base.OnInit();
        propGo = gameObject.FindChild("Prop");
        propAddGo = gameObject.FindChild("PropAdd");
        textLastFightValue = gameObject.FindChild<Text>("PropAdd/BaseProperty/Power/PowerText");
        textCurFightValue = gameObject.FindChild<Text>("PropAdd/BaseProperty/Power/PowerText/Arrow/PowerText");
        giftGo = gameObject.FindChild("PropAdd/Gifts");
        imageGift = giftGo.FindChild<Image>("Image");
        textGiftDes = giftGo.FindChild<Text>("GiftInfo");

        AddRoleListTextComponentToList();

        BindButton(gameObject.FindChild<Button>("ClosedBtn"), HidePanel, UIBase.ButtonAniType.shake, true, 0f, 118);
    }

    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);
        // Only one argument is checked, but a type-2 open also reads args[2], so it needs at least
        // three; args[0] must be a boxed int or the cast throws.
        if (args.Length < 1)
        {
            LogSystem.Log("SubPartnerAddProp OpenParam Error");
            return;
        }

        curType = (int)args[0];
        // Hidden on every open so a gift from an earlier type-2 open does not stay visible;
        // RefereshGiftPart turns it back on.
        giftGo.SetActive(false);
        if(curType == 2)
        {
            string giftID = args[2].ToString();
            if (!string.IsNullOrEmpty(giftID))
            {
                RefereshGiftPart(giftID);
            }
        }

        // Callbacks are registered while isOpened is false; OnClose removes them and clears it, so
        // a reopen after a close registers them again.
        if (!isOpened)
        {
            FristOpenUI();
        }

        RefreshUI();
    }

    protected override void OnClose()
    {
        base.OnClose();
        UnRegistCallBack();
        isOpened = false;
        curType = 0;
        // Cancels the pending delayed Hide so it cannot fire after the panel has closed.
        TimerManager.Destroy(SUBPARTNERADDPROPDEALY);
    }
    #endregion

    #region Open
    void FristOpenUI()
    {
        RegistCallBack();
    }

    void HidePanel()
    {
        // Destroyed before Hide so the delay timer does not call Hide a second time later.
        TimerManager.Destroy(SUBPARTNERADDPROPDEALY);
        Hide();
    }
    #endregion

    #region RefreshUI
    /// <summary>
    /// Texts are collected in sibling order, so index i of the last and current lists refer to the
    /// same property row; a child without a Text component adds null.
    /// </summary>
    private void AddRoleListTextComponentToList()
    {
        lastPropertyList = new List<Text>();
        Transform trans = gameObject.FindChild("PropAdd/Prop/LastProp").transform;
        for (int i = 0; i < trans.childCount; i++)
        {
            lastPropertyList.Add(trans.GetChild(i).GetComponent<Text>());
        }

        curPropertyList = new List<Text>();
        trans = gameObject.FindChild("PropAdd/Prop/CurProp").transform;
        for (int i = 0; i < trans.childCount; i++)
        {
            curPropertyList.Add(trans.GetChild(i).GetComponent<Text>());
        }
    }

    void RefreshUI()
    {
        propGo.SetActive(false);

        // With type 0 the comparison block is hidden, but the property texts and fight values are
        // still refreshed underneath.
        propAddGo.SetActive(curType != 0);
        RefreshPropAdd();
        RefreshFigthValue();

        // 2秒后自动关闭
        TimerManager.AddDelayTimer(SUBPARTNERADDPROPDEALY, 2, ((object[] args) =>
        {
            Hide();
        }));
    }

    void RefreshPropAdd()
    {
        PartnerRecordItem data = partnerPublicData.CurSelectPartnerData;
        PartnerShowType type = (PartnerShowType)curType;
        // The role object fills both lists, passed by ref, for the given show type from the
        // partner VO.
        ObjectManager.mRole.RefreshPropertyTextList(type, data.GetPartnerVo(), ref lastPropertyList, ref curPropertyList);
    }

    // 刷新赠礼
    void RefereshGiftPart(string giftID)
    {
        giftGo.SetActive(true);
        string icon = TemplateManager.GetTemplateData<PartnerGiftData>().GetTpl(giftID).Icon;
        BindImage(imageGift, ResourceDefine.IconItemPath + icon);
        // The description key is the gift ID plus "Desc", so gift ID "G1" looks up "G1Desc"; the
        // icon path is IconItemPath followed by the template's Icon.
        BindText(textGiftDes, TextManager.GetUIString(giftID + "Desc"));
    }

    void RefreshFigthValue()
    {
        PartnerRecordItem data = partnerPublicData.CurSelectPartnerData;
        if (data == null)
        {
            return;
        }
        if (data.GetPartnerVo() != null)
        {
            // lastScore goes to the base power text and score to the text under its Arrow child,
            // giving a before-and-after display.
            textLastFightValue.text = data.GetPartnerVo().lastScore.ToString();
            textCurFightValue.text = data.GetPartnerVo().score.ToString();
        }
    }
    #endregion

    #region callback
    // 视图打开后临时使用，界面关闭后就会remove
    void RegistCallBack()
    {
        if (partnerPublicData == null)
        {
            return;
        }
        partnerPublicData.RegistPartnerVoChangeCallBack(OnPartnerViewChange);
        partnerPublicData.RegistPartnerRecordChangeCallBack(OnPartnerRecord);
        partnerPublicData.RegistPartnerBondRecordChangeCallBack(OnPartnerBondRecord);
        partnerPublicData.RegistPartnerHelpRecordChangeCallBack(OnPartnerHelpRecord);
        partnerPublicData.RegistPartnerGiftRecordChange(OnPartnerGiftsRecordChange);
    }

    // 视图打开后临时使用，界面关闭后就会remove
    void UnRegistCallBack()
    {
        if (partnerPublicData == null)
        {
            return;
        }
        partnerPublicData.RemovePartnerVoChangeCallBack(OnPartnerViewChange);
        partnerPublicData.RemovePartnerRecordChangeCallBack(OnPartnerRecord);
        partnerPublicData.RemovePartnerBondRecordChangeCallBack(OnPartnerBondRecord);
        partnerPublicData.RemovePartnerHelpRecordChangeCallBack(OnPartnerHelpRecord);
        partnerPublicData.UnRegistPartnerGiftRecordChange(OnPartnerGiftsRecordChange);
    }

    /// <summary>
    /// Bond and help record changes do the same: type 0 hides the PropAdd block and RefreshUI
    /// starts the auto-hide timer again.
    /// </summary>
    private void OnPartnerRecord(params object[] args)
    {
        curType = 0;
        RefreshUI();
    }

    private void OnPartnerBondRecord(params object[] args)
    {
        curType = 0;
        RefreshUI();
    }

    private void OnPartnerHelpRecord(params object[] args)
    {
        curType = 0;
        RefreshUI();
    }

    private void OnPartnerGiftsRecordChange(params object[] args)
    {
    }

    private void OnPartnerViewChange(params object[] args)
    {
        // args[0] names the changed value; only "PetScore" refreshes the fight values, and it does
        // not restart the timer.
        string actName = args[0].ToString();
        if (actName == "PetScore")
        {
            RefreshFigthValue();
        }
    }
    #endregion
}
