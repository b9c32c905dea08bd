/*
 * Moves the role across the islands of one scene by walking to doors and waiting for teleports.
 * StartFindPath collects the current scene's doors from CrossSceneInfoData and builds a directed
 * island graph from them. TryCrossFindRoad then plans an island route with a Dijkstra search and
 * walks only the next leg. A leg end finishes the search only when the role is on the target
 * island and within minDistance. Otherwise the next leg starts when FindRoadAfterTeleport is
 * called again, through the SequenceControl CG-complete list or FindRoadTool, and replans from the
 * role's new position.
 */
using MathCore.Vector;
using System;
using System.Collections.Generic;
using UnityEngine;
//using Mono.Game;


public class TeleportFindRoad : FindRoadBase
{
    /// <summary>
    /// Rebuilt by every FindCrossPath. Entry 0 is the role's island at its current position, later
    /// entries are islands to reach, and the last holds the final target; it is a single target
    /// entry when no door crossing is needed.
    /// </summary>
    private List<CrossMapControl.CrossPathInfo> pathList;
    /// <summary>
    /// Doors of the current scene except Type 1, with Position and ToPostion built from their
    /// coordinates. Null until InitIslandDoors runs and again after Clear.
    /// </summary>
    private List<Door> doorList;

    /// <summary>
    /// Goal of the leg being walked, as opposed to findTargetPos; the interrupt check compares
    /// against it.
    /// </summary>
    private Vector3 tempSceneTargetPos = NullVector.NULL_VECTOR3;
    private string curSceneId = string.Empty;

    /// <summary>
    /// Islands of the doors nearest the target and nearest the role when the path was last planned.
    /// Both are empty when the scene has no doors, so they compare equal.
    /// </summary>
    private string findTargetIslandID = string.Empty;
    private string curIslandID = string.Empty;

    public override void StartFindPath(string toSceneID, Vector3 targetPos, float distance = 2, float offset = 0, Action callbackFun = null, Action<bool> pathFindOKCallback = null, bool transfer = false)
    {
        if (ObjectManager.mRole != null && targetPos != NullVector.NULL_VECTOR3 && this.CheckTargetPos(targetPos))
        {
            isAutoMoving = true;
            isMovePause = false;
            minDistance = distance;
            findTargetPos = targetPos;
            mAutoCompleteBackFun = callbackFun;

            // Must be set before InitIslandDoors, which keeps only doors whose scene matches it.
            curSceneId = GameSceneManager.sceneID.ToString();
            // Already within minDistance in 2D: the callback runs at once and no doors are loaded.
            // This shortcut needs a non-null callback.
            if (MathUtils.Distance2DLessEqual(findTargetPos, mCurPos, minDistance) && mAutoCompleteBackFun != null)
            {
                mAutoCompleteBackFun();

                isAutoMoving = false;
                return;
            }

            InitIslandDoors();
            TryCrossFindRoad();
        }
    }

    public void FindRoadAfterTeleport(params object[] args)
    {
        TryCrossFindRoad();
    }

    protected void TryCrossFindRoad()
    {
        // Registers the replanning callback only when a route was found, so the leg after a
        // teleport is planned from wherever the role lands.
        if (RefreshMovePath())
        {
            Instance.Get<SequenceControl>().onCGCompleteCallbacks.AppendCalls(FindRoadAfterTeleport);
            MoveTargetPoint(GetNextTargetPoint());
        }
    }

    protected bool RefreshMovePath()
    {
        bool found = false;

        // After Clear the target is the sentinel, so a late after-teleport call plans nothing.
        if (findTargetPos != NullVector.NULL_VECTOR3)
        {
            found = FindCrossPath(findTargetPos);
        }
        return found;
    }

    protected Vector3 GetNextTargetPoint()
    {
        // Example: [A at role, A, B, C at target] returns entry 1's toPos and drops entry 0; a
        // single-entry list returns findTargetPos unchanged. Each replan rebuilds the list, so
        // only one leg is consumed per plan.
        Vector3 targetPos = findTargetPos;
        // 第一个点是当前场景，后面的是需要跳转的场景，
        if (pathList.Count >= 2)
        {
            CrossMapControl.CrossPathInfo pathInfo = pathList[1];
            targetPos = pathInfo.toPos;
            pathList.RemoveAt(0);
        }
        return targetPos;
    }

