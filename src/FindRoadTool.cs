/*
 * Starts and manages the role's automatic path-finding. FindPath checks the role, then either
 * picks one of four long-lived finder objects and starts it, or, when the role cannot move yet,
 * parks the request in a repeating timer that retries until it can. The chosen finder is kept in
 * mFindPath, and every later query, break, callback lookup and after-teleport retry goes through
 * it. Switching finders clears the previous one first. Finders report arrival through the end
 * callback, to which this class always appends hiding the find-road effect on the main panel.
 */
using MathCore.Vector;
using System;
using UnityEngine;

public class FindRoadTool
{
    #region 属性

    private static SameSceneFindRoad mSameFind = new SameSceneFindRoad();

    private static TeleportFindRoad mTeleportFind = new TeleportFindRoad();

    private static CrossSceneFindRoad mCrossFind = new CrossSceneFindRoad();

    private static MapFindRoad mMapFind = new MapFindRoad();

    /// <summary>
    /// Finder chosen by the last StartFindPath, always one of the four instances above. It is null
    /// until the first search, and Clear does not reset it.
    /// </summary>
    private static FindRoadBase mFindPath;

    /// <summary>
    /// One-shot flag: when true, the next cross-scene search skips the MessageHandler.Transfer
    /// query, and any cross-scene start resets it to false.
    /// </summary>
    public static bool canCrossScene = false;

    /// <summary>
    /// False before any search. A teleport finder paused between legs keeps this true while
    /// isSynServerPos turns false.
    /// </summary>
    public static bool isAutoMoving
    {
        get
        {
            if (mFindPath == null)
            {
                return false;
            }
            return mFindPath.isAutoMoving;
        }
    }
    /// <summary>
    /// 是否同 服务器里同步自己座标
    /// </summary>
    public static bool isSynServerPos
    {
        get
        {
            if (mFindPath == null)
            {
                return false;
            }
            return mFindPath.isAutoMoving && !mFindPath.isMovePause;
        }
    }

    //延迟开始自动寻路文件唯一标示
    private const string FindRoadTimerKey = "FindRoadTimerKey";
    /// <summary>
    /// 跳过C#拦截自动寻路setp1，用于脚本做出先拦截在自动寻路操作
    /// </summary>
    public static bool skipCheckStartUpFind = false;
    #endregion  

    #region AI寻路

    private enum FindType
    {
        Normal,
        Map,
    }


    /// <summary>
    /// Scratch values for TryMoveToTarget, overwritten on each step; radius is both the step length
    /// and the give-up distance.
    /// </summary>
    static Vector3 dir = Vector3.zero;
    static Vector3 tryStep = Vector3.zero;
    static Vector3 nextTarget = Vector3.zero;
    static float radius = 5;

    public static void BreakAutoMove()
    {
        if (mFindPath != null && mFindPath.isAutoMoving)
        {
            mFindPath.BreakAutoMove();
        }

        // Also drops a request parked by StartDelayMove, so it cannot start after the break.
        TimerManager.Destroy(FindRoadTimerKey);
    }

    public static void FindPath(string sceneId, Vector3 pos, float distance = 2, Action callBack = null, Action<bool> pathFindOKCallback = null, float offset = 0f, bool bTransfer = true)
    {
        var role = ObjectManager.mRole;
        if (role == null || role.mDead == 1)
        {
            return;
        }

        // Only an immediate start runs CheckFindPath, which can veto with a system message; a
        // queued request skips it.
        if (CheckRoleMove())
        {
            if (CheckFindPath())
            {
                StartFindPath(FindType.Normal, sceneId, pos, bTransfer, distance, offset, callBack, pathFindOKCallback);
            }
        }
        else
        {
            StartDelayMove(FindType.Normal, sceneId, pos, distance, offset, callBack, bTransfer);
        }
    }

    private static bool CheckFindPath()
    {
        var role = ObjectManager.mRole;
        //falling 是一个预留接口，功能还未实现
        bool falling = false;

        int clevel = 0;
        // clevel is filled by SampleHeight at the role's position; a value above 0, like an active
        // CheckQingGonging, blocks the search.
        GameSceneManager.scene.SampleHeight(role.mDynamicUnit.position, out clevel, 1f);

        if (role.mDynamicUnit.yMoveControl.CheckQingGonging() || falling || clevel > 0)
        {
            SystemText.ShowNoneSystemText(TextManager.GetSysString("sys_findPath_001"));
            return false;
        }
        return true;
    }
    /// <summary>
    /// Recursively steps back from an unwalkable target toward the role by radius (5) units per
    /// call; once the target is within one step of the role (or at its position) with no walkable
    /// point found, it gives NullVector.NULL_VECTOR3.
    /// </summary>
    public static Vector3 TryMoveToTarget(Vector3 target)
    {
        GameScene gs = GameSceneManager.scene;
        bool walkable = gs.IsValidForWalk(target);
        if (walkable)
        {
            return target;
        }
        else
        {
            // Example: an unwalkable target 12 units from the role steps back to 7 units, then to
            // 2 units; if neither point is walkable, the 2-unit point is within radius and the
            // sentinel is returned. A walkable point is returned even inside radius, because
            // walkability is tested first.
            if (Vector3.Distance(target, ObjectManager.mRole.Position) <= radius)
                return NullVector.NULL_VECTOR3;
            dir = (target - ObjectManager.mRole.Position).normalized;
            tryStep = dir * radius;
            nextTarget = target - tryStep;
            return TryMoveToTarget(nextTarget);
        }
    }

