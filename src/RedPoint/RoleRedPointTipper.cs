/*
 * Top of the role panel, with twelve fixed children, one per sub-panel, at fixed indices. OnUpdate
 * ORs the children's states. It skips null children and children whose feature the role has not
 * unlocked, so a locked feature never lights the role panel. A child change re-evaluates this
 * node, and OnAction also re-evaluates every child.
 */
using UnityEngine;

namespace RedPoint
{
    /// <summary>
    /// 角色面板红点。
    /// </summary>
    public class RoleRedPointTipper : RPTTreeNode
    {
        #region RPTTreeNode

        protected override void OnInit()
        {
            InitChildList(12);

            // 技能
            {
                var child = new SkillRedPointTipper();
                child.Init(this, 0, -1);
                this.AddChild(child, 0);
            }

            // 战宠
            {
                var child = new PartnerRedPointTipper();
                child.Init(this, 1, -1);
                this.AddChild(child, 1);
            }

            // 属性
            {
                var child = new CharacterRedPointTipper();
                child.Init(this, 2, -1);
                this.AddChild(child, 2);
            }

            // 坐骑
            {
                var child = new MountRedPointTipper();
                child.Init(this, 3, -1);
                this.AddChild(child, 3);
            }
            {
                var child = new CampAwardTipper();
                child.Init(this, 4, -1);
                this.AddChild(child, 4);
            }

            // 印记
            {
                var child = new MarkRedPointTipper();
                child.Init(this, 5, -1);
                this.AddChild(child, 5);
            }
            
            // 公会
            {
                var child = new GuildRedPointTipper();
                child.Init(this, 6, -1);
                this.AddChild(child, 6);
            }

            // 装备
            {
                var child = new EquipRedPointTipper();
                child.Init(this, 7, -1);
                this.AddChild(child, 7);
            }

            // 排行榜
            {
                var child = new RankRedPointTipper();
                child.Init(this, 8, -1);
                this.AddChild(child, 8);
            }
            // 时装
            {
                var child = new FashionRedPointTipper();
                child.Init(this, 9, -1);
                this.AddChild(child, 9);
            }
            // 拍卖行
            {
                var child = new AuctionRedPointTipper();
                child.Init(this, 10, -1);
                this.AddChild(child, 10);
            }
            // 神秘商店
            {
                var child = new MysticalBookRedPointTipper();
                child.Init(this, 11, -1);
                this.AddChild(child, 11);
            }


            // Registered only after all twelve children exist.
            Instance.Get<RedPointTiperManager>().RegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.RoleRedPointTipper, this);
        }

        protected override void OnRelease()
        {
            Instance.Get<RedPointTiperManager>().UnRegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.RoleRedPointTipper);
        }

        protected override void OnEvaluate()
        {
            this.Update(false);
        }

        protected override void OnUpdate(bool real)
        {
            // OnEvaluate passes false, so in practice the result comes from the children.
            var show = real;

            for (int i = 0; i < this.GetChildCount(); i++)
            {
                var child = this.GetChild<RPTTreeNode>(i);
                if (child == null)
                {
                    continue;
                }
                // Children with FuncType.None are always counted. Others count only while their
                // feature is active for the role.
                if (child.funcType != CRoleObject.FuncType.None && !ObjectManager.mRole.CheckFuncActivity(child.funcType, false))
                {
                    continue;
                }


                show |= child.ShowRed;

                if (show)
                {
                    // Once any counted child is lit the result cannot change, so the rest are not
                    // read.
                    break;
                }
            }

            this.ShowRed = show;
        }

        protected override void OnEffectByChild(int childIndex)
        {
            this.ForceRefresh();
        }

        protected override void OnAction()
        {
            base.OnAction();

            // 每次角色面板刷新了当前的面板，应该立马刷新子界面
            this.ForceRefreshAllChild();
        }

        #endregion
    }
}
