/*
 * Moves the role to a point in the current scene through its dynamic unit's path search, and
 * mirrors the movement to the server: a move request at each new path point and a stop request on
 * end, interruption or break. StartFindPath records the target and completion callback in fields
 * shared with the listeners. The end listener runs the callback, then Clear returns the finder to
 * idle.
 */
using System;
using UnityEngine;
//using Mono.Game;

public class SameSceneFindRoad : FindRoadBase
{
    //开始在同一场景内的移动
    public override void StartFindPath(string sceneId, Vector3 targetPos, float distance = 2,
                                        float offset = 0, Action callbackFun = null, Action<bool> pathFindOKCallback = null, bool transfer = false)
    {
        // If any precondition fails, nothing is changed and no callback runs.
        if (ObjectManager.mRole != null && ObjectManager.mRole.mDynamicUnit != null && targetPos != NullVector.NULL_VECTOR3 && this.CheckTargetPos(targetPos))
        {
            this.isMovePause = false;
            isAutoMoving = true;
            minDistance = distance;
            findTargetPos = targetPos;
            findTargetSceneID = UtilTools.IntParse(sceneId, -1);
            mAutoCompleteBackFun = callbackFun;

            // Already within distance in 2D: the callback runs at once and no movement starts.
            // Through FindRoadTool the callback is never null, so this shortcut always applies
            // there.
            if (MathUtils.Distance2DLessEqual(findTargetPos, mCurPos, minDistance) && mAutoCompleteBackFun != null)
            {
                mAutoCompleteBackFun();

                isAutoMoving = false;
                return;
            }

            // The scene's failure handler is pointed at this finder before the move is requested.
            GameSceneManager.scene.mapPath.pathFindFaildBack = PathFindFaildCallback;

            ObjectManager.mRole.mDynamicUnit.Stop();
            ObjectManager.mRole.mDynamicUnit.pathFindOkListener = pathFindOKCallback;
            ObjectManager.mRole.mDynamicUnit.FindPathMove(findTargetPos, ObjectManager.mRole.mfMoveSpeed, true, 30);
            // pathFindResult is read right after FindPathMove: failure clears the target and
            // callback, and success shows the find-road effect.
            if (!GameSceneManager.scene.mapPath.pathFindResult)
                Clear();
            else
                FindRoadTool.FindRoadShowEffect(true);

            ObjectManager.mRole.mDynamicUnit.pathFindOffset = offset;
            ObjectManager.mRole.mDynamicUnit.pathEndListener = PathEndListener;
            ObjectManager.mRole.mDynamicUnit.pathInterruptedListener = PathInterruptedListener;
            ObjectManager.mRole.mDynamicUnit.pathNextPointListener = PathNextPointListener;

            // State 1 is set here and reset to 0 by the end, interrupt and stop paths.
            ObjectManager.mRole.ChangeFindRoadState(1);

        }
    }

    public override void Clear()
    {
        mAutoCompleteBackFun = null;
        // The sentinel target turns off the distance test in PathInterruptedListener.
        findTargetPos = NullVector.NULL_VECTOR3;
        isAutoMoving = false;
        this.isMovePause = true;
        findTargetSceneID = -1;
    }

    public override void BreakAutoMove()
    {
        // Clear runs first, so a break never calls the completion callback.
        Clear();
        StopAutoMove();
    }

    #region 寻路事件监听回调
    /// <summary>
    /// 路径点已经移动
    /// </summary>
    private void PathNextPointListener(Vector3 nextPathPoint)
    {
        if (ObjectManager.mRole != null)
        {
            // Argument order: mode 1, current visual x and z, next point x and z, then current y.
            GameCommand.RequstMove(1, ObjectManager.mRole.mVisualTrans.position.x,
                                            ObjectManager.mRole.mVisualTrans.position.z,
                                            nextPathPoint.x, nextPathPoint.z, ObjectManager.mRole.mVisualTrans.position.y);
        }
    }

    /// <summary>
    /// 寻路被打断
    /// </summary>
    /// <param name="postion"></param>
    private void PathInterruptedListener(Vector3 postion)
    {
        if (ObjectManager.mRole != null)
        {
            GameCommand.RequstStop(ObjectManager.mRole.mVisualTrans.position.x,
                                    ObjectManager.mRole.mVisualTrans.position.y,
                                    ObjectManager.mRole.mVisualTrans.position.z,
                                    MathUtils.DegToRad(ObjectManager.mRole.mVisualTrans.rotation.eulerAngles.y));

            // The role leaves find-road state only when interrupted within 2 units of the target
            // in 2D; farther away, it stays at 1.
            if (mCurPos != NullVector.NULL_VECTOR3 && findTargetPos != NullVector.NULL_VECTOR3 && MathUtils.Distance2DLessEqual(mCurPos, findTargetPos, 2))
            {
                ObjectManager.mRole.ChangeFindRoadState(0);
            }
        }
    }

    /// <summary>
    /// 寻路结束
    /// </summary>
    private void PathEndListener()
    {
        if (ObjectManager.mRole != null)
        {
            GameCommand.RequstStop(ObjectManager.mRole.mVisualTrans.position.x,
                                    ObjectManager.mRole.mVisualTrans.position.y,
                                    ObjectManager.mRole.mVisualTrans.position.z,
                                    MathUtils.DegToRad(ObjectManager.mRole.mVisualTrans.rotation.eulerAngles.y));
        }

        // The callback runs before Clear because Clear nulls it; state 0 is set afterwards.
        if (mAutoCompleteBackFun != null)
            mAutoCompleteBackFun();

        //关键做个最后判断，防止自动移动还没完成就到了最后一点
        Clear();
        ObjectManager.mRole.ChangeFindRoadState(0);
    }

    private void PathStopListener(bool result)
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
        // Only reports the failure; StartFindPath clears the state when pathFindResult is false.
        SystemText.ShowNoneSystemText(TextManager.GetSysString("sys_findPath_001"));
        FindRoadTool.FindRoadShowEffect(false);
    }
    #endregion

    #region 停止移动
    protected override void StopAutoMove()
    {
        // Hides the effect, leaves find-road state, stops the unit, and sends the server the stop
        // position and facing in radians.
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
}
