/// <summary>
/// Builds part of the red-point tree for the welfare area: WelfareRedPointTipper fills three child
/// slots, LimitActivityRedPointTipper fills two, and the leaf classes shown here decide red from
/// server flags or the role's seven-day data. The leaves subscribe in SetListeners and unsubscribe
/// in UnsetListeners. Each of their callbacks or property changes calls ForceRefresh, which only
/// queues the node; the manager later calls OnEvaluate on it. A leaf's Update sets ShowRed, and
/// that notifies its parent through EffectByChild. The parents answer with ForceRefresh and
/// evaluate with Update(false), so their red state is the OR of their children.
/// </summary>
public class DynamicLimitActivityRedPoint : RedPoint.RPTTreeNode
{

    public DynamicLimitActivityRedPoint() { }

    protected override void OnInit()
    {
        base.OnInit();
    }

    protected override void SetListeners()
    {
        base.SetListeners();

        ServerRedPointManager.RedPointRegist(LimitActviityCallBack);

        // Queues a first evaluation. Init calls SetListeners, and without this the node would keep
        // the default false ShowRed until the first server callback.
        ForceRefresh();
    }

    /// <summary>
    /// The arguments are ignored, so any server red-point notification re-queues this node.
    /// OnEvaluate then reads the NEW_NOTIFY_Limit flag itself.
    /// </summary>
    void LimitActviityCallBack(params object[] args)
    {
        ForceRefresh();
    }

    protected override void UnsetListeners()
    {
        base.UnsetListeners();

        ServerRedPointManager.RedPointUnRegist(LimitActviityCallBack);
    }

    protected override void OnEvaluate()
    {
        base.OnEvaluate();

        Update(ServerRedPointManager.GetRedPoint(ServerRedPointType.NEW_NOTIFY_Limit));
    }

}


public class DynamicWonderfulActivityRedPointTipper : RedPoint.RPTTreeNode
{


    public DynamicWonderfulActivityRedPointTipper() { }

    protected override void OnInit()
    {
        base.OnInit();
    }

    protected override void SetListeners()
    {
        base.SetListeners();

        // Same callback pattern as DynamicLimitActivityRedPoint. The method name is shared, but
        // here it refreshes this node.
        ServerRedPointManager.RedPointRegist(LimitActviityCallBack);

        ForceRefresh();
    }

    void LimitActviityCallBack(params object[] args)
    {
        ForceRefresh();
    }

    protected override void UnsetListeners()
    {
        base.UnsetListeners();

        ServerRedPointManager.RedPointUnRegist(LimitActviityCallBack);
    }

    protected override void OnEvaluate()
    {
        base.OnEvaluate();

        // Red when either the Wonderful or the MONTHSIGN server flag is set.
        Update(ServerRedPointManager.GetRedPoint(ServerRedPointType.NEW_NOTIFY_Wonderful) || ServerRedPointManager.GetRedPoint(ServerRedPointType.NEW_NOTIFY_MONTHSIGN));
    }
}

//限时活动
public class LimitActivityRedPointTipper : RedPoint.RPTTreeNode
{
    public LimitActivityRedPointTipper() { }

    protected override void OnInit()
    {
        // Must come before AddChild. Init is called with the default maxChildCount of -1, so
        // childList is still null here and AddChild would only log an error.
        InitChildList(2);

        base.OnInit();

        DynamicLimitActivityRedPoint limitActivityRedPoint = new DynamicLimitActivityRedPoint();
        // Init runs the child's OnInit and SetListeners, so the child queues its own first
        // evaluation before it is stored in slot 0.
        limitActivityRedPoint.Init(this, 0);
        AddChild(limitActivityRedPoint, 0);

        WishRedPointTipper wishRedPointTipper = new WishRedPointTipper();
        wishRedPointTipper.Init(this, 1);
        AddChild(wishRedPointTipper, 1);
    }

    /// <summary>
    /// Every ShowRed assignment on a child arrives here through OnAction. The parent only re-queues
    /// itself, and the recomputation happens when the manager evaluates it.
    /// </summary>
    protected override void OnEffectByChild(int childIndex)
    {
        ForceRefresh();
    }

    protected override void OnEvaluate()
    {
        // Passing false as its own value makes OnUpdate take the OR of the children: slot 0 false
        // and slot 1 true gives ShowRed true.
        Update(false);//父类红点view那边调用，颗粒度到子类即可
    }
}

public class SvenDayRedPointTipper : RedPoint.RPTTreeNode
{
    public SvenDayRedPointTipper() { }

