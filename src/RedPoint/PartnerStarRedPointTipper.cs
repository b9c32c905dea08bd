/*
 * Drives the partner star red point over the partner record list, limited to partners whose view
 * objects were announced through OnPartnerViewAdd. A record counts when it is in activeIDs with
 * state 2, a positive nextFriendShip, a curFriendShip at least that value and a PartnerStarData
 * template for the next star. A record also counts when it has state 1 and the role level reaches
 * its template ActLevel. OnEvaluate stops at the first such record, GetStateArray collects all of
 * their IDs, and partner view additions, record changes and role "Level" changes drive refreshes.
 */
using System.Collections.Generic;
using System.Linq;
using RedPoint;
using System;

namespace RedPoint
{
    public class PartnerStarRedPointTipper : RPTTreeNode
    {
        public Action<List<string>> minePanelAction;

        /// <summary>
        /// This list is filled only by OnPartnerViewAdd, without duplicates, and emptied on
        /// release; the state 2 branch ignores records not listed here.
        /// </summary>
        List<string> activeIDs = new List<string>();

        protected override void OnInit()
        {
			funcType = CRoleObject.FuncType.Partner;

            Instance.Get<RedPointTiperManager>().RegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.PartnerStarRedPointTipper, this);
        }

        protected override void OnRelease()
        {
            activeIDs.Clear();
            Instance.Get<RedPointTiperManager>().UnRegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.PartnerStarRedPointTipper);
        }

        protected override void SetListeners()
        {
            ObjectManager.mRole.RegistOnPartnerViewAddCallBack(OnPartnerViewAdd);
            ObjectManager.mRole.partnerRecordDate.RegistCallback(OnPartnerRecordChange);
            BindPropManager.BindProp(ObjectManager.mRole, "Level", OnPlayerLevelChange);
            // The forced refresh after binding evaluates the existing records.
            ForceRefresh();
        }

        protected override void UnsetListeners()
        {
            ObjectManager.mRole.partnerRecordDate.UnRegistCallback(OnPartnerRecordChange);
            ObjectManager.mRole.UnRegistOnViewAddCallBack(OnPartnerViewAdd);
            BindPropManager.UnBindProp(ObjectManager.mRole, "Level", OnPlayerLevelChange);
        }

        protected override void OnEvaluate()
        {
            var tempItem = ObjectManager.mRole.partnerRecordDate.GetPartnerDataRecordList();
            for (int j = 0; j < tempItem.Count; j++)
            {
                if (activeIDs.Contains(tempItem[j].id) &&
                    tempItem[j].state == 2 && tempItem[j].nextFriendShip > 0 && tempItem[j].curFriendShip >= tempItem[j].nextFriendShip)
                {
                    // 羁绊值 star
                    string nextStarLevel = tempItem[j].id + "_" + (tempItem[j].GetPartnerVo().starLevel + 1);
                    // The template key is the id, an underscore and the next star level; e.g. id
                    // P1 at star 2 looks up "P1_3", and a missing template means that record does
                    // not count.
                    if (TemplateManager.GetTemplateData<PartnerStarData>().HasTemplate(nextStarLevel))
                    {
                        Update(true);
                        return;
                    }
                }
                else if (tempItem[j].state == 1 && ObjectManager.mRole.mLevel >= tempItem[j].GetTpl().ActLevel)
                {
                    // 自动活化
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
                minePanelAction(GetStateArray());
            }
        }

        /// <summary>
        /// Role level changes can bring state 1 records up to their ActLevel, so any change forces
        /// a refresh.
        /// </summary>
        void OnPlayerLevelChange(Galletro.Client.Core.IGameSceneObject obj)
        {
            ForceRefresh();
        }

        void OnPartnerRecordChange(RecordMode mode, string key, PartnerRecordItem item)
        {
            // Only state 1 or 2 records whose template ActLevel the role has reached trigger a
            // refresh; all other records are ignored.
            if (item.state == 2 || item.state == 1)
            {
                if (ObjectManager.mRole.mLevel >= item.GetTpl().ActLevel)
                {
                    ForceRefresh();
                }
            }
        }

        void OnPartnerViewAdd(params object[] args)
        {
            PartnerDataViewObjectItem pdvo = args[0] as PartnerDataViewObjectItem;
            // Adding an ID that is already present does nothing, while a new one triggers a
            // refresh.
            if (!activeIDs.Contains(pdvo.partnerID))
            {
                activeIDs.Add(pdvo.partnerID);
                ForceRefresh();
            }
        }



        List<string> GetStateArray()
        {
            List<string> resIDs = new List<string>();

            // The conditions match OnEvaluate, but every qualifying record is collected instead of
            // stopping at the first, and the state 1 branch here also checks GetTpl for null.
            var tempItem = ObjectManager.mRole.partnerRecordDate.GetPartnerDataRecordList();
            for (int j = 0; j < tempItem.Count; j++)
            {
                if (activeIDs.Contains(tempItem[j].id) &&
                    tempItem[j].state == 2 && tempItem[j].nextFriendShip > 0 && tempItem[j].curFriendShip >= tempItem[j].nextFriendShip)
                {// 羁绊值star等级可提升
                    string nextStarLevel = tempItem[j].id + "_" + (tempItem[j].GetPartnerVo().starLevel + 1);
                    if (TemplateManager.GetTemplateData<PartnerStarData>().HasTemplate(nextStarLevel))
                    {
						resIDs.Add(tempItem[j].id);
                    }
                }
                else if (tempItem[j].state == 1 && tempItem[j].GetTpl() != null && ObjectManager.mRole.mLevel >= tempItem[j].GetTpl().ActLevel)
                {
                    //自动活化
                    resIDs.Add(tempItem[j].id);
                }
            }

            return resIDs;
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
    }
}
