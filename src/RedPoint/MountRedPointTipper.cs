/*
 * Drives the mount red point from three sub-flags taken from role checks: feeding, mount skill
 * upgrade, and a new skin or unlockable mount. Pack changes to items whose IDs start with one of
 * three prefixes force a refresh. OnRefreshPanel reports each flag to panelRefreshAction by index,
 * and OnEvaluate sets ShowRed as the OR of the three.
 */
using UnityEngine;

namespace RedPoint
{
    public class MountRedPointTipper : RPTTreeNode
    {
        public bool PropRed { get; private set; }
        public bool SkillRed { get; private set; }
        public bool SkinRed { get; private set; }

        protected override void OnInit()
        {
			funcType = CRoleObject.FuncType.Mount;
            Instance.Get<RedPointTiperManager>().RegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.MountRedPointTipper, this);
            // Refreshing during init fills the flags before any listener fires.
            ForceRefresh();
        }

        protected override void SetListeners()
        {
            // The base listeners are kept and the pack callback is added on top; UnsetListeners
            // removes it the same way.
            base.SetListeners();
            ObjectManager.mRole.AddPackDataUpdataCallBack(OnPackDataChange);
        }

        protected override void UnsetListeners()
        {
            base.UnsetListeners();
            ObjectManager.mRole.RemovePackDataUpdataCallBack(OnPackDataChange);
        }

        void OnPackDataChange(UpdataType updataType, string obj_index, string name)
        {
            PackDataViewBaseItem item = Instance.Get<PackageDataView>().GetPackItemByIndex(UtilTools.IntParse(obj_index));
            if (item != null)
            {
                // Only these three ID prefixes affect the mount flags; all other pack changes are
                // ignored.
                if (item.itemInfo.strID.StartsWith("Item886000") || item.itemInfo.strID.StartsWith("Item311000") || item.itemInfo.strID.StartsWith("Item312000"))
                {
                    ForceRefresh();
                }
            }
        }

        protected override void OnRelease()
        {
            Instance.Get<RedPointTiperManager>().UnRegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.MountRedPointTipper);
        }

        protected override void OnRefreshPanel()
        {
            if (panelRefreshAction != null)
            {
                // Index 0 is the feed flag, 1 the skill flag and 2 the skin flag, and the panel
                // must use the same mapping.
                panelRefreshAction(0, PropRed);
                panelRefreshAction(1, SkillRed);
                panelRefreshAction(2, SkinRed);
            }
        }

        protected override void OnEvaluate()
        {
            PropRed = ObjectManager.mRole.CanFeed();
            SkillRed = ObjectManager.mRole.CanUpgradeMountSkill();
            SkinRed = ObjectManager.mRole.CanHaveNewSkin() || ObjectManager.mRole.CanHaveUnlockMount();
            // ShowRed is assigned directly here instead of through Update.
            ShowRed = PropRed || SkillRed || SkinRed;
        }
    }
}