    //这里要更新速度！
    /// <summary>
    /// 玩家速度改变后要自动寻路路线也要发生变化
    /// </summary>
    public static void UpdateRoleSpeed()
    {
        if (ObjectManager.mRole != null && ObjectManager.mRole.mDynamicUnit != null)
            ObjectManager.mRole.mDynamicUnit.speed = ObjectManager.mRole.mfMoveSpeed;
    }

    /// <summary>
    /// 开始寻路
    /// </summary>
    /// <param name="type">寻路类型</param>
    /// <param name="sceneId">场景ID</param>
    /// <param name="pos">目标位置</param>
    /// <param name="distance">跟目标的允许距离</param>
    /// <param name="pathEndCallback">到达目标点后调用的回调方法</param>
    private static void StartFindPath(FindType type, string sceneId, Vector3 pos, bool bTransfer, float distance = 2,
                                        float offset = 0, Action pathEndCallback = null, Action<bool> pathFindOKCallback = null)
    {
        // Scene IDs compare as strings, so sceneId must match sceneID.ToString() exactly to count
        // as the current scene.
        string curSceneId = GameSceneManager.sceneID.ToString();

        int eTransfer = 0;
        bool bMultiTarget = false;
        if (type == FindType.Map)
        {
            CheckPathClear(mMapFind);
        }
        else
        {
            if (sceneId == curSceneId)
            {
                if (sceneId == "7" || sceneId == "57")
                {
                    CheckPathClear(mTeleportFind);
                }
                else
                {
                    CheckPathClear(mSameFind);
                }
            }
            else
            {
                //询问cg要不要飞
                if (bTransfer && !canCrossScene)
                {
                    // int.Parse throws on a non-numeric sceneId. Only a result of 1 sets
                    // bMultiTarget below.
                    eTransfer = MessageHandler.Transfer(int.Parse(sceneId));
                }
                canCrossScene = false;
                CheckPathClear(mCrossFind);
            }
        }
        bMultiTarget = eTransfer == 1;
        // Appending to the delegate makes the end callback non-null even when the caller passed
        // null, and the effect is hidden after the caller's own callback has run.
        pathEndCallback += () => { FindRoadShowEffect(false); };
        mFindPath.StartFindPath(sceneId, pos, distance, offset, pathEndCallback, pathFindOKCallback, bMultiTarget);
    }

    private static void CancelTranser(PromptType data)
    {
    }

    private static void CheckPathClear(FindRoadBase findroad)
    {
        // The old finder is cleared only when switching. Re-selecting the same finder leaves its
        // state for its StartFindPath to overwrite.
        if (mFindPath != null)
            if (mFindPath != findroad)
            {
                mFindPath.Clear();
            }
        mFindPath = findroad;
    }