    protected void MoveTargetPoint(Vector3 targetPos)
    {
        // Same start sequence as a same-scene move but aimed at one leg. Without a role or dynamic
        // unit, the leg goal becomes the sentinel, which disables the interrupt check.
        if (ObjectManager.mRole != null && ObjectManager.mRole.mDynamicUnit != null)
        {
            isAutoMoving = true;
            isMovePause = false;
            tempSceneTargetPos = targetPos;
            GameSceneManager.scene.mapPath.pathFindFaildBack = PathFindFaildCallback;
            ObjectManager.mRole.mDynamicUnit.Stop();
            ObjectManager.mRole.mDynamicUnit.FindPathMove(targetPos, ObjectManager.mRole.mfMoveSpeed, true, 30);
            if (!GameSceneManager.scene.mapPath.pathFindResult)
                Clear();
            else
                FindRoadTool.FindRoadShowEffect(true);
            ObjectManager.mRole.mDynamicUnit.pathEndListener = PathEndListener;
            ObjectManager.mRole.mDynamicUnit.pathInterruptedListener = PathInterruptedListener;
            ObjectManager.mRole.mDynamicUnit.pathNextPointListener = PathNextPointListener;

            ObjectManager.mRole.ChangeFindRoadState(1);
        }
        else
        {
            tempSceneTargetPos = NullVector.NULL_VECTOR3;
        }
    }
    #region 寻路事件监听回调
    /// <summary>
    /// 路径点已经移动
    /// </summary>
    protected void PathNextPointListener(Vector3 nextPathPoint)
    {
        if (ObjectManager.mRole != null)
        {
            GameCommand.RequstMove(1, ObjectManager.mRole.mVisualTrans.position.x,
                                            ObjectManager.mRole.mVisualTrans.position.z,
                                            nextPathPoint.x, nextPathPoint.z, ObjectManager.mRole.mVisualTrans.position.y);
        }
    }

    /// <summary>
    /// 寻路被打断
    /// </summary>
    /// <param name="postion"></param>
    protected void PathInterruptedListener(Vector3 postion)
    {
        if (ObjectManager.mRole != null)
        {
            GameCommand.RequstStop(ObjectManager.mRole.mVisualTrans.position.x,
                    ObjectManager.mRole.mVisualTrans.position.y,
                    ObjectManager.mRole.mVisualTrans.position.z,
                    MathUtils.DegToRad(ObjectManager.mRole.mVisualTrans.rotation.eulerAngles.y));

            // Leaves find-road state only when interrupted within 2 units of the current leg goal,
            // not the final target.
            if (mCurPos != NullVector.NULL_VECTOR3 && tempSceneTargetPos != NullVector.NULL_VECTOR3 && MathUtils.Distance2DLessEqual(mCurPos, tempSceneTargetPos, 2))
            {
                ObjectManager.mRole.ChangeFindRoadState(0);
            }
        }
    }

    /// <summary>
    /// 寻路结束
    /// </summary>
    protected void PathEndListener()
    {
        if (ObjectManager.mRole != null)
        {
            GameCommand.RequstStop(ObjectManager.mRole.mVisualTrans.position.x,
                                ObjectManager.mRole.mVisualTrans.position.y,
                                ObjectManager.mRole.mVisualTrans.position.z,
                                MathUtils.DegToRad(ObjectManager.mRole.mVisualTrans.rotation.eulerAngles.y));
        }

        // Pausing while isAutoMoving stays true keeps the search alive between legs. Example:
        // ending at a door on island A with the target on B leaves curIslandID as A, so there is
        // no callback or Clear. After the teleport, a replan sets curIslandID to B and the last
        // leg can complete.
        isMovePause = true;
        if (curIslandID == findTargetIslandID && MathUtils.Distance2DLessEqual(findTargetPos, mCurPos, minDistance))
        {
            if (mAutoCompleteBackFun != null)
                mAutoCompleteBackFun();

            //关键做个最后判断，防止自动移动还没完成就到了最后一点
            Clear();
        }

        ObjectManager.mRole.ChangeFindRoadState(0);
    }


    protected void PathStopListener(bool result)
    {
        if (result && isAutoMoving)
        {
            if (MathUtils.Distance2DLessEqual(findTargetPos, mCurPos, minDistance))
            {
                if (mAutoCompleteBackFun != null)
                    mAutoCompleteBackFun();

                BreakAutoMove();

            }
        }
    }

