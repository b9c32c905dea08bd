/*
 * Loads the PlayEffect table into a dictionary keyed by effect ID and uses its entries to drive an
 * object's animation and per-entry effects. initData fetches the sound and effect controllers and
 * starts an asynchronous table load; until its callback runs, lookups return null or 0. PlayEffect
 * attaches the entry to the object, calls the object's frameEvt, stamps StartTime and plays an
 * action. OnPlayEffect picks one element of an entry's Effects array by index and dispatches on
 * its type to point effect, displacement, camera shake, zoom, sound or teleport helpers. The
 * static camera helpers do nothing when no FirstPersonCameraControl is registered in Instance.
 */
using CSProtocol;
using System.Collections.Generic;
using UnityEngine;
using GameFramework;
using ScriptableFramework;
public class PlayEffectContorl
{
    private SoundControl mSoundControl;
    private EffectControl mEffectControl;
    /// <summary>
    /// Filled only by the load callback in initData; for a duplicate ID the first entry is kept and
    /// later ones are skipped.
    /// </summary>
    private Dictionary<string, PlayEffectInfo> mEffects = new Dictionary<string, PlayEffectInfo>();

    // 全局特效： 摄像机震动 
    public static void ShakeCamera(int numberOfShakes, Vector3 shakeAmount, Vector3 rotationAmount, float distance, float speed, float decay,bool shakeUI)
    {
        FirstPersonCameraControl fpcControl = Instance.Get<FirstPersonCameraControl>();
        if (null != fpcControl)
        {
            fpcControl.StartShakeCamera(numberOfShakes, shakeAmount, rotationAmount, distance, speed, decay, shakeUI);
        }
    }

    // 全局特效： 摄像机自动拉近拉远
    public static void AutoZoomInAndZoomOutCamera(float zoomInTime, float zoomWaitTime, float zoomOutTime, float zoomDist, float angle = 0)
    {
        FirstPersonCameraControl fpcControl = Instance.Get<FirstPersonCameraControl>();
        if (null != fpcControl)
        {
            fpcControl.AutoZoomInAndZoomOutCamera(zoomInTime, zoomWaitTime, zoomOutTime, zoomDist, angle);
        }
    }

    public void initData()
    {
        // Fetched once here; if either is null, PlaySound and PlayPointEffect do nothing instead
        // of failing.
        mSoundControl = Instance.Get<SoundControl>();
        mEffectControl = Instance.Get<EffectControl>();

        // 加载表格数据
        ResourceManagerEx.LoadRes(ResourceDefine.TablePath + "PlayEffect", (args) =>
        {
            PlayEffectInfoDict dict = args[0] as PlayEffectInfoDict;
            CacheObjects.PushForeverCache(ResourceDefine.TablePath + "PlayEffect", dict);
            foreach (PlayEffectInfo info in dict.effects)
            {
                if (info != null)
                {
                    // An AnimHash of 0 means no animation, and PlayEffect then returns the object
                    // to normal idle and run instead of calling DoAction.
                    if (string.IsNullOrEmpty(info.AnimCondition))
                    {
                        info.AnimHash = 0;
                    }
                    else
                    {
                        info.AnimHash = Animator.StringToHash(info.AnimCondition);
                    }

                    if (!mEffects.ContainsKey(info.ID))
                    {
                        mEffects.Add(info.ID, info);
                    }
                }
            }
        }, LoadedWeight.Low, TYPERES.ETE_ACTION);
    }

    public void PlayEffect(string effectID, CGameObject obj, CGameObject target = null, Vector3 dest = default(Vector3),SkillInfo skillInfo = null)
	{
		// 获取配置的特效数据
        PlayEffectInfo info = GetEffectInfo(effectID);
        if (null == info)
        {
            return;
        }

        // The entry is attached to the object before frameEvt is invoked, even when frameEvt is
        // null.
        obj.PlayEffectInfo = info;

        if (null != obj.frameEvt)
        {
            obj.frameEvt.PlayEffectForObject(obj, target, dest,skillInfo);
        }

		//触发公共cd
		info.StartTime = Time.realtimeSinceStartup;

        // 播放动作
        if (0 == info.AnimHash)
        {
            // Reached when the entry has no AnimCondition.
            obj.AnimatorStateChange(IdleType.NormalIdle, RunType.NormalRun);
        }
        else
        {
            obj.DoAction(info.AnimHash);
        }
    }

