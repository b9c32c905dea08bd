/*
 * Drives the partner VIP visit red point, which is on when visits remain and the role holds a
 * month or forever card. Four role properties are bound to one handler that forces a refresh on
 * any change, and UnsetListeners unbinds the same four. OnRefreshPanel passes ShowRed to the
 * single callback stored by SetPanelAction.
 */
using RedPoint;
using System;
using Galletro.Client.Core;

public class PartnerVipVisitRedPointTipper : RPTTreeNode
{
    public Action<bool> minePanelAction;

    protected override void OnInit()
    {
        funcType = CRoleObject.FuncType.Partner;

        ShowRed = false;

        Instance.Get<RedPointTiperManager>().RegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.PartnerVipRedPointTipper, this);
    }

    protected override void SetListeners()
    {
        // All four property bindings share OnCardPickedFlag, which does not check which property
        // changed.
        BindPropManager.BindProp(ObjectManager.mRole, "CardPickedFlag", OnCardPickedFlag);
        BindPropManager.BindProp(ObjectManager.mRole, "ForeverCardState", OnCardPickedFlag);
        BindPropManager.BindProp(ObjectManager.mRole, "MonthCardEndDate", OnCardPickedFlag);
        BindPropManager.BindProp(ObjectManager.mRole, "CardVisitNum", OnCardPickedFlag);
    }

    protected override void UnsetListeners()
    {
        BindPropManager.UnBindProp(ObjectManager.mRole, "CardPickedFlag", OnCardPickedFlag);
        BindPropManager.UnBindProp(ObjectManager.mRole, "ForeverCardState", OnCardPickedFlag);
        BindPropManager.UnBindProp(ObjectManager.mRole, "MonthCardEndDate", OnCardPickedFlag);
        BindPropManager.UnBindProp(ObjectManager.mRole, "CardVisitNum", OnCardPickedFlag);
    }

    protected override void OnEvaluate()
    {
        int tempCardVisitNum = 0;
        ObjectManager.mRole.mDataObject.QueryPropInt("CardVisitNum", ref tempCardVisitNum);
        // Remaining visits are the configured maximum minus the used count; e.g. a maximum of 3
        // with 3 used gives 0, so the point is cleared and the card check is skipped.
        tempCardVisitNum = GameConfigManager.GetIntVal("PartnerVipVisitMaxTimes") - tempCardVisitNum;
        if (tempCardVisitNum <= 0)
        {
            Update(false);
            return;
        }

        // Either card type in any state other than NoBuy is enough, because the two checks are
        // OR-ed together.
        bool hasCards = false;

        var cardState = ObjectManager.mRole.GetCardState(MessageDefine.EmCardType.EM_CARD_MONTH);
        hasCards |= (cardState != PayShoppingPanel.CardState.NoBuy);

        cardState = ObjectManager.mRole.GetCardState(MessageDefine.EmCardType.EM_CARD_FORERVER);
        hasCards |= (cardState != PayShoppingPanel.CardState.NoBuy);

        Update(hasCards);
    }

    protected override void OnRefreshPanel()
    {
        if (minePanelAction != null)
        {
            minePanelAction(ShowRed);
        }
    }

    public void SetPanelAction(Action<bool> panelAction)
    {
        // Assignment replaces any earlier callback, so only one panel receives updates.
        minePanelAction = panelAction;
    }

    public void GetRedPointsState()
    {
        Action();
    }

    void OnCardPickedFlag(IGameSceneObject obj)
    {
        ForceRefresh();
    }
}