    protected void PathFindFaildCallback()
    {
        // Reports the failure and hides the effect but keeps the route state; MoveTargetPoint
        // clears it when pathFindResult is false.
        SystemText.ShowNoneSystemText(TextManager.GetSysString("sys_findPath_001"));
        FindRoadTool.FindRoadShowEffect(false);
    }
    #endregion

    public override void Clear()
    {
        // Unregistering first means no later CG completion replans this cleared search.
        Instance.Get<SequenceControl>().onCGCompleteCallbacks.RemoveCalls(FindRoadAfterTeleport);

        mAutoCompleteBackFun = null;
        findTargetPos = NullVector.NULL_VECTOR3;
        isAutoMoving = false;
        this.isMovePause = true;
        findTargetSceneID = -1;
        if (pathList != null)
        {
            pathList.Clear();
        }
        pathList = null;
        if (doorList != null)
        {
            doorList.Clear();
        }
        doorList = null;
        // GenarateSceneGraph creates isLandName only when it is null and otherwise appends to it,
        // so this reset keeps islands of an earlier search out of the next graph.
        isLandName = null;
        isLandGraph = null;
    }

    public override void BreakAutoMove()
    {
        Clear();
        StopAutoMove();
    }

    #region 停止移动
    protected override void StopAutoMove()
    {
        if (ObjectManager.mRole != null && ObjectManager.mRole.mDynamicUnit != null)
        {
            FindRoadTool.FindRoadShowEffect(false);
            ObjectManager.mRole.ChangeFindRoadState(0);

            ObjectManager.mRole.mDynamicUnit.Stop();
            GameCommand.RequstStop(ObjectManager.mRole.mVisualTrans.position.x,
                                    ObjectManager.mRole.mVisualTrans.position.y,
                                    ObjectManager.mRole.mVisualTrans.position.z,
                                    MathUtils.DegToRad(ObjectManager.mRole.mVisualTrans.rotation.eulerAngles.y));
        }
    }
    #endregion

    #region 岛内门跳转法方法

    private void InitIslandDoors()
    {
        // Without mSceneDoors, the door list keeps its current value (null after Clear), and
        // FindCrossPath then plans a direct walk.
        if (Instance.Get<GameUnity>().mCrossMapControl.mSceneDoors != null)
        {
            doorList = new List<Door>();

            CrossSceneInfoData data = TemplateManager.GetTemplateData<CrossSceneInfoData>();
            if (data != null)
            {
                foreach (CrossSceneInfo sceneInfo in data.GetAll())
                {
                    if (sceneInfo.ID != curSceneId)
                    {
                        continue;
                    }

                    for (int j = 0; j < sceneInfo.Doors.Count; j++)
                    {
                        // 内部传送点不要的:
                        if (sceneInfo.Doors[j].Type == 1)
                        {
                            continue;
                        }

                        Door door = sceneInfo.Doors[j];
                        door.Position = new Vector3(door.PosX, door.PosY, door.PosZ);
                        door.ToPostion = new Vector3(door.TPosX, door.TPosY, door.TPosZ);
                        door.SceneID = sceneInfo.ID;
                        doorList.Add(door);
                    }
                }
            }

            GenarateSceneGraph();
        }
    }

    /// <summary>
    /// Distances at or above this count as unreachable; the 20000 filled in by GenarateSceneGraph
    /// is above it.
    /// </summary>
    private const int maxSize = 1000;
    private List<string> isLandName;
    /// <summary>
    /// Directed adjacency matrix indexed like isLandName: 1 where a door leads from the row island
    /// to the column island, 20000 elsewhere, the diagonal included.
    /// </summary>
    private int[,] isLandGraph;

