/*
 * Decides whether any fashion can be unlocked now by walking every FashionMain template. A
 * template qualifies when all of these hold: it suits the role's sex, class and camp; it is not
 * the active record for its type; it is not unlocked yet; its prerequisite, if any, is unlocked;
 * it has no OutputDesc; and the unlock item count and optional currency fee are met. In evaluation
 * mode the walk stops at the first qualifying entry and reports it through Update. In UI mode it
 * collects every qualifying ConfigID and marks each Type for the panel callback. Copper, gold and
 * trade-silver changes, and bag changes to items whose ID starts with Item701, trigger
 * ForceRefresh.
 */
using System.Collections.Generic;
using UnityEngine;


namespace RedPoint
{
    /// <summary>
    /// 时装自动解锁红点
    /// </summary>
    public class FashionRedPointTipper : RPTTreeNode
    {
        /// <summary>
        /// 回调 
        /// </summary>
        public System.Action<List<string>, int[]> minePanelAction;
        /// <summary>
        /// ConfigIDs of unlockable fashions; filled only in UI mode and cleared on every pass.
        /// </summary>
        private List<string> redStates;
        /// <summary>
        /// Per-Type flag, 1 when at least one fashion of that Type is unlockable. It is written
        /// only in UI mode and indexed directly by the template's Type.
        /// </summary>
        private int[] redStateType;
        private static Dictionary<string, int> arb;

        protected override void OnInit()
        {
            redStates = new List<string>();
            funcType = CRoleObject.FuncType.Fashion;
            redStateType = new int[3];
            ShowRed = false;
            Instance.Get<RedPointTiperManager>().RegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.FashionRedPointTipper, this);
        }
        protected override void SetListeners()
        {
            base.SetListeners();
            ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_COPPER, OnMoneyCallback, true);
            ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_Gold, OnMoneyCallback, true);
            ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER, OnMoneyCallback, true);
            ObjectManager.mRole.AddPackDataUpdataCallBack(OnPackDataChange);
        }
        protected override void UnsetListeners()
        {
            ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_COPPER, OnMoneyCallback);
            ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_Gold, OnMoneyCallback);
            ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER, OnMoneyCallback);
            ObjectManager.mRole.RemovePackDataUpdataCallBack(OnPackDataChange);
        }

        protected override void OnEvaluate()
        {
            RefreshState();
        }

        protected override void OnRefreshPanel()
        {
            if (minePanelAction != null)
            {
                // UI mode only fills the lists for the panel; it does not call Update.
                RefreshState(true);
                minePanelAction.Invoke(redStates, redStateType);
            }
        }

        protected override void OnRelease()
        {
            Instance.Get<RedPointTiperManager>().UnRegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.FashionRedPointTipper);
        }

        /// <summary>
        /// 包裹跟新
        /// </summary>
        /// <param name="updataType"></param>
        /// <param name="obj_index"></param>
        /// <param name="name"></param>
        private void OnPackDataChange(UpdataType updataType, string obj_index, string name)
        {
            // Every update type is checked here, unlike the equipment tippers, and a missing item
            // is skipped.
            PackDataViewBaseItem item = Instance.Get<PackageDataView>().GetPackItemByIndex(UtilTools.IntParse(obj_index));
            if (item != null && item.itemInfo.strID.StartsWith("Item701"))
            {
                ForceRefresh();
            }
        }
        /// <summary>
        /// 货币回调
        /// </summary>
        /// <param name="value"></param>
        private void OnMoneyCallback(long value)
        {
            ForceRefresh();
        }

        /// <summary>
        /// 刷新时装状态
        /// </summary>
        /// <param name="bUI"></param>
        void RefreshState(bool bUI = false)
        {

            FashionMainTpl[] dressInfo = TemplateManager.GetTemplateData<FashionMainData>().data;
            // Without template data the pass returns before clearing, so the previous lists and
            // state remain.
            if (dressInfo == null)
            {
                LogSystem.LogError("FashionMain.xml Or FashionMain.Asset is Missing");
                return;
            }
            redStates.Clear();
            
            // Type flags are zeroed each pass so a Type that stopped qualifying is not still
            // marked.
            for (int i = 0; i < redStateType.Length; ++i)
                redStateType[i] = 0;
            
            bool bResult = false;
            for (int i = 0; i < dressInfo.Length; ++i)
            {
                if (ObjectManager.mRole.CheckFashionIsSuit(dressInfo[i].SexLimit, dressInfo[i].ClassLimit, dressInfo[i].CampLimit))
                {
                    FashionRecordItem checkActive = ObjectManager.mRole.fashionRecordData.GetInfoByType((FashionType)dressInfo[i].Type);
                    // The fashion currently recorded for this Type with valid values is skipped.
                    if (checkActive.Values.IsValid() && checkActive.id == dressInfo[i].ConfigID)
                    {
                        continue;
                    }

                    if (ObjectManager.mRole.fashionUnLockRecordData.CheckFashionActive(dressInfo[i].ConfigID))
                    {
                        continue;
                    }


                    // A fashion with a prerequisite qualifies only after that prerequisite is
                    // unlocked; an empty PreFashionID means no prerequisite.
                    if (!string.IsNullOrEmpty(dressInfo[i].PreFashionID) && !ObjectManager.mRole.fashionUnLockRecordData.CheckFashionActive(dressInfo[i].PreFashionID))
                    {
                        continue;
                    }


                    // Entries with an OutputDesc are never counted as unlockable here.
                    if (!string.IsNullOrEmpty(dressInfo[i].OutputDesc))
                    {
                        continue;
                    }

                    // UnlockItems is read as "itemId:count". Example: "X:3" needs at least 3 of
                    // item X. A string without a colon skips the entry.
                    string[] arrString = dressInfo[i].UnlockItems.Split(":"[0]);
                    if (arrString.Length < 2)
                    {
                        continue;
                    }
                    long costValue = ObjectManager.mRole.GetItemCountByItemId(arrString[0]);
                    if (costValue < UtilTools.IntParse(arrString[1]))
                    {
                        continue;
                    }

                    if (!string.IsNullOrEmpty(dressInfo[i].UnlockFee))
                    {
                        arrString = dressInfo[i].UnlockFee.Split(":"[0]);
                        costValue = 0;
                        // Only the codes 0, 1 and 7 read a currency balance. Any other code leaves
                        // costValue at 0, so the entry passes only when the required amount is 0
                        // or less.
                        switch (arrString[0])
                        {
                            case "0":
                                costValue = ObjectManager.mRole.moneyData.GetMoneyValueByType(0);
                                break;
                            case "1":
                                costValue = ObjectManager.mRole.moneyData.GetMoneyValueByType(1);
                                break;
                            case "7":
                                costValue = ObjectManager.mRole.moneyData.GetMoneyValueByType(7);
                                break;
                        }
                        if (costValue < UtilTools.IntParse(arrString[1]))
                        {
                            continue;
                        }

                    }
                    
                    // In UI mode the loop keeps going to gather every match.
                    if (bUI)
                    {
                        redStates.Add(dressInfo[i].ConfigID);
                        if (redStateType[dressInfo[i].Type] == 0)
                            redStateType[dressInfo[i].Type] = 1;
                    }
                    else
                    {
                        // Evaluation needs only one match, so the loop stops at the first.
                        bResult = true;
                        break;
                    }
                }
            }
            // State is updated only in evaluation mode; a UI pass leaves it as it was.
            if (!bUI)
                Update(bResult);
        }
    }
}
