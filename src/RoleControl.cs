/*
 * Turns joystick or keyboard input, or an externally set heading, into per-tick movement of the
 * player role, and reports that movement to the server. FixedUpdate picks a control mode, builds a
 * direction relative to the camera, steps the unit through TryMove and Move, then calls
 * sendToServer, which throttles RequstMove calls made through sendPosToServer. AutoFindPath and
 * AutoFindCrossSencePath start pathfinding, and the path listeners send move and stop commands.
 * Manual input cancels pathing through BreakAutoMove. The report state (mvRoleStepPos,
 * mvRoleDestPos, mvRotation, mbDirChanged) and dir are shared by these methods.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

//角色控制器	负责控制角色移动摇杆
public class RoleControl : MonoBehaviour
{
    private const int mfSkillRollSpeed = 3;
    public enum ControlMode
    {
        None,
        Joy,
        Input,
        Auto,
    }
    /// <summary>
    /// Recomputed on every FixedUpdate in priority order: joystick, then keyboard axes, then the
    /// role's auto control, otherwise None.
    /// </summary>
    private ControlMode controlMode;

	private VCAnalogJoystickBase joy;
    private bool bUnderWater = false;
    GameObject moCurDest;
    private CRoleObject mRole;
    private Vector3 nextTarget;

	/// <summary>
	/// Role position at the last server report, seeded from the data object in Start; sendToServer
	/// measures travelled distance from here.
	/// </summary>
	private Vector3 mvRoleStepPos = Vector3.zero;
	/// <summary>
	/// Destination sent with the last report; zero means no report is pending, and sendToServer
	/// checks for that.
	/// </summary>
	private Vector3 mvRoleDestPos = Vector3.zero;
	/// <summary>
	/// Direction used for the last report; zero means none has been recorded yet.
	/// </summary>
	private Vector3 mvRotation = Vector3.zero;
	private float mfRoleDeg = 0;
	/// <summary>
	/// Set when dir differs from mvRotation, so the next due report is sent without waiting to
	/// reach mvRoleDestPos.
	/// </summary>
	private bool mbDirChanged = false;
	/// <summary>
	/// True while a move is in progress, so that releasing input sends exactly one stop.
	/// </summary>
	private bool mbOnMoving = false;

	public bool mbAutoMove = false;
    public bool mbBlockMove = false;
	/// <summary>
	/// Current pathfinding target, or Config.Vector3NULL when idle; AutoFindPath ignores a repeat
	/// request for the same target.
	/// </summary>
	public Vector3 mbAutoTargetPos = Config.Vector3NULL;
    public Action mAutoCompleteBackFun = null;
	/// <summary>
	/// Counts OnBlockFindPath calls and is reset by every AutoFindPath.
	/// </summary>
	int miBlockTick = 0;
	Vector3 mvAutoDestPos = Vector3.zero;

	Transform mTrans;

	void Awake()
	{
		mTrans = transform;
	}

	// Use this for initialization
    void Start()
    {
        try
        {
            if (Camera.main != null)
            {
                // Fetched only when a main camera exists; otherwise mCameraTrans stays null and
                // FixedUpdate computes no step.
                mFirstCameraControl = Instance.Get<FirstPersonCameraControl>();
                mCameraTrans = mFirstCameraControl.transform;
            }

			if (joy == null)
			{
				joy = VCAnalogJoystickBase.GetInstance("stick");
			}

            mRole = ObjectManager.mRole;

            if (mRole != null && mRole.mDataObject != null)
            {
                Vector3 vt = Vector3.zero;
                vt.x = mRole.mDataObject.GetPosiX();
                vt.y = mRole.mDataObject.GetPosiY();
                vt.z = mRole.mDataObject.GetPosiZ();
                mvRoleStepPos = vt;

                // Baseline for the facing-change check made while turning in place in FixedUpdate.
                mfRoleDeg = mRole.orient;
            }
		}
		catch(Exception e)
		{
			LogSystem.LogError(e.ToString());
		}

    }

    /// <summary>
    /// Movement direction shared by FixedUpdate, sendToServer, sendPosToServer and
    /// ForceChangeMoveDir.
    /// </summary>
    Vector3 dir = Vector3.zero;
    Transform mCameraTrans;
    FirstPersonCameraControl mFirstCameraControl;

	void FixedUpdate()
	{
		try
		{
			if(mRole == null || mRole.mDynamicUnit == null)
				return;
			if(mRole.Dead)
			{
				if(mRole.mDynamicUnit != null)
				{
					mRole.mDynamicUnit.Stop();
				}
				return;
			}

            if (joy == null)
            {
                joy = VCAnalogJoystickBase.GetInstance("stick");
            }
            else
			{
				if ((joy.AxisX != 0 || joy.AxisY != 0) && mRole.CheckRoleJoyControl())
				{
					controlMode = ControlMode.Joy;
				}
				else if ((Input.GetAxis("Vertical")!=0 || Input.GetAxis("Horizontal") != 0) && mRole.CheckRoleJoyControl())
				{
					controlMode = ControlMode.Input;
				}
				else if (mRole.autoControl)
				{
					controlMode = ControlMode.Auto;
				}
				else
				{
					controlMode = ControlMode.None;
				}

				if (controlMode!= ControlMode.None)
				{
					// While a skill is playing, mbOnMoving stays false, so releasing input later
					// sends no stop for this move.
					if (!mbOnMoving)
					{
                        if(!mRole.IsPlaySkill)
                            mbOnMoving = true;
                    }

                    // Any non-None mode cancels pathfinding, hang-up, convoy following and the
                    // find-road tool before steering.
                    if (mbAutoMove)
						BreakAutoMove();

                    if(HangUpManager.Hangup)
                        HangUpManager.CloseHangup();

                    ObjectManager.mRole.BreakFollowConvoy();
                    FindRoadTool.BreakAutoMove();

					float degree = 0;
					switch (controlMode)
					{
						case ControlMode.Joy:
							degree = joy.AngleDegrees;
							autoDegree = degree;
							isForceDir = false;
							break;
						case ControlMode.Input:
							// Keyboard heading is atan2(v,h) plus 180. For example, right only
							// gives atan2(0,1)=0, so 180; up only gives 90, so 270.
							degree = Mathf.Rad2Deg * Mathf.Atan2(Input.GetAxis("Vertical"), Input.GetAxis("Horizontal")) + 180;
							autoDegree = degree;
							isForceDir = false;
							break;
						case ControlMode.Auto:
							// Auto mode reuses the last manual heading, or the direction set by
							// ForceChangeMoveDir when isForceDir is true.
							degree = autoDegree;
							break;
					}

					float valx = 0;
					float valz = 0;
                
                	if (mCameraTrans != null)
					{
						// Rotates the camera's left vector by -degree about Y. A heading of 180
						// flips it to camera-right. A heading of 270 turns it 90 degrees to
						// camera-forward.
						Quaternion roatEuler   = Quaternion.Euler(0,-degree,0);
                		if(!isForceDir)
							dir = (roatEuler * -mCameraTrans.right).normalized;

						if (mRole.mDynamicUnit.yMoveControl != null
							&& mRole.mDynamicUnit.yMoveControl.CheckQingGonging()
							&& mRole.mDynamicUnit.yMoveControl.CheckInSpecQinggong())
						{
							// During special qinggong the direction blends 8% per tick from the
							// current facing toward the input, so the turn is gradual.
							if (!isForceDir)
								dir = Vector3.Lerp(mRole.mDynamicUnit.ins.transform.forward, dir, 0.08f);

							if(controlMode == ControlMode.Auto && !isForceDir)
								dir = mRole.mDynamicUnit.ins.transform.forward;
						}

						// Probes one joyStep ahead. TryMove returns the reachable point and
						// records whether the unit faces a wall.
						nextTarget = mRole.mDynamicUnit.position + dir * SyncSetting.joyStep;
						nextTarget = mRole.mDynamicUnit.TryMove(nextTarget, out _, out mRole.mDynamicUnit.isFaceToWall);

						valx = nextTarget.x - mRole.mDynamicUnit.position.x;
						valz = nextTarget.z - mRole.mDynamicUnit.position.z;
					}

                    // A squared horizontal step above 0.001 (about 0.032 units) counts as
                    // movement. Anything smaller, such as a step blocked by a wall, falls through
                    // to turning in place.
                    if ((valx * valx + valz * valz) > 0.001f)
                    {
						sendToServer();
						mRole.mDynamicUnit.Move(nextTarget, mRole.mfMoveSpeed);
					}
					else if (!mRole.mDynamicUnit.moving && !mRole.mDynamicUnit.yMoveControl.CheckQingGonging())
					{
						if (mCameraTrans == null)
							return;
						Vector3 v = mTrans.localEulerAngles;
                        // Converts the input heading into a yaw relative to the camera.
                        v.y = -90 - degree + mCameraTrans.localEulerAngles.y;
						if (mRole.RoleJoyControl || controlMode == ControlMode.Auto)
						{
							mTrans.localEulerAngles = v;
						}
                        else
						{
							Quaternion rot = Quaternion.Euler(v);
							// Eases toward the target yaw at a factor of deltaTime*3 per tick
							// instead of snapping.
							mTrans.rotation = Quaternion.Lerp(mTrans.rotation, rot, Time.deltaTime * 3);

							float y = MathUtils.DegToRad(mTrans.rotation.eulerAngles.y);
							// A facing update is sent only when yaw differs from the last reported
							// value by more than 0.5 rad (about 28.6 degrees).
							if (Math.Abs(mfRoleDeg - y) > 0.5f)
							{
								GameCommand.RequstStop(mTrans.position.x, mTrans.position.y, mTrans.position.z, MathUtils.DegToRad(mTrans.rotation.eulerAngles.y));
								mfRoleDeg = y;
							}
						}
						mRole.mDynamicUnit.SetRotation(mTrans.rotation);
					}
                    DetectRoleUnderwater();
					HangUpManager.ArtificialSleep();
				}
				else if (mbAutoMove || FindRoadTool.isSynServerPos)
				{
					dir = mRole.mDynamicUnit.normalStep;
					sendToServer();
				}
				else
				{
                    
                    // Sends a single stop when input ends, but only under joystick control and
                    // outside qinggong.
                    if (mbOnMoving)
                    {
                        if (mRole.RoleJoyControl)
                        {
                            if (mRole.mDynamicUnit != null)
                                mRole.mDynamicUnit.Stop();

                            if(!mRole.mDynamicUnit.yMoveControl.CheckQingGonging())
                                GameCommand.RequstStop(mTrans.position.x, mTrans.position.y, mTrans.position.z, MathUtils.DegToRad(mTrans.rotation.eulerAngles.y));
                        }
						mbOnMoving = false;
					}
					// Clears report state so that the next movement starts with a fresh report.
					mvRotation = Vector3.zero;
					mvRoleDestPos = Vector3.zero;

				}

				// A moving two-finger touch belongs to the camera. The controller is fetched if
				// missing, and the tick ends.
				if (Input.touchCount > 1)
				{
					if (Input.GetTouch(0).phase == TouchPhase.Moved
						 || Input.GetTouch(1).phase == TouchPhase.Moved )
					{
						if (mFirstCameraControl == null && Camera.main != null)
						{
							mFirstCameraControl = Instance.Get<FirstPersonCameraControl>();
						}
						return;
					}
				}
			}
        }
        catch (Exception ex)
        {
            LogSystem.LogError("RoleContol: ", ex.ToString());
        }
	}

    void DetectRoleUnderwater()
    {
        if (mRole == null || mRole.mDynamicUnit == null)
            return;
        if (this.bUnderWater != mRole.mDynamicUnit.underwater)
        {
            this.bUnderWater = mRole.mDynamicUnit.underwater;
            mRole.PlayFootSound();
        }
    }

	/// <summary>
	/// Reports every call in fight state (FightState 1); otherwise only after moving more than 2
	/// units (squared 4) from mvRoleStepPos. When a report is due, it is sent if the direction
	/// changed or no destination is pending. Otherwise it waits until the role has travelled as far
	/// as the last sent destination. Example: step (0,0), destination (6,0), role at (3,0): 9&gt;4
	/// is due, but 9&lt;36, so nothing is sent until (6,0).
	/// </summary>
	private void sendToServer()
	{
		Vector3 vRolePos = mTrans.position;

		float x = vRolePos.x - mvRoleStepPos.x;
		float z = vRolePos.z - mvRoleStepPos.z;
		bool bSendPosToServer = false;
		int iFightState = 0;
		mRole.mDataObject.QueryPropInt("FightState", ref iFightState);
		if(iFightState == 1)
		{
			bSendPosToServer = true;
		}
		else
		{
			bSendPosToServer = ((x * x + z * z) > 4);
		}

		if( bSendPosToServer )
		{
			if(mbDirChanged)
			{
				sendPosToServer(vRolePos);
			}
			else
			{
				if(mvRoleDestPos.Equals(Vector3.zero))
				{
					sendPosToServer(vRolePos);
				}
				else
				{
					x = vRolePos.x - mvRoleStepPos.x;
					z = vRolePos.z - mvRoleStepPos.z;
					
					float fDestX = mvRoleDestPos.x - mvRoleStepPos.x;
					float fDestZ = mvRoleDestPos.z - mvRoleStepPos.z;
					if( (x * x + z * z) >= (fDestX * fDestX + fDestZ * fDestZ) )
					{
						sendPosToServer(vRolePos);
					}
				}
			}
		}
		else
		{
			// When no report is due and no destination is pending, no direction tracking is
			// needed.
			if(mvRoleDestPos.Equals(Vector3.zero))
			{
				return;
			}
			
			if(!mbDirChanged)
			{
				if(mvRotation.Equals(Vector3.zero))//首次进入
				{
					mvRotation = dir;
				}
				else if(!mvRotation.Equals(dir))
				{
					// The first change of direction, by exact component equality, marks
					// mbDirChanged and clears the destination, so the next due check reports at
					// once.
					mbDirChanged = true;
					mvRoleDestPos = Vector3.zero;
				}
			}

		}
	}

	/// <summary>
	/// Projects 6 units along dir, clips the point with TryMove, and sends RequstMove with a mode
	/// code chosen by qinggong type. Outside qinggong the speed argument is 0.
	/// </summary>
	private void sendPosToServer(Vector3 vRolePos)
	{
        if (mRole != null && mRole.mDynamicUnit != null)
        {
			Vector3 destPos = vRolePos + dir * 6f;
            bool isMove = false;
            bool isFaceToWall = false;
            destPos = mRole.mDynamicUnit.TryMove(destPos, out isMove, out isFaceToWall, false);

            if (mRole.mDynamicUnit.yMoveControl != null
				&& mRole.mDynamicUnit.yMoveControl.CheckQingGonging())
			{
				switch (mRole.mDynamicUnit.yMoveControl.YMoveUpType)
				{
					case QinggongYMoveUpType.Jump:
						GameCommand.RequstMove(3, vRolePos.x, vRolePos.z, destPos.x, destPos.z, mTrans.position.y, mRole.mDynamicUnit.speed); //jump
						break;
					case QinggongYMoveUpType.Fly:
						GameCommand.RequstMove(4, vRolePos.x, vRolePos.z, destPos.x, destPos.z, mTrans.position.y, mRole.mDynamicUnit.speed); //fly
						break;
					case QinggongYMoveUpType.None:
						GameCommand.RequstMove(1, vRolePos.x, vRolePos.z, destPos.x, destPos.z, mTrans.position.y, mRole.mDynamicUnit.speed);
						break;
					default:
						GameCommand.RequstMove(3, vRolePos.x, vRolePos.z, destPos.x, destPos.z, mTrans.position.y, mRole.mDynamicUnit.speed); //jump
						break;
				}
			}
			else
			{
				GameCommand.RequstMove(1, vRolePos.x, vRolePos.z, destPos.x, destPos.z, mTrans.position.y, 0);
			}

			// Records exactly what sendToServer's throttle compares against on later calls.
			mvRoleDestPos = destPos;
			mvRoleStepPos = vRolePos;
			mbDirChanged = false;
			mvRotation = dir;
		}
	}

    bool isForceDir = false;
    /// <summary>
    /// isForceDir keeps FixedUpdate from overwriting this direction until the next joystick or
    /// keyboard tick clears it.
    /// </summary>
    public void ForceChangeMoveDir(Vector3 dir)
    {
        isForceDir = true;
        this.dir = dir;
    }


	/// <summary>
	/// Refused while the role is dead, rooted, not under joystick control, or playing a skill. A
	/// target within squared distance 2 (about 1.41 units) completes at once and runs the callback.
	/// If no path is found, state is cleared without a callback. Listeners are hooked only after
	/// pathfinding succeeds.
	/// </summary>
	public void AutoFindPath(Vector3 vDestPos, Action callbackFun=null, bool bReSearchRoad=false)  //自动寻路
	{
		if(mRole == null || mRole.mDead == 1 || mRole.mCantMove==1 || !mRole.RoleJoyControl || mRole.IsPlaySkill )
			return;
		if(!bReSearchRoad && vDestPos == mbAutoTargetPos)
			return;

		mbAutoTargetPos = vDestPos;
		mvAutoDestPos = vDestPos;
		miBlockTick = 0;
		mAutoCompleteBackFun = callbackFun;

		// The guard above used the previous mRole; it is refreshed from ObjectManager here.
		mRole = ObjectManager.mRole;
        
        float x = vDestPos.x - mTrans.position.x;
		float z = vDestPos.z - mTrans.position.z;
		if ( (x * x + z * z) < 2.0f )
		{
			mbAutoMove = false;
			mbAutoTargetPos = Config.Vector3NULL;
			ClearTaskAutoMoveInfo();
			if(mAutoCompleteBackFun!=null)
				mAutoCompleteBackFun();
			return;
		}

		mbAutoMove = true;
		ObjectManager.mRole.mDynamicUnit.Stop();
        ObjectManager.mRole.mDynamicUnit.FindPathMove(vDestPos, ObjectManager.mRole.mfMoveSpeed);

        //找不到路
        if (!GameSceneManager.scene.mapPath.pathFindResult)
        {
            ClearTaskAutoMoveInfo();
            mbAutoMove = false;
            mbAutoTargetPos = Config.Vector3NULL;
            return;
        }
        mRole.mDynamicUnit.pathEndListener = PathEndListener;
		mRole.mDynamicUnit.pathInterruptedListener = PathInterruptedListener;
		mRole.mDynamicUnit.pathNextPointListener = PathNextPointListener;
        ObjectManager.mRole.ChangeFindRoadState(1);
    }

	/// <summary>
	/// Reports each new waypoint as a plain move with speed 0.
	/// </summary>
	void PathNextPointListener(Vector3 pos)
	{
		Vector3 vRolePos = mTrans.position;
		GameCommand.RequstMove(1, vRolePos.x, vRolePos.z, pos.x, pos.z, mTrans.position.y, 0);
	}

	void PathInterruptedListener(Vector3 pos)
	{
		Vector3 vRolePos = mTrans.position;
		GameCommand.RequstStop(vRolePos.x, vRolePos.y, vRolePos.z, MathUtils.DegToRad(mTrans.rotation.eulerAngles.y));
	}

    /// <summary>
    /// Clears the target before running the callback, so the callback can start a new path, then
    /// leaves find-road state.
    /// </summary>
    void PathEndListener()
    {
		Vector3 vRolePos = mTrans.position;
		GameCommand.RequstStop(vRolePos.x, vRolePos.y, vRolePos.z, MathUtils.DegToRad(mTrans.rotation.eulerAngles.y));
		mbAutoMove = false;
        mbAutoTargetPos = Config.Vector3NULL;

        if(mAutoCompleteBackFun!=null)
        	mAutoCompleteBackFun();

		ObjectManager.mRole.ChangeFindRoadState(0);
    }


    //跨场景自动寻路
    public void AutoFindCrossSencePath(String scenceID, Vector3 vDestPos, float distance = 2, Action callbackFun = null)
    {
        if (mRole == null || mRole.mDead == 1 || mRole.mCantMove == 1 || !mRole.RoleJoyControl || mRole.IsPlaySkill)
            return;

        CRoleObject.cListPathInfo?.Clear();
        mAutoCompleteBackFun = callbackFun;

        string curSceneId = GameSceneManager.sceneID.ToString();
        if (scenceID.Equals(curSceneId))//场景相同，直接寻路
        {
            float x = vDestPos.x - mTrans.position.x;
            float z = vDestPos.z - mTrans.position.z;
            if ((x * x + z * z) < distance)
            {
                if (mAutoCompleteBackFun != null)
                    mAutoCompleteBackFun();
                return;
            }
            AutoFindPath(vDestPos, mAutoCompleteBackFun);
            return;
        }

        CRoleObject.mAutoCompleteBackFun = callbackFun;
        Instance.Get<GameUnity>().mCrossMapControl.SetRolePos(mTrans.position);
        Instance.Get<GameUnity>().mCrossMapControl.OnEnterScene(curSceneId);
        CRoleObject.cListPathInfo?.Clear();
        var bFindPath = Instance.Get<GameUnity>().mCrossMapControl.FindCrossPath(scenceID, vDestPos, out List<CrossMapControl.CrossPathInfo> out_cllistPathInfo);
        if (!bFindPath)
        {
            LogSystem.LogWarning("from scene：", GameSceneManager.sceneID, "，to scene:", scenceID, ",no path!");
            return;
        }
        // A route with fewer than two entries means a direct path to vDestPos, unless no
        // destination was given.
        if (out_cllistPathInfo.Count < 2)
        {
            if (vDestPos == Config.Vector3NULL)
                return;

            AutoFindPath(vDestPos, mAutoCompleteBackFun);
            return;
        }
        else
        {
            // With no destination position, the final route entry is dropped.
            if (vDestPos == Config.Vector3NULL)
                out_cllistPathInfo.RemoveAt(out_cllistPathInfo.Count - 1);

            CRoleObject.cListPathInfo = out_cllistPathInfo;

            Vector3 targetPos;
            // Read before RemoveAt(0), which shifts this same list.
            CrossMapControl.CrossPathInfo tempInfo = out_cllistPathInfo[1];
            targetPos = tempInfo.toPos;

            CRoleObject.cListPathInfo.RemoveAt(0);
            AutoFindPath(targetPos);
        }
    }

    public void OnMoveState(bool bFlag)
	{
	}

    /// <summary>
    /// Re-plans once 8 blocked calls have accumulated, passing bReSearchRoad true so the unchanged
    /// target is not ignored.
    /// </summary>
    public void OnBlockFindPath()
    {
		miBlockTick++;
		if(miBlockTick < 8)
			return;

		AutoFindPath(mvAutoDestPos, mAutoCompleteBackFun, true);
    }


    /// <summary>
    /// Stops the unit, sends a stop, and clears flags, the target, the stored cross-scene callback
    /// and the route.
    /// </summary>
    public void BreakAutoMove()
    {
		ObjectManager.mRole.ChangeFindRoadState(0);
		mRole.mDynamicUnit.Stop();
        if (moCurDest != null)
        {
			DestroyUtils.GameDestory(moCurDest);
		}

		GameCommand.RequstStop(mTrans.position.x, mTrans.position.y, mTrans.position.z, MathUtils.DegToRad(mTrans.rotation.eulerAngles.y));

		mbAutoMove = false;
		mbOnMoving = false;
        mbAutoTargetPos = Config.Vector3NULL;

		ClearTaskAutoMoveInfo();

        CRoleObject.cListPathInfo?.Clear();
	}

    void ClearTaskAutoMoveInfo()
    {
        CRoleObject.mAutoCompleteBackFun = null;
    }

    /// <summary>
    /// On resume, restarts every AudioSource on this object that has a clip.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        if (!paused)
        {
            LogSystem.LogWarning("Play Imediately!");
            //Retrieve all audiosources attached to this GameObject
            AudioSource[] source = GetComponents<AudioSource>();
            for (int i = 0; i < source.Length; ++i)
            {
                if (source[i].clip != null)
                {
                    source[i].Play();
                }
            }
        }
    }

    /// <summary>
    /// Last manual heading in degrees, reused by Auto mode.
    /// </summary>
    private float autoDegree;

    /// <summary>
    /// Toggles the camera controller fetched in Start or FixedUpdate.
    /// </summary>
    public void AbleFirstCameraControl(bool b)
    {
        mFirstCameraControl.enabled = b;
    }
}