    private void GenarateSceneGraph()
    {
        // Example: doors A to B and B to C give names [A, B, C] and set entries [0,1] and [1,2] to
        // 1, with no route back from C.
        for (int i = 0; i < doorList.Count; i++)
        {
            if (isLandName == null)
            {
                isLandName = new List<string>();
            }

            if (!isLandName.Contains(doorList[i].IslandID))
            {
                isLandName.Add(doorList[i].IslandID);
            }

            if (!isLandName.Contains(doorList[i].ToIslandID))
            {
                isLandName.Add(doorList[i].ToIslandID);
            }
        }

        if (isLandName == null)
        {
            isLandName = new List<string>();
        }

        isLandGraph = new int[isLandName.Count, isLandName.Count];
        for (int i = 0; i < isLandName.Count; i++)
        {
            for (int j = 0; j < isLandName.Count; j++)
            {
                isLandGraph[i, j] = 20000;
            }
        }

        for (int i = 0; i < doorList.Count; i++)
        {
            int startIndex = GetIslandIndex(isLandName, doorList[i].IslandID);
            int endIndex = GetIslandIndex(isLandName, doorList[i].ToIslandID);
            if (startIndex >= 0 && endIndex >= 0)
            {
                isLandGraph[startIndex, endIndex] = 1;
            }
        }
    }

