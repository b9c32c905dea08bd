/*
 * Role rank badge, on when the role can pay for the next rank. This is judged from army
 * contribution and, when the current rank lists one, a required item count. Changes to the
 * public-office currency, to the PeerageLevel property, and bag updates for the item named by
 * itemID each force a re-evaluation.
 */
using UnityEngine;
using Assets.Script.Common;
using Galletro.Client.Core;

namespace RedPoint
{
    public class RoleRankRedPointTipper : RPTTreeNode
    {
        private string itemID = "Item3210001";//升级所需要的item的id=荣誉勋章

        protected override void SetListeners()
        {
            ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_PUBLIC_OFFICE, RankChanged, true);
            ObjectManager.mRole.AddPackDataUpdataCallBack(OnPackDataChange);
            BindPropManager.BindProp(ObjectManager.mRole, "PeerageLevel", RankLvChanged, true);
        }
        protected override void UnsetListeners()
        {
            ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_PUBLIC_OFFICE, RankChanged);
            ObjectManager.mRole.RemovePackDataUpdataCallBack(OnPackDataChange);
            BindPropManager.UnBindProp(ObjectManager.mRole, "PeerageLevel", RankLvChanged);
        }

        private void RankLvChanged(IGameSceneObject sceneObj)
        {
            ForceRefresh();
        }

        void OnPackDataChange(UpdataType updataType, string obj_index, string name)
        {
            // Handles additions, changes and REMOVE_BEFORE events; a slot that yields no item is
            // ignored.
            if (updataType == UpdataType.ADD || updataType == UpdataType.CHANAGE || updataType == UpdataType.REMOVE_BEFORE)
            {
                PackDataViewBaseItem itemBase = Instance.Get<PackageDataView>().GetPackItemByIndex(obj_index.IntParse());
                if (itemBase == null)
                    return;
                if (itemBase.itemInfo.strID == itemID)
                {
                    ForceRefresh();
                }
            }
        }

        private void RankChanged(long value)
        {
            ForceRefresh();
        }

        protected override void OnEvaluate()
        {
            // Rank data is looked up by the role's current army rank level.
            RankClient curRank = CRoleObject.GetRankClientByLv(ObjectManager.mRole.mArmyRank);
            // Off at the top rank: with rankMaxCnt 10, level 9 or higher never shows the badge.
            if (curRank.Lv >= CRoleObject.rankMaxCnt - 1)
            {
                Update(false);
            }
            else
            {
                // Contribution must at least equal the current rank's Contrib value.
                if (ObjectManager.mRole.moneyData.MArmyContrib >= curRank.Contrib)
                {
                    // A rank without an itemId needs only the contribution.
                    if (string.IsNullOrEmpty(curRank.itemId))
                    {
                        Update(true);
                    }
                    else
                    {
                        int count = Instance.Get<PackageDataView>().GetPackItemCountByItemId(curRank.itemId);
                        // For example, a rank that asks for 3 items shows the badge with 3 or more
                        // in the bag and hides it with 2.
                        if (count >= curRank.ItemCount)
                        {
                            Update(true);
                        }
                        else
                        {
                            Update(false);
                        }
                    }
                }
                else
                {
                    Update(false);
                }
            }
        }


    }
}
