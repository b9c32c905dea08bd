/*
 * Finds a route to a target scene through scene-to-scene doors, then turns it into a list of
 * waypoints, each a scene plus a position to walk to. Start loads the door templates once, keyed
 * by scene ID, and builds a square directed graph where each door is an edge of cost 1.
 * FindCrossPath needs the current scene from OnEnterScene and uses the position from SetRolePos.
 * It runs Dijkstra (GetShortedPath) through GetShortedScene, then fills each hop's position from
 * the door that leads onward.
 */
using System.Collections;
using System.Collections.Generic;
using ClientService;
using UnityEngine;
/// <summary>
/// 跨地图寻路控制器
/// </summary>
public class CrossMapControl : MonoBehaviour
{
    /// <summary>
    /// One waypoint: the scene to be in and the position to reach there.
    /// </summary>
    public class CrossPathInfo
    {
        public string toSceneID = string.Empty;
        public Vector3 toPos = Vector3.zero;
    }
    /// <summary>
    /// Any distance at or above this counts as unreachable. The graph's no-edge value of 20000 is
    /// above it, so such entries are never picked as the nearest node.
    /// </summary>
    private const int maxSize = 1000;
    private string mstrCurSceneID;
    private Vector3 mRolePos = Vector3.zero;
    /// <summary>
    /// Scene ID to that scene's door list, filled from the CrossSceneInfo templates.
    /// </summary>
    public Dictionary<string, List<Door>> mSceneDoors;
    /// <summary>
    /// Adjacency matrix indexed by positions in mScenesName: 1 where a door leads from row scene to
    /// column scene, 20000 elsewhere.
    /// </summary>
    private int[,] mSceneGraph;
    private List<string> mScenesName = new List<string>();
    public void Start()
    {
        // Registers this component so other code can reach it through Instance.Get.
        Instance.Set<CrossMapControl>(this);
        InitCrossSceneInfoMap();
    }

    /// <summary>
    /// 初始化场景连接表
    /// </summary>
    private void InitCrossSceneInfoMap()
    {
        // The load runs only while the door table is still null.
        if (mSceneDoors == null)
        {
            CrossSceneInfoData csiData = TemplateManager.GetTemplateData<CrossSceneInfoData>();
            if (csiData != null)
            {
                mSceneDoors = new Dictionary<string, List<Door>>();
                IList<CrossSceneInfo> AllCrosses = csiData.GetAll();
                foreach (CrossSceneInfo csi in AllCrosses)
                {
                    for (int i = 0; i < csi.Doors.Count; i++)
                    {
                        Door door = csi.Doors[i];
                        // 目前跨地图寻路默认为传送门到达
                        if (door.Type == (int)DoorType.ByFunctionNpc)
                        {
                            // The continue only skips filling in positions and SceneID for these
                            // doors. The whole Doors list, these doors included, is still stored
                            // below.
                            continue;
                        }
                        door.Position = new Vector3(door.PosX, door.PosY, door.PosZ);
                        door.ToPostion = new Vector3(door.TPosX, door.TPosY, door.TPosZ);
                        door.SceneID = csi.ID;
                    }
                    // Dictionary.Add throws if two templates share the same ID.
                    mSceneDoors.Add(csi.ID, csi.Doors);
                }
            }
        }
        GenarateSceneGraph();
    }