    protected override void OnInit()
    {
        // Registering sets powerTipAction to the manager's SetPowerTip, so each later ShowRed
        // assignment on this node feeds the power-tip tracking.
        Instance.Get<RedPointTiperManager>().RegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.SevenDayRedPointTipper, this);
    }

    protected override void SetListeners()
    {
        base.SetListeners();

        ObjectManager.mRole.sevenDayRecordData.StateChangedCallBack.AppendCalls(StateChangedCallBack);

        BindPropManager.BindProp(ObjectManager.mRole, "SevenDayObjStarNum", TotalStarsChanged, true);
        BindPropManager.BindProp(ObjectManager.mRole, "SevenDayObjStarAward", StateChanged, true);
        ServerRedPointManager.RedPointRegist(DynamicCallBack);
        // Evaluates at once rather than through ForceRefresh, so ShowRed is set and the parent
        // notified during Init itself.
        OnEvaluate();
    }
    void DynamicCallBack(params object[] args)
    {
        ForceRefresh();
    }

    void StateChanged(Galletro.Client.Core.IGameSceneObject sceneObj)
    {
        ForceRefresh();
    }

    void TotalStarsChanged(Galletro.Client.Core.IGameSceneObject sceneObj)
    {
        ForceRefresh();
    }

    void StateChangedCallBack(params object[] args)
    {
        ForceRefresh();
    }

    protected override void UnsetListeners()
    {
        base.UnsetListeners();
        ServerRedPointManager.RedPointUnRegist(DynamicCallBack);
        BindPropManager.UnBindProp(ObjectManager.mRole, "SevenDayObjStarNum", TotalStarsChanged);
        BindPropManager.UnBindProp(ObjectManager.mRole, "SevenDayObjStarAward", StateChanged);
        ObjectManager.mRole.sevenDayRecordData.StateChangedCallBack.RemoveCalls(StateChangedCallBack);
    }

    protected override void OnRelease()
    {
        base.OnRelease();

        Instance.Get<RedPointTiperManager>().UnRegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.SevenDayRedPointTipper);
    }

    protected override void OnEvaluate()
    {
        base.OnEvaluate();

        // Red when the seven-day record reports something or the server NEW_NOTIFY_ACTIVITY flag
        // is set.
        Update(ObjectManager.mRole.sevenDayRecordData.SevenDayRedPoint() || ServerRedPointManager.GetRedPoint(ServerRedPointType.NEW_NOTIFY_ACTIVITY));
    }
}

public class WelfareRedPointTipper : RedPoint.RPTTreeNode
{

    public WelfareRedPointTipper() { }

    protected override void OnInit()
    {
        // Allocates the three slots before any AddChild. The slot order (0 wonderful, 1 limit, 2
        // seven-day) is what ForceRefreshChild and panelRefreshAction indices refer to.
        InitChildList(3);

        base.OnInit();

        WonderfulActivityRedPointTipper wonderfulActivityRedPointTipper = new WonderfulActivityRedPointTipper();
        wonderfulActivityRedPointTipper.Init(this, 0);
        AddChild(wonderfulActivityRedPointTipper, 0);

        LimitActivityRedPointTipper limitActivityRedPointTipper = new LimitActivityRedPointTipper();
        limitActivityRedPointTipper.Init(this, 1);
        AddChild(limitActivityRedPointTipper, 1);

        SvenDayRedPointTipper sevenDayRedPointTipper = new SvenDayRedPointTipper();
        sevenDayRedPointTipper.Init(this, 2);
        AddChild(sevenDayRedPointTipper, 2);
        // Registered only after all three children are built and stored.
        Instance.Get<RedPointTiperManager>().RegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.WelfareRedPointTipper, this);
    }

    protected override void OnEffectByChild(int childIndex)
    {
        base.OnEffectByChild(childIndex);

        ForceRefresh();
    }

    /// <summary>
    /// Runs after each ShowRed assignment on this node. base.OnAction notifies the parent and
    /// refreshes this panel; then every child's panel is refreshed and reported to
    /// panelRefreshAction with its current ShowRed.
    /// </summary>
    protected override void OnAction()
    {
        base.OnAction();

        ForceRefreshAllChild();
    }

    protected override void OnEvaluate()
    {
        Update(false);//父类红点view那边调用，颗粒度到子类即可
    }

    protected override void OnRelease()
    {
        // Unregisters only this node. Its children are released by RPTTreeNode.Release, which
        // calls OnRelease first and then releases each child.
        Instance.Get<RedPointTiperManager>().UnRegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.WelfareRedPointTipper);
    }
}
