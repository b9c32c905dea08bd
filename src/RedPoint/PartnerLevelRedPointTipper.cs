/*
 * Drives the partner level and step red point, which is on when any partner can advance a step
 * with enough step items or level up with enough level items. OnEvaluate stops at the first
 * partner that qualifies. GetStateArray walks all partners and collects their IDs for the panel
 * callback. Pack changes to the two tracked items and partner "Level" or "StepLevel" property
 * changes force refreshes.
 */
using System.Collections.Generic;
using System.Linq;
using RedPoint;
using System;

namespace RedPoint
{
    public class PartnerLevelRedPointTipper : RPTTreeNode
    {
        public Action<List<string>> minePanelAction;

        /// <summary>
        /// These exact item IDs are compared with pack contents: itemIDLevel pays for levels and
        /// itemIDStep pays for steps.
        /// </summary>
        string itemIDLevel = "Item9010001";
        string itemIDStep = "Item9010002";

		static Dictionary<string, int> countCache;

        protected override void OnInit()
        {
			funcType = CRoleObject.FuncType.Partner;

            ShowRed = false;

            Instance.Get<RedPointTiperManager>().RegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.PartnerLevelRedPointTipper, this);
        }

        protected override void SetListeners()
        {
            // The forced refresh after registration evaluates the current pack and partner data at
            // once.
            ObjectManager.mRole.RegistOnPartnerPropChangeCallBack(OnPartnerViewPropChage);
            ObjectManager.mRole.AddPackDataUpdataCallBack(OnPackDataChange);
            ForceRefresh();
        }

        protected override void UnsetListeners()
        {
            ObjectManager.mRole.UnRegistOnPartnerPropChangeCallBack(OnPartnerViewPropChage);
            ObjectManager.mRole.RemovePackDataUpdataCallBack(OnPackDataChange);
        }

        protected override void OnEvaluate()
        {
            var listPvo = Instance.Get<PartnerDataView>().dicPartnerDataViewObject.Values.ToList();

            for (int j = 0; j < listPvo.Count; j++)
            {
                // A partner whose CanStepLevelUp is true is checked only for a step-up; the level
                // path runs only otherwise.
                if (listPvo[j].CanStepLevelUp)
                {
                    // The lookup is for the template at stepLevel + 1; a null result means no next
                    // step exists, and that partner adds nothing.
                    var tempPartnerConfigInfo = TemplateManager.GetTemplateData<PartnerOrderData>().GetStepsInfoByIDAndStepsLevel(listPvo[j].partnerID, listPvo[j].stepLevel + 1);
                    if (tempPartnerConfigInfo != null)
                    {
                        if (Instance.Get<PackageDataView>().GetPackItemCountByItemId(itemIDStep) >= tempPartnerConfigInfo.consumeItemN)
                        {
                            Update(true);
                            return;
                        }
                    }
                }
                else
                {
                    var partnerLevelTp = TemplateManager.GetTemplateData<PartnerLevelData>().GetLevelInfoByIDAndLevel(listPvo[j].partnerID, listPvo[j].level + 1);
                    // A partner needs a next-level template, enough level items and a level below
                    // the role level; e.g. 50 items against consumeItemN 40 with partner level 10
                    // and role level 12 qualifies, but role level 10 does not.
                    if (partnerLevelTp != null &&
                        Instance.Get<PackageDataView>().GetPackItemCountByItemId(itemIDLevel) >= partnerLevelTp.consumeItemN
                        && ObjectManager.mRole != null
                        && listPvo[j].level < ObjectManager.mRole.mLevel)
                    {
                        Update(true);
                        return;
                    }
                }
            }
            Update(false);
        }

        protected override void OnRefreshPanel()
        {
            if (minePanelAction != null)
            {
                minePanelAction(GetStateArray());
            }
        }

        protected override void OnRelease()
        {
            Instance.Get<RedPointTiperManager>().UnRegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.PartnerLevelRedPointTipper);
        }

        List<string> GetStateArray()
        {
            List<string> listID = new List<string>();
            var listPvo = Instance.Get<PartnerDataView>().dicPartnerDataViewObject.Values.ToList();

            for (int j = 0; j < listPvo.Count; j++)
            {
                if (listPvo[j].CanStepLevelUp)
                {
                    var tempPartnerConfigInfo = TemplateManager.GetTemplateData<PartnerOrderData>().GetStepsInfoByIDAndStepsLevel(listPvo[j].partnerID, listPvo[j].stepLevel + 1);
                    if (tempPartnerConfigInfo != null)
                    {
                        if (Instance.Get<PackageDataView>().GetPackItemCountByItemId(itemIDStep) >= tempPartnerConfigInfo.consumeItemN)
                        {
                            // The added ID comes from the template entry, not from the partner
                            // view object.
                            listID.Add(tempPartnerConfigInfo.partnerID);
                        }
                    }
                }
                else
                {
                    var partnerLevelTp = TemplateManager.GetTemplateData<PartnerLevelData>().GetLevelInfoByIDAndLevel(listPvo[j].partnerID, listPvo[j].level + 1);
                    // Unlike OnEvaluate, this compares the role level with the next-level
                    // template's Level field rather than with the partner's current level.
                    if (partnerLevelTp != null &&
                        Instance.Get<PackageDataView>().GetPackItemCountByItemId(itemIDLevel) >= partnerLevelTp.consumeItemN
						&& ObjectManager.mRole != null 
						&& ObjectManager.mRole.mLevel >= partnerLevelTp.Level)
                    {
                        listID.Add(partnerLevelTp.partnerID);
                    }
                }
            }
            return listID;
        }

        void OnPackDataChange(UpdataType updataType, string obj_index, string name)
        {
            PackDataViewBaseItem item = Instance.Get<PackageDataView>().GetPackItemByIndex(UtilTools.IntParse(obj_index));
            if (item != null)
            {
                // The match is exact, so only the two tracked items trigger a refresh.
                if (item.itemInfo.strID.Equals(itemIDLevel) || item.itemInfo.strID.Equals(itemIDStep))
                {
                    ForceRefresh();
                }
            }
        }

        public void SetPanelAction(Action<List<string>> panelAction)
        {
            // Assignment replaces any earlier callback.
            minePanelAction = panelAction;
        }

        public void GetRedPointsState()
        {
            Action();
        }



        private void OnPartnerViewPropChage(params object[] args)
        {
            var key = args[0].ToString();
            // Only level and step level changes can alter the result; other properties are
            // ignored.
            switch (key)
            {
                case "Level":
                case "StepLevel":
                    ForceRefresh();
                    break;
                default:
                    break;
            }
        }
    }
}
