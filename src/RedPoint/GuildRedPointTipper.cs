/// <summary>
/// 公会依赖
/// 1.公会-捐献:如果能够捐献那么必须有公会
/// 2.公会争霸-暂时不考虑
/// 3.公会相关活动——宴会\BOSS\独舞魅力团\工会破冰
/// </summary>
using System;
namespace RedPoint
{
    /// <summary>
    /// Parent of three guild nodes at fixed slots: 0 for donation, 1 for activities and 2 for
    /// applications. Any child change forces a refresh of this node, and the panel callback
    /// receives the three child flags in slot order.
    /// </summary>
    public class GuildRedPointTipper : RPTTreeNode
    {
        /// <summary>
        /// Holds at most one panel callback; SetPanelAction replaces any earlier one, and setting
        /// null stops panel updates.
        /// </summary>
        private Action<bool[]> minePanelAction;
        
        protected override void OnInit()
        {
            // 请在此修改子节点数量
            InitChildList(3);

            // 依次初始化子节点
            GuildNDRedPointTipper ndTipper = new GuildNDRedPointTipper();
            // Each child is initialised with this node and its slot index, and is then added at
            // that same index.
            ndTipper.Init(this, 0);
            this.AddChild(ndTipper, 0);

            // 活动提示信息
            GuildActivityRedPointTipper activityTipper = new GuildActivityRedPointTipper();
            activityTipper.Init(this, 1);
            this.AddChild(activityTipper, 1);

            GuildApplyRedPointTipper applyTipper = new GuildApplyRedPointTipper();
            applyTipper.Init(this, 2);
            this.AddChild(applyTipper, 2);

            //设置节点类型为功能节点
            funcType = CRoleObject.FuncType.Guild;

            Instance.Get<RedPointTiperManager>().RegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.GuildRedPointTipper, this, 0);

        }
        protected override void OnRelease()
        {
            Instance.Get<RedPointTiperManager>().UnRegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.GuildRedPointTipper, 0);
        }

        protected override void OnEvaluate()
        {
            // Passes false as this node's own value; the child states reach the panel through
            // GetStateArray.
            Update(false);
        }

        protected override void OnEffectByChild(int childIndex)
        {
            ForceRefresh();
        }

        protected override void OnRefreshPanel()
        {
            if(minePanelAction !=null)
                minePanelAction(GetStateArray());
        }

        private bool[] GetStateArray()
        {
            // 请在此进行修改
            bool[] boolean = new bool[3];
            // The array has a fixed length of 3 while the loop runs to GetChildCount, so the child
            // count set in OnInit and this length must stay equal whenever a slot is added.
            for (int i = 0; i < GetChildCount(); ++i)
            {
                RPTTreeNode child = GetChild<RPTTreeNode>(i);
                if (child == null)
                {
                    boolean[i] = false;
                    continue;
                }
                else
                {
                    boolean[i] = child.ShowRed;
                }
                
            }

            return boolean;
        }

        public void SetPanelAction(Action<bool[]> panelAction)
        {
            minePanelAction = panelAction;
        }
        
        public void GetRedPointsState()
        {
            base.Action();
        }
    }
}
