/*
 * Drives the affection tab of a partner panel for the partner chosen in partnerPublicData. Opening
 * registers listeners, caches the role's copper and renders the tab. Closing reverses the
 * listeners and returns the pooled token item. Rendering picks one of two bottom sections from the
 * partner's state and friendship. The visit section shows the token, a visit cost coloured against
 * cached copper, and a card-gated VIP visit. The other section offers recruit or star-up. Partner,
 * record, copper, pack and role-property callbacks re-run the matching refresh, and public setters
 * let the parent panel toggle red points.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;
using Galletro.Client.Core;

/// <summary>
/// Reads the selected partner from partnerPublicData, inherited from PartnerPanelLogic, on every
/// refresh, so each view reflects whatever partner is current at call time.
/// </summary>
public class SubPartnerAffection : PartnerPanelLogic
{
    #region 参数

    /// <summary>
    /// "Bottom02" section, shown instead of starUpGo for state 1, or for state 2 once curFriendShip
    /// reaches nextFriendShip.
    /// </summary>
    private GameObject maxGo;

    /// <summary>
    /// "Bottom01" visit section, shown in every other state; many child lookups in OnInit are
    /// relative to it.
    /// </summary>
    private GameObject starUpGo;

    private Text textPartnerName;
    private Button btnChallenge;

    /// <summary>
    /// Shows "cur/next" friendship, hidden when nextFriendShip is 0.
    /// </summary>
    private Text textFriendlyPoint;
    private Transform tokenItemParent;
    /// <summary>
    /// Its parent object is shown or hidden as a group with the VIP cost line.
    /// </summary>
    private Text textVipVisitTimes;
    private Text textLeftConsume;

    private Slider sliderFriendPoint;

    private Text textRightConsume;
    private Button btnVisit;
    private Button btnVipVisit;
    private Text textVipVisit;

    private Button btnRecruit;

    private Text textTokenName;
    private Text textTokenNum;
    private Text textFigthTimes;
    private Text textMaxTip;
    private Button btnStarUp;
    private Text textFightLevelLimit;
    /// <summary>
    /// Replaces the VIP times line when there is no card or no VIP visits are left.
    /// </summary>
    private Text textVipTip;
    /// <summary>
    /// Holds the token requirement text, and has a child Button that opens the token's item tip.
    /// </summary>
    private Text textTimeString;

    /// <summary>
    /// Local copy of the role's copper, read in FirstOpenUI, kept current by OnUpdateCopper and
    /// reset on close; RefreshMoneyPart compares costs against it.
    /// </summary>
    private long copper;

    /// <summary>
    /// Pooled item view, created lazily by RefreshTokenNormalItem and recycled in OnClose.
    /// </summary>
    private NormalItem tokenItem;

    /// <summary>
    /// Number of tokens the next normal visit uses, set by RedpointSearch; it scales the shown cost
    /// and is sent with the visit request. It is not reset on close, and it keeps its previous
    /// value when RedpointSearch returns before assigning it.
    /// </summary>
    private int tempTimes;

    /// <summary>
    /// Red point children are looked up in InitRedPoint under each button's "RedPoint" child.
    /// </summary>
    private GameObject visitRedPoint;

    private GameObject vipVisitRedPoint;

    private GameObject starRedPoint;

    private GameObject activeRedPoint;
    #endregion

    #region Mono

    /// <summary>
    /// starUpGo and maxGo must be found before the lookups relative to them, and InitRedPoint runs
    /// last because it searches under the buttons found here.
    /// </summary>
    protected override void OnInit()
    {
        base.OnInit();
        sliderFriendPoint = gameObject.FindChild<Slider>("Top/Progress/Slider");
        maxGo = gameObject.FindChild("Bottom02");
        starUpGo = gameObject.FindChild("Bottom01");
        textFriendlyPoint = gameObject.FindChild<Text>("Top/Progress/Slider/Point");
        textPartnerName = gameObject.FindChild<Text>("Top/Title/Name");
        btnChallenge = gameObject.FindChild<Button>("Top/Title/ChallengeBtn");
        tokenItemParent = starUpGo.FindChild<Transform>("Left/Item/ItemPoint");
        textVipVisitTimes = starUpGo.FindChild<Text>("Right/Time/Value");
        textLeftConsume = starUpGo.FindChild<Text>("Left/NeedMoneyDesc01/Num");
        textRightConsume = starUpGo.FindChild<Text>("Right/Time/NeedMoneyDesc02/Num");
        btnVisit = starUpGo.FindChild<Button>("Left/SearchBtn01");
        btnVipVisit = starUpGo.FindChild<Button>("Right/SearchBtn02");
        textVipVisit = btnVipVisit.gameObject.FindChild<Text>("Text");
        btnRecruit = maxGo.FindChild<Button>("RecruitBtn");
        textTokenName = starUpGo.FindChild<Text>("Left/Item/Name");
        textTokenNum = starUpGo.FindChild<Text>("Left/Item/Num");
        textFigthTimes = btnChallenge.gameObject.FindChild<Text>("FightTime");
        textFightLevelLimit = gameObject.FindChild<Text>("Top/Title/FightValueLimit");
        textMaxTip = maxGo.FindChild<Text>("Description");
        btnStarUp = maxGo.FindChild<Button>("StarUpBtn");
        textVipTip = gameObject.FindChild<Text>("Bottom01/Right/NoTimeTips");
        textTimeString = gameObject.FindChild<Text>("Bottom01/Left/TimeString");
        BindButton(btnChallenge, OnClickChallengeBtn);
        BindButton(btnVisit, OnClickVisitBtn);
        BindButton(btnRecruit, OnClickRecruitBtn);
        BindButton(btnStarUp, OnClickStarUpBtn);
        BindButton(textTimeString.gameObject.FindChild<Button>("Button"), OnClickGetWay);
        // The bonus line is formatted once here from the PartnerVisitFriendValue config and is not
        // refreshed later.
        BindText(starUpGo.FindChild<Text>("add"), string.Format(TextManager.GetUIString("PetPanel_SearchDesc01"), GameConfigManager.GetStrVal("PartnerVisitFriendValue")));
        InitRedPoint();
    }


    /// <summary>
    /// Builds the tab first, then asks the parent panel to refresh its star, visit and VIP visit
    /// red points.
    /// </summary>
    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);
        FirstOpenUI();
        PartnerPanel partnerPanel = partnerPublicData.PartnerPanel;
        if (partnerPanel != null)
        {
            partnerPanel.RefreshStarRP();
            partnerPanel.RefreshVisitRP();
            partnerPanel.RefreshVipVisitRP();
        }
    }

    /// <summary>
    /// Undoes FirstOpenUI. tokenItem is nulled after recycling so the next open loads a fresh one
    /// instead of reusing a pooled object.
    /// </summary>
    protected override void OnClose()
    {
        base.OnClose();
        if (tokenItem != null)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, tokenItem.gameObject);
        }
        tokenItem = null;
        copper = 0L;
        UnRegistCallBack();
    }
    #endregion

    #region 基础

    /// <summary>
    /// Registration comes first so later changes are caught. copper is read before RefreshUI
    /// because the visit section's cost colouring uses it. RefreshMoneyPart runs again afterwards
    /// so the cost labels are set even when the max section is chosen.
    /// </summary>
    private void FirstOpenUI()
    {
        RegistCallBack();
        copper = ObjectManager.mRole.moneyData.MCopper;
        RefreshUI();
        RefreshMoneyPart();
    }

    /// <summary>
    /// Shows the coloured partner name when the partner has a template and hides the name label
    /// otherwise. It then sets up the challenge button, which RefreshMaxPart may hide again later
    /// in RefreshUI.
    /// </summary>
    private void RefreshBaseUI()
    {
        PartnerRecordItem curSelectPartnerData = partnerPublicData.CurSelectPartnerData;
        if (curSelectPartnerData == null)
        {
            return;
        }
        if (curSelectPartnerData.GetTpl() != null)
        {
            BindText(textPartnerName, ObjectManager.mRole.GetPartnerColorNameStr(curSelectPartnerData.id));
        }
        else
        {
            textPartnerName.gameObject.SetActive(value: false);
        }
        RefreshFightBtnPart();
    }

    /// <summary>
    /// Always shows the challenge button. The level-limit label appears only for state 0 and is
    /// filled with the template's ActLevel.
    /// </summary>
    private void RefreshFightBtnPart()
    {
        PartnerRecordItem curSelectPartnerData = partnerPublicData.CurSelectPartnerData;
        if (curSelectPartnerData == null)
        {
            return;
        }
        btnChallenge.gameObject.SetActive(value: true);
        textFightLevelLimit.gameObject.SetActive(curSelectPartnerData.state == 0);
        if (curSelectPartnerData.state == 0)
        {
            BindText(textFightLevelLimit, string.Format(TextManager.GetUIString("PartnerFightValueLimit"), curSelectPartnerData.GetTpl().ActLevel));
        }
    }

    /// <summary>
    /// Chooses the bottom section. State 1 shows the max section in recruit mode. State 2 with
    /// curFriendShip &gt;= nextFriendShip shows star-up mode; for example, state 2 with 100/100
    /// goes to star-up, while 80/100 falls through to the visit section. With nextFriendShip 0 and
    /// state 2, 0 &gt;= 0 also selects star-up mode.
    /// </summary>
    private void RefreshUI()
    {
        PartnerRecordItem curSelectPartnerData = partnerPublicData.CurSelectPartnerData;
        if (curSelectPartnerData == null)
        {
            return;
        }
        RefreshBaseUI();
        RefreshPointPart();
        if (curSelectPartnerData.state == 1)
        {
            starUpGo.SetActive(value: false);
            maxGo.SetActive(value: true);
            RefreshMaxPart();
        }
        else if (curSelectPartnerData.state == 2 && curSelectPartnerData.curFriendShip >= curSelectPartnerData.nextFriendShip)
        {
            starUpGo.SetActive(value: false);
            maxGo.SetActive(value: true);
            RefreshMaxPart(starUp: true);
        }
        else
        {
            starUpGo.SetActive(value: true);
            maxGo.SetActive(value: false);
            RefreshVisitPart();
        }
    }

    /// <summary>
    /// RedpointSearch runs before RefreshMoneyPart because it sets tempTimes, which scales the
    /// cost. The token view, name, owned count and VIP part are filled only when the partner has a
    /// template.
    /// </summary>
    private void RefreshVisitPart()
    {
        RedpointSearch();
        RefreshMoneyPart();
        PartnerRecordItem curSelectPartnerData = partnerPublicData.CurSelectPartnerData;
        if (curSelectPartnerData != null && curSelectPartnerData.GetTpl() != null)
        {
            RefreshTokenNormalItem(curSelectPartnerData.GetTpl().activeItemID);
            BindText(textTokenName, TextManager.GetNameString(curSelectPartnerData.GetTpl().activeItemID));
            int itemCountByItemId = ObjectManager.mRole.GetItemCountByItemId(curSelectPartnerData.GetTpl().activeItemID);
            BindText(textTokenNum, string.Format(TextManager.GetUIString("PartnerOwnTokenCount"), itemCountByItemId));
            RefreshVipVisit();
        }
    }

    /// <summary>
    /// A VIP visit needs either a month or a forever card in any state other than NoBuy. Remaining
    /// visits are PartnerVipVisitMaxTimes minus CardVisitNum; for example, a max of 3 with 1 used
    /// leaves 2, so the button is bound to OnClickAcerVisitBtn.
    /// </summary>
    private void RefreshVipVisit()
    {
        bool flag = false;
        PayShoppingPanel.CardState cardState = ObjectManager.mRole.GetCardState(MessageDefine.EmCardType.EM_CARD_MONTH);
        flag |= cardState != PayShoppingPanel.CardState.NoBuy;
        cardState = ObjectManager.mRole.GetCardState(MessageDefine.EmCardType.EM_CARD_FORERVER);
        flag |= cardState != PayShoppingPanel.CardState.NoBuy;
        if (flag)
        {
            int num = 0;
            ObjectManager.mRole.mDataObject.QueryPropInt("CardVisitNum", ref num);
            // At zero or below, the VIP button is hidden and the "no times" tip is shown.
            num = GameConfigManager.GetIntVal("PartnerVipVisitMaxTimes") - num;
            if (num > 0)
            {
                textVipTip.gameObject.SetActive(value: false);
                textVipVisitTimes.transform.parent.gameObject.SetActive(value: true);
                // The times line is filled with the fixed pair 1, 1, not with the remaining count.
                BindText(textVipVisitTimes, UtilTools.BuildConsumeString(1L, 1L));
                btnVipVisit.gameObject.SetActive(value: true);
                BindText(textVipVisit, TextManager.GetUIString("PetPanel_SearchDesc02"));
                BindButton(btnVipVisit, OnClickAcerVisitBtn);
            }
            else
            {
                textVipTip.gameObject.SetActive(value: true);
                textVipVisitTimes.transform.parent.gameObject.SetActive(value: false);
                btnVipVisit.gameObject.SetActive(value: false);
                BindText(textVipTip, TextManager.GetUIString("PetPanel_SearchDesc07"));
            }
        }
        else
        {
            // Without a card the button stays visible, but it is relabelled and rebound to open
            // the month card panel.
            textVipTip.gameObject.SetActive(value: true);
            textVipVisitTimes.transform.parent.gameObject.SetActive(value: false);
            btnVipVisit.gameObject.SetActive(value: true);
            BindText(textVipTip, TextManager.GetUIString("PetPanel_SearchDesc05"));
            BindText(textVipVisit, TextManager.GetUIString("PetPanel_SearchDesc06"));
            BindButton(btnVipVisit, OnClickRechargeBtn);
        }
    }

    /// <summary>
    /// In star-up mode, nextFriendShip 0 means no further star: both buttons are hidden and the max
    /// text is shown. Otherwise recruit is offered only when the role level reaches the template's
    /// ActLevel. Every branch ends by hiding the challenge button and level limit that
    /// RefreshFightBtnPart showed.
    /// </summary>
    private void RefreshMaxPart(bool starUp = false)
    {
        PartnerRecordItem curSelectPartnerData = partnerPublicData.CurSelectPartnerData;
        if (curSelectPartnerData != null)
        {
            if (starUp)
            {
                if (curSelectPartnerData.nextFriendShip != 0L)
                {
                    BindText(textMaxTip, TextManager.GetUIString("PetPanel_SearchDesc04"));
                    btnRecruit.gameObject.SetActive(value: false);
                    btnStarUp.gameObject.SetActive(value: true);
                }
                else
                {
                    BindText(textMaxTip, TextManager.GetUIString("PartnerStarMax"));
                    btnRecruit.gameObject.SetActive(value: false);
                    btnStarUp.gameObject.SetActive(value: false);

                }
            }
            else if (ObjectManager.mRole.mLevel >= curSelectPartnerData.GetTpl().ActLevel)
            {
                BindText(textMaxTip, TextManager.GetUIString("PetPanel_SearchDesc03"));
                btnRecruit.gameObject.SetActive(value: true);
                btnStarUp.gameObject.SetActive(value: false);
            }
            else
            {
                BindText(textMaxTip, string.Format(TextManager.GetUIString("PartnerLessAffectLevel"), curSelectPartnerData.GetTpl().ActLevel));
                btnRecruit.gameObject.SetActive(value: false);
                btnStarUp.gameObject.SetActive(value: false);
            }
            btnChallenge.gameObject.SetActive(value: false);
            textFightLevelLimit.gameObject.SetActive(value: false);
        }
    }

    /// <summary>
    /// Tweens the slider over 0.5 s to curFriendShip / nextFriendShip; for example, 30/120 moves it
    /// to 0.25. When nextFriendShip is 0, the division is skipped and the slider is filled to 1.
    /// </summary>
    private void RefreshPointPart()
    {
        PartnerRecordItem curSelectPartnerData = partnerPublicData.CurSelectPartnerData;
        if (curSelectPartnerData != null)
        {
            if (curSelectPartnerData.nextFriendShip != 0L)
            {
                textFriendlyPoint.gameObject.SetActive(value: true);
                BindText(textFriendlyPoint, curSelectPartnerData.curFriendShip + "/" + curSelectPartnerData.nextFriendShip);
                sliderFriendPoint.DOValue((float)curSelectPartnerData.curFriendShip / (float)curSelectPartnerData.nextFriendShip, 0.5f).OnComplete(delegate
                {
                    SetVisitBtnState(true);
                });
            }
            else
            {
                textFriendlyPoint.gameObject.SetActive(value: false);
                sliderFriendPoint.DOValue(1f, 0.5f);
            }
        }
    }

    /// <summary>
    /// Returns whether owned tokens cover GetNeedCount. When nextFriendShip is 0, the whole tab
    /// object is deactivated. With no tokens, the need-item text is shown and the visit button is
    /// hidden.
    /// </summary>
    private bool RedpointSearch()
    {
        PartnerRecordItem curSelectPartnerData = partnerPublicData.CurSelectPartnerData;
        if (curSelectPartnerData == null)
        {
            return false;
        }
        if (curSelectPartnerData.nextFriendShip == 0L)
        {
            gameObject.SetActive(value: false);
            return false;
        }
        gameObject.SetActive(value: true);
        int itemCountByItemId = ObjectManager.mRole.GetItemCountByItemId(curSelectPartnerData.GetTpl().activeItemID);
        if (itemCountByItemId == 0)
        {
            BindText(textTimeString, TextManager.GetUIString("PartnerNeedItem"));
            btnVisit.gameObject.SetActive(value: false);
            return false;
        }
        btnVisit.gameObject.SetActive(value: true);
        int needCount = curSelectPartnerData.GetNeedCount();
        // Only PET_STATE_LOCKING and PET_STATE_ACTIVATED set the requirement text; other states
        // leave the previous text in place.
        switch ((PartnerState)curSelectPartnerData.state)
        {
            case PartnerState.PET_STATE_LOCKING:
                BindText(textTimeString, string.Format(TextManager.GetUIString("PartnerNeedToken"), needCount));
                break;
            case PartnerState.PET_STATE_ACTIVATED:
                BindText(textTimeString, string.Format(TextManager.GetUIString("PartnerNeedStarUp"), needCount));
                break;
        }
        bool hasEnough = itemCountByItemId >= needCount;
        Text text = btnVisit.gameObject.FindChild<Text>("Text");
        // This is the smaller of need and owned: need 5 with 3 owned gives 3 and false, while 8
        // owned gives 5 and true.
        tempTimes = (hasEnough ? needCount : itemCountByItemId);
        BindText(text, string.Format(TextManager.GetUIString("PartnerSearch"), tempTimes));
        return hasEnough;
    }

    /// <summary>
    /// Cost is PartnerVisitConsume × tempTimes; for example, 1000 × 3 = 3000 shows red when copper
    /// is 2500. Both the normal and VIP cost labels get the same number and colour.
    /// </summary>
    private void RefreshMoneyPart()
    {
        PartnerRecordItem curSelectPartnerData = partnerPublicData.CurSelectPartnerData;
        if (curSelectPartnerData != null)
        {
            int intVal = GameConfigManager.GetIntVal("PartnerVisitConsume") * tempTimes;
            if (copper >= intVal)
            {
                BindText(textLeftConsume, LabelTool.GreenString(intVal.ToString()));
                BindText(textRightConsume, LabelTool.GreenString(intVal.ToString()));
                return;
            }
            BindText(textLeftConsume, LabelTool.RedString(intVal.ToString()));
            BindText(textRightConsume, LabelTool.RedString(intVal.ToString()));
        }
    }

    /// <summary>
    /// Loads the pooled view on first use, anchors it at its parent's centre and attaches it
    /// keeping world position. Later calls only reopen it with new parameters, marking it enough
    /// when at least one token is owned.
    /// </summary>
    private void RefreshTokenNormalItem(string itemID)
    {
        int itemCountByItemId = 0;
        if (tokenItem == null)
        {
            tokenItem = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
            tokenItem.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
            tokenItem.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
            tokenItem.transform.AttachTo(tokenItemParent, worldPositionStays: true);
        }
        ItemInfo itemInfo = UtilsProp.GetItemInfo(itemID);
        itemCountByItemId = ObjectManager.mRole.GetItemCountByItemId(itemID);
        NormalItem.NormalItemParam normalItemParam = new NormalItem.NormalItemParam
        {
            itemInfo = itemInfo,
            bEnough = itemCountByItemId >= 1,
            showLink = true
        };
        tokenItem.Open(normalItemParam);
    }

    private void SetVisitBtnState(bool b)
    {
    }
    #endregion

    #region 响应

    /// <summary>
    /// Remaining fights are MaxPartnerFightTime minus JoustNum; for example, 5 − 5 = 0 shows the
    /// no-times message instead of sending the joust request.
    /// </summary>
    private void OnClickChallengeBtn()
    {
        PartnerRecordItem curSelectPartnerData = partnerPublicData.CurSelectPartnerData;
        if (curSelectPartnerData == null)
        {
            return;
        }
        int joustNum = 0;
        ObjectManager.mRole.mDataObject.QueryPropInt("JoustNum", ref joustNum);
        if (GameConfigManager.GetIntVal("MaxPartnerFightTime") - joustNum <= 0)
        {
            SystemText.ShowNoneSystemText(TextManager.GetUIString("PartnerErrorNoFightTimeLess"));
        }
        else
        {
            MessageHandler.OnLogicRequestPartnerJoust(partnerPublicData.CurSelectPartnerData.id);
        }
    }

    /// <summary>
    /// Normal visit (type 1) for tempTimes tokens. It needs at least one token, and the copper
    /// check uses a single PartnerVisitConsume amount. The same request is also handed to
    /// HaveEnoughMoney as a callback, and it is sent directly when that call returns true.
    /// </summary>
    private void OnClickVisitBtn()
    {
        PartnerRecordItem curSelectPartnerData = partnerPublicData.CurSelectPartnerData;
        if (curSelectPartnerData != null && ObjectManager.mRole.HaveEnoughItem(curSelectPartnerData.GetTpl().activeItemID, 1) && ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_COPPER, GameConfigManager.GetIntVal("PartnerVisitConsume"), jumpTo: true, delegate
        {
            SetVisitBtnState(!MessageHandler.OnLogicRequestPartnerVisit(1, partnerPublicData.CurSelectPartnerData.id, tempTimes));
        }))
        {
            SetVisitBtnState(!MessageHandler.OnLogicRequestPartnerVisit(1, partnerPublicData.CurSelectPartnerData.id, tempTimes));
        }
    }

    /// <summary>
    /// VIP visit (type 2) with a count of 1. It checks no token, only copper against
    /// PartnerVisitVipConsume, and follows the same callback pattern as the normal visit.
    /// </summary>
    private void OnClickAcerVisitBtn()
    {
        PartnerRecordItem curSelectPartnerData = partnerPublicData.CurSelectPartnerData;
        if (curSelectPartnerData != null && ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_COPPER, GameConfigManager.GetIntVal("PartnerVisitVipConsume"), jumpTo: true, delegate
        {
            SetVisitBtnState(!MessageHandler.OnLogicRequestPartnerVisit(2, partnerPublicData.CurSelectPartnerData.id, 1));
        }))
        {
            SetVisitBtnState(!MessageHandler.OnLogicRequestPartnerVisit(2, partnerPublicData.CurSelectPartnerData.id, 1));
        }
    }

    private void OnClickRechargeBtn()
    {
        UIManager.CreatePanel<MonthCardPanel>();
    }
    /// <summary>
    /// Re-checks the level at click time; below ActLevel it shows the level message instead of
    /// sending the activation request.
    /// </summary>
    private void OnClickRecruitBtn()
    {
        PartnerRecordItem curSelectPartnerData = partnerPublicData.CurSelectPartnerData;
        if (curSelectPartnerData != null)
        {
            if (ObjectManager.mRole.mLevel >= curSelectPartnerData.GetTpl().ActLevel)
            {
                MessageHandler.OnLogicRequestActivePartner(partnerPublicData.CurSelectPartnerData.id);
            }
            else
            {
                SystemText.ShowNoneSystemText(string.Format(TextManager.GetUIString("PartnerLessAffectLevel"), curSelectPartnerData.GetTpl().ActLevel));
            }
        }
    }

    private void OnClickStarUpBtn()
    {
        PartnerRecordItem curSelectPartnerData = partnerPublicData.CurSelectPartnerData;
        if (curSelectPartnerData != null)
        {
            MessageHandler.OnLogicRequestPartnerStarUp(partnerPublicData.CurSelectPartnerData.id);
        }
    }

    /// <summary>
    /// Opens the item tip for the selected partner's token; this is reached from the button under
    /// the requirement text.
    /// </summary>
    private void OnClickGetWay()
    {
        PartnerRecordItem curSelectPartnerData = partnerPublicData.CurSelectPartnerData;
        UIManager.CreatePanel<ItemTipPanel>(true, UtilsProp.GetItemInfo(curSelectPartnerData.GetTpl().activeItemID), true);
    }
    #endregion

    #region 注册事件

    /// <summary>
    /// Each registration here has a matching removal in UnRegistCallBack with the same delegate. If
    /// partnerPublicData is null, nothing is registered, including the role listeners. The three
    /// card-related properties all feed RefreshVipVisit.
    /// </summary>
    private void RegistCallBack()
    {
        if (partnerPublicData == null)
        {
            return;
        }
        partnerPublicData.RegistChoosePartnerCallBack(OnChoosePartner);
        partnerPublicData.RegistPartnerVoChangeCallBack(OnRoleVoChange);
        partnerPublicData.RegistPartnerRecordChangeCallBack(OnPartnerRecord);

        if (ObjectManager.mRole != null)
        {
            ObjectManager.mRole.AddPackDataUpdataCallBack(OnPackDataUpdataCallBack);
            ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_COPPER, OnUpdateCopper, true);
            BindPropManager.BindProp(ObjectManager.mRole, "JoustNum", RefreshFightTime, false);
            ObjectManager.mRole.AddPackDataUpdataCallBack(OnPackDataChange);
            BindPropManager.BindProp(ObjectManager.mRole, "CardVisitNum", OnCardVisitTimeChange, true);
            BindPropManager.BindProp(ObjectManager.mRole, "ForeverCardState", OnCardVisitTimeChange, true);
            BindPropManager.BindProp(ObjectManager.mRole, "MonthCardEndDate", OnCardVisitTimeChange, true);
        }
    }

    /// <summary>
    /// Mirror of RegistCallBack, called from OnClose, so listeners do not outlive the open tab.
    /// </summary>
    private void UnRegistCallBack()
    {
        if (partnerPublicData == null)
        {
            return;
        }
        partnerPublicData.RemoveChoosePartnerCallBack(OnChoosePartner);
        partnerPublicData.RemovePartnerVoChangeCallBack(OnRoleVoChange);
        partnerPublicData.RemovePartnerRecordChangeCallBack(OnPartnerRecord);

        if (ObjectManager.mRole != null)
        {
            ObjectManager.mRole.RemovePackDataUpdataCallBack(OnPackDataUpdataCallBack);
            ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_COPPER, OnUpdateCopper);
            BindPropManager.UnBindProp(ObjectManager.mRole, "JoustNum", RefreshFightTime);
            ObjectManager.mRole.RemovePackDataUpdataCallBack(OnPackDataChange);
            BindPropManager.UnBindProp(ObjectManager.mRole, "CardVisitNum", OnCardVisitTimeChange);
            BindPropManager.UnBindProp(ObjectManager.mRole, "ForeverCardState", OnCardVisitTimeChange);
            BindPropManager.UnBindProp(ObjectManager.mRole, "MonthCardEndDate", OnCardVisitTimeChange);
        }
    }

    /// <summary>
    /// Shows remaining versus maximum fights; for example, a max of 5 with JoustNum 2 passes 3 and
    /// 5 to BuildConsumeString.
    /// </summary>
    private void RefreshFightTime(IGameSceneObject obj)
    {
        int joustNum = 0;
        ObjectManager.mRole.mDataObject.QueryPropInt("JoustNum", ref joustNum);
        BindText(textFigthTimes, UtilTools.BuildConsumeString(GameConfigManager.GetIntVal("MaxPartnerFightTime") - joustNum, GameConfigManager.GetIntVal("MaxPartnerFightTime")));
    }

    /// <summary>
    /// Card purchase, expiry or visit-count changes can flip the VIP part between its three
    /// layouts, so it is rebuilt.
    /// </summary>
    private void OnCardVisitTimeChange(IGameSceneObject obj)
    {
        RefreshVipVisit();
    }

    private void OnRoleVoChange(params object[] args)
    {
    }

    /// <summary>
    /// Refreshes only the star and visit red points, not the VIP one, before rebuilding the tab for
    /// the newly chosen partner.
    /// </summary>
    private void OnChoosePartner(params object[] args)
    {
        PartnerPanel partnerPanel = partnerPublicData.PartnerPanel;
        if (partnerPanel != null)
        {
            partnerPanel.RefreshStarRP();
            partnerPanel.RefreshVisitRP();
        }
        RefreshUI();
    }

    private void OnPartnerRecord(params object[] args)
    {
        RefreshUI();
    }
    private void OnPackDataUpdataCallBack(UpdataType updataType, string obj_index, string name)
    {
        switch (updataType)
        {
            default:
                break;

            case UpdataType.ADD:
            case UpdataType.REMOVE:
            case UpdataType.CHANAGE:
                break;
        }
    }

    /// <summary>
    /// Updates the cached copper so the cost colour follows spending or gains without a full
    /// refresh.
    /// </summary>
    private void OnUpdateCopper(long value)
    {
        copper = value;
        RefreshMoneyPart();
    }

    /// <summary>
    /// The pack index is parsed with 0 as the fallback. Only items whose id starts with "Item902"
    /// re-run the visit section refresh.
    /// </summary>
    private void OnPackDataChange(UpdataType updataType, string obj_index, string name)
    {
        PackDataViewBaseItem packItemByIndex = Instance.Get<PackageDataView>().GetPackItemByIndex(UtilTools.IntParse(obj_index, 0));
        if (packItemByIndex != null && packItemByIndex.itemInfo.strID.StartsWith("Item902"))
        {
            RefreshVisitPart();
        }
    }
    /// <summary>
    /// Each red point is the "RedPoint" child of its button, so the buttons must already be found.
    /// </summary>
    private void InitRedPoint()
    {
        visitRedPoint = btnVisit.gameObject.FindChild("RedPoint");
        starRedPoint = btnStarUp.gameObject.FindChild("RedPoint");
        activeRedPoint = btnRecruit.gameObject.FindChild("RedPoint");
        vipVisitRedPoint = btnVipVisit.gameObject.FindChild("RedPoint");
    }
    /// <summary>
    /// Does nothing if the child was not found.
    /// </summary>
    public void SetVisitRedPoint(bool show)
    {
        if (visitRedPoint != null)
        {
            visitRedPoint.SetActive(show);
        }
    }

    public void SetVipRedPoint(bool show)
    {
        if (vipVisitRedPoint != null)
        {
            vipVisitRedPoint.SetActive(show);
        }
    }

    /// <summary>
    /// Star-up and recruit red points are toggled together, and only when both were found.
    /// </summary>
    public void SetStarRedPoint(bool show)
    {
        if (starRedPoint != null && activeRedPoint != null)
        {
            starRedPoint.SetActive(show);
            activeRedPoint.SetActive(show);
        }
    }
    #endregion
}
