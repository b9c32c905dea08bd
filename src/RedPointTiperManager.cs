/*
 * Keeps registered red-point nodes by kind and index, evaluates queued nodes in small batches, and
 * folds their red states into one global power-tip flag. Initialize must run before nodes
 * register, since it creates the maps and builds the main-view and daily root trees; Release tears
 * them down. MineUpdate, called repeatedly, evaluates the nodes assigned on its previous call and
 * then hands one queued task to each free worker, so the number of worker objects caps evaluations
 * per call. SetPowerTip is installed as each registered node's powerTipAction. It tracks which
 * kinds currently have a red node and reports whether any do.
 */
using System;
using System.Collections.Generic;
using RedPoint;
using System.Linq;

/// <summary>
/// 红点管理器
/// </summary>
public class RedPointTiperManager
{
    public enum RedPointTippperKind
    {
        None = 0,
        MainViewRedPointTipper,
        RoleRedPointTipper,
        EquipRedPointTipper,
        EquipStrengthenRedPointTipper,
        EquipGemMountRedPointTipper,
        EquipCastRedPointTipper,
        EquipRefineRedPointTipper,
        EquipEnChantRedPointTipper,
        FashionRedPointTipper,
        WelfareRedPointTipper,
        MarkRedPointTipper,
        MarkAttributrRedPointTipper,
        SkillRedPointTipper,
        SkillItemRedPointTipper,
        ActiveSkillRedPointTipper,
        PassiveSkillRedPointTipper,
        PassiveItemRedPointTipper,
        MeridianRedPointTipper,
        MysticalBookTipper,

        SecretRedPointTipper,
        SecretTabItemGiftRedPointTipper,
        SecretTabItemRedPointTipper,
        SecretTabRedPointTipper,

        DailyRedPointTipper,
        DailyItemRedPointTipper,

        MountRedPointTipper,
        PartnerRedPointTipper,
        PartnerStarRedPointTipper,
        PartnerLevelRedPointTipper,
        PartnerVipRedPointTipper,
        PartnerHelpRedPointTipper,
        PartnerAwakeRedPointTipper,

        MailRedPointTipper,

        FriendTabRedPointTipper,
        FriendGiftRedPointTipper,
        FriendRedPointTipper,
        FriendRequestPointTipper,

        MARedPointTipper,
        MATestingRedPointTipper,
        CharacterRedPointTipper,
        BagRedPointTipper,
        ForgeRedPointTipper,

        RankDailyWagePiontTipper,
        RankRedPointTipper,
        RoleRankRedPointTipper,

        CampAwardTipper,
        ArenaRedPointTipper,

        GuildRedPointTipper,
        GuildNormalDonateRedPointTipper,
        GuildBossDonateRedPointTipper,
        GuildApplyRedPointTipper,
        GuildActivityRedPointTipper,

        AuctionRedPointTipper,
        AuctionSellRedPointTipper,
        AuctionBuyRedPointTipper,

        MallRedPointTipper,

        CardRedPointTipper,
        SnatchRedPointTipper,
        WishRedPointTipper,
        FundationRedPiontTipper,
        SevenDayRedPointTipper,

        /// <summary>
        /// Fixed value. Members before it are numbered implicitly, and SetPowerTip looks up
        /// PowerTipData by the numeric value, so inserting or reordering members changes which
        /// template a kind matches.
        /// </summary>
        ShopRedPointTipper = 71,
        ChildShopRedPointTipper,

        Max = 73,
    }

    public class TaskInfo
    {
        /// <summary>
        /// Owned one per node and created by the node. inQue stays true from AddTask until the node
        /// has been evaluated, which prevents duplicate queuing.
        /// </summary>
        public RPTTreeNode tipper;
        public bool inQue;
    }

    public class WorkerInfo
    {
        /// <summary>
        /// Reusable slot. Between Initialize and Release, every worker is either in freeWorkerQue
        /// or in workerList.
        /// </summary>
        public TaskInfo task;
    }

    /// <summary>
    /// Maps kind to (index to node); RegistRedPointTipper uses index 0 unless told otherwise.
    /// </summary>
    public Dictionary<RedPointTippperKind, Dictionary<int, RPTTreeNode>> redPointTipperMap;//红点集合 _kind_index
    /// <summary>
    /// A kind is present exactly while SetPowerTip considers one of its nodes red. Values are only
    /// ever true, so presence is what counts.
    /// </summary>
    public Dictionary<RedPointTippperKind, bool> powerTipDic;

