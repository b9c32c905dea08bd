/*
 * Holds the auto-pathing state shared with subclasses such as CrossSceneFindRoad: target position
 * and scene id, stop distance and completion callback, plus virtual start, clear and stop hooks
 * that do nothing here. The isAutoMoving setter carries the side effects: starting can trigger
 * mounting or, in the newcomer scene, a server speed-up request, while stopping resets rideHorse,
 * restores normal run animation and sends speed-up off. findTargetPos begins as the NULL_VECTOR3
 * sentinel meaning no target.
 */
using UnityEngine;
using System;
using Galletro.Utils;
using Galletro.BuffData;

public class FindRoadBase
{
	protected Action mAutoCompleteBackFun;
    protected float minDistance;
	
	protected Vector3 findTargetPos;
    protected int findTargetSceneID;

    public FindRoadBase()
    {
        findTargetPos = NullVector.NULL_VECTOR3;
    }

    /// <summary>
    /// Static, so shared by every instance; reset to true each time auto moving stops.
    /// </summary>
    public static bool rideHorse = true;

    private bool _isAutoMoving = false;

    public virtual void StartFindPath(string sceneId, Vector3 pos,float distance = 2, float offset = 0, Action pathEndCallback = null, Action<bool> pathFindOKCallback = null, bool transfer = false)
    {
       
    }

    public virtual bool CheckTargetPos(Vector3 target)
    {
        // Rejects restarting the same target while a move is under way, so StartFindPath can
        // return early.
        if (findTargetPos == target && isAutoMoving)
        {
            return false;
        }
        return true;
    }

    public virtual void Clear()
    {
    }

    public virtual void BreakAutoMove()
    {

    }

    protected virtual void StopAutoMove()
    {

    }

    public bool isAutoMoving
    {
        get {
            return _isAutoMoving;
        }
        protected set {
            _isAutoMoving = value;
            // Every assignment, true or false, updates camera rotate-follow first.
            RotateFollow(_isAutoMoving);      
            if (_isAutoMoving && rideHorse)
            {
                if (Instance.Get<MountDataView>().mountDataViewObjectItems != null)
                {
                    if (value)
                    {
                        if (Instance.Get<MountDataView>().mountDataViewObjectItems.Count > 0)
                        {
                            // With mount data present the role tries to mount, unless it is
                            // absent, already readying to ride, casting a skill, mounted, or its
                            // FightState is 1 or higher.
                            if (ObjectManager.mRole == null || ObjectManager.mRole.mReadyRide)
                            {
                                return;
                            }
                            if (ObjectManager.mRole.IsPlaySkill)
                                return;

                            if (!ObjectManager.mRole.isOnMount)
                            {
                                int curFightState = 0;
                                ObjectManager.mRole.mDataObject.QueryPropInt("FightState", ref curFightState);
                                if (curFightState >= 1)
                                {
                                    return;
                                }
                                MessageHandler.OnMountRideUPDown(0);
                            }
                        }
                        else if (GameSceneManager.bInNewComerScene())
                        {
                            if (value)
                            {
                                TaskRecordItem taskRecordItem = ObjectManager.mRole.taskRecordData.GetMainTask();
                                if (taskRecordItem.Values.IsValid())
                                {
                                    // Speed-up and fast run apply unless the task number appears
                                    // as text in the TaskSpeedUpOff config value.
                                    if (!(GameConfigManager.GetStrVal("TaskSpeedUpOff")).Contains(taskRecordItem.taskNo.ToString()))
                                    {
                                        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SPEED_UP, new object[] { 1, 1 });
                                        ObjectManager.mRole.AnimatorStateChange(IdleType.None, RunType.FastRun);
                                    }
                                }
                            }
                        }
                        else if (ObjectManager.mRole.linkNPC == null)
                        {
                            ObjectManager.mRole.AnimatorStateChange(IdleType.NormalIdle, RunType.NormalRun);
                        }
                    }
                }
            } 
            else if(!_isAutoMoving)
            {
                rideHorse = true;
                if (ObjectManager.mRole != null && ObjectManager.mRole.linkNPC == null && !ObjectManager.mRole.isOnMount)
                {
                    ObjectManager.mRole.AnimatorStateChange(IdleType.NormalIdle, RunType.NormalRun);
                }

                // The speed-up-off message goes out on every stop, whether or not a speed-up was
                // sent.
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SPEED_UP, new object[] { 1, 0 });


            }
        }
    }

    public static void RotateFollow(bool bFixedTarget = false)
    {
        if (Instance.Get<FirstPersonCameraControl>() != null)
        {
            Instance.Get<FirstPersonCameraControl>().bEnableRotateFollow = bFixedTarget;
        }
    }

    public bool isMovePause { get; set; }
    
    public Action GetCallBack(ref Vector3 tarPos, ref int sceneID, ref float minDis)
    {
        // Copies the pending target, scene id and stop distance into the caller's variables and
        // returns the completion callback, so the request can be read back.
        tarPos = findTargetPos;
        sceneID = findTargetSceneID;
        minDis = minDistance;
        return mAutoCompleteBackFun;
    }

    protected Vector3 mCurPos
    {
        get
        {
            if (ObjectManager.mRole != null)
            {
                return ObjectManager.mRole.Position;
            }
            // Without a role this returns the NULL_VECTOR3 sentinel, which PathInterruptedListener
            // checks before measuring distance.
            return NullVector.NULL_VECTOR3;
        }
    }


}
