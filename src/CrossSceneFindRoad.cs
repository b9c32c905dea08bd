/*
 * Moves the player role toward a target position that may lie in another scene. StartFindPath
 * stores the target and completes at once when the role is already close in the target scene.
 * Otherwise RefreshMovePath asks CrossMapControl for a list of legs, GetNextTargetPoint advances
 * through that list, and MoveTargetPoint starts in-scene pathfinding and hooks the unit's path
 * listeners. The listeners report moves and stops to the server and, on arrival in range in the
 * target scene, run the callback and Clear. TryCrossFindRoad recomputes the route from the current
 * scene and resumes.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Galletro.Utils;
using Galletro.BuffData;

public class CrossSceneFindRoad : FindRoadBase, ITryCrossFindRoad
{
    /// <summary>
    /// Filled by FindCrossPath; entry 0 is the leg being walked and entry 1 the next one, so
    /// GetNextTargetPoint drops the front as it advances.
    /// </summary>
    protected List<CrossMapControl.CrossPathInfo> mPathList;

    protected string findTargetSceneId = string.Empty;

    /// <summary>
    /// Destination of the current in-scene leg, checked by PathInterruptedListener to tell whether
    /// an interruption happened near that leg's end.
    /// </summary>
    private Vector3 tempSceneTargetPos = NullVector.NULL_VECTOR3;

    public void TryCrossFindRoad()
    {
        if (RefreshMovePath())
        {
            MoveTargetPoint(GetNextTargetPoint());
        }
    }

    public override void StartFindPath(string sceneId, Vector3 targetPos, float distance = 2, float offset = 0, Action callbackFun = null, Action<bool> pathFindOKCallback = null, bool transfer = false)
    {
        // Returns without touching any state when there is no role, the target is the sentinel, or
        // CheckTargetPos rejects the same target while already moving.
        if (ObjectManager.mRole == null || targetPos == NullVector.NULL_VECTOR3 || !CheckTargetPos(targetPos))
        {
            return;
        }

        minDistance = distance;
        findTargetPos = targetPos;
        findTargetSceneId = sceneId;
        mAutoCompleteBackFun = callbackFun;
        findTargetSceneID = UtilTools.IntParse(sceneId, -1);

        string curScene = "" + GameSceneManager.sceneID;
        if (sceneId == curScene)
        {
            // 已在目标场景
        
            // 刚好在附近 直接回调
            if (MathUtils.Distance2DLessEqual(findTargetPos, mCurPos, minDistance) && mAutoCompleteBackFun != null)
            {
                // The callback is copied first because Clear nulls mAutoCompleteBackFun; the
                // shortcut needs a callback, otherwise pathing runs as usual.
                Action completeBackFun = mAutoCompleteBackFun;
                Clear();
                completeBackFun();
                return;
            }

            if (ObjectManager.mRole != null && ObjectManager.mRole.mDynamicUnit != null)
            {
                ObjectManager.mRole.mDynamicUnit.pathFindOffset = offset;
            }
        }
       
        if (RefreshMovePath())
        {
            // With transfer the role is marked moving and the leg list advanced, but no movement
            // is issued and the returned point is discarded.
            if (transfer)
            {
                isAutoMoving = true;
                isMovePause = false;
                GetNextTargetPoint();
            }
            else
            {
                MoveTargetPoint(GetNextTargetPoint());
            }
        }
    }

    protected virtual bool RefreshMovePath()
    {
        bool ret = false;
        if (findTargetPos != NullVector.NULL_VECTOR3)
        {
            // Role position and current scene are pushed into CrossMapControl before FindCrossPath
            // so the route starts from where the role is now; with no target this returns false
            // and leaves mPathList as it was.
            string curSceneId = ""+GameSceneManager.sceneID;
            Instance.Get<GameUnity>().mCrossMapControl.SetRolePos(mCurPos);
            Instance.Get<GameUnity>().mCrossMapControl.OnEnterScene(curSceneId);
            ret = Instance.Get<GameUnity>().mCrossMapControl.FindCrossPath(findTargetSceneId, findTargetPos, out mPathList);
            
        }
        return ret;
    }

    protected Vector3 GetNextTargetPoint()
    {
        // Defaults to the final target; with two or more entries it returns the next leg's toPos
        // and removes the front, e.g. [A,B,C] gives B.toPos and leaves [B,C], while one entry
        // returns findTargetPos unchanged. RefreshMovePath must have set mPathList first.
        Vector3 targetPos = findTargetPos;
        if (mPathList.Count >= 2)
        {
            CrossMapControl.CrossPathInfo pathInfo = mPathList[1];
            targetPos = pathInfo.toPos;
            mPathList.RemoveAt(0);
        }
        return targetPos;
    }

    protected void MoveTargetPoint(Vector3 targetPos)
    {
        if (ObjectManager.mRole != null && ObjectManager.mRole.mDynamicUnit != null)
        {
            // 先停止当前移动
            isAutoMoving = true;
            isMovePause = false;
            tempSceneTargetPos = targetPos;

            // The failure callback is registered before FindPathMove so a failed search reports
            // it, and pathFindResult is read right after; on failure Clear runs, yet the listeners
            // below are still assigned.
            GameSceneManager.scene.mapPath.pathFindFaildBack = PathFindFaildCallback;
            ObjectManager.mRole.mDynamicUnit.Stop();
            ObjectManager.mRole.mDynamicUnit.FindPathMove(targetPos, ObjectManager.mRole.mfMoveSpeed);
            if (!GameSceneManager.scene.mapPath.pathFindResult)
            {
                Clear();
            }
            else
            {
                FindRoadTool.FindRoadShowEffect(true);
            }

            ObjectManager.mRole.mDynamicUnit.pathEndListener = PathEndListener;
            ObjectManager.mRole.mDynamicUnit.pathInterruptedListener = PathInterruptedListener;
            ObjectManager.mRole.mDynamicUnit.pathNextPointListener = PathNextPointListener;
            ObjectManager.mRole.ChangeFindRoadState((int)ERoadState.eSceneRoad);
            
        }
        else
        {
            tempSceneTargetPos = NullVector.NULL_VECTOR3;
        }
    }

    #region 延续移动的中断回调替换
    protected void PathNextPointListener(Vector3 nextPathPoint)
    {
        if (ObjectManager.mRole != null)
        {
            // Reports each waypoint change to the server, from the role's visual x and z to the
            // waypoint's x and z, with the role's current y.
            GameCommand.RequstMove(1, ObjectManager.mRole.mVisualTrans.position.x, ObjectManager.mRole.mVisualTrans.position.z, nextPathPoint.x, nextPathPoint.z, ObjectManager.mRole.mVisualTrans.position.y, 0);
        }
    }

    protected void PathInterruptedListener(Vector3 postion)
    {
        if (ObjectManager.mRole != null)
        {
            // Sends the stop with position and yaw converted to radians; the road state resets
            // only when the role stopped within 2 units of the current leg target.
            GameCommand.RequstStop(ObjectManager.mRole.mVisualTrans.position.x, ObjectManager.mRole.mVisualTrans.position.y, ObjectManager.mRole.mVisualTrans.position.z, MathUtils.DegToRad(ObjectManager.mRole.mVisualTrans.rotation.eulerAngles.y));
            
            if (mCurPos != NullVector.NULL_VECTOR3 && tempSceneTargetPos != NullVector.NULL_VECTOR3 && MathUtils.Distance2DLessEqual(mCurPos, tempSceneTargetPos, 2))
            {
                ObjectManager.mRole.ChangeFindRoadState((int)ERoadState.eNone);
            }
        }
    }
    #endregion
    #region 延续移动的到达回调替换
    protected void PathEndListener()
    {
        if (ObjectManager.mRole != null)
        {
            GameCommand.RequstStop(ObjectManager.mRole.mVisualTrans.position.x, ObjectManager.mRole.mVisualTrans.position.y, ObjectManager.mRole.mVisualTrans.position.z, MathUtils.DegToRad(ObjectManager.mRole.mVisualTrans.rotation.eulerAngles.y));
        }
        // Every leg end pauses movement, but completion needs both the target scene and a distance
        // within minDistance; the callback runs before Clear, and a leg ending elsewhere keeps the
        // remaining path list.
        isMovePause = true;

        string curScene = "" + GameSceneManager.sceneID;
        if (findTargetSceneId == curScene && MathUtils.Distance2DLessEqual(findTargetPos, mCurPos, minDistance))
        {
            if (mAutoCompleteBackFun != null)
            {
                mAutoCompleteBackFun();
            }
            Clear();
        }
        ObjectManager.mRole.ChangeFindRoadState((int)ERoadState.eNone);
    }

    protected void PathStopListener(bool result)
    {
        // Acts only on a successful stop while auto moving; reaching minDistance runs the
        // callback, then BreakAutoMove clears and halts.
        if (result && isAutoMoving)
        {
            if (MathUtils.Distance2DLessEqual(findTargetPos, mCurPos, minDistance))
            {
                if (mAutoCompleteBackFun != null)
                {
                    mAutoCompleteBackFun();
                }
                BreakAutoMove();
            }
        }
    }
    #endregion
    protected void PathFindFaildCallback()
    {
        SystemText.ShowNoneSystemText(TextManager.GetSysString("sys_findPath_001"));
        FindRoadTool.FindRoadShowEffect(false);
    }

    public override void Clear()
    {
        mAutoCompleteBackFun = null;
        findTargetPos = NullVector.NULL_VECTOR3;
        // Setting isAutoMoving false fires the base setter's stop side effects; the path list is
        // emptied rather than dropped, so later Count reads stay valid.
        isAutoMoving = false;
        isMovePause = true;

        findTargetSceneId = string.Empty;
        findTargetSceneID = -1;
        if (mPathList != null)
        {
            mPathList.Clear();
        }
    }

    public override void BreakAutoMove()
    {
        Clear();
        StopAutoMove(); 
    }

    protected override void StopAutoMove()
    {
        if (ObjectManager.mRole != null && ObjectManager.mRole.mDynamicUnit != null)
        {
            FindRoadTool.FindRoadShowEffect(false);
            ObjectManager.mRole.ChangeFindRoadState((int)ERoadState.eNone);
            ObjectManager.mRole.mDynamicUnit.Stop();
            GameCommand.RequstStop(ObjectManager.mRole.mVisualTrans.position.x, ObjectManager.mRole.mVisualTrans.position.y, ObjectManager.mRole.mVisualTrans.position.z, MathUtils.DegToRad(ObjectManager.mRole.mVisualTrans.rotation.eulerAngles.y));
        }
    }
}