    /// <summary>
    /// Overwritten from SystemSetting before workers are created. Later changes to it neither add
    /// nor remove workers.
    /// </summary>
    private int maxWorkerNum = 5; //worker num
    private bool isInit = false;

    private Queue<TaskInfo> taskQue;
    private Queue<WorkerInfo> freeWorkerQue;
    private List<WorkerInfo> workerList;

    private MainViewRedPointTipper mainViewTipper;
    private DailyRedPointTipper dailyZoneTipper;

    public Action<bool> powerTipAction;

    public RedPointTiperManager()
    {
    }

    public void Initialize()
    {
        // Runs first so the worker loop below uses the configured count; its arguments are
        // ignored.
        UpdateRedPointNumPerFrame(SystemSetting.ImageQuality);

        if (redPointTipperMap == null)
        {
            redPointTipperMap = new Dictionary<RedPointTippperKind, Dictionary<int, RPTTreeNode>>();
        }

        if (powerTipDic == null)
        {
            powerTipDic = new Dictionary<RedPointTippperKind, bool>();
        }

        if (freeWorkerQue == null)
        {
            freeWorkerQue = new Queue<WorkerInfo>();
        }

        if (workerList == null)
        {
            workerList = new List<WorkerInfo>();
        }

        // With a configured count of zero or less no workers exist, and queued nodes are never
        // evaluated.
        for (int i = 0; i < maxWorkerNum; i++)
        {
            WorkerInfo worker = new WorkerInfo();
            freeWorkerQue.Enqueue(worker);
        }

        //主界面红点
        mainViewTipper = new MainViewRedPointTipper();
        // Built after the map exists, because node Init runs OnInit, where nodes may call
        // RegistRedPointTipper.
        mainViewTipper.Init(null, 0);
        RegistRedPointTipper(RedPointTippperKind.MainViewRedPointTipper, mainViewTipper);

        dailyZoneTipper = new DailyRedPointTipper();
        dailyZoneTipper.Init(null, 1);

        // Set last. Refreshes queued while the trees were being built wait in taskQue until the
        // first MineUpdate after this.
        isInit = true;
    }

    //内存有移除
    public void Release()
    {
        isInit = false;

        if (freeWorkerQue != null)
        {
            freeWorkerQue.Clear();
        }
        freeWorkerQue = null;

        if (workerList != null)
        {
            workerList.Clear();
        }
        workerList = null;

        if (taskQue != null)
        {
            taskQue.Clear();
        }
        taskQue = null;

        if (powerTipDic != null)
        {
            powerTipDic.Clear();
        }

        powerTipDic = null;

        // Roots are released while redPointTipperMap still exists, so unregistration in their
        // OnRelease still reaches the map.
        if (mainViewTipper != null)
        {
            mainViewTipper.Release();
        }

        if (dailyZoneTipper != null)
        {
            dailyZoneTipper.Release();
        }

        UnRegistRedPointTipper(RedPointTippperKind.MainViewRedPointTipper);
        mainViewTipper = null;
        dailyZoneTipper = null;

        redPointTipperMap = null;

        powerTipAction = null;
    }

    public void MineUpdate()
    {
        if (!isInit)
        {
            return;
        }

        while (workerList.Count > 0)
        {
            // First phase: evaluate every node assigned on the previous call. An evaluation sets
            // ShowRed, and the parent's OnEffectByChild may call ForceRefresh, adding to taskQue.
            // A child evaluated on call N thus gets its parent assigned in the second phase of
            // call N and evaluated on call N+1.
            WorkerInfo worker = workerList[0];

            try
            {
                if (worker.task.tipper != null)
                {
                    worker.task.tipper.Evaluate();
                }
            }
            catch (Exception e)
            {
                // Logged and swallowed, so one failing node neither stops the others from being
                // evaluated nor keeps its worker out of the free queue.
                LogSystem.LogError(e);
            }
            freeWorkerQue.Enqueue(worker);
            workerList.Remove(worker);
            // Cleared only after evaluation, so refresh requests for this node made during its own
            // evaluation were not queued again.
            worker.task.inQue = false;
        }

        // Second phase: assign tasks in FIFO order, one per free worker. The rest wait for later
        // calls.
        while (taskQue != null && freeWorkerQue != null && taskQue.Count > 0 && freeWorkerQue.Count > 0)
        {
            TaskInfo task = taskQue.Dequeue();

            // A task without a tipper is dropped without taking a worker.
            if (task.tipper != null)
            {
                WorkerInfo worker = freeWorkerQue.Dequeue();
                worker.task = task;
                workerList.Add(worker);
            }
        }
    }

