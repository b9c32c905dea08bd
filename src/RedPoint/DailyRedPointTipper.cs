/*
 * Parent of the daily badges, with one DailyItemRedPointTipper per entry of
 * CRoleObject.m_dailyZones, each bound to that entry's scene mode. Its own state is always false.
 * Children report through OnEffectByChild, which forces a refresh, and OnRefreshPanel hands the
 * panel a list of per-child states built by GetStateArray.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Script.Common;

namespace RedPoint
{
    public class DailyRedPointTipper : RPTTreeNode
    {
        //注册红点生效时面板刷新的方法  
        public System.Action<List<bool>> minePanelAction = null;


        protected override void OnInit()
        {
            funcType = CRoleObject.FuncType.Daily;
            int childCount = CRoleObject.m_dailyZones.Count;
            // With no zones, OnInit returns before registering with the manager, so the node is
            // then not reachable through it.
            if (childCount == 0)
                return;
            InitChildList(childCount);

            int childIndex = 0;
            
            foreach (var pair in CRoleObject.m_dailyZones)
            {
                DailyItemRedPointTipper dailyItemRedPoint = new DailyItemRedPointTipper();
                dailyItemRedPoint.SetSecretItemInfo(pair.Key);
                dailyItemRedPoint.Init(this, childIndex,-1);
                AddChild(dailyItemRedPoint, childIndex);
                // Child indices follow the enumeration order of m_dailyZones, which is also the
                // order GetStateArray reports.
                childIndex++;
            }

            Instance.Get<RedPointTiperManager>().RegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.DailyRedPointTipper, this);
        }

        protected override void OnRelease()
        {
            minePanelAction = null;
            Instance.Get<RedPointTiperManager>().UnRegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.DailyRedPointTipper);
        }

        protected override void OnEvaluate()
        {
            Update(false);
        }

        protected override void OnRefreshPanel()
        {
            if (minePanelAction != null)
            {
                minePanelAction(GetStateArray());
            }
        }

        protected override void OnEffectByChild(int childIndex)
        {
            ForceRefresh();
        }

        public void SetPanelAction(System.Action<List<bool>> action)
        {
            minePanelAction = action;
        }

        // 获取每个标签的红点状态
        public List<bool> GetStateArray()
        {
            // Holds one entry per child slot, in slot order, and an empty slot reads as false. For
            // example, three slots with only child 1 on give false, true, false.
            List<bool> state = new List<bool>();
            for (int i = 0; i < GetChildCount(); i++)
            {
                RPTTreeNode tpr = GetChild<RPTTreeNode>(i);
                if (tpr != null)
                {
                    state.Add(tpr.ShowRed);
                }
                else
                {
                    state.Add(false);
                }
            }
            return state;
        }

        public void GetRedPointsState()
        {
            Action();
        }
    }
}