    /// <summary>
    /// Linear search that returns the index of the name, or -1 when absent.
    /// </summary>
    private int GetSceneIndex(List<string> list, string strSceneName)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (strSceneName == list[i])
                return i;
        }
        return -1;
    }
    /// <summary>
    /// Builds the name list from every door's source and target scene, then the matrix. mScenesName
    /// is never cleared, so this method is meant to run once.
    /// </summary>
    private void GenarateSceneGraph()
    {
        foreach (KeyValuePair<string, List<Door>> _pair in mSceneDoors)
        {
            List<Door> lstDoor = _pair.Value;
            for (int i = 0; i < lstDoor.Count; i++)
            {
                if (!mScenesName.Contains(lstDoor[i].SceneID))
                {
                    mScenesName.Add(lstDoor[i].SceneID);
                }
                if (!mScenesName.Contains(lstDoor[i].ToSceneID))
                {
                    mScenesName.Add(lstDoor[i].ToSceneID);
                }
            }
        }
        mSceneGraph = new int[mScenesName.Count, mScenesName.Count];
        for (int i = 0; i < mScenesName.Count; i++)
        {
            for (int j = 0; j < mScenesName.Count; j++)
            {
                // 20000 marks no direct door. The diagonal also stays 20000 unless a door leads
                // back into its own scene.
                mSceneGraph[i, j] = 20000;
            }
        }
        foreach (KeyValuePair<string, List<Door>> _pair in mSceneDoors)
        {
            List<Door> lstDoor = _pair.Value;
            for (int i = 0; i < lstDoor.Count; i++)
            {
                int startIndex = GetSceneIndex(mScenesName, lstDoor[i].SceneID);
                int toIndex = GetSceneIndex(mScenesName, lstDoor[i].ToSceneID);
                if (startIndex >= 0 && toIndex >= 0)
                {
                    // Edges are directed: a door from A to B does not make B reach A.
                    mSceneGraph[startIndex, toIndex] = 1;
                }
            }
        }
    }

    /// <summary>
    /// Gets the shorted scene.
    /// </summary>
    /// <returns>The shorted scene.</returns>
    /// <param name="startSceneID">Start scene I.</param>
    /// <param name="toSceneID">To scene I.</param>
    /// <param name="PathInfo">Path info.</param>
    private bool GetShortedScene(string startSceneID, string toSceneID, ref List<CrossPathInfo> PathInfo)
    {
        int startIndex = GetSceneIndex(mScenesName, startSceneID);
        int toIndex = GetSceneIndex(mScenesName, toSceneID);
        if (startIndex < 0 || toIndex < 0)
            return false;

        int[] _path = new int[mScenesName.Count];
        int buff = GetShortedPath(mSceneGraph, mScenesName.Count, startIndex, toIndex, ref _path);
        // A result of 20000 or more means the target was never reached. A result of -1 means the
        // predecessor walk failed.
        if (buff >= maxSize || buff < 0)
            return false;
        for (int i = 0; i < _path.Length; i++)
        {
            // _path holds scene indexes from start to target; entries past the target stay 0. The
            // loop stops at the target, so the target itself is never added. For a route A, B, C,
            // PathInfo gets A and B.
            string curPath = mScenesName[_path[i]];
            if (curPath == toSceneID)
                break;
            CrossPathInfo cpInfo = new CrossPathInfo();
            cpInfo.toSceneID = curPath;
            PathInfo.Add(cpInfo);
        }
        return (PathInfo.Count > 0);
    }

    /// <summary>
    /// Gets the shorted path.
    /// </summary>
    /// <returns>The shorted path.</returns>
    /// <param name="G">距离矩阵.</param>
    /// <param name="length">顶点数.</param>
    /// <param name="start">起始点.</param>
    /// <param name="end">终点.</param>
    /// <param name="path">路径.</param>
    private int GetShortedPath(int[,] G, int length, int start, int end, ref int[] path)
    {
        // Dijkstra with an O(n²) scan. n_shortPath holds the best known distance from start, and
        // n_shortPathFrom holds the predecessor index.
        bool[] b_visited = new bool[length];
        int n_min;
        int n_newVisit = 0;

        int[] n_shortPath = new int[length];
        int[] n_shortPathFrom = new int[length];

        for (int i = 0; i < length; i++)
        {
            // 起点到所有顶点的距离
            b_visited[i] = false;
            n_shortPath[i] = G[start, i];
            // Unreachable nodes get predecessor 0. This is a real index, not a sentinel.
            if (n_shortPath[i] > maxSize)
                n_shortPathFrom[i] = 0;
            else
                n_shortPathFrom[i] = start;
            //length = 20000 表示不能直接到达
        }

        path[0] = end;

        n_shortPath[start] = 0;
        b_visited[start] = true;
        for (int c_allNode = 1; c_allNode < length; c_allNode++)
        {
            // If every unvisited node is above maxSize, nothing is picked and n_newVisit keeps its
            // previous value.
            n_min = maxSize;
            for (int i = 0; i < length; i++)
            {//找最短的
                if (b_visited[i] == false) //且未被访问到
                    if (n_shortPath[i] < n_min)//且找到最短的距离，暂时认为这个点已经到达了
                    {
                        n_newVisit = i;
                        n_min = n_shortPath[i];//si；目前的最短路线
                    }
            }
            b_visited[n_newVisit] = true;
            for (int i = 0; i < length; i++)
            {
                if (b_visited[i] == false)//且未被访问到
                {//我刚刚过去，计算我到达的这个店到其他所有店的距离
                    //由于目前算出到起点最近的距离，所以通过我迈出的这一步，
                    //计算这个最近距离是不是比目前起点到这里算出的距离还要短
                    //如果是，更新这个近的距离为我迈出去的一步
                    //我通过这个交叉口，是否让以前那个距离更短
                    if (n_min + G[n_newVisit, i] < n_shortPath[i])
                    {
                        n_shortPath[i] = n_min + G[n_newVisit, i];
                        n_shortPathFrom[i] = n_newVisit;
                    }
                }
            }
        }

        if (end < 0)
            return -1;

        int n_idx = end;
        int n_curr = 0;
        // Walks predecessors back from end, writing end, …, start into path. For A(0), B(1), C(2)
        // with start 0 and end 2, path becomes [2,1,0] and n_curr is 2.
        while (n_idx != start)
        {
            n_curr++;

            // Stops a walk that would run past the array, as can happen when end is unreachable.
            if (n_curr >= path.Length)
                return -1;
            path[n_curr] = n_shortPathFrom[n_idx];
            n_idx = n_shortPathFrom[n_idx];
        }

        // Reverses the first n_curr+1 entries in place. In the example, i=2 swaps path[0] and
        // path[2], giving [0,1,2].
        for (int i = n_curr; i > n_curr / 2; i--)
        {
            int n_temp = path[n_curr - i];
            path[n_curr - i] = path[i];
            path[i] = n_temp;
        }
        // The hop count, since every edge costs 1. For the example it is 2.
        return n_shortPath[end];
    }

    /// <summary>
    /// Raises the enter scene event.  
    /// 当前场景
    /// </summary>
    /// <param name="strSceneID">String scene I.</param>
    public void OnEnterScene(string strSceneID)
    {
        // Must be called before FindCrossPath, which fails while no scene is set.
        mstrCurSceneID = strSceneID;
    }

    /// <summary>
    /// 离开场景
    /// </summary>
    public void OnLeaveScene()
    {
        mstrCurSceneID = string.Empty;
    }

    public void SetRolePos(Vector3 rolePos)
    {
        mRolePos = rolePos;
    }

    /// <summary>
    /// Finds the cross path.
    /// </summary>
    /// <returns><c>true</c>, if cross path was found, <c>false</c> otherwise.</returns>
    /// <param name="toSceneID">To scene I.</param>
    /// <param name="toPos">To position.</param>
    /// <param name="pathList">最短路径，从起点开始</param>
    public bool FindCrossPath(string toSceneID, Vector3 toPos, out List<CrossPathInfo> pathList)
    {
        // The list always ends up with at least one entry whenever the method returns true.
        pathList = new List<CrossPathInfo>();
        if (string.IsNullOrEmpty(mstrCurSceneID))
        {
            return false;
        }

        // An empty target or the current scene needs no scene change, so the list is a single
        // waypoint.
        if (string.IsNullOrEmpty(toSceneID) || mstrCurSceneID == toSceneID)
        {
            CrossPathInfo curCPI = new CrossPathInfo();
            curCPI.toSceneID = toSceneID;
            curCPI.toPos = toPos;
            pathList.Add(curCPI);
            return true;
        }

        if (GetShortedScene(mstrCurSceneID, toSceneID, ref pathList))
        {
            CrossPathInfo curCPI = new CrossPathInfo();
            curCPI.toSceneID = toSceneID;
            curCPI.toPos = toPos;
            // After this, the list is current scene, intermediate scenes, then the target carrying
            // toPos.
            pathList.Add(curCPI);

            for (int i = 0; i < pathList.Count; i++)
            {
                if (i < pathList.Count - 1)
                {
                    CrossPathInfo _curCPI = pathList[i];
                    CrossPathInfo _nextCPI = pathList[i + 1];
                    if (mSceneDoors.ContainsKey(_curCPI.toSceneID))
                    {
                        List<Door> lstDoors = mSceneDoors[_curCPI.toSceneID];
                        for (int j = 0; j < lstDoors.Count; j++)
                        {
                            // Takes the first door in this scene whose target is the next
                            // waypoint's scene, and uses its entry-side Position. If none matches,
                            // toPos stays Vector3.zero.
                            if (lstDoors[j].ToSceneID == _nextCPI.toSceneID)
                            {
                                _curCPI.toPos = lstDoors[j].Position;
                                break;
                            }
                        }
                    }
                }
            }
            CrossPathInfo roleSceneCPI = new CrossPathInfo();
            roleSceneCPI.toSceneID = mstrCurSceneID;
            roleSceneCPI.toPos = mRolePos;
            // Prepends the role's own position. For A→B→C the result is [A, rolePos], [A, door to
            // B], [B, door to C], [C, toPos].
            pathList.Insert(0, roleSceneCPI);
            return true;
        }
        return false;
    }
}
