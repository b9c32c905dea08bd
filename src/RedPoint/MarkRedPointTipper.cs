/*
 * Parent of a single MarkGrowRedPointTipper at index 0. It registers with RedPointTiperManager
 * under MarkRedPointTipper and forces a refresh when MarkDataView reports a newly added mark. Its
 * own state is copied from the child.
 */
namespace RedPoint
{
    public class MarkRedPointTipper : RPTTreeNode
    {
        protected override void OnInit()
        {
            InitChildList(1);

            MarkGrowRedPointTipper growTipper = new MarkGrowRedPointTipper();
            growTipper.Init(this, 0);
            this.AddChild(growTipper, 0);

            Instance.Get<RedPointTiperManager>().RegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.MarkRedPointTipper, this, 0);
        }

        protected override void SetListeners()
        {
            Instance.Get<MarkDataView>().RegistMarkAddCallBack(AddNewMarkCallBack);
        }

        protected override void UnsetListeners()
        {
            Instance.Get<MarkDataView>().UnRegistMarkAddCallBack(AddNewMarkCallBack);
        }

        void AddNewMarkCallBack(params object[] args)
        {
            ForceRefresh();
        }

        protected override void OnEffectByChild(int childIndex)
        {
            // Copies the child's ShowRed into this node's state and then refreshes that child.
            this.Update(this.GetChild<MarkGrowRedPointTipper>(childIndex).ShowRed);
            ForceRefreshChild(childIndex);
        }

        /// <summary>
        /// Evaluation sets nothing, so this node's state is set through OnEffectByChild.
        /// </summary>
        protected override void OnEvaluate()
        {
        }

        protected override void OnRelease()
        {
            Instance.Get<RedPointTiperManager>().UnRegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.MarkRedPointTipper, 0);
        }
    }
}
