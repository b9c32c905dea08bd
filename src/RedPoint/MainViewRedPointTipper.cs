/*
 * Root of the main view red point tree, holding seven child nodes at fixed indices: 0 role, 1
 * mail, 2 bag, 3 mall, 4 seven-day activity, 5 limited-time activity and 6 featured activities.
 * The children are built and initialised here. This node overrides no evaluation of its own and
 * does not register with RedPointTiperManager.
 */
namespace RedPoint
{
    public class MainViewRedPointTipper : RPTTreeNode
    {
        protected override void OnInit()
        {
            // 依次初始化子节点
            // 进入界面
            InitChildList(7);
            RoleRedPointTipper roleTipper = new RoleRedPointTipper();
            roleTipper.Init(this, 0);
            this.AddChild(roleTipper, 0);
            // 邮件
            MailRedPointTipper mailTipper = new MailRedPointTipper();
            mailTipper.Init(this, 1);
            this.AddChild(mailTipper, 1);
            // 背包
            BagRedPointTipper bagTipper = new BagRedPointTipper();
            bagTipper.Init(this, 2);
            this.AddChild(bagTipper, 2);
            // 商城
            MallRedPointTipper mallTipper = new MallRedPointTipper();
            mallTipper.Init(this, 3);
            this.AddChild(mallTipper, 3);
            // 7日活动
            SvenDayRedPointTipper sevenTipper = new SvenDayRedPointTipper();
            sevenTipper.Init(this, 4);
            this.AddChild(sevenTipper, 4);
            // 限时活动
            LimitActivityRedPointTipper limitTipper = new LimitActivityRedPointTipper();
            limitTipper.Init(this, 5);
            this.AddChild(limitTipper, 5);
            // 精彩活动
            WonderfulActivityRedPointTipper wonderfulTipper = new WonderfulActivityRedPointTipper();
            wonderfulTipper.Init(this, 6);
            this.AddChild(wonderfulTipper, 6);
        }


        protected override void OnEffectByChild(int childIndex)
        {
            // Calls ForceRefreshChild for the reporting child's index instead of calling
            // ForceRefresh on this node.
            ForceRefreshChild(childIndex);
        }
    }
}