    public void AddTask(TaskInfo info)
    {
        if (taskQue == null)
        {
            taskQue = new Queue<TaskInfo>();
        }

        // No duplicate check here; nodes avoid double queuing by checking inQue before calling.
        info.inQue = true;
        taskQue.Enqueue(info);
    }

    public void RegistRedPointTipper(RedPointTippperKind kind, RPTTreeNode tipper, int index = 0)
    {
        if (tipper == null)
        {
            return;
        }

        // Requires Initialize: the map is null before it and after Release.
        if (!redPointTipperMap.ContainsKey(kind))
        {
            Dictionary<int, RPTTreeNode> map = new Dictionary<int, RPTTreeNode>();
            map.Add(index, tipper);

            redPointTipperMap.Add(kind, map);
        }
        else
        {
            // Registering the same kind and index again replaces the previous node.
            redPointTipperMap[kind][index] = tipper;
        }
        // Links the node's ShowRed setter to SetPowerTip.
        tipper.powerTipAction = SetPowerTip;
    }

    public void UnRegistRedPointTipper(RedPointTippperKind kind, int index = 0)
    {
        if (redPointTipperMap == null)
        {
            return;
        }
        if (redPointTipperMap.ContainsKey(kind))
        {
            redPointTipperMap[kind].Remove(index);
        }
    }

    public RPTTreeNode GetRedPointTipper(RedPointTippperKind kind)
    {
        if (redPointTipperMap == null)
        {
            return null;
        }
        Dictionary<int, RPTTreeNode> map;
        if (redPointTipperMap.TryGetValue(kind, out map) && map.Count > 0)
        {
            // When a kind has several indexes, which node is returned follows the dictionary's
            // enumeration order.
            return map.First().Value;
        }
        return null;
    }

    public RPTTreeNode GetRedPointTipper(RedPointTippperKind kind, int index)
    {
        if (redPointTipperMap == null)
        {
            return null;
        }
        Dictionary<int, RPTTreeNode> map;
        RPTTreeNode node;

        if (redPointTipperMap.TryGetValue(kind, out map) && map.Count > 0 && map.TryGetValue(index, out node))
        {
            return node;
        }

        return null;
    }

    public void UpdateRedPointNumPerFrame(params object[] args)
    {
        maxWorkerNum = SystemSetting.redPointNumPerFrame;
    }

    public void SetPowerTip(RedPointTiperManager.RedPointTippperKind kind, CRoleObject.FuncType funcType, int index, bool bShowRed)
    {
        // Ignored for kind None, for unregistered kinds, for kinds without a PowerTipData
        // template, and for functions the role has not activated.
        if (kind == RedPointTiperManager.RedPointTippperKind.None || !redPointTipperMap.ContainsKey(kind) ||
            !TemplateManager.GetTemplateData<PowerTipData>().HasTemplate((int)kind) || ObjectManager.mRole.CheckFuncActivity(funcType, false) == false)
        {
            return;
        }

        if (bShowRed)
        {
            powerTipDic[kind] = true;
        }
        else if (powerTipDic.ContainsKey(kind))
        {
            // A node turning off clears the kind only if no other registered node of that kind is
            // still red. With indexes 0 and 1 red, index 0 turning off keeps the kind, and index 1
            // turning off afterwards removes it.
            bool red = false;
            Dictionary<int, RPTTreeNode> dic = redPointTipperMap[kind];

            foreach (KeyValuePair<int, RPTTreeNode> pair in dic)
            {
                if (pair.Value.ShowRed)
                {
                    red = true;
                    powerTipDic[kind] = true;
                    break;
                }
            }

            if (!red)
            {
                powerTipDic.Remove(kind);
            }
        }

        // Reported on every accepted call, changed or not. It is true while at least one kind
        // remains in powerTipDic.
        if (powerTipAction != null)
        {
            powerTipAction(powerTipDic.Count > 0);
        }
    }
}
