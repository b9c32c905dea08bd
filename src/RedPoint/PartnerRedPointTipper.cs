/*
 * Acts as the parent partner red point, owning four child tippers at fixed indexes: star 0, level
 * 1, help 2 and VIP visit 3. Its own rule pairs two ID lists: partners with fragment items in the
 * pack, and partners whose record has a nonzero nextFriendShip and a state other than 1.
 * OnEvaluate shows red when the lists share an ID or child 0, 1 or 2 shows red, and a child change
 * reaches this node through OnEffectByChild. SetListeners rebuilds both lists from scratch, and
 * later record and pack events edit them piece by piece.
 */
using System.Collections.Generic;
using System.Linq;
using RedPoint;
using System;

namespace RedPoint
{
    public class PartnerRedPointTipper : RPTTreeNode
    {
        public Action<List<string>> minePanelAction;

        /// <summary>
        /// Holds partner IDs that have fragment items with a positive stack in the pack, kept
        /// without duplicates.
        /// </summary>
        List<string> listPartItems = new List<string>();
        /// <summary>
        /// Holds partner IDs whose record has a nonzero nextFriendShip and a state other than 1.
        /// </summary>
        List<string> listPartRecordItems = new List<string>();


        protected override void OnInit()
        {
			funcType = CRoleObject.FuncType.Partner;

            // Four slots are reserved, matching the four children added below.
            InitChildList(4);

            PartnerStarRedPointTipper minePSRPT = new PartnerStarRedPointTipper();
            // Each child is initialised with this parent and its slot index and then placed at the
            // same index; GetChild in OnEvaluate relies on these indexes.
            minePSRPT.Init(this,0);
            AddChild(minePSRPT,0);

            PartnerLevelRedPointTipper minePLRPT = new PartnerLevelRedPointTipper();
            minePLRPT.Init(this,1);
            AddChild(minePLRPT,1);

            PartnerHelpRedPointTipper minePHRPT = new PartnerHelpRedPointTipper();
            minePHRPT.Init(this, 2);
            AddChild(minePHRPT,2);

            PartnerVipVisitRedPointTipper minePVVRPT = new PartnerVipVisitRedPointTipper();
            minePVVRPT.Init(this, 3);
            AddChild(minePVVRPT,3);

            Instance.Get<RedPointTiperManager>().RegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.PartnerRedPointTipper, this);
        }