    // 外部可以调用，获取相应策划配置特效的公共CD
    public float GetEffectPublicCD(string strEffect)
    {
        // An empty name and an unknown ID both give 0, the same value as an entry whose PublicCD
        // is 0.
        if (string.IsNullOrEmpty(strEffect))
            return 0f;

        PlayEffectInfo info;
        if (mEffects.TryGetValue(strEffect, out info))
        {
            return info.PublicCD;
        }
        return 0f;
    }

    // 外部可以调用，获取相应策划配置特效信息
    public PlayEffectInfo GetEffectInfo(string strEffect)
    {
        if (string.IsNullOrEmpty(strEffect))
            return null;

        PlayEffectInfo info;
        if (mEffects.TryGetValue(strEffect, out info))
        {
            return info;
        }
        return null;
    }

    // 内部使用函数，播放特效
    private void PlayPointEffect(CGameObject cobj, EffectVo vo)
    {
        string modelPath = string.Empty;
        // value2 and value3 of the effect element go to EffectControl.PlayEffect unchanged.
        modelPath = vo.id;

        if (null != mEffectControl)
        {
            mEffectControl.PlayEffect(modelPath, cobj, vo.value2, vo.value3);
        }
    }

    // 传送位置
    private void TeleportLocation(CGameObject cobj,string id)
    {
        // Only a CRoleObject that can move is teleported, but MoveToPos always moves
        // ObjectManager.mRole.
        if (cobj is CRoleObject)
        {
            if (cobj.CanMove)
            {
                Vector3 playerPos = cobj.telporationPos;
                float dist = MathUtils.Distance2D(playerPos, cobj.Position);
                // The distance is the 2D gap between telporationPos and the current position, and
                // the parsed id is the speed. OnPlayEffect passes value1 as text, so value1 = 12.5
                // becomes "12.5" and then 12.5 again here.
                MoveToPos(dist, float.Parse(id), true);
            }
        }       
    }

	public void PlaySound(CGameObject cobj,string soundId,bool bSoundFlag = true)
	{
        // Sound plays only when the flag is set, a SoundControl exists, and the object and its
        // visual transform are present.
        if (bSoundFlag && null != mSoundControl && cobj != null && null != cobj.mVisualTrans)
        {
            mSoundControl.PlayObjectAudio(cobj.mVisualTrans.gameObject, soundId);            
        }
    }

    private void MoveToPos(float dist,float speed,bool bRotate = true)
    {        
        CRoleObject role = ObjectManager.mRole;
        // The player role is moved whichever object triggered the effect.
        role.mDynamicUnit.MoveToPos(dist, speed);
    }

    private void RotateCamera(float x,float y, float z)
    {
        FirstPersonCameraControl fpcControl = Instance.Get<FirstPersonCameraControl>();
        if (null != fpcControl)
        {
            // The vector is subtracted from the offset, so (0, 1, 0) lowers CameraOffsetPos.y by
            // 1.
            fpcControl.CameraOffsetPos -= new Vector3(x, y, z);
        }
    }

    public void OnPlayEffect(int index,PlayEffectInfo effectInfo,CGameObject cObj = null,CGameObject cTargetObj = null)
    {
        // 检查数据
        if (null == effectInfo)
        {
            return;
        }

        // An index equal to or past the end of Effects is ignored.
        if (index >= effectInfo.Effects.Length)
        {
            return;
        }

        EffectVo vo = effectInfo.Effects[index];

        // Only the first branch whose type matches runs. Point effect, sound and teleport need
        // cObj, while displacement, shake and zoom run without it.
        if (vo.type == EffectT.PointEffect && null != cObj)
        {
            PlayPointEffect(cObj, vo);
        }
        else if (vo.type == EffectT.SkillDisplacement)
        {
            MoveToPos(vo.value1, vo.value2);
        }
        else if (vo.type == EffectT.CameraShake)
        {
            // value1, value2 and value3 become distance, speed and decay.
            ShakeCamera(vo.numberOfShakes, vo.shakeAmount, vo.rotationAmount, vo.value1, vo.value2, vo.value3, vo.shakeUI);
        }
        else if(vo.type == EffectT.ZoomCamera)
        {
            // value1 to value5 become zoom-in time, wait time, zoom-out time, distance and angle.
            AutoZoomInAndZoomOutCamera(vo.value1,vo.value2,vo.value3,vo.value4,vo.value5);
        }
        else if (vo.type == EffectT.PlaySound && null != cObj)
        {
            PlaySound(cObj, vo.id);
        }
        else if (vo.type == EffectT.TeleportLocation && null != cObj)
        {
            TeleportLocation(cObj, vo.value1.ToString());
        }
    }
}