    /// <summary>
    /// 检查角色能否寻路
    /// </summary>
    private static bool CheckRoleMove()
    {
        //返回true时，脚本将立即执行寻路功能

        CRoleObject crole = ObjectManager.mRole;
        // Consumed by the first check that sees it, which returns true without looking at the
        // role.
        if (skipCheckStartUpFind)
        {
            skipCheckStartUpFind = false;
            return true;
        }

        // Any one of these sends the request to the delay queue: no role, mCantMove set to 1,
        // RoleJoyControl false, a skill playing, or no dynamic unit or role control.
        if (crole == null || crole.mCantMove == 1 || !crole.RoleJoyControl || crole.IsPlaySkill || crole.mDynamicUnit == null || crole.mRoleControl == null)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 不能移动时，派发自动寻路命令
    /// </summary>
    private static void StartDelayMove(FindType type, string sceneId, Vector3 pos, float distance = 2,
                                        float offset = 0, Action callbackFun = null, bool bTransfer = true)
    {
        const float delayTime = 0;
        // While a request is parked, later ones are ignored, so the first one wins. The seven
        // values are packed in the order OnDelayRoleMove unpacks them.
        if (!TimerManager.IsHaveTimer(FindRoadTimerKey))
        {
            TimerManager.AddTimerRepeat(FindRoadTimerKey, delayTime, OnDelayRoleMove, new object[] { type, sceneId, pos, distance, offset, callbackFun, bTransfer });
        }
    }

    private static void OnDelayRoleMove(params object[] args)
    {
        // Polled on every tick; the timer is destroyed before starting, so the parked request
        // starts only once.
        if (CheckRoleMove() && args.Length == 7)
        {
            TimerManager.Destroy(FindRoadTimerKey);

            FindType type = (FindType)args[0];
            string sceneId = args[1] as string;
            Vector3 pos = (Vector3)args[2];
            float distance = (float)args[3];
            float offset = (float)args[4];
            Action action = args[5] as Action;
            bool bTransfer = (bool)args[6];

            StartFindPath(type, sceneId, pos, bTransfer, distance, offset, action);
        }
    }

    /// <summary>
    /// 清空状态
    /// </summary>
    public static void Clear()
    {
        mTeleportFind.Clear();
        mSameFind.Clear();
        mCrossFind.Clear();
        mMapFind.Clear();
    }

    public static void TryFindRoadAfterTeleport()
    {
        if (mFindPath == null)
        {
            return;
        }

        // Acts only when the active finder is the teleport one. With a config delay, the finder is
        // re-read when the timer fires, so a finder switched in the meantime makes the retry
        // return.
        if (mFindPath as TeleportFindRoad != null)
        {
            int delayTime = UtilTools.IntParse(GameConfigManager.GetConfigDataById("TryCrossFindRoadTimeKeyValue"), 0);
            if (delayTime == 0)
            {
                TeleportFindRoad find = mFindPath as TeleportFindRoad;
                if (find == null)
                {
                    return;
                }
                find.FindRoadAfterTeleport(new object[] { });
            }
            else
            {
                TimerManager.AddTimer("TryCrossFindRoadTimeKey", delayTime, args =>
                {
                    TeleportFindRoad find = mFindPath as TeleportFindRoad;
                    if (find == null)
                    {
                        return;
                    }
                    find.FindRoadAfterTeleport(new object[] { });
                });
            }
        }
    }

    public static void TryCrossFindRoad()
    {
        if (mFindPath == null)
        {
            return;
        }

        // MapFindRoad derives from CrossSceneFindRoad, so this also retries when the map finder is
        // active. It shares the config delay and the timer key with TryFindRoadAfterTeleport.
        if (mFindPath as CrossSceneFindRoad != null)
        {
            int delayTime = UtilTools.IntParse(GameConfigManager.GetConfigDataById("TryCrossFindRoadTimeKeyValue"), 0);
            if (delayTime == 0)
            {
                CrossSceneFindRoad find = mFindPath as CrossSceneFindRoad;
                if (find == null)
                {
                    return;
                }
                find.TryCrossFindRoad();
            }
            else
            {
                TimerManager.AddTimer("TryCrossFindRoadTimeKey", delayTime, args =>
                {
                    CrossSceneFindRoad find = mFindPath as CrossSceneFindRoad;
                    if (find == null)
                    {
                        return;
                    }
                    find.TryCrossFindRoad();
                });
            }
        }
    }

    public static void FindRoadShowEffect(bool result)
    {
        // Acts only while PlayerMainPanel is open; the bool travels as args[0] to
        // OnCallPlayerMainViewPanel.
        if (UIManager.HasPanel<PlayerMainPanel>())
        {
            UIManager.CallPanelFunc<PlayerMainPanel>(OnCallPlayerMainViewPanel, result);
        }
    }

    static void OnCallPlayerMainViewPanel(PanelLogic view, params object[] args)
    {
        if (view == null)
        {
            return;
        }

        PlayerMainPanel tmpview = view as PlayerMainPanel;
        if (tmpview != null)
        {
            tmpview.FindRoadCallBack((bool)args[0]);
        }
    }


    /// <summary>
    /// 获取寻路目标点的回调函数
    /// </summary>
    /// <param name="tarPos"></param>
    /// <param name="sceneID"></param>
    /// <param name="minDis"></param>
    /// <returns></returns>
    public static Action GetCallback(ref Vector3 tarPos, ref int sceneID, ref float minDis)
    {
        // Without an active finder, the out values become the sentinel position and scene -1,
        // minDis is left unchanged, and null is returned.
        if (mFindPath != null)
        {
            return mFindPath.GetCallBack(ref tarPos, ref sceneID, ref minDis);
        }
        else
        {
            tarPos = NullVector.NULL_VECTOR3;
            sceneID = -1;
            return null;
        }
    }
    /// <summary>
    /// 进入新的地图寻路
    /// </summary>
    public static void FindRoadAfterTeleport()
    {
        // Unlike TryFindRoadAfterTeleport, this always targets the teleport finder, whether or not
        // it is the active one.
        if (mTeleportFind != null)
        {
            // 为了进入地图后能立即显示寻路效果,进入场景以后延迟 显示岛内的寻路效果
            TimerManager.AddDelayTimer("FindRoadAfterTeleportDelay", 1.0f,
                args => { mTeleportFind.FindRoadAfterTeleport(new object[] { }); });
        }
    }

    #endregion
}
