/*
 * Manages the Animator found under this object. It queues actions until the Animator is
 * initialized, forwards trigger, bool and integer parameters only when the Animator is ready, and
 * swaps animation clips at runtime through AnimatorOverrideController. Start runs Init, which
 * finds the Animator and builds the path prefix that clip loads and logs use. Each loaded clip is
 * tracked by an AnimatorClipStateInfo in stateInfos. The record keeps the clip it replaced, so
 * RecycleAnim can restore it for the least requested clips once more than MaxAnimationClipCount
 * are in use.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


/// <summary>
/// Bookkeeping for one overridable clip name. clip is the loaded replacement, emptyClip is the clip
/// the controller held for that name before the override, useCount counts LoadAnimationClip
/// requests, and bUsing marks that the override is applied.
/// </summary>
public class AnimatorClipStateInfo
{
    public string name;
    public AnimationClip clip;
    public AnimationClip emptyClip;
    public int useCount;
    public bool bUsing;
};


/// <summary>
/// 角色延迟动作播放类
/// </summary>
public class AnimatorProxy : MonoBehaviour
{
    /// <summary>
    /// Limit used by RecycleAnim: with 13 clips in use, the 3 with the lowest useCount are
    /// reverted.
    /// </summary>
    public const int MaxAnimationClipCount = 10; //当前最大加载动作数量
    public const float CheckTime = 30f; //检测时间

    private Animator _animator;
    private bool   bInitied=false;

    /// <summary>
    /// Actions that Update runs on the first frame the Animator is initialized, after which the
    /// list is cleared; RegisterAnimatorCall skips a delegate that is already queued.
    /// </summary>
    private List<System.Action> animatorCalls;  //动作播放，这里的播放 

    /// <summary>
    /// 记录具体的动作信息
    /// </summary>
    private string path = string.Empty;
    List<AnimatorClipStateInfo> stateInfos = new List<AnimatorClipStateInfo>();

    /// <summary>
    /// 注册动作执行，这里的动作 请求 获得后，每次播放玩
    /// </summary>
    /// <param name="action"></param>
    public void RegisterAnimatorCall(System.Action action)
    {
        if (animatorCalls == null)
        {
            animatorCalls = new List<System.Action>();
        }
        if (!animatorCalls.Contains(action))
        {
            animatorCalls.Add(action);
        }
    }

    /// <summary>
    /// 打开动作
    /// </summary>
    /// <param name="val"></param>
    public void SetAnimatorEnable(bool val=true)
    {
        if (_animator != null)
        {
            _animator.enabled = val;
        }
    }

    /// <summary>
    /// OnEnable runs before Start, so on the first enable _animator is still null unless
    /// SetAnimator was called earlier.
    /// </summary>
    void OnEnable()
    {
        SetAnimatorEnable(true);
    }
    
    void OnDisable()
    {
        SetAnimatorEnable(false);
    }


    public bool bAnimatorInited() { return _animator != null && _animator.isInitialized; }

    /// <summary>
    /// 设置动作
    /// </summary>
    /// <param name="animator"></param>
    public void SetAnimator(Animator animator)
    {
        _animator = animator;
    }

    public Animator GetAnimator()
    {
        return _animator;
    }

    /// <summary>
    /// 获取动作参数 值
    /// </summary>
    /// <param name="animHash"></param>
    /// <returns></returns>
    public int GetInt(int animHash)
    {
        // Returns 0 when the Animator is not ready, which cannot be told apart from a real 0
        // value.
        if (bAnimatorInited())
        {
            return _animator.GetInteger(animHash);
        }
        return 0;
    }

    //战斗动作速度回归
    public void ResetAnimator()
    {
        if (bAnimatorInited())
        {
            _animator.speed = 1f; ;
        }
    }

    public void PlayAnim(int animHash, AnimatorControllerParameterType parameterT)
    {
        // GetParameter returns true for every hash, so the call is gated only by the type matching
        // this overload and the Animator being initialized; a mismatched type is ignored silently.
        if (GetParameter(animHash) && parameterT == AnimatorControllerParameterType.Trigger && _animator != null && _animator.isInitialized)
        {
            _animator.SetTrigger(animHash);
        }
    }

    /// <summary>
    /// 设置bool 变量
    /// </summary>
    /// <param name="animHash"></param>
    /// <param name="parameterT"></param>
    /// <param name="bValue"></param>
    public void PlayAnim(int animHash, AnimatorControllerParameterType parameterT,bool bValue)
    {
        if (GetParameter(animHash) && parameterT == AnimatorControllerParameterType.Bool && _animator != null && _animator.isInitialized)
        {
            _animator.SetBool(animHash, bValue);
        }
    }


    /// <summary>
    /// 设置动作 interger参数
    /// </summary>
    /// <param name="animHash"></param>
    /// <param name="parameterT"></param>
    /// <param name="ivalue"></param>
    public void PlayAnim(int animHash, AnimatorControllerParameterType parameterT,int ivalue)
    {
        if (GetParameter(animHash) && parameterT == AnimatorControllerParameterType.Int && _animator != null && _animator.isInitialized)
        {
            _animator.SetInteger(animHash, ivalue);
        }
    }

    void Update()
    {
        //脚本方式
        if (animatorCalls != null && _animator != null && _animator.isInitialized && animatorCalls.Count > 0)
        {
            foreach (System.Action call in animatorCalls)
            {
                call();
            }
            animatorCalls.Clear();
        }
    }

    /// <summary>
    /// 回收动作
    /// </summary>
    private void RecycleAnim()
    {
        // Only clips whose override is applied count toward the limit; sorting ascending by
        // useCount puts the least requested first.
        List<AnimatorClipStateInfo> clipInfos = stateInfos.FindAll(x=>x.bUsing);
        int infoCount = clipInfos.Count;
        if (infoCount > MaxAnimationClipCount)
        {
            int deleteCount = infoCount - MaxAnimationClipCount;
            clipInfos.Sort((AnimatorClipStateInfo stateInfo ,AnimatorClipStateInfo stateInfo2)=>
            {
                return stateInfo.useCount.CompareTo(stateInfo2.useCount);
            });

            // A fresh override controller over the current controller collects all reverts and is
            // assigned to the Animator once, after the loop.
            AnimatorOverrideController overrideCtr = new AnimatorOverrideController();
            overrideCtr.runtimeAnimatorController = _animator.runtimeAnimatorController;

            for (int i = 0; i < deleteCount; i++)
            {
                AnimatorClipStateInfo clipInfo = clipInfos[i];
                // Restores the clip that was in place before LoadAnimationClip, destroys the
                // loaded clip and resets the record, so a later request loads it again.
                overrideCtr[clipInfo.name] = clipInfo.emptyClip;
                DestroyUtils.AssetDestroy(clipInfo.clip);
                clipInfo.clip = null;
                clipInfo.useCount = 0;
                clipInfo.bUsing = false;
                LogSystem.LogFormat("The use of low frequency:{0}", path + clipInfo.name);
            }

            _animator.runtimeAnimatorController = overrideCtr;
        }
    }

    /// <summary>
    /// 动态
    /// </summary>
    public void LoadAnimationClip(string clipName)
    {
        AnimatorClipStateInfo stateInfo = stateInfos.Find(x=>x.name == clipName);
       
        if (stateInfo == null)
        {
            stateInfo = new AnimatorClipStateInfo(){name = clipName};
            stateInfos.Add(stateInfo);
        }

        if (stateInfo.bUsing == false)
        {
            AnimatorOverrideController overrideCtr = new AnimatorOverrideController();
            overrideCtr.runtimeAnimatorController = _animator.runtimeAnimatorController;

            // bUsing is set only when this load completes, so another request for the same name
            // before then starts a second load.
            ResourceManagerEx.LoadRes(path + clipName, (args) =>
            {
                AnimationClip clip = args[0] as AnimationClip;
                // A missing clip is logged, but the record is still marked in use and the name is
                // overridden with null.
                if (clip == null)
                {
                    LogSystem.LogError("Not Found Animation Clip:" + path + clipName);
                }
                // The controller is read again because other loads may have replaced it while this
                // one was pending; emptyClip takes whatever clip that controller maps to the name.
                overrideCtr.runtimeAnimatorController = _animator.runtimeAnimatorController;
                AnimationClip emptyClip = overrideCtr[clipName];
                stateInfo.useCount++;
                stateInfo.emptyClip = emptyClip;
                stateInfo.clip = clip;
                stateInfo.bUsing = true;
                overrideCtr[clipName] = clip;
                _animator.runtimeAnimatorController = overrideCtr;
                
                LogSystem.Log("Animation file loaded successfully: " + path + clipName);
            }, LoadedWeight.High, TYPERES.ETE_ANIM);
        }
        else
        {
            // The clip is already applied, so only the request count rises, which keeps it further
            // from recycling.
            stateInfo.useCount++;
        }
    }


    //加载动作控制器
    private void LoadAnimatorController()
    {
        if (_animator != null)
        {
            string ctlname = _animator.runtimeAnimatorController.name;
            // Loads a controller asset by the current controller's name and assigns it when the
            // load finishes.
            ResourceManagerEx.LoadRes(ctlname,(args)=> { _animator.runtimeAnimatorController = (RuntimeAnimatorController)args[0];},LoadedWeight.High, TYPERES.ETE_ANIMCON);
        }
    }

    /// <summary>
    /// 获取参数
    /// </summary>
    /// <param name="animHash"></param>
    /// <returns></returns>
    public bool GetParameter(int animHash)
    {
      

        return true;
    }

    void Start()
    {
        Init(); 
    }

    //初始化
    private void Init()
    {
        if(!bInitied)
        {
            // If no Animator or controller is found, bInitied and path stay unset, and later clip
            // loads use a path without the ModelAnims prefix.
            _animator = GetComponentInChildren<Animator>();

            if (_animator == null || _animator.runtimeAnimatorController == null)
            {
                return;
            }
            path = "ModelAnims/" + _animator.runtimeAnimatorController.name + "/";
            bInitied = true;
        }
    }

    public bool IsPlayingAnimTag(string stateTag)
    {
        if (_animator != null && _animator.isInitialized == true)
        {
            AnimatorStateInfo    cStateInfo = _animator.GetCurrentAnimatorStateInfo((int)AnimatorStateLayerName.BaseLayer);
            // MoveTag is answered from the AC_MoveState bool parameter rather than a state tag;
            // other tags are checked against the base layer's current state.
            if (stateTag == "MoveTag")
            {
                bool curMoveState = _animator.GetBool(ActionName.AC_MoveState);
                return curMoveState; 
            }
            else
            return cStateInfo.IsTag(stateTag);
        }
        return false;
    }

   


    /// <summary>
    /// 修改跑步脚步
    /// </summary>
    /// <param name="val"></param>
    public void ChangeRunBehaviour(bool val)
    {
        // Needs _animator set; every RunBehaviour on the controller's states gets the dust effect
        // flag.
        RunBehaviour[] runBehaviours = _animator.GetBehaviours<RunBehaviour>() ;
        foreach (var behaviour in runBehaviours)
        {
            behaviour.bOpenDustEff = val;
        }
    }

    void Clear()
    {
        // Only empties the records; loaded clips are not destroyed here.
        stateInfos.Clear();
    }

    void OnDestroy()
    {
        Clear();
    }
}
