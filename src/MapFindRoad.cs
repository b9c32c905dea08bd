/*
 * Reuses the cross-scene finder but plans the route through the shared CrossMapControl, seeded
 * with the role's position and current scene. With the sentinel target it reports no path.
 */
using MathCore.Vector;
using UnityEngine;

public class MapFindRoad : CrossSceneFindRoad
{
    public MapFindRoad() : base() { }
    protected override bool RefreshMovePath()
    {
        bool foundPath = false;

        if (findTargetPos != NullVector.NULL_VECTOR3)
        {
            string curScene = GameSceneManager.sceneID.ToString();
            CrossMapControl mapControl = Instance.Get<GameUnity>().mCrossMapControl;
            mapControl.SetRolePos(mCurPos);
            mapControl.OnEnterScene(curScene);

            foundPath = mapControl.FindCrossPath(findTargetSceneId, findTargetPos, out mPathList);
        }

        // pathList中，最后一个场景id固定为目标所属场景，所以去掉 数据中第二个场景不需要再跳转
        if (foundPath)
        {
            // Two or fewer entries count as failure; otherwise the last one is dropped, e.g. three
            // entries leave two.
            if (mPathList != null && mPathList.Count > 2)
            {
                mPathList.RemoveAt((mPathList.Count - 1));
            }
            else
            {
                return false;
            }
        }
        return foundPath;
    }
}