    /// <summary>
    /// Linear search by string equality; returns -1 when absent, which callers treat as no route.
    /// </summary>
    private int GetIslandIndex(List<string> list, string strIslandName)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (strIslandName == list[i])
            {
                return i;
            }
        }

        return -1;
    }

    private bool GetShortedScene(string startIslandID, string toIslandID, ref List<CrossMapControl.CrossPathInfo> pathInfo)
    {
        int start = GetIslandIndex(isLandName, startIslandID);
        int end = GetIslandIndex(isLandName, toIslandID);

        if (start < 0 || end < 0)
        {
            return false;
        }

        int[] path = new int[isLandName.Count];
        int numShorted = this.GetShortedPath(isLandGraph, this.isLandName.Count, start, end, ref path);
        // A total of maxSize or more means the target island was never reached through doors.
        if (numShorted >= maxSize)
        {
            return false;
        }

        if (numShorted < 0)
        {
            return false;
        }

        // path runs from the start island to the end island. Every island before the target
        // becomes an entry with only toSceneID set, e.g. A and B for a route A, B, C. Returns true
        // only if at least one entry was added.
        for (int i = 0; i < path.Length; i++)
        {
            string strIslanedd = isLandName[path[i]];

            if (strIslanedd == toIslandID)
            {
                break;
            }

            CrossMapControl.CrossPathInfo info = new CrossMapControl.CrossPathInfo();
            info.toSceneID = strIslanedd;

            pathInfo.Add(info);
        }

        return pathInfo.Count > 0;
    }

    /// <summary>
    /// Dijkstra over G from start: D holds the best known hop count and prev the predecessor. The
    /// return value is D[end], with path filled with island indices from start to end.
    /// </summary>
    private int GetShortedPath(int[,] G, int length, int start, int end,
                                ref int[] path) //精确迪杰斯特拉算法 
    {
        bool[] final = new bool[length]; //加入S集合标记 
        int min;
        int cur = 0;
        int[] D = new int[length]; //保存start到其它顶点的路径长度 
        int[] prev = new int[length]; //保存path[v]的前驱

        //初始化 
        for (int i = 0; i < length; i++)
        {
            final[i] = false;
            D[i] = G[start, i];
            // Unreachable neighbours get predecessor 0 until a shorter route replaces it.
            if (D[i] > maxSize)
                prev[i] = 0;
            else
                prev[i] = start;
        }

        path[0] = end;
        D[start] = 0; //start到start的路径设为0 
        final[start] = true; //将起点加入集合中 
        //开始主循环，每次求得start到某个顶点的最短路径，并将该顶点加入S中，直到所有顶点都加入S中 
        for (int i = 1; i < length; i++)
        {
            // Picks the closest unsettled vertex. Vertices at maxSize or beyond are never picked,
            // and if none qualifies, cur keeps its previous value.
            min = maxSize; //随便赋值，用最小值用 
            //寻找start到集合U中路径最小的顶点u 
            for (int j = 0; j < length; j++)
            {
                if (!final[j] && D[j] < min)
                {
                    cur = j;
                    min = D[j];
                }
            }
            final[cur] = true; //将u加入S中 
            //更新与cur相连的顶点的最短路径 
            for (int k = 0; k < length; k++)
            {
                if (!final[k] && min + G[cur, k] < D[k])
                {
                    D[k] = min + G[cur, k];
                    prev[k] = cur;
                }
            }
        }


        if (end < 0)
            return -1;

        // Walks predecessors back from end, writing them after path[0] = end, and stops with -1 if
        // the chain gets as long as the island count. Trace: prev 2 to 1 to 0 gives [2, 1, 0].
        int curPos = end;
        int curLength = 0;
        while (curPos != start)
        {
            curLength++;
            if (curLength >= path.Length)
                return -1;
            path[curLength] = prev[curPos];
            curPos = prev[curPos];
        }

        // Reverses the first curLength + 1 entries in place; e.g. [2, 1, 0] becomes [0, 1, 2] with
        // one swap.
        for (int k = curLength; k > curLength / 2; k--)
        {
            int temp = path[curLength - k];
            path[curLength - k] = path[k];
            path[k] = temp;
        }

        return D[end];
    }

    public bool FindCrossPath(Vector3 toPos)
    {
        pathList = new List<CrossMapControl.CrossPathInfo>();

        // With no doors there is nothing to cross: one direct entry, and both island IDs empty, so
        // PathEndListener's island test passes.
        if (doorList == null || doorList.Count == 0)
        {
            curIslandID = string.Empty;
            findTargetIslandID = string.Empty;
            CrossMapControl.CrossPathInfo directInfo = new CrossMapControl.CrossPathInfo();
            directInfo.toSceneID = string.Empty;
            directInfo.toPos = toPos;
            pathList.Add(directInfo);
            return true;
        }

        // Only doors closer than 1000 in 2D count; if none is, door 0 is used. The target's island
        // is taken from the nearest door.
        float dis = 1000;
        int index = 0;
        for (int i = 0; i < doorList.Count; i++)
        {
            float tempDis = MathUtils.Distance2D(toPos, doorList[i].Position);
            if (tempDis < dis)
            {
                dis = tempDis;
                index = i;
            }
        }

        string toIslandID = doorList[index].IslandID;
        findTargetIslandID = toIslandID;

        // 取角色位置所在的level
        dis = 1000;
        index = 0;
        for (int i = 0; i < doorList.Count; i++)
        {
            // The role's island is found the same way from its dynamic unit position, which must
            // exist here.
            float tempDis = MathUtils.Distance2D(ObjectManager.mRole.mDynamicUnit.position, doorList[i].Position);
            if (tempDis < dis)
            {
                dis = tempDis;
                index = i;
            }
        }

        string startIslandID = doorList[index].IslandID;


        curIslandID = startIslandID;

        if (String.IsNullOrEmpty(startIslandID) || startIslandID == toIslandID)
        {
            CrossMapControl.CrossPathInfo crossPathInfo = new CrossMapControl.CrossPathInfo();
            crossPathInfo.toSceneID = toIslandID;
            crossPathInfo.toPos = toPos;

            pathList.Add(crossPathInfo);

            return true;
        }

        if (GetShortedScene(startIslandID, toIslandID, ref pathList))
        {
            CrossMapControl.CrossPathInfo crossPathInfo = new CrossMapControl.CrossPathInfo();
            crossPathInfo.toSceneID = toIslandID;
            crossPathInfo.toPos = toPos;

            pathList.Add(crossPathInfo);

            // 赋值要跳转的门
            for (int i = 0; i < pathList.Count; i++)
            {
                if (i < (pathList.Count - 1))
                {
                    CrossMapControl.CrossPathInfo currCrossPathInfo = pathList[i];
                    CrossMapControl.CrossPathInfo nextCrossPathInfo = pathList[i + 1];

                    for (int j = 0; j < doorList.Count; j++)
                    {
                        if (doorList[j].ToIslandID == nextCrossPathInfo.toSceneID
                            && doorList[j].IslandID == currCrossPathInfo.toSceneID)
                        {
                            currCrossPathInfo.toPos = doorList[j].Position;
                            break;
                        }
                    }
                }
            }

            // 把当前岛的点加到第一个位置
            CrossMapControl.CrossPathInfo currPathInfo = new CrossMapControl.CrossPathInfo();
            currPathInfo.toSceneID = startIslandID;
            currPathInfo.toPos = ObjectManager.mRole.mDynamicUnit.position;
            // Inserting the role's own entry at index 0 makes GetNextTargetPoint read index 1, the
            // first door to walk to. Example: route A, B, then target C gives [A at role, A, B,
            // C].
            pathList.Insert(0, currPathInfo);

            return true;
        }

        return false;
    }
    #endregion
}
