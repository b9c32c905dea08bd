/*
 * Puts a character on a mount and takes it off again, driving the mount's fade, animator, effects
 * and the player's main panel. UpMountStart binds the rider, loads the skin template and either
 * finishes at once or fades the mount in. Update then polls both animators until UpMountEnd runs.
 * While bSyncRidePos is set, FixedUpdate pins the rider's model to the mount's RidePoint.
 * DownMount undoes these steps, fades or destroys the mount and restores the rider's normal idle
 * and run states.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;

public class MountBehaviour : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Gates the per-physics-step copy of the RidePoint position onto the rider model; UpMountEnd
    /// sets it and DownMount clears it.
    /// </summary>
    public bool bSyncRidePos = false;
    protected UnityEngine.Transform ridePointTrans = null;
    private UnityEngine.Animator mountAnimator = null;
    /// <summary>
    /// Loaded on the first UpMountStart only, so later summons through this component reuse the
    /// same template and effect list.
    /// </summary>
    MountSkinClientTpl mMountSkinVo = null;
    string mountSkin;
    protected AnimatorProxy animatorPrx = null;
    protected CGameObject cObj = null;
    /// <summary>
    /// Filled asynchronously by PlayPosEffect callbacks so DownMount can destroy every spawned
    /// effect.
    /// </summary>
    List<UnityEngine.GameObject> effectObjs = new List<UnityEngine.GameObject>();
    /// <summary>
    /// Comma-split names from the skin template's Effects string, one effect spawned per entry.
    /// </summary>
    private string[] MountEffects = null;

    void Start()
    {
        mountAnimator = GetComponent<UnityEngine.Animator>();
    }

    // 播放坐骑自身动画
    public virtual void PlayAnim(int animHash, UnityEngine.AnimatorControllerParameterType type =
        UnityEngine.AnimatorControllerParameterType.Trigger, bool val = false)
    {
        // Start may not have run yet when a summon triggers an animation on the same frame, so the
        // Animator is fetched lazily here.
        if (mountAnimator == null)
        {
            mountAnimator = GetComponent<UnityEngine.Animator>();
        }

        // Parameters are only set on a ready, active animator; otherwise the call does nothing.
        if (mountAnimator.isInitialized && mountAnimator.isActiveAndEnabled)
        {
            if (type == UnityEngine.AnimatorControllerParameterType.Bool)
            {
                mountAnimator.SetBool(animHash, val);
            }
            else
            {
                mountAnimator.SetTrigger(animHash);
            }
        }
    }

    void PlayMountEffect()
    {
        // Clearing first keeps effects from a previous call from being tracked twice.
        effectObjs.Clear();
        if (MountEffects != null && MountEffects.Length > 0)
        {
            var EffectControl = Instance.Get<EffectControl>();
            // Role-owned mounts put their effects on the player layer; any other owner passes -1.
            var layer = cObj is CRoleObject ? GameLayer.Layer_Player : -1;
            foreach (var name in MountEffects)
            {
                EffectControl.PlayPosEffect(name, UnityEngine.Vector3.zero, layer,
                    (obj) => { effectObjs.Add(obj); },
                    this.transform);
            }
        }
    }

    protected virtual void UpdateRoleRidePoint()
    {
        if (bSyncRidePos && cObj != null)
        {
            // Re-asserted every step so the rider stays in ride states while synced.
            cObj.AnimatorStateChange(IdleType.RideIdle, RunType.RideRun);
            if (cObj.mFBX != null && ridePointTrans != null)
            {
                cObj.mFBX.transform.position = ridePointTrans.position;
            }
        }
    }

    private void FixedUpdate()
    {
        UpdateRoleRidePoint();
    }

    void Update()
    {
        // mReadyRide stays true from UpMountStart until UpMountEnd clears it, so this polling ends
        // the summon once.
        if (cObj != null && cObj.mReadyRide)
        {
            if (cObj.mAnimator != null)
            {
                UnityEngine.AnimatorStateInfo info = cObj.mAnimator.GetCurrentAnimatorStateInfo(0);
                // The summon is complete as soon as the rider's own animator has entered a riding
                // state.
                if (info.IsName("Ride_Idle") || info.IsName("Ride_Run"))
                {
                    UpMountEnd();
                }
            }

            if (mountAnimator != null)
            {
                UnityEngine.AnimatorStateInfo info = mountAnimator.GetCurrentAnimatorStateInfo(0);
                // Fallback: normalizedTime above 1.5 means the mount's idle has played one and a
                // half loops, so the summon ends even if the rider never reaches a ride state.
                if (info.IsName("idle") && info.normalizedTime > 1.5f)
                {
                    UpMountEnd();
                }
            }
        }
    }

    public void OnRide()
    {
        if (cObj != null && mMountSkinVo != null)
        {
            // actionID selects the rider's mount-up action; values other than 1 to 3 play no
            // action but still switch to ride states.
            switch (mMountSkinVo.actionID)
            {
                case 1:
                    cObj.DoAction(ActionName.AC_ReadyRide1);
                    break;
                case 2:
                    cObj.DoAction(ActionName.AC_ReadyRide2);
                    break;
                case 3:
                    cObj.DoAction(ActionName.AC_ReadyRide);
                    break;
            }
            cObj.AnimatorStateChange(IdleType.RideIdle, RunType.RideRun);
        }
    }

/// <summary>
/// Receives animation events from the mount's clips and forwards them to the rider's frame-event
/// handler.
/// </summary>
private void OnPlaySound(UnityEngine.AnimationEvent evt)
    {
        if (cObj != null && cObj.frameEvt!=null)
        {
            cObj.frameEvt.OnPlaySound(evt);
        }
    }

    /// <summary>
    /// 召唤坐骑
    /// </summary>
    public virtual void UpMountStart(CGameObject cObj, bool immediately = false)
    {
        // Ignoring a rider already mid-summon stops the setup from running twice.
        if (cObj == null || cObj.mReadyRide)
        {
            return;
        }
        bSyncRidePos = immediately;
        this.animatorPrx = cObj.ap;
        this.cObj = cObj;
        cObj.mReadyRide = true;
        mountSkin = cObj.mstrAssembleMountSkin;
        if (mMountSkinVo == null)
        {
            mMountSkinVo = TemplateManager.GetTemplateData<MountSkinClientData>().GetMountSkinClient(mountSkin);
            MountEffects = mMountSkinVo != null ? mMountSkinVo.Effects.Split(',') : null;
        }

        // Without this child the rider model cannot be positioned, and the sync step skips the
        // move.
        this.ridePointTrans = this.transform.FindRecursively("RidePoint");
        if (this.ridePointTrans == null)
        {
            LogSystem.LogError("Ride Point Not Found,无法同步人物骑座骑正确姿势");
        }

        SetAlpha alphaCom = GetComponent<SetAlpha>();
        if (alphaCom == null)
        {
            alphaCom = gameObject.AddComponent<SetAlpha>();
        }

        // Immediate summons skip the fade and finish at once; otherwise the panel is hidden and
        // the mount fades in, with Update completing it later.
        if (immediately)
        {
            alphaCom.AddOverlayEffect(cObj is CRoleObject);
            UpMountEnd();
        }
        else
        {
            ShowRightBottomPanel(cObj, false, false);
            PlayAnim(ActionName.AC_MOUNT_FADE_IN);
            alphaCom.StartAlphaTween(SetAlpha.FadeType.FadeIn, GetComponentsInChildren<UnityEngine.SkinnedMeshRenderer>(true), cObj is CRoleObject);
        }
        PlayMountEffect();
    }

    /// <summary>
    /// This needs cObj, which UpMountStart sets or obj supplies. It dereferences cObj without a null check.
    /// </summary>
    protected virtual void UpMountEnd(CGameObject obj= null)
    {
        if (obj != null)
        {
            cObj = obj;
        }
        bSyncRidePos = true;
        cObj.AnimatorStateChange(IdleType.RideIdle, RunType.RideRun);
        cObj.ResetHeadPoint(true);
        cObj.mReadyRide = false;
        if (cObj.mDynamicUnit != null)
        {
            cObj.mDynamicUnit.isRideMount = true;
        }

        if (cObj.linkNPC == null)
        {
            ShowRightBottomPanel(cObj, true, true);
        }
        RunEffect(cObj, false);

        // Runs last so the run-animation speed matches the mount skin the rider has just
        // activated.
        CalculateMountAnimatorSpeed();
    }

    /// <summary>
    /// 下坐骑
    /// </summary>
    /// <param name="mCObj"></param>
    public virtual void DownMount(CGameObject mCObj, bool immediately = false)
    {
        try
        {
            // Speed is reset to 1 so the fade-out plays at normal rate whatever
            // CalculateMountAnimatorSpeed had set.
            if (mountAnimator != null && mountAnimator.isInitialized)
            {
                mountAnimator.speed = 1f;
                mountAnimator.SetTrigger(ActionName.AC_MOUNT_FADE_OUT);
            }

            if (immediately)
            {
                if (mCObj.mFBX != null)
                {
                    mCObj.mFBX.transform.localRotation = UnityEngine.Quaternion.identity;
                    mCObj.mFBX.transform.localPosition = UnityEngine.Vector3.zero;
                    DestroyUtils.GameDestory(gameObject);
                }
            }
            else
            {
                // Detached so the fading mount no longer follows the rider while it disappears,
                // then destroyed when the tween completes.
                transform.parent = null;
                SetAlpha alphaCom = GetComponent<SetAlpha>();
                if (alphaCom == null)
                {
                    alphaCom = gameObject.AddComponent<SetAlpha>();
                }
                alphaCom.StartAlphaTween(SetAlpha.FadeType.FadeOut, GetComponentsInChildren<UnityEngine.SkinnedMeshRenderer>(true), (cObj is CRoleObject), () =>
                {
                    DestroyUtils.GameDestory(gameObject);
                });
            }
            if (effectObjs.Count > 0)
            {
                foreach (var obj in effectObjs)
                {
                    EffectControl.DestroyEffect(obj);
                }
                effectObjs.Clear();
            }
            // Restoring the rider needs its model and dynamic unit; without either, the mount is
            // still removed but the rider state is left as is.
            if (mCObj != null && mCObj.mFBX != null && mCObj.mDynamicUnit != null)
            {
                mCObj.mReadyRide = false;
                mCObj.mstrAssembleMountSkin = string.Empty;
                mCObj.mDynamicUnit.UpdateRotationX(true);
                mCObj.mFBX.transform.localRotation = UnityEngine.Quaternion.identity;
                mCObj.mFBX.transform.localPosition = UnityEngine.Vector3.zero;
                mCObj.mDynamicUnit.isRideMount = false;
                mCObj.ResetHeadPoint(false);
                mCObj.AnimatorStateChange(IdleType.NormalIdle, RunType.NormalRun);
                RunEffect(mCObj, true);
                bSyncRidePos = false;
                ShowRightBottomPanel(mCObj, true, false);
            }
        }
        catch (Exception e)
        {
            // Any exception during dismount is logged rather than thrown, so cleanup further down
            // may be partly skipped.
            LogSystem.LogErrorFormat ("[MountBehaviour.DownMount] exception:{0}" ,e.ToString());
        }
    }

    /// <summary>
    /// Matches the mount's run animation to the player's move speed, scaled by the active skin's
    /// speedAdd percentage.
    /// </summary>
    public void CalculateMountAnimatorSpeed()
    {
        if (cObj != null && mountAnimator != null
            && cObj.mDataObject != null)
        {
            string skinName = string.Empty;
            cObj.mDataObject.QueryPropString("ActivatedRide", ref skinName);
            MountSkinClientTpl skinTpl = TemplateManager.GetTemplateData<MountSkinClientData>()
                .GetMountSkinClient(skinName);
            if (skinTpl != null)
            {
                // The formula reduces to mfMoveSpeed / factor. For example, speedAdd 25 gives
                // factor 1.25 × 8 = 10, so a move speed of 12 gives 1 + 0.1 × 2 = 1.2.
                float factor = (1f + (skinTpl.speedAdd / 100f))*8;
                float speed = 1f + ((1/factor) * (ObjectManager.mRole.mfMoveSpeed - factor));
                // A zero or negative result, such as at move speed 0, falls back to normal speed
                // 1.
                speed =  speed > 0 ? speed : 1;
                mountAnimator.SetFloat(ActionName.RunSpeed, speed);
            }
        }
    }

    protected virtual void ShowRightBottomPanel(CGameObject cObj, bool bShow, bool bRide)
    {
        // Only the local role's rider touches the HUD; other characters leave it unchanged.
        if (cObj is CRoleObject)
        {
            var playerMainPanel = ObjectManager.mRole.mPlayerMainPanel;
            if (playerMainPanel != null)
            {
                playerMainPanel.ShowRightBottomElem(bShow);
                playerMainPanel.ShowRideBtnState(bRide);
            }
        }
    }

    /// <summary>
    /// 骑座骑时人物模型同步位置等
    /// </summary>
    /// <param name="mCObj"></param>
    public virtual void SyncRidePosForRoleModle(CGameObject mCObj)
    {
        // Used when the rider model is already on the mount, so it finishes the summon directly
        // without a fade.
        bSyncRidePos = true;
        UpMountEnd(mCObj);
        //运送
        if (mCObj.linkNPC != null && mCObj is CRoleObject)
        {
            var playerMainPanel = ObjectManager.mRole.mPlayerMainPanel;
            if (playerMainPanel != null)
            {
                // While escorting, the escort skill is shown, with its second flag true only for a
                // rider that is not an escort member, and normal skill buttons are disabled.
                playerMainPanel.SetEscortSkillState(true,!mCObj.IsEscortMumber() ? true : false);
                playerMainPanel.SetSkillBtnState(false);
            }
        }
    }
    protected void RunEffect(CGameObject cObj, bool val)
    {
    }
}
