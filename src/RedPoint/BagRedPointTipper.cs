/*
 * Bag badge whose only child, index 0, is the forge badge. When that child reports, the bag copies
 * the child's ShowRed into its own state, then forces a refresh of itself and of that child.
 */
using UnityEngine;

namespace RedPoint
{
    /// <summary>
    /// 背包红点
    /// </summary>
    public class BagRedPointTipper : RPTTreeNode
    {
        protected override void OnInit()
        {
            InitChildList(1);
            ForgeRedPointTipper forgeRedPointTipper = new ForgeRedPointTipper();
            forgeRedPointTipper.Init(this, 0);
            AddChild(forgeRedPointTipper, 0);

            Instance.Get<RedPointTiperManager>().RegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.BagRedPointTipper, this);
        }

        protected override void OnRelease()
        {
            Instance.Get<RedPointTiperManager>().UnRegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.BagRedPointTipper);
        }

        protected override void OnEffectByChild(int childIndex)
        {
            // A missing child leaves the bag state unchanged, though both refreshes still run.
            RPTTreeNode node = GetChild<RPTTreeNode>(childIndex);
            if (node != null)
            {
                Update(node.ShowRed);
            }

            ForceRefresh();
            ForceRefreshChild(childIndex);
        }
    }
}
