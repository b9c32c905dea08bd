/*
 * Drives an orbiting follow camera. Each physics step it picks up a target: the vehicle visual
 * when the player role is linked to one, otherwise the role's own visual. It turns touch drags and
 * pinches into goal values for yaw, tilt and distance, clamps them, and eases private current
 * values toward those goals before placing the camera on a sphere around a focus point. A
 * fixed-target mode, switched on after a delay through the rotate-follow property, keeps
 * overwriting yaw and tilt with the target's heading and preset angles; dragging to rotate
 * switches it back off. Tuning values start from field defaults and are replaced in Awake by any
 * matching keys in the camera config template. Other duties are switching the active
 * AudioListener, hiding rendering through the culling mask, field-of-view zoom coroutines, camera
 * shake, and periodically showing a reset button.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Registers itself with Instance.Set in Awake so other code can reach it through Instance.Get. The
/// public Distance, Rotation and Tilt are goals; the private _curr fields chase them and are what
/// actually positions the camera.
/// </summary>
public class FirstPersonCameraControl : MonoBehaviour {
	/// <summary>
	/// Called from FixedUpdate through drugRotateAction with (0, smoothed yaw, 0) on every step
	/// that has a target.
	/// </summary>
	public delegate void CameraRotateAction(Vector3 rotateOffSet);

    public Transform _target;

    /// <summary>
    /// Captured from Camera.main in Awake, so CameraRender can restore the scene's original mask
    /// after hiding everything.
    /// </summary>
    [HideInInspector]
    public int defaultCullingMask;

    /// <summary>
    /// Polled by the zoom coroutines each frame; the public methods that start them reset it to
    /// false first.
    /// </summary>
    public bool mbInterruption;
	
    [HideInInspector]
    public Transform target {
        get { return _target; }
        set { _target = value; }
    }

    /// <summary>
    /// While true, FixedUpdate replaces Rotation with the target's yaw and Tilt with a preset on
    /// every step, so manual rotation has no lasting effect. Set only through SetFixedTarget.
    /// </summary>
    private bool fixedTarget = false;
    /// <summary>
    /// While true together with fixedTarget, Distance is also forced to the Qing preset for the
    /// current view.
    /// </summary>
    private bool bChangeDis = false;

    /// <summary>
    /// The setter runs its side effects on every assignment, even when the value does not change.
    /// </summary>
    public bool bEnableRotateFollow
    {
        set
        {
            _bEnablRotateFollow = value;

            if (_bEnablRotateFollow)
            {
                // Turning follow on does not lock at once. After a delay of 2 on the TimerManager,
                // it fixes the target without the distance override and drops both dampenings to
                // 1, so the camera swings behind the target slowly.
                TimerManager.AddDelayTimer("DelayRotateCamera", 2, (param) =>
                {
                    SetFixedTarget(true, false);
                    RotateDampening = 1f;
                    TiltDampening = 1f;
                }, new object[0]);
            }
            else
            {
                // Cancels any still-pending delayed lock so it cannot fire after follow was turned
                // off. Restoring dampening to 10 replaces any RotateDampening or TiltDampening
                // that Awake read from config.
                TimerManager.ClearTimerWithPrefix("DelayRotateCamera");
                SetFixedTarget(false, false);
                RotateDampening = 10f;
                TiltDampening = 10f;
            }
        }
        get
        {
            return _bEnablRotateFollow;
        }
    }

    /// <summary>
    /// Keeps a single listener enabled: it disables the previous one, records the new one, hands it
    /// to MediaCtrl if one is registered, then enables it. A null argument leaves everything as it
    /// was. Passing the current listener disables and then re-enables it, so it ends enabled.
    /// </summary>
    public void ChangeAL(AudioListener al)
    {
        if (al == null)
        { return; }
        if(mainAL != null)
        {
            mainAL.enabled = false;
        }
        mainAL = al;
        MediaCtrl mediaCtrl = Instance.Get<MediaCtrl>();
        if(mediaCtrl != null)
        {
            mediaCtrl.mainAudioListener = mainAL;
        }
        mainAL.enabled = true;
    }

    /// <summary>
    /// Prefers the player role's listener and falls back to one found under this camera; if that
    /// lookup is also null, ChangeAL makes no change.
    /// </summary>
    public void ResetAL()
    {
        if(ObjectManager.mRole != null && ObjectManager.mRole.al != null)
        {
            ChangeAL(ObjectManager.mRole.al);
        }
        else
        {
            ChangeAL(GetComponentInChildren<AudioListener>());
        }
    }

    /// <summary>
    /// Hides or shows everything by swapping Camera.main's culling mask between Mask_Nothing and
    /// the mask saved in Awake.
    /// </summary>
    public bool CameraRender
    {
        set
        {
            if (value)
            {
                Camera.main.cullingMask = defaultCullingMask;
            }
            else
            {
                Camera.main.cullingMask = GameLayer.Mask_Nothing;
            }
        }
        get
        {
            // Reports true for any mask other than Mask_Nothing, including masks set elsewhere.
            return !(Camera.main.cullingMask == GameLayer.Mask_Nothing);
        }
    }


    /// <summary>
    /// Subtracted from the target position to get the focus point, so the default (0, -3, 0) aims 3
    /// units above the target's pivot.
    /// </summary>
    public Vector3 targetOffset = new Vector3(0, -3, 0);
    /// <summary>
    /// Offsets added to the target's position and euler angles when InitCamera or
    /// SetCameraImmediately seeds the camera; assigned by SetCameraOffSet.
    /// </summary>
    [HideInInspector]
	public Vector3 mOffsetPos = Vector3.zero;

	[HideInInspector]
	public Vector3 mOffsetRot = new Vector3(0,0,0);

	/// <summary>
	/// Defaults that Awake overrides from config. The Fixed and Free pairs are the reset targets.
	/// The Qing values are used only in fixed-target mode: their tilt applies while follow is off,
	/// and their distance applies when bChangeDis is set.
	/// </summary>
	float mFreeDefaultDis = 10;
    float mFixDefaultDis = 10f;
    float mFixedTilt = 20f;
    float mFreeTilt = 60f;
	float mQingFixedTilt = 20f;
	float mQingFreeTilt = 60f;
	float mQingFixedDis = 10f;
	float mQingFreeDis = 10f;

    /// <summary>
    /// Thresholds in degrees that GetRotate uses to classify a drag as nearly vertical or nearly
    /// horizontal.
    /// </summary>
    float mTiltJudgeAngle = 15;
    float mRotateJudgeAngle = 15;

	public bool Smoothing = true;
	public bool FollowingTarget = true;
	/// <summary>
	/// -1 means no distance has been recorded yet. UpdateCamera stores _currDistance here when Tilt
	/// first sits at minTilt and measures later zoom-in from it.
	/// </summary>
	float oldTempPos = -1;

	/// <summary>
	/// Lerp rates that are multiplied by the time step. With a 0.02 step, a rate of 10 moves a
	/// current value 20% of the remaining gap per step.
	/// </summary>
	public float FollowDampening = 10f;
	public float ScaleDampening = 10f;
	public float RotateDampening = 10f;
	public float TiltDampening = 10f;
	public float RaiseDampening = 10f;

	public float minDistance = 5f;
	public float maxDistance = 26f;
	public float scaleSpeed = 50f;
	
	public float maxTilt = 80f;
	public float tiltSpeed = 50f;
	public float tiltScaleSpeed = 10.0f;
	/// <summary>
	/// Degrees of upward pitch added per unit of distance lost while Tilt is pinned at minTilt.
	/// Pulling in from 10 to 8 aims for (10 - 8) * 1.5 = 3 degrees.
	/// </summary>
	float raiseAngle = 1.5f;
	
	public float delayRotateTime = 1.2f;

	public Vector3 mShakePos = Vector3.zero;

	/// <summary>
	/// Extra offset in the camera's orbit space; it is eased into _currCameraOffset at a fixed rate
	/// of 10 and added to the orbit arm.
	/// </summary>
	public Vector3 CameraOffsetPos = Vector3.zero;
	public  CameraShake shake;
	
	/// <summary>
	/// Smoothed state actually used by UpdateCamera. It trails the public goals at the dampening
	/// rates, or equals them when Smoothing is false.
	/// </summary>
	private float _currDistance;
	private float _currRotation;
    private float _currTilt;
    private Vector3 _currPos;
    private Vector3 _currCameraOffset;
    private float curOffsetRot;

	public float Distance;
	public float Rotation;
    public float Tilt;
    public float minTilt;
    /// <summary>
    /// 0 means unset. RotateCamera records Distance here when a drag pushes Tilt below minTilt;
    /// further vertical drags then change distance until Distance climbs back to this value.
    /// </summary>
    private float oriDistance;
	public float CameraOffsetRot;


	public 	AudioListener mainAL;
	
    public CameraRotateAction drugRotateAction;
	/// <summary>
	/// Runs setup in order: it registers the instance, adds the shake component before reading
	/// CameraShake.instance, and captures the camera's field of view and culling mask. It then
	/// applies each config key that exists, leaving the field default for any missing key.
	/// </summary>
	void Awake () 
	{
		mainAL = GetComponentInChildren<AudioListener>();
        Instance.Set<FirstPersonCameraControl>(this);

        // The only place peData is created; IsOnUI treats a null peData as not touching UI.
        peData = new PointerEventData(EventSystem.current);
        gameObject.AddComponent<CameraShake>();
        shake = CameraShake.instance;
        // Goes through the ViewField setter, which writes the value back to Camera.main and would
        // replace a negative field of view with 30.
        ViewField = Camera.main.fieldOfView;
        defaultCullingMask = Camera.main.cullingMask;

        CameraConfigData cameraConfigData = TemplateManager.GetTemplateData<CameraConfigData>();

        if (cameraConfigData.HasTemplate("FreeDefaultDis"))
        {
            mFreeDefaultDis = UtilTools.FloatParse(cameraConfigData.GetTemplate("FreeDefaultDis").Value);
        }
		if(cameraConfigData.HasTemplate("FixedDefaultDis"))
         {
            mFixDefaultDis = UtilTools.FloatParse(cameraConfigData.GetTemplate("FixedDefaultDis").Value);
         }
        if (cameraConfigData.HasTemplate("FixedTilt"))
        {
            mFixedTilt = UtilTools.FloatParse(cameraConfigData.GetTemplate("FixedTilt").Value);
        }
        if (cameraConfigData.HasTemplate("FreeTilt"))
        {
            mFreeTilt = UtilTools.FloatParse(cameraConfigData.GetTemplate("FreeTilt").Value);
        }
        if (cameraConfigData.HasTemplate("FollowDampening"))
        {
            FollowDampening = UtilTools.FloatParse(cameraConfigData.GetTemplate("FollowDampening").Value);
        }
        if (cameraConfigData.HasTemplate("ScaleDampening"))
        {
            ScaleDampening = UtilTools.FloatParse(cameraConfigData.GetTemplate("ScaleDampening").Value);
        }
        if (cameraConfigData.HasTemplate("RotateDampening"))
        {
            RotateDampening = UtilTools.FloatParse(cameraConfigData.GetTemplate("RotateDampening").Value);
        }
        if(cameraConfigData.HasTemplate("TiltDampening"))
        {
            TiltDampening = UtilTools.FloatParse(cameraConfigData.GetTemplate("TiltDampening").Value);
        }
        if (cameraConfigData.HasTemplate("MinDistance"))
        {
            minDistance = UtilTools.FloatParse(cameraConfigData.GetTemplate("MinDistance").Value);
        }
        if (cameraConfigData.HasTemplate("MaxDistance"))
        {
            maxDistance = UtilTools.FloatParse(cameraConfigData.GetTemplate("MaxDistance").Value);
        }
        if (cameraConfigData.HasTemplate("ScaleSpeed"))
        {
            scaleSpeed = UtilTools.FloatParse(cameraConfigData.GetTemplate("ScaleSpeed").Value);
        }
        if (cameraConfigData.HasTemplate("MinTilt"))
        {
            minTilt = UtilTools.FloatParse(cameraConfigData.GetTemplate("MinTilt").Value);
        }
        if (cameraConfigData.HasTemplate("MaxTilt"))
        {
            maxTilt = UtilTools.FloatParse(cameraConfigData.GetTemplate("MaxTilt").Value);
        }
        if (cameraConfigData.HasTemplate("TiltSpeed"))
        {
            tiltSpeed = UtilTools.FloatParse(cameraConfigData.GetTemplate("TiltSpeed").Value);
        }
        if (cameraConfigData.HasTemplate("TiltScaleSpeed"))
         {
            tiltScaleSpeed = UtilTools.FloatParse(cameraConfigData.GetTemplate("TiltScaleSpeed").Value);
         }
         if(cameraConfigData.HasTemplate("QingFixedTilt"))
         {
            mQingFixedTilt = UtilTools.FloatParse(cameraConfigData.GetTemplate("QingFixedTilt").Value);
         }
         if(cameraConfigData.HasTemplate("QingFreeTilt"))
         {
            mQingFreeTilt = UtilTools.FloatParse(cameraConfigData.GetTemplate("QingFreeTilt").Value);
         }
         if(cameraConfigData.HasTemplate("QingFixedDis"))
         {
            mQingFixedDis = UtilTools.FloatParse(cameraConfigData.GetTemplate("QingFixedDis").Value);
         }
         if(cameraConfigData.HasTemplate("QingFreeDis"))
         {
            mQingFreeDis = UtilTools.FloatParse(cameraConfigData.GetTemplate("QingFreeDis").Value);
         }
         if(cameraConfigData.HasTemplate("TiltJudgeAngle"))
         {
             mTiltJudgeAngle = UtilTools.FloatParse(cameraConfigData.GetTemplate("TiltJudgeAngle").Value);
         }
         if (cameraConfigData.HasTemplate("RotateJudgeAngle"))
         {
             mRotateJudgeAngle = UtilTools.FloatParse(cameraConfigData.GetTemplate("RotateJudgeAngle").Value);
         }
    }
	
	/// <summary>
	/// Order per step: acquire the target and focus point, stop if there is none, apply touch input
	/// to the goals, clamp, apply fixed-target overrides, smooth, notify listeners, place the
	/// camera, and occasionally refresh the reset button.
	/// </summary>
	void FixedUpdate () 
	{

		SetTarget();
		if (null == target)
		{
			return;
		}
        CalculateCameraByTouch();
		
        // The fixed-target overrides below run after this clamp, so a preset outside the range is
        // used unclamped for one step and clamped on the next.
        Tilt = Mathf.Clamp(Tilt, minTilt, maxTilt);
        Distance = Mathf.Clamp(Distance, minDistance, maxDistance);

        if (FollowingTarget)
        {
            // With FollowingTarget false, the focus point stops moving unless Smoothing is also
            // false, because that branch snaps _currPos to the target.
            _currPos = Vector3.Lerp(_currPos, mvTarPos, Time.deltaTime * FollowDampening);
        }
        if (fixedTarget)
        {
            if(SystemSetting.CameraView == EnumView.Fixed)
            {
                if (!bEnableRotateFollow)
                {
                    Tilt = mQingFixedTilt;
                }
                else
                {
                    Tilt = mFixedTilt;
                }
                if(bChangeDis)
                {
					Distance = mQingFixedDis;
                }
            }
            else if(SystemSetting.CameraView == EnumView.Free)
            {
                if (!bEnableRotateFollow)
                {
                    Tilt = mQingFreeTilt;
                }
                else
                {
                    Tilt = mFreeTilt;
                }
                 if(bChangeDis)
                {

					Distance = mQingFreeDis;
                }
            }
            // Maps the 0 to 360 euler yaw into -180 to 180; for example 270 becomes -90. LerpAngle
            // then still takes the short way round.
            float yaw = target.eulerAngles.y;
            if(target.eulerAngles.y > 180)
            {
                yaw = target.eulerAngles.y - 360;
            }
            Rotation =  yaw;
        }

        if (Smoothing)
        {
            // LerpAngle rather than Lerp, so easing from 350 to 10 passes through 0 instead of
            // sweeping back through 180.
            _currRotation = Mathf.LerpAngle(_currRotation, this.Rotation, Time.deltaTime * RotateDampening);
            _currDistance = Mathf.Lerp(_currDistance, this.Distance, Time.deltaTime * ScaleDampening);
            _currTilt = Mathf.LerpAngle(_currTilt, this.Tilt, Time.deltaTime * TiltDampening);
        }
        else
        {
            _currRotation = this.Rotation;
            _currDistance = this.Distance;
            _currTilt = this.Tilt;
            _currPos = mvTarPos;
        }

		_currCameraOffset = Vector3.Lerp (_currCameraOffset, CameraOffsetPos, Time.deltaTime * 10f);
		
        if (drugRotateAction != null)
        {
            drugRotateAction(new Vector3(0, _currRotation,0));
        }
        UpdateCamera();

        // Counts rendered frames, not physics steps, so this can run several times in one frame or
        // be skipped when no physics step lands on a multiple of 30.
        if (Time.frameCount % 30 == 0)
        {
            VisibleResetCamButton();
        }
	}

    /// <summary>
    /// Focus point that the camera orbits: target position minus targetOffset, refreshed by
    /// SetTarget every step.
    /// </summary>
    Vector3 mvTarPos;
	//设置摄像机的朝向
    private void SetTarget()
    {
        // Looks for a new target only when there is none or it is inactive, so an active vehicle
        // target stays until it is deactivated.
        if (this.target == null || !this.target.gameObject.activeSelf)
        {
			if(ObjectManager.mRole != null)
			{
				//若为驾驶状态 则摄像机朝向为载具的朝向
				if(ObjectManager.mRole.linkParent != null && ObjectManager.mRole.linkParent.mVisualTrans != null)
				{
					// Picking the vehicle does not call InitCamera, so the camera keeps its
					// current pose and eases toward the new focus.
					target = ObjectManager.mRole.linkParent.mVisualTrans.transform;
				}
			
				//若未处于驾驶状态 则朝向为玩家的朝向
                if ((target == null || !target.gameObject.activeSelf) && ObjectManager.mRole.mVisualTrans != null)
                {
                    target = ObjectManager.mRole.mVisualTrans.transform;
                    // Seeds the pose only when falling back to the role's own visual.
                    InitCamera();
                }
            }
        }
        if(target != null)
        {
            mvTarPos = target.position - targetOffset;
        }
    }

    /// <summary>
    /// Snaps the camera to the target plus the offsets and sets both the goal yaw and the current
    /// yaw from the result. For example, an mOffsetPos of (0, 5, -10) with the default targetOffset
    /// puts the camera 2 above and 10 behind the focus point, so the derived distance is sqrt(4 +
    /// 100), about 10.2.
    /// </summary>
    public void InitCamera()
    {
        if (this.target == null)
        {
            return;
        }
		Vector3 newRot = target.transform.eulerAngles + mOffsetRot;
		transform.position = target.transform.position + mOffsetPos;
        transform.rotation = Quaternion.Euler(newRot);
        this._currRotation = this.Rotation = newRot.y;

        SceneConfig sceneInfo = SceneConfigManager.GetCameraInfo(GameSceneManager.mstrSceneID);

		// Scene camera view 1, when the player has not chosen free camera, uses the fixed preset
		// distance and tilt instead of measuring the seeded pose.
		if(!SystemSetting.BCameraFree && sceneInfo.CameraView == 1)
        {
            this._currDistance = this.Distance = mFixDefaultDis;
            this._currTilt = this.Tilt = mFixedTilt;
        }
        else
        {
            this._currDistance = this.Distance = Vector3.Distance(target.position - targetOffset, transform.position);
            this._currTilt = this.Tilt = newRot.x;
        }
    }

    /// <summary>
    /// Places the camera on a sphere: it rotates the arm (0, 0, -distance) plus the offset by
    /// (tilt, yaw) and adds the focus point. For example, tilt 30, yaw 0 and distance 10 put the
    /// camera 5 above and about 8.66 behind the focus point, looking down 30 degrees.
    /// </summary>
    private void UpdateCamera()
    {
        Quaternion currentRotation = Quaternion.Euler(_currTilt, _currRotation, 0);
        Vector3 positionOffset = new Vector3(0, 0, -_currDistance) + _currCameraOffset;
        Vector3 curPos = currentRotation * positionOffset + _currPos;
        // Runs only when the goal tilt is exactly minTilt, which the clamp produces after a drag
        // past the limit. Only the rotation is adjusted here; curPos was already computed from the
        // unadjusted angle.
        if(this.Tilt == minTilt)
        {
            if(oldTempPos == -1)
            {
                oldTempPos = _currDistance;
            }
            else
            {
                curOffsetRot = Mathf.LerpAngle(curOffsetRot, ((oldTempPos - _currDistance) * raiseAngle), Time.deltaTime * RaiseDampening);
            }
            currentRotation = Quaternion.Euler(_currTilt - curOffsetRot, _currRotation, 0);
        }
        else
        {
            // Leaving minTilt drops the extra pitch and forgets the recorded distance.
            curOffsetRot = 0;
            oldTempPos = -1;
        }
		// Ground avoidance in Free view. If the camera would sit below the sampled height plus 1
		// while looking down, Tilt is solved from sin(tilt) * distance = ground height - focus
		// height. Example: 4 units at distance 10 gives asin(0.4), about 23.6 degrees; 57.29578 is
		// the radians-to-degrees factor.
		if(GameSceneManager.scene != null && SystemSetting.CameraView == EnumView.Free) {
			float height = GameSceneManager.scene.SampleHeight(curPos, 0, true) + 1f;
			if (curPos.y < height && _currTilt > 0) {
				float posRatio = (height - _currPos.y) / _currDistance;
				// A ratio at or beyond ±1 has no solution, so the pose is left as it was. When the
				// branch does run, it replaces any minTilt raise applied above.
				if (posRatio < 1 && posRatio > -1) {
					// Writes the goal Tilt, not only the current one, so the raised angle persists
					// into later steps until input or an override changes it.
					Tilt = Mathf.Asin(posRatio) * 57.29578f;
					_currTilt = Mathf.LerpAngle(_currTilt, this.Tilt, Time.deltaTime * TiltDampening);
					currentRotation = Quaternion.Euler(_currTilt, _currRotation, 0);
					positionOffset = new Vector3(0, 0, -_currDistance) + _currCameraOffset;
					curPos = currentRotation * positionOffset + _currPos;
				}
			}
		}
        transform.rotation = currentRotation;
        transform.position = curPos;
    }

    /// <summary>
    /// Like InitCamera, but it always measures distance and tilt from the seeded pose and ignores
    /// the scene view presets; it does nothing without a target.
    /// </summary>
    public void SetCameraImmediately()
    {
        if (this.target != null)
        {
            Vector3 newRot = target.transform.eulerAngles + mOffsetRot;
            transform.position = target.transform.position + mOffsetPos;
            transform.rotation = Quaternion.Euler(newRot);
            this._currRotation = this.Rotation = newRot.y;
            this._currDistance = this.Distance = Vector3.Distance(target.position - targetOffset, transform.position);
            this._currTilt = this.Tilt = newRot.x;
        }
    }

    /// <summary>
    /// Only stores the offsets; they take effect at the next InitCamera or SetCameraImmediately.
    /// </summary>
    public void SetCameraOffSet(string pos,string rot)
    {
        mOffsetPos = UtilTools.ParseVector3(pos);
        mOffsetRot = UtilTools.ParseVector3(rot);
    }

    /// <summary>
    /// Needs at least seven elements, each cast to string (a non-string throws). It reads indexes 0
    /// to 4 and 6.
    /// </summary>
    public void DebugSetCamera(params object[] showParams)
    {
        this.ScaleDampening = UtilTools.FloatParse((string)showParams[0]);
        this.RotateDampening = UtilTools.FloatParse((string)showParams[1]);
        this.TiltDampening = UtilTools.FloatParse((string)showParams[2]);
        this.scaleSpeed = UtilTools.FloatParse((string)showParams[3]);
        this.tiltSpeed = UtilTools.FloatParse((string)showParams[4]);
        this.tiltScaleSpeed = UtilTools.FloatParse((string)showParams[6]);
    }

    private void CalculateCameraByMouse()
    {
		float tempDistance = Distance;
        Distance -= Input.GetAxisRaw("Mouse ScrollWheel") * scaleSpeed * Time.deltaTime;
        if (Input.GetMouseButton(1))
        {
            if(bEnableRotateFollow)
            {
                bEnableRotateFollow = false;
            }
			float tempTilt = Tilt;
			Rotation += Input.GetAxisRaw("Mouse X") * SystemSetting.CameraSpeed * Time.deltaTime;
            if (Distance >= oriDistance)
            {
                oriDistance = 0;
                Tilt -= Input.GetAxisRaw("Mouse Y") * tiltSpeed * Time.deltaTime;
            }
            else if (Tilt > minTilt)
            {
                Tilt -= Input.GetAxisRaw("Mouse Y") * tiltSpeed * Time.deltaTime;
            }
            else
            {
                Distance -= Input.GetAxisRaw("Mouse Y") * tiltScaleSpeed * Time.deltaTime;
            }
            if (Tilt < minTilt)
            {
                if (oriDistance == 0)
                {
                    oriDistance = Distance;
                }
                Distance -= Input.GetAxisRaw("Mouse Y") * tiltScaleSpeed * Time.deltaTime;
            }
			if(SystemSetting.CameraView == EnumView.Fixed)
			{
				Tilt = tempTilt;
			}
        }
		if(SystemSetting.CameraView == EnumView.Fixed)
		{
			Distance = tempDistance;
		}
    }

    /// <summary>
    /// When the joystick holds a finger, other touches drive the camera: with three or more
    /// touches, the first two non-joystick touches pinch; with exactly two, the non-joystick one
    /// rotates. Without the joystick, two or more touches pinch (except in Fixed view) and exactly
    /// one rotates.
    /// </summary>
    private void CalculateCameraByTouch()
    {
        curFingerId = CheckJoyUsing();
        if (curFingerId != -1)
        {
            if (Input.touchCount > 2) 
            {
                // Records the first touch not on the joystick and pinches with the next one found.
                // For ids [7 (joystick), 3, 5], index becomes 1, and touches 1 and 2 are passed at
                // i = 2.
                int index = 0;
                bool judgePacthTouch = false;
                for (int i = 0; i < Input.touchCount; i++)
                {
                    if (Input.GetTouch(i).fingerId != curFingerId)
                    {
                        if (!judgePacthTouch)
                        {
                            index = i;
                            judgePacthTouch = true;
                        }
                        else
                        {
                            ScaleCamera(Input.GetTouch(index), Input.GetTouch(i));
                            break;
                        }
                    }
                }
            }
            else if (Input.touchCount == 2)
            {
                if (Input.GetTouch(0).fingerId == curFingerId)
                {
                    RotateCamera(Input.GetTouch(1));
                }
                else
                {
                    RotateCamera(Input.GetTouch(0));
                }
            }

        }
        else
        {
            if (Input.touchCount > 1 && SystemSetting.CameraView != EnumView.Fixed)
            {
                ScaleCamera(Input.GetTouch(0), Input.GetTouch(1));
            }
            if (Input.touchCount == 1)
            {
                RotateCamera(Input.GetTouch(0));
            }
        }
    }

    /// <summary>
    /// The pair from the last handled pinch step, used as the baseline for comparing finger spread.
    /// </summary>
    private Touch oldTouch1;
    private Touch oldTouch2;

    private void ScaleCamera(Touch touch1, Touch touch2)
    {
        // Acts only when at least one finger moved. A Began first touch in that case re-baselines
        // without zooming.
        if (touch1.phase == TouchPhase.Moved || touch2.phase == TouchPhase.Moved)
        {
            if (IsOnUI(touch1) || IsOnUI(touch2))
            {
                return;
            }
            if (touch1.phase == TouchPhase.Began)
            {
                oldTouch1 = touch1;
                oldTouch2 = touch2;
                return;
            }
            float oldD = Vector2.Distance(oldTouch1.position, oldTouch2.position);
            float newD = Vector2.Distance(touch1.position, touch2.position);
            // Moves a fixed amount per step regardless of how far the fingers moved: with
            // scaleSpeed 50 and a 0.02 step, that is 1 unit. Spreading the fingers pulls the
            // camera in; pinching them together pushes it out.
            if (oldD > newD) //拉远
            {
                Distance += scaleSpeed * Time.deltaTime;
            }
            else if (oldD < newD)//放大
            {
                Distance -= scaleSpeed * Time.deltaTime;
            }
            oldTouch1 = touch1;
            oldTouch2 = touch2;
        }
    }

	/// <summary>
	/// Optionally starts the GUI shake first, then forwards every parameter to the static
	/// CameraShake.Shake.
	/// </summary>
	public void StartShakeCamera(int numberOfShakes, Vector3 shakeAmount, Vector3 rotationAmount, float distance, float speed, float decay, bool shakeUI, float guiShakeModifier = 1f, bool multiplyByTimeScale = true, System.Action callback = null)
    {
        if (shakeUI)
        {
            shake.DoBeginShakeGUILayout();
        }
        CameraShake.Shake(numberOfShakes, shakeAmount, rotationAmount, distance, speed, decay, guiShakeModifier, multiplyByTimeScale, callback);
    }

    float viewField;
	/// <summary>
	/// Zero is kept as is; only negative values are replaced with 30. Every assignment is also
	/// written to Camera.main.
	/// </summary>
	public float ViewField
	{
		get
		{
			return viewField;
		}
		set
		{
			viewField = value;
            if (value < 0)
            {
                viewField = 30;
            }
			Camera.main.fieldOfView = viewField;
		}
	}
	
    /// <summary>
    /// Clears any earlier interruption, then starts the zoom coroutine. If starting it throws, the
    /// field of view is reset to ViewField and the error is logged.
    /// </summary>
    public void AutoZoomInAndZoomOutCamera(float zoomInTime, float zoomWaitTime, float zoomOutTime, float zoomDist, float angle)
	{
        try
        {
            mbInterruption = false;
            StartCoroutine(ZoomInAndZoomOutCamera(zoomInTime, zoomWaitTime, zoomOutTime, zoomDist));
        }
        catch (System.Exception e)
        {
            Camera.main.fieldOfView = this.ViewField;
			LogSystem.LogError(e.ToString());
        }
	}

    /// <summary>
    /// When false, VisibleResetCamButton returns before touching the button, so it keeps whatever
    /// state it had.
    /// </summary>
    public bool bShowResetCam = true;

    /// <summary>
    /// Three phases: ease the field of view toward base + zoomDist, hold, then ease back. With base
    /// 60 and zoomDist -20, it narrows to 40 and returns to 60. Interruption cuts the first two
    /// phases short, but the return phase always runs.
    /// </summary>
    IEnumerator ZoomInAndZoomOutCamera(float zoomInTime, float zoomWaitTime, float zoomOutTime, float zoomDist)
    {
        float t = 0;
        float tempViewField = this.ViewField;
        while (t < zoomInTime)
        {
            if (!mbInterruption)
            {
                t += Time.deltaTime;
                // Because t / zoomInTime reaches 1 on the last iteration, the lerp lands exactly
                // on base + zoomDist.
                Camera.main.fieldOfView = Mathf.Lerp(Camera.main.fieldOfView, tempViewField + zoomDist, t / zoomInTime);
                yield return null;
            }
            else
            {
                break;
            }
        }
        t = 0;
        while (t < zoomWaitTime)
        {
            if (!mbInterruption)
            {
                t += Time.deltaTime;
                yield return null;
            }
            else
            {
                break;
            }
        }
        t = 0;
        while (t < zoomOutTime)
        {
            t += Time.deltaTime;
            // Starts from base + zoomDist wherever the first phase stopped, and ends on ViewField
            // as it is when each frame runs.
            Camera.main.fieldOfView = Mathf.Lerp(tempViewField + zoomDist, this.ViewField, t / zoomOutTime);
            yield return null;
        }
    }

    float vHeight;
	public bool _bEnablRotateFollow;
    public void ZoomOutCamera(float zoomTime, float zoomDist)
    {
		mbInterruption = false;
		StartCoroutine(ZoomCamera(zoomTime, zoomDist));
    }

    IEnumerator ZoomCamera(float zoomTime, float zoomDist)
    {
        float t = 0;
        while (t < zoomTime)
        {
            if (!mbInterruption)
            {
                t += Time.deltaTime;
                vHeight = Mathf.Lerp(vHeight, zoomDist, t / zoomTime);
                yield return null;
            }
            else
            {
                break;
            }
        }
    }

    /// <summary>
    /// Sets goals only, so smoothing carries the camera back. It needs a non-null target, and views
    /// other than Fixed and Free change only Rotation.
    /// </summary>
    public void ResetCameraView()
    {
        if (SystemSetting.CameraView == EnumView.Fixed)
        {
            this.Tilt = mFixedTilt;
            this.Distance = mFixDefaultDis;
        }
        else if (SystemSetting.CameraView == EnumView.Free)
        {
            this.Tilt = mFreeTilt;
            this.Distance = mFreeDefaultDis;
        }
        this.Rotation = target.eulerAngles.y;
    }

    private void VisibleResetCamButton()
    {
        PlayerMainPanel obj = null; 
        obj = ObjectManager.mRole.mPlayerMainPanel;

        if (obj == null || !bShowResetCam)
        {
            return;
        }
        // Hides the button when yaw, tilt and distance are each within 0.1 of the target heading
        // and the current view's defaults. Any other view shows it.
        if (System.Math.Abs(Rotation - target.eulerAngles.y) < 0.1f
            && ((SystemSetting.CameraView == EnumView.Fixed && System.Math.Abs(Tilt - mFixedTilt) < 0.1f && System.Math.Abs(Distance - mFixDefaultDis) < 0.1f) || (SystemSetting.CameraView == EnumView.Free && System.Math.Abs(Tilt - mFreeTilt) < 0.1f && System.Math.Abs(Distance - mFreeDefaultDis) < 0.1f)))
        {
            obj.btnResetCam.gameObject.SetActive(false);
        }
        else
        {
            obj.btnResetCam.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Sets goals only; yaw is untouched, and smoothing moves the camera.
    /// </summary>
    public void ResetFixedView()
    {
        this.Tilt = mFixedTilt;
        this.Distance = mFixDefaultDis;
    }

    public void ResetFreeView()
    {
        this.Tilt = mFreeTilt;
        this.Distance = mFreeDefaultDis;
    }

    #region 多点触摸
    /// <summary>
    /// Looked up lazily and cached; the lookup repeats on each call until it succeeds.
    /// </summary>
    VCAnalogJoystickBase joy = null;
    int curFingerId = -1;

    /// <summary>
    /// Returns the finger id of the touch on the "stick" joystick, or -1 when there is no joystick
    /// or no touch on it.
    /// </summary>
    private int CheckJoyUsing()
    {
        if (joy == null)
        {
            joy = VCAnalogJoystickBase.GetInstance("stick");
        }

        if (joy != null && joy.TouchWrapper != null)
        {
            return joy.TouchWrapper.fingerId;
        }
        return -1;
    }

    PointerEventData peData = null;
    /// <summary>
    /// Reused on every call so raycasting does not allocate a new list per touch.
    /// </summary>
    private List<RaycastResult> hits = new List<RaycastResult>();

    /// <summary>
    /// True only if the event system reports the finger over UI and the topmost raycast hit is not
    /// named "RootNode", so touches on that root object still move the camera.
    /// </summary>
    private bool IsOnUI(Touch touch)
    {
        if (null == peData)
        {
            return false;
        }
        peData.position = touch.position;
        hits.Clear();
        EventSystem.current.RaycastAll(peData, hits);
        if (EventSystem.current.IsPointerOverGameObject(touch.fingerId) && hits.Count > 0)
        {
            if (!hits[0].gameObject.name.Equals("RootNode"))
            {
                return true;
            }
        }
        return false;
    }

    private enum EnumRotate
    {
        RotateXY,
        RotateX,
        RotateY,
    }

    /// <summary>
    /// 屏幕旋转
    /// </summary>
    private void RotateCamera(Touch touch)
    {
        if (IsOnUI(touch))
        {
            return;
        }

        if (touch.phase == TouchPhase.Moved)
        {
            // Any real drag cancels rotate-follow, which unlocks the fixed target and restores
            // dampening.
            if (bEnableRotateFollow)
            {
                bEnableRotateFollow = false;
            }
            EnumRotate type = GetRotate(touch);
            float tempTilt = Tilt;
            if (type != EnumRotate.RotateY)
            {
                Rotation += MoveXDir(touch) * SystemSetting.CameraSpeed * Time.deltaTime;
            }
            if (type != EnumRotate.RotateX)
            {
                if (Distance >= oriDistance)
                {
                    oriDistance = 0;
                    Tilt -= MoveYDir(touch) * tiltSpeed * Time.deltaTime;
                }
                else if (Tilt > minTilt)
                {
                    Tilt -= MoveYDir(touch) * tiltSpeed * Time.deltaTime;
                }
                else
                {
                    Distance -= MoveYDir(touch) * tiltScaleSpeed * Time.deltaTime;
                }
                if (Tilt < minTilt)
                {
                    if (oriDistance == 0)
                    {
                        oriDistance = Distance;
                    }
                    Distance -= MoveYDir(touch) * tiltScaleSpeed * Time.deltaTime;
                }
                // Fixed view discards tilt changes, but distance changes from the same drag
                // remain.
                if (SystemSetting.CameraView == EnumView.Fixed)
                {
                    Tilt = tempTilt;
                }
            }
        }
    }

    /// <summary>
    /// Collapses the drag to -1, 0 or 1 so drag length does not scale rotation.
    /// </summary>
    private int MoveXDir(Touch touch)
    {
        if (touch.deltaPosition.x > 0f)
        {
            return 1;
        }
        else if (touch.deltaPosition.x < 0)
        {
            return -1;
        }
        else
        {
            return 0;
        }
    }

    private int MoveYDir(Touch touch)
    {
        if (touch.deltaPosition.y > 0f)
        {
            return 1;
        }
        else if (touch.deltaPosition.y < 0)
        {
            return -1;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Measures the drag's angle from vertical. A drag of dx 2, dy 10 gives about 11.3 degrees,
    /// under 15, so it is RotateY (tilt only). A drag of dx 10, dy 2 gives 78.7, and 90 - 78.7 is
    /// under 15, so it is RotateX (yaw only). A dy of 0 gives atan of infinity, 90 degrees; both
    /// zero gives NaN, so it is RotateXY.
    /// </summary>
    private EnumRotate GetRotate(Touch touch)
    {
        float a = Mathf.Atan(Mathf.Abs(touch.deltaPosition.x) / Mathf.Abs(touch.deltaPosition.y)) * Mathf.Rad2Deg;

        if (a < mTiltJudgeAngle)
        {
            return EnumRotate.RotateY;
        }
        else if ((90 - a) < mRotateJudgeAngle)
        {
            return EnumRotate.RotateX;
        }
        else
        {
            return EnumRotate.RotateXY;
        }
    }

    private bool isEnlarge(Vector2 oP1, Vector2 oP2, Vector2 nP1, Vector2 nP2)
    {
        float oL = Mathf.Sqrt((oP1.x - oP2.x) * (oP1.x - oP2.x) + (oP1.y - oP2.y) * (oP1.y - oP2.y));
        float nL = Mathf.Sqrt((nP1.x - nP2.x) * (nP1.x - nP2.x) + (nP1.y - nP2.y) * (nP1.y - nP2.y));
        if (oL < nL)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    #endregion

    /// <summary>
    /// The second argument defaults to false, so a one-argument call also clears any distance
    /// override.
    /// </summary>
    public void SetFixedTarget(bool fixTarget, bool bChangeDis = false)
    {
        this.fixedTarget = fixTarget;
		this.bChangeDis = bChangeDis;
    }
	/// <summary>
	/// Sets the static SystemSetting.cameraViewCallback to null whatever it holds when this camera
	/// is destroyed.
	/// </summary>
	void OnDestroy()
	{
		SystemSetting.cameraViewCallback = null;
	}
}
