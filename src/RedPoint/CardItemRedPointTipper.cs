/*
 * Represents one card in the card list and shows red while the role's state for its card type is
 * NoGet. SetCardItemInfo picks the type from the item id, either MonthCard or ForeverCard. That
 * type decides which role property is bound, MonthCardEndDate or ForeverCardState, alongside
 * CardPickedFlag. A change to any bound property forces a refresh.
 */
using System.Collections.Generic;
using Galletro.Client.Core;

namespace RedPoint
{
    public class CardItemRedPointTipper : RPTTreeNode
    {
        private static Dictionary<string, int> ard;
        /// <summary>
        /// Defaults to the month card, so a node whose item id is never recognised treats itself as
        /// the month card.
        /// </summary>
        private MessageDefine.EmCardType cardType = MessageDefine.EmCardType.EM_CARD_MONTH;
        protected override void OnInit()
        {
            base.OnInit();
        }

        protected override void OnRelease()
        {
        }

        /// <summary>
        /// The binding depends on the current cardType, so SetCardItemInfo must run before this.
        /// UnsetListeners must also see the same type, or it will not remove the binding that was
        /// added here.
        /// </summary>
        protected override void SetListeners()
        {
            if (cardType == MessageDefine.EmCardType.EM_CARD_MONTH)
            {
                BindPropManager.BindProp(ObjectManager.mRole, "MonthCardEndDate", RefreshCardState, true);
            }
            else if (cardType == MessageDefine.EmCardType.EM_CARD_FORERVER)
            {
                BindPropManager.BindProp(ObjectManager.mRole, "ForeverCardState", RefreshCardState, true);
            }

            BindPropManager.BindProp(ObjectManager.mRole, "CardPickedFlag", RefreshCardState, true);
        }

        protected override void UnsetListeners()
        {
            if (cardType == MessageDefine.EmCardType.EM_CARD_MONTH)
            {
                BindPropManager.UnBindProp(ObjectManager.mRole, "MonthCardEndDate", RefreshCardState);
            }
            else if (cardType == MessageDefine.EmCardType.EM_CARD_FORERVER)
            {
                BindPropManager.UnBindProp(ObjectManager.mRole, "ForeverCardState", RefreshCardState);
            }

            BindPropManager.UnBindProp(ObjectManager.mRole, "CardPickedFlag", RefreshCardState);
        }

        protected override void OnEvaluate()
        {
            if (ObjectManager.mRole.GetCardState(cardType) == PayShoppingPanel.CardState.NoGet)
            {
                Update(true);
            }
            else
            {
                Update(false);
            }
        }

        protected override void OnEffectByChild(int childIndex)
        {
            ForceRefresh();
        }

        public void SetCardItemInfo(string itemId)
        {
            MessageDefine.EmCardType type = MessageDefine.EmCardType.EM_CARD_NONE;
            // Example: "ForeverCard" selects EM_CARD_FORERVER; any other unmatched id keeps
            // EM_CARD_NONE, and the method then returns without touching the state.
            switch (itemId)
            {
                case ("MonthCard"):
                    type = MessageDefine.EmCardType.EM_CARD_MONTH;
                    break;
                case ("ForeverCard"):
                    type = MessageDefine.EmCardType.EM_CARD_FORERVER;
                    break;
            }

            if (type != MessageDefine.EmCardType.EM_CARD_NONE)
            {
                // ShowRed is reset to false before ForceRefresh recomputes it for the newly chosen
                // type.
                ShowRed = false;
                cardType = type;
                ForceRefresh();
            }
        }

        void RefreshCardState(IGameSceneObject sceneObj)
        {
            ForceRefresh();
        }
    }
}
