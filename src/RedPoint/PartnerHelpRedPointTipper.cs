/*
 * Drives the partner help red point, gated in UpdateRedState. The help record data must report a
 * helpable system index, and the partner records must confirm that a partner can help for it;
 * otherwise the point is cleared without evaluation. OnEvaluate then shows red when any help
 * record has state 1 and a null or empty id. Help record inserts and updates, partner array record
 * changes, partner view additions and "Work" property changes all rerun UpdateRedState, and panel
 * callbacks are multicast.
 */
using RedPoint;
using System;

namespace RedPoint
{
    public class PartnerHelpRedPointTipper : RPTTreeNode
    {
        public Action<bool> minePanelAction;

        protected override void OnInit()
        {
            funcType = CRoleObject.FuncType.Partner;

            ShowRed = false;

            Instance.Get<RedPointTiperManager>().RegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.PartnerHelpRedPointTipper, this);
        }

        protected override void OnRelease()
        {
            Instance.Get<RedPointTiperManager>().UnRegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.PartnerHelpRedPointTipper);
        }

        protected override void SetListeners()
        {
            // With no role object, no callbacks are registered and no initial state is computed.
            if (ObjectManager.mRole != null)
            {
                ObjectManager.mRole.partnerHelpRecordData.RegistCallback(OnPartnerHelpRecordChange);
                ObjectManager.mRole.RegistOnPartnerViewAddCallBack(OnPartnerViewAdd);
                ObjectManager.mRole.RegistOnPartnerPropChangeCallBack(OnPartnerViewChanged);
                ObjectManager.mRole.partnerArrayRecordData.RegistCallback(OnPartnerArrayRecordChange);
				// This first check sets the state before any change event arrives.
				UpdateRedState ();
			}
           
        }

        protected override void UnsetListeners()
        {
            if (ObjectManager.mRole != null)
            {
                ObjectManager.mRole.partnerHelpRecordData.UnRegistCallback(OnPartnerHelpRecordChange);
                ObjectManager.mRole.UnRegistOnViewAddCallBack(OnPartnerViewAdd);
                ObjectManager.mRole.UnRegistOnPartnerPropChangeCallBack(OnPartnerViewChanged);
                ObjectManager.mRole.partnerArrayRecordData.UnRegistCallback(OnPartnerArrayRecordChange);
            }
        }

        protected override void OnEvaluate()
        {
            var listItem = ObjectManager.mRole.partnerHelpRecordData.GetPartnerDataRecordList();
            for (int j = 0; j < listItem.Count; j++)
            {
                // The first matching record sets red and returns; an empty list leaves red off.
                if (listItem[j].state == 1 && string.IsNullOrEmpty(listItem[j].id))
                {
                    Update(true);
                    return;
                }
            }
            Update(false);
        }

        protected override void OnRefreshPanel()
        {
            if (minePanelAction != null)
            {
                minePanelAction(ShowRed);
            }
        }

        void OnPartnerHelpRecordChange(RecordMode mode, int key, PartnerHelpRecordItem item)
        {
            // Delete and any other modes do not trigger a recheck.
            if (mode == RecordMode.INSERT || mode == RecordMode.UPDATE)
            {
				UpdateRedState ();
            }
        }

        void OnPartnerArrayRecordChange(RecordMode mode, string key, PartnerBaseRecordItem item)
        {
			UpdateRedState ();
        }

        void OnPartnerViewAdd(params object[] args)
        {
			UpdateRedState ();
        }

        void OnPartnerViewChanged(params object[] args)
        {
            // args[0] carries the changed property name, and only "Work" is acted on.
            string key = args[0].ToString();
            if (key == "Work")
            {
				UpdateRedState ();
            }
        }

		void UpdateRedState()
		{
			int sysIndex = 0;
			// sysIndex is filled through ref and is used only when GetPartnerCanHelp returns true.
			if (ObjectManager.mRole.partnerHelpRecordData.GetPartnerCanHelp(ref sysIndex))
			{
				if(ObjectManager.mRole.partnerRecordDate.GetCanHelpPartner(sysIndex))
					OnEvaluate();
				else
					Update(false);
			}else
				Update(false);
		}

        public void SetPanelAction(Action<bool> panelAction)
        {
            // Using += lets several panels listen at once, and DelPanelAction removes one of them.
            minePanelAction += panelAction;
        }

        public void DelPanelAction(Action<bool> panelAction)
        {
            minePanelAction -= panelAction;
        }

        public void GetRedPointsState()
        {
            Action();
        }

    }
}