        protected override void OnRelease()
        {
            // The cached lists are cleared and the panel callback dropped before unregistering.
            listPartItems.Clear();
            listPartRecordItems.Clear();
            minePanelAction = null;
            Instance.Get<RedPointTiperManager>().UnRegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.PartnerRedPointTipper);
        }

        protected override void SetListeners()
        {
            ObjectManager.mRole.AddPackDataUpdataCallBack(OnPackDataChange);
            ObjectManager.mRole.partnerRecordDate.RegistCallback(OnPartnerRecordChange);
            // Both lists are rebuilt here, and then a refresh is forced.
            ForceRefreshPartnerRecord();
        }

        protected override void UnsetListeners()
        {
            ObjectManager.mRole.RemovePackDataUpdataCallBack(OnPackDataChange);
            ObjectManager.mRole.partnerRecordDate.UnRegistCallback(OnPartnerRecordChange);
        }

        protected override void OnEvaluate()
        {
            bool tempBool = false;
            // The inner break only ends the scan for one fragment ID, and tempBool stays true once
            // set.
            for (int i = 0; i < listPartItems.Count; i++)
            {
                for (int j = 0; j < listPartRecordItems.Count; j++)
                {
                    if (listPartItems[i] == listPartRecordItems[j])
                    {
                        tempBool = true;
                        break;
                    }
                }
            }

            // Only children 0 to 2 are read here; the VIP visit child at index 3 is not part of
            // this expression.
            Update(tempBool || GetChild<RPTTreeNode>(0).ShowRed || GetChild<RPTTreeNode>(1).ShowRed || GetChild<RPTTreeNode>(2).ShowRed);
        }

        void ForceRefreshPartnerRecord()
        {
            listPartRecordItems.Clear();
            var tempItems = ObjectManager.mRole.partnerRecordDate.GetPartnerDataRecordList();
            for (int i = 0; i < tempItems.Count; i++)
            {
                if (tempItems[i].nextFriendShip != 0 && tempItems[i].state != 1)
                {
                    listPartRecordItems.Add(tempItems[i].id);
                }
            }

            listPartItems.Clear();
            // A null result means there are no fragment items, which leaves listPartItems empty.
            var tempPindiltemsFrag = Instance.Get<PackageDataView>().GetCertainKindOfItems(ItemInfoType.Frag);
            if (tempPindiltemsFrag != null)
            {
                var tempItemsFrag = tempPindiltemsFrag.Values.ToList();
                for (int i = 0; i < tempItemsFrag.Count; i++)
                {
                    // Only fragments with a positive stack count are used, and a fragment with no
                    // matching partner record is skipped.
                    if (tempItemsFrag[i].StackNumber > 0 && ObjectManager.mRole != null && ObjectManager.mRole.partnerRecordDate != null)
                    {
                        PartnerRecordItem tempPri = ObjectManager.mRole.partnerRecordDate.GetPartnerDatabyItemID(tempItemsFrag[i].itemInfo.strID);
                        if (tempPri != null && !listPartItems.Contains(tempPri.id))
                        {
                            listPartItems.Add(tempPri.id);
                        }
                    }
                }
            }

            // The node is evaluated once after both lists are rebuilt.
            ForceRefresh();
        }

        protected override void OnRefreshPanel()
        {
            if (minePanelAction != null)
            {
                minePanelAction(GetStateArray());
            }
        }

        /// <summary>
        /// Any child state change re-evaluates this parent, whose OnEvaluate reads the children's
        /// ShowRed.
        /// </summary>
        protected override void OnEffectByChild(int childIndex)
        {
            ForceRefresh();
        }

        void OnPartnerRecordChange(RecordMode mode, string key, PartnerRecordItem item)
        {
            // A qualifying record is added once and triggers a refresh.
            if (item.nextFriendShip != 0 && item.state != 1)
            {
                if (!listPartRecordItems.Contains(item.id))
                {
                    listPartRecordItems.Add(item.id);
                }
                ForceRefresh();
            }
            else
            {
                // Otherwise the ID is dropped; the point is cleared only when no qualifying record
                // is left, and no refresh runs in this branch.
                if (listPartRecordItems.Contains(item.id))
                {
                    listPartRecordItems.Remove(item.id);
                }
                if (listPartRecordItems.Count == 0)
                {
                    Update(false);
                }
            }
        }

        void OnPackDataChange(UpdataType updataType, string obj_index, string name)
        {
            PackDataViewBaseItem item = Instance.Get<PackageDataView>().GetPackItemByIndex(UtilTools.IntParse(obj_index));
            if (item != null)
            {
                // Only pack items whose ID starts with "Item902" are examined; others, and items
                // with no partner record, are ignored.
                if (item.itemInfo.strID.StartsWith("Item902"))
                {
                    if (ObjectManager.mRole == null)
                        return;
                    PartnerRecordItem tempPri = ObjectManager.mRole.partnerRecordDate.GetPartnerDatabyItemID(item.itemInfo.strID);

                    if (tempPri != null)
                    {
                        // An add or change with a positive stack adds the partner, while
                        // REMOVE_BEFORE removes it and clears the point once the list is empty.
                        if (updataType == UpdataType.ADD || updataType == UpdataType.CHANAGE)
                        {
                            if (item.StackNumber > 0)
                            {
                                if (!listPartItems.Contains(tempPri.id))
                                {
                                    listPartItems.Add(tempPri.id);
                                }
                                ForceRefresh();
                            }
                        }
                        else if (updataType == UpdataType.REMOVE_BEFORE)
                        {
                            if (listPartItems.Contains(tempPri.id))
                            {
                                listPartItems.Remove(tempPri.id);
                            }
                            if (listPartItems.Count == 0)
                            {
                                Update(false);
                            }
                        }
                    }
                }
            }
        }

        List<string> GetStateArray()
        {
            // Returns the intersection in listPartItems order; e.g. items {A, B} and records {B,
            // C} give [B].
            List<string> tempList = new List<string>();
            for (int i = 0; i < listPartItems.Count; i++)
            {
                for (int j = 0; j < listPartRecordItems.Count; j++)
                {
                    if (listPartItems[i] == listPartRecordItems[j])
                    {
                        tempList.Add(listPartItems[i]);
                    }
                }
            }
            return tempList;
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
