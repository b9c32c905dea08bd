/*
 * Spawns pooled visual effects from template data, places them on characters, transforms or world
 * positions, and tracks them for later removal. Every play method looks up an EffectInfo by name.
 * LoadEffectAsset then checks a shared weight budget, pulls an instance through EffectLoader and
 * registers it in mDictCastEffects before the caller's placement callback runs. Effects tied to a
 * character are also listed per character in mObjEffectDic, so they can be found or destroyed by
 * name. DestroyEffect reverses the registration, gives back the weight and hands the instance to
 * EffectLoader's pool.
 */
using GameData;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One named group of effect instances on a character. A copy is made on every read from a list,
/// but the effects list is a reference, so adding to or removing from a copy's list changes the
/// stored entry, while setting effectName on a copy does not.
/// </summary>
public struct CacheEffectObj
{
    public string effectName;
    public List<GameObject> effects;
}

public class EffectControl : MonoBehaviour
{
    /// <summary>
    /// Cache of attachment points per root transform and slot, filled lazily by GetAttactPoint;
    /// entries are never removed one at a time, only all together by Clear.
    /// </summary>
    private Dictionary<Transform, Dictionary<AttachmentPoint.Slot, AttachmentPoint>> mTransAttachPoint = new Dictionary<Transform, Dictionary<AttachmentPoint.Slot, AttachmentPoint>>();
    /// <summary>
    /// Sum of iWeight over all registered effects: raised in LoadEffectAsset, lowered in
    /// DestroyEffect and floored at 0 there.
    /// </summary>
    public static int miEffectWeight = 0;
    /// <summary>
    /// Ceiling for miEffectWeight; LoadEffectAsset refuses a load that would go above it unless
    /// ignore is set. It is overwritten from SystemSetting.effectWeight on Awake and whenever the
    /// image quality callback fires.
    /// </summary>
    public static int miEffectWeightMax = 100;
    /// <summary>
    /// Each live effect instance handed out by LoadEffectAsset, mapped to the EffectInfo it came
    /// from; DestroyEffect only pools objects found here.
    /// </summary>
    private static Dictionary<GameObject, EffectInfo> mDictCastEffects = new Dictionary<GameObject, EffectInfo>();
    /// <summary>
    /// Per-character lists of effect groups keyed by name, filled by AddEffectGo and emptied by
    /// DestroyObjectEffect, RemoveEffectGo and the destroy paths.
    /// </summary>
    private static Dictionary<CGameObject, List<CacheEffectObj>> mObjEffectDic = new Dictionary<CGameObject, List<CacheEffectObj>>();

    private void Awake()
    {
        // Registers this component as the instance that Clear and other callers retrieve through
        // Instance.Get.
        Instance.Set<EffectControl>(this);
        SystemSetting.imageQualityCallback.AppendCalls(new UserDelegate.OnCallBack(this.UpdateEffectQuality));
        // Applies the current setting right away rather than waiting for the quality callback.
        this.UpdateEffectQuality(new object[] { SystemSetting.ImageQuality });
        // Hands DestroyForTime the recycle action, so timed effects leave every character list
        // before being pooled.
        DestroyForTime.SetRecycle(new Action<GameObject>(EffectControl.RecycleTimedEffect));
    }

    private void OnDestroy()
    {
        SystemSetting.imageQualityCallback.RemoveCalls(new UserDelegate.OnCallBack(this.UpdateEffectQuality));
    }

    private void UpdateEffectQuality(params object[] args)
    {
        // The args carry the new quality but are ignored; the budget is read from
        // SystemSetting.effectWeight instead.
        EffectControl.miEffectWeightMax = SystemSetting.effectWeight;
    }

    public static void Clear()
    {
        // Does nothing when Instance.Get returns null, e.g. before any EffectControl has woken.
        EffectControl control = Instance.Get<EffectControl>();
        if (control != null)
        {
            control.mTransAttachPoint.Clear();
        }
    }

    public static void DestroyEffect(GameObject o)
    {
        // Passes no character, so mObjEffectDic is not searched and any list that still holds o
        // keeps it.
        EffectControl.DestroyEffect(o, null);
    }

    private static void RecycleTimedEffect(GameObject o)
    {
        // The owner of a timed effect is not known here, so every character's list is scanned and
        // o is removed from each before pooling.
        foreach (List<CacheEffectObj> list in EffectControl.mObjEffectDic.Values)
        {
            EffectControl.RemoveCachedEffect(list, o);
        }
        EffectControl.DestroyEffect(o);
    }

    private static void RemoveCachedEffect(List<CacheEffectObj> list, GameObject o)
    {
        // Only each entry's shared effects list changes, never list itself, so removing while
        // iterating list is allowed.
        foreach (CacheEffectObj item in list)
        {
            if (item.effects != null)
            {
                item.effects.Remove(o);
            }
        }
    }

    /// <summary>
    /// Only effects found in mDictCastEffects are pooled and subtract weight; an unknown object is
    /// left as it is. Passing cObj also drops o from that character's list.
    /// </summary>
    public static void DestroyEffect(GameObject o, CGameObject cObj)
    {
        if (o == null)
        {
            return;
        }
        EffectInfo effectInfo;
        if (EffectControl.mDictCastEffects.TryGetValue(o, out effectInfo))
        {
            // Weight is given back before the instance is pooled.
            EffectControl.miEffectWeight -= effectInfo.iWeight;
            string strEffectPath = effectInfo.strEffectPath;
            EffectLoader.CollectObject(strEffectPath, o);
            // Removing the entry makes a second DestroyEffect on the same object a no-op, so
            // weight is never subtracted twice for one load.
            EffectControl.mDictCastEffects.Remove(o);
            List<CacheEffectObj> objList;
            if (cObj != null && EffectControl.mObjEffectDic.TryGetValue(cObj, out objList))
            {
                EffectControl.RemoveCachedEffect(objList, o);
            }
        }
        // Floor at zero, e.g. a weight of 5 minus an iWeight of 8 gives 0; this also runs when o
        // was not registered.
        if (EffectControl.miEffectWeight < 0)
        {
            EffectControl.miEffectWeight = 0;
        }
    }

    /// <summary>
    /// Resolves a template name through the EffectsData templates. Null or empty names give null,
    /// and every play method then stops inside LoadEffectAsset.
    /// </summary>
    public EffectInfo GetEffectInfo(string strEffect)
    {
        if (string.IsNullOrEmpty(strEffect))
        {
            return null;
        }
        return TemplateManager.GetTemplateData<EffectsData>().GetTemplate(strEffect);
    }

    public GameObject GetEffectObj(string effectName)
    {
        // Linear scan over every live effect; when several instances share a name, which one is
        // returned depends on dictionary order.
        foreach (KeyValuePair<GameObject, EffectInfo> pair in EffectControl.mDictCastEffects)
        {
            if (pair.Value.strName == effectName)
            {
                return pair.Key;
            }
        }
        return null;
    }

    /// <summary>
    /// Loads an effect, names it after its template and attaches it to the point for the template's
    /// parentT slot under obj. The callback gets the instance, or null if loading produced nothing,
    /// with index passed through unchanged.
    /// </summary>
    public GameObject PlayQinggongEffect(string strEffectName, GameObject obj, int index, Action<GameObject, int> callback)
    {
        if (obj == null)
        {
            return null;
        }
        EffectInfo info = this.GetEffectInfo(strEffectName);
        // Set only inside the load callback, so the return value is non-null only when loading
        // completes synchronously, as on a pool hit in EffectLoader.GetEffectObj; otherwise
        // callers need callback.
        GameObject effectIns = null;
        // The trailing true bypasses the weight budget, but a null info still means this delegate,
        // and so callback, never runs.
        this.LoadEffectAsset(info, delegate (object[] args)
        {
            GameObject effectObj = args[0] as GameObject;
            if (effectObj != null)
            {
                Extensions.SetTagRecusively(effectObj, "Effect", null);
                Extensions.SetLayerRecursively(effectObj, GameLayer.Layer_Effect, false);
                effectObj.name = info.strName;
                effectIns = effectObj;
                AttachmentPoint attactPoint = this.GetAttactPoint((AttachmentPoint.Slot)info.parentT, obj.transform);
                // Without a matching point the instance is left unattached but stays registered
                // and is still passed to callback.
                if (attactPoint != null)
                {
                    attactPoint.AttachEffect(effectIns);
                }
            }
            if (callback != null)
            {
                callback(effectIns, index);
            }
        }, true);
        return effectIns;
    }

    /// <summary>
    /// Attaches an effect to an attachment point under trans; slotInfo None defers to the
    /// template's parentT. callBack runs only after a successful attach, and cObj, when given, gets
    /// the instance listed under strEffectName.
    /// </summary>
    public void PlayAttachPointEffect(string strEffectName, Transform trans, AttachmentPoint.Slot slotInfo = 0, Action<GameObject> callBack = null, CGameObject cObj = null)
    {
        if (string.IsNullOrEmpty(strEffectName))
        {
            return;
        }
        EffectInfo effectInfo = this.GetEffectInfo(strEffectName);
        this.LoadEffectAsset(effectInfo, delegate (object[] args)
        {
            GameObject effectObj = args[0] as GameObject;
            if (effectObj != null)
            {
                Extensions.SetTagRecusively(effectObj, "Effect", null);
                Extensions.SetLayerRecursively(effectObj, GameLayer.Layer_Effect, false);
                // e.g. slotInfo None with parentT 3 looks up slot 3; any other slotInfo overrides
                // the template.
                AttachmentPoint attactPoint = this.GetAttactPoint((AttachmentPoint.Slot)(slotInfo == AttachmentPoint.Slot.None ? effectInfo.parentT : (int)slotInfo), trans);
                if (attactPoint != null)
                {
                    attactPoint.AttachEffect(effectObj);
                    if (callBack != null)
                    {
                        callBack(effectObj);
                    }
                }
                else
                {
                    // No point to attach to: the instance is pooled at once, and neither callBack
                    // nor AddEffectGo sees it.
                    EffectControl.DestroyEffect(effectObj);
                    return;
                }
                if (cObj != null)
                {
                    // Listed under the requested name, not info.strName, so RemoveEffectGo and
                    // GetEffectObjByEffectName must be given this same name.
                    this.AddEffectGo(cObj, strEffectName, effectObj);
                }
            }
        }, true);
    }

    /// <summary>
    /// Places an effect on trans (attachment point, dummy child or trans's pose) or, when trans is
    /// null, at vpos plus template offsets. A layer of -1 selects the default effect layer, and a
    /// destroyTime above 0 schedules recycling through DestroyForTime.
    /// </summary>
    public void PlayPosEffect(string strEffectName, Vector3 vpos, int layer = -1, Action<GameObject> call = null, Transform trans = null, float destroyTime = 0f)
    {
        EffectInfo effectInfo = this.GetEffectInfo(strEffectName);
        this.LoadEffectAsset(effectInfo, delegate (object[] args)
        {
            GameObject effectObj = args[0] as GameObject;
            if (effectObj != null)
            {
                Extensions.SetTagRecusively(effectObj, "Effect", null);
                if (trans != null)
                {
                    // An inactive target gets no effect; the instance is pooled at once and call
                    // is not invoked.
                    if (!trans.gameObject.activeInHierarchy)
                    {
                        EffectControl.DestroyEffect(effectObj);
                        return;
                    }
                    AttachmentPoint attachmentPoint;
                    // For parentT 11 the point is searched under the child named DummyPointName
                    // instead of trans. If that child is missing, inTrans stays null,
                    // GetAttactPoint returns null and the fallback below copies trans's pose.
                    if (effectInfo.parentT == 11)
                    {
                        GameObject dummy = trans.gameObject.FindChild(effectInfo.DummyPointName, null);
                        Transform inTrans = null;
                        if (dummy != null)
                        {
                            inTrans = dummy.transform;
                        }
                        attachmentPoint = this.GetAttactPoint((AttachmentPoint.Slot)effectInfo.parentT, inTrans);
                    }
                    else
                    {
                        attachmentPoint = this.GetAttactPoint((AttachmentPoint.Slot)effectInfo.parentT, trans);
                    }
                    if (attachmentPoint != null)
                    {
                        attachmentPoint.AttachEffect(effectObj);
                    }
                    else
                    {
                        // Fallback: the effect takes trans's world pose without being parented.
                        effectObj.transform.position = trans.position;
                        effectObj.transform.rotation = trans.rotation;
                    }
                }
                else
                {
                    // Template offsets are added in world space, e.g. vpos (1,0,2) with offsets
                    // (0,0.5,0) gives (1,0.5,2).
                    Vector3 position = Vector3.zero;
                    position.x = vpos.x + effectInfo.OffsetX;
                    position.y = vpos.y + effectInfo.OffsetY;
                    position.z = vpos.z + effectInfo.OffsetZ;
                    effectObj.transform.position = position;
                    if (effectInfo.bFollow)
                    {
                        if (trans != null)
                        {
                            effectObj.transform.rotation = trans.rotation;
                        }
                    }
                    else
                    {
                        // Non-following effects get only the template pitch OffsetRX, with yaw and
                        // roll zeroed.
                        effectObj.transform.rotation = Quaternion.Euler(effectInfo.OffsetRX, 0f, 0f);
                    }
                }
                if (layer != -1)
                {
                    Extensions.SetLayerRecursively(effectObj, layer, false);
                }
                else
                {
                    Extensions.SetLayerRecursively(effectObj, GameLayer.Layer_Effect, false);
                }
                if (call != null)
                {
                    call(effectObj);
                }
                if (destroyTime > 0f)
                {
                    // Reuses a DestroyForTime already on a pooled instance instead of adding a
                    // second one.
                    DestroyForTime destroyForTime = effectObj.GetComponent<DestroyForTime>();
                    if (destroyForTime == null)
                    {
                        destroyForTime = effectObj.AddComponent<DestroyForTime>();
                    }
                    destroyForTime.time = destroyTime;
                }
            }
        }, true);
    }

    /// <summary>
    /// Flies an effect from pos toward the target's spine bone, or its model root, along a Bezier
    /// curve; callBack is handed to BezierMove. Returns true at once, whether or not the load
    /// happens.
    /// </summary>
    public bool PlayEffect(string strEffectName, Vector3 pos, CGameObject target, Action callBack = null)
    {
        EffectInfo info = this.GetEffectInfo(strEffectName);
        this.LoadEffectAsset(info, delegate (object[] args)
        {
            GameObject effectObj = args[0] as GameObject;
            if (effectObj != null)
            {
                if (info == null)
                {
                    EffectControl.DestroyEffect(effectObj);
                    effectObj = null;
                    return;
                }
                effectObj.SetActive(true);
                Vector3 position = Vector3.zero;
                position.x = pos.x + info.OffsetX;
                position.y = pos.y + info.OffsetY;
                position.z = pos.z + info.OffsetZ;
                effectObj.transform.position = position;
                effectObj.transform.rotation = Quaternion.Euler(info.OffsetRX, 0f, 0f);
                effectObj.transform.localScale = Vector3.one;
                BezierMove bezierMove = effectObj.GetComponent<BezierMove>();
                if (bezierMove == null)
                {
                    bezierMove = effectObj.AddComponent<BezierMove>();
                }
                bezierMove.start = pos;
                // The control point comes from UtilTools.GetRandomPos around a spot 0.8 above pos,
                // so each flight can curve differently.
                bezierMove.middle = UtilTools.GetRandomPos(new Vector3(pos.x, pos.y + 0.8f, pos.z), 8f, 10f);
                // With no model, the instance stays at pos with BezierMove end, callBack and time
                // not assigned.
                if (target.mFBX == null)
                {
                    return;
                }
                GameObject spine = target.mFBX.FindRecursively("Bip001 Spine1", false);
                if (spine != null)
                {
                    bezierMove.end = spine.transform;
                }
                else
                {
                    bezierMove.end = target.mFBX.transform;
                }
                bezierMove.callBack = callBack;
                // Distance is truncated to whole units and flown at 8 units per second with a 1
                // second minimum: 20.7 gives 20 / 8 = 2.5 s, and 5 gives 0.625, raised to 1 s.
                int distance = (int)Vector3.Distance(pos, target.Position);
                float seconds = distance / 8f;
                bezierMove.time = Mathf.Clamp(seconds, 1f, seconds);
                effectObj = null;
            }
        }, true);
        return true;
    }

    /// <summary>
    /// Parents an effect to trf through AttachTo with no slot lookup and passes it to callBack; a
    /// null info means nothing loads and callBack never runs.
    /// </summary>
    public void PlayEffect(string effectName, Transform trf, Action<GameObject> callBack = null)
    {
        EffectInfo info = this.GetEffectInfo(effectName);
        this.LoadEffectAsset(info, delegate (object[] args)
        {
            GameObject effectObj = args[0] as GameObject;
            if (effectObj != null)
            {
                Extensions.SetTagRecusively(effectObj, "Effect", null);
                Extensions.SetLayerRecursively(effectObj, GameLayer.Layer_Effect, false);
                effectObj.transform.AttachTo(trf, true);
                if (callBack != null)
                {
                    callBack(effectObj);
                }
            }
        }, true);
    }

    /// <summary>
    /// Attaches an effect to a character by its template slot, with an optional lifetime (fendTime
    /// above 0), uniform scale and yaw. Characters accepted by bIgnore bypass the weight budget,
    /// and the result is true regardless of the load.
    /// </summary>
    public bool PlayEffect(string strEffectName, CGameObject cObj, float fendTime = -1f, float scaleV = 1f, float deg = 0f, Action<GameObject> callBack = null)
    {
        EffectInfo info = this.GetEffectInfo(strEffectName);
        this.LoadEffectAsset(info, delegate (object[] args)
        {
            GameObject effectObj = args[0] as GameObject;
            if (effectObj != null)
            {
                Extensions.SetTagRecusively(effectObj, "Effect", null);
                Extensions.SetLayerRecursively(effectObj, GameLayer.Layer_Effect, false);
                effectObj.name = info.strName;
                if (fendTime > 0f)
                {
                    DestroyForTime destroyForTime = effectObj.GetComponent<DestroyForTime>();
                    if (destroyForTime == null)
                    {
                        destroyForTime = effectObj.AddComponent<DestroyForTime>();
                    }
                    destroyForTime.time = fendTime;
                }
                AttachmentPoint.Slot parentTo = (AttachmentPoint.Slot)info.parentT;
                this.AttachEffectToObject(info, cObj, effectObj, parentTo, scaleV, deg);
                // AttachEffectToObject may already have pooled the instance, which removes it from
                // mDictCastEffects, so this check keeps callBack from getting a recycled object.
                if (callBack != null && EffectControl.mDictCastEffects.ContainsKey(effectObj))
                {
                    callBack(effectObj);
                }
            }
        }, this.bIgnore(cObj));
        return true;
    }

    /// <summary>
    /// True for the object in ObjectManager.mRole, for revive NPCs, for NPCs of type 3, 8 or 2, and
    /// for NPCs scripted as BIStageNpc or WorldBossNpc; their effects load even when the budget is
    /// full.
    /// </summary>
    public bool bIgnore(CGameObject cobj)
    {
        bool result;
        if (cobj == ObjectManager.mRole || CNpcObject.bReviveNpc(cobj))
        {
            result = true;
        }
        else
        {
            CNpcObject cnpcObject = CNpcObject.CObjAsCNpc(cobj);
            result = (cnpcObject != null && cnpcObject.mNpcInfo != null && (cnpcObject.mNpcInfo.NpcType == 3 || cnpcObject.mNpcInfo.NpcType == 8 || cnpcObject.mNpcInfo.NpcType == 2 || cnpcObject.mNpcInfo.Script == "BIStageNpc" || cnpcObject.mNpcInfo.Script == "WorldBossNpc"));
        }
        return result;
    }

    public void LoadEffectAsset(string strEffectName, AssetCallBack callBack, bool ignore = false)
    {
        EffectInfo info = this.GetEffectInfo(strEffectName);
        this.LoadEffectAsset(info, callBack, ignore);
    }

    /// <summary>
    /// Shared loading path for every play method. A load is refused silently, without calling
    /// callBack, when info is null, or when ignore is false and the new weight would pass the
    /// ceiling: at 95 of 100, an iWeight of 10 is refused, while 5 is allowed because 100 is not
    /// above 100.
    /// </summary>
    private void LoadEffectAsset(EffectInfo info, AssetCallBack callBack, bool ignore = false)
    {
        if (info == null)
        {
            return;
        }
        if (!ignore && EffectControl.miEffectWeight + info.iWeight > EffectControl.miEffectWeightMax)
        {
            return;
        }
        EffectLoader.GetEffectObj(info.strEffectPath, delegate (GameObject obj)
        {
            if (obj != null)
            {
                // Pooled instances may come back inactive, so they are switched on before
                // registration.
                if (!obj.activeInHierarchy)
                {
                    obj.SetActive(true);
                }
                // Registration and weight happen before callBack, so a placement callback that
                // pools the instance reverses both straight away.
                EffectControl.mDictCastEffects[obj] = info;
                EffectControl.miEffectWeight += info.iWeight;
            }
            // callBack also runs when obj is null, which is why each callback checks args[0].
            if (callBack != null)
            {
                callBack(new object[]
                {
                    obj,
                    info
                });
            }
        });
    }

    /// <summary>
    /// Places goEffect on cObj according to slot, then lists it under info.strName for cObj. Any
    /// branch that cannot find its target pools the instance and returns before scaling or listing
    /// it.
    /// </summary>
    private void AttachEffectToObject(EffectInfo info, CGameObject cObj, GameObject goEffect, AttachmentPoint.Slot slot, float scaleV = 1f, float deg = 0f)
    {
        if (goEffect == null)
        {
            return;
        }
        if (cObj == null || info == null)
        {
            EffectControl.DestroyEffect(goEffect, cObj);
            return;
        }
        Transform tApplyTransform = cObj.mVisualTrans;
        // None: world placement, where the offsets become a position through
        // Bullet.GetNoTargetDist from the character's rotation and position; the effect is not
        // parented.
        if (slot == AttachmentPoint.Slot.None)
        {
            Vector3 offset = Vector3.zero;
            offset.x = info.OffsetX;
            offset.y = info.OffsetY;
            offset.z = info.OffsetZ;
            goEffect.transform.position = Bullet.GetNoTargetDist(cObj.Rotation, cObj.Position, offset);
            if (deg != 0f)
            {
                // A nonzero deg rotates from whatever rotation the instance already has instead of
                // taking the character's rotation.
                goEffect.transform.Rotate(0f, deg, 0f);
            }
            else
            {
                goEffect.transform.rotation = cObj.Rotation;
            }
            if (info.bFollow)
            {
                // With no parent, following is done by a FollowTarget component that tracks
                // mVisualTrans.
                FollowTarget followTarget = goEffect.GetComponent<FollowTarget>();
                if (followTarget == null)
                {
                    followTarget = goEffect.AddComponent<FollowTarget>();
                }
                if (followTarget != null)
                {
                    followTarget.mTarget = tApplyTransform;
                }
            }
        }
        else if (slot == AttachmentPoint.Slot.SelfBody)
        {
            // SelfBody parents to mVisualTrans, and FBX below parents to the model root; both
            // require the target to be active in the hierarchy.
            if (tApplyTransform != null && tApplyTransform.gameObject.activeInHierarchy)
            {
                goEffect.transform.parent = tApplyTransform;
            }
            else
            {
                EffectControl.DestroyEffect(goEffect, cObj);
                return;
            }
        }
        else if (slot == AttachmentPoint.Slot.FBX)
        {
            if (cObj.mFBX != null && cObj.mFBX.activeInHierarchy)
            {
                goEffect.transform.parent = cObj.mFBX.transform;
            }
            else
            {
                EffectControl.DestroyEffect(goEffect, cObj);
                return;
            }
        }
        else if (slot == AttachmentPoint.Slot.FBXBody)
        {
            if (cObj.mFBX != null && cObj.mFBX.activeInHierarchy)
            {
                // FBXBody looks for a transform named EBuff anywhere under the model and attaches
                // with AttachTo; the local offsets further down are skipped for this slot.
                Transform transform = cObj.mFBX.transform.FindRecursively("EBuff");
                if (transform != null)
                {
                    goEffect.transform.AttachTo(transform, true);
                }
                else
                {
                    EffectControl.DestroyEffect(goEffect);
                    return;
                }
            }
            else
            {
                EffectControl.DestroyEffect(goEffect);
                return;
            }
        }
        else if (slot == AttachmentPoint.Slot.DummyPoint)
        {
            if (cObj.mFBX != null && cObj.mFBX.activeInHierarchy)
            {
                // DummyPoint copies the named transform's world position once and keeps tracking
                // it only with bFollow. A missing transform leaves the effect where it was, still
                // scaled and listed.
                Transform dummyPoint = cObj.mFBX.transform.FindRecursively(info.DummyPointName);
                if (dummyPoint != null)
                {
                    goEffect.transform.position = dummyPoint.position;
                    if (info.bFollow)
                    {
                        FollowTarget followTarget = goEffect.GetComponent<FollowTarget>();
                        if (followTarget == null)
                        {
                            followTarget = goEffect.AddComponent<FollowTarget>();
                        }
                        if (followTarget != null)
                        {
                            followTarget.mTarget = dummyPoint;
                        }
                    }
                }
            }
            else
            {
                EffectControl.DestroyEffect(goEffect, cObj);
                return;
            }
        }
        else
        {
            // Any other slot is looked up as an AttachmentPoint under mVisualTrans using
            // info.parentT; the PlayEffect caller passes that same value as slot.
            AttachmentPoint attactPoint = this.GetAttactPoint((AttachmentPoint.Slot)info.parentT, tApplyTransform);
            if (attactPoint != null)
            {
                attactPoint.AttachEffect(goEffect);
            }
            else
            {
                EffectControl.DestroyEffect(goEffect, cObj);
                return;
            }
        }
        // Only parented slots take the template offsets as local position and pitch, e.g. an
        // OffsetY of 1.5 puts the effect 1.5 above its parent's origin.
        if (slot != AttachmentPoint.Slot.FBXBody && slot != AttachmentPoint.Slot.None && slot != AttachmentPoint.Slot.DummyPoint)
        {
            Vector3 offset = Vector3.zero;
            offset.x = info.OffsetX;
            offset.y = info.OffsetY;
            offset.z = info.OffsetZ;
            goEffect.transform.localPosition = offset;
            goEffect.transform.localRotation = Quaternion.Euler(info.OffsetRX, 0f, 0f);
        }
        // Scale is set outright for every slot, so a pooled instance never keeps an earlier scale.
        goEffect.transform.localScale = Vector3.one * scaleV;
        if (cObj != null)
        {
            this.AddEffectGo(cObj, info.strName, goEffect);
        }
    }

    /// <summary>
    /// Looks in the cache first, then scans trans and all descendants, inactive ones included, and
    /// caches and returns the first point with slot inparent. A null trans or no match gives null;
    /// misses are not cached, so they scan again next time.
    /// </summary>
    private AttachmentPoint GetAttactPoint(AttachmentPoint.Slot inparent, Transform trans)
    {
        if (trans == null)
        {
            return null;
        }
        AttachmentPoint attachPoint = this.GetAttachPoint(trans, inparent);
        if (attachPoint != null)
        {
            return attachPoint;
        }
        AttachmentPoint[] points = trans.GetComponentsInChildren<AttachmentPoint>(true);
        int i = 0;
        int count = points.Length;
        while (i < count)
        {
            AttachmentPoint attachmentPoint = points[i];
            if (attachmentPoint.slot == inparent)
            {
                this.AddAttachPointDic(trans, inparent, attachmentPoint);
                return attachmentPoint;
            }
            i++;
        }
        return null;
    }

    private AttachmentPoint GetAttachPoint(Transform trans, AttachmentPoint.Slot slot)
    {
        if (trans == null)
        {
            return null;
        }
        Dictionary<AttachmentPoint.Slot, AttachmentPoint> dictionary;
        if (this.mTransAttachPoint.TryGetValue(trans, out dictionary))
        {
            if (dictionary.ContainsKey(slot))
            {
                return dictionary[slot];
            }
        }
        return null;
    }

    /// <summary>
    /// Returns false without replacing anything when the slot is already cached for trans, so the
    /// first point stored wins.
    /// </summary>
    private bool AddAttachPointDic(Transform trans, AttachmentPoint.Slot slot, AttachmentPoint ap)
    {
        if (trans == null)
        {
            return false;
        }
        Dictionary<AttachmentPoint.Slot, AttachmentPoint> dictionary;
        if (this.mTransAttachPoint.TryGetValue(trans, out dictionary))
        {
            if (dictionary.ContainsKey(slot))
            {
                return false;
            }
            dictionary.Add(slot, ap);
        }
        else
        {
            dictionary = new Dictionary<AttachmentPoint.Slot, AttachmentPoint>();
            dictionary.Add(slot, ap);
            this.mTransAttachPoint.Add(trans, dictionary);
        }
        return true;
    }

    /// <summary>
    /// Takes the oldest instance listed under strEffectName for cObj out of its group and returns
    /// it; with destroy true it is also pooled before being returned. An unknown name makes Find
    /// return a default entry whose null effects list gives null.
    /// </summary>
    public static GameObject RemoveEffectGo(CGameObject cObj, string strEffectName, bool destroy = false)
    {
        if (string.IsNullOrEmpty(strEffectName))
        {
            return null;
        }
        if (!EffectControl.mObjEffectDic.ContainsKey(cObj))
        {
            return null;
        }
        List<CacheEffectObj> list = EffectControl.mObjEffectDic[cObj];
        CacheEffectObj cacheEffectObj = list.Find((CacheEffectObj x) => x.effectName == strEffectName);
        if (cacheEffectObj.effects != null && cacheEffectObj.effects.Count > 0)
        {
            GameObject effectObj = cacheEffectObj.effects[0];
            cacheEffectObj.effects.Remove(effectObj);
            if (destroy)
            {
                EffectControl.DestroyEffect(effectObj);
            }
            return effectObj;
        }
        return null;
    }

    /// <summary>
    /// Same lookup as RemoveEffectGo, but the instance stays listed.
    /// </summary>
    public static GameObject GetEffectObjByEffectName(CGameObject cObj, string strEffectName)
    {
        if (string.IsNullOrEmpty(strEffectName))
        {
            return null;
        }
        if (!EffectControl.mObjEffectDic.ContainsKey(cObj))
        {
            return null;
        }
        List<CacheEffectObj> list = EffectControl.mObjEffectDic[cObj];
        CacheEffectObj cacheEffectObj = list.Find((CacheEffectObj x) => x.effectName == strEffectName);
        if (cacheEffectObj.effects != null && cacheEffectObj.effects.Count > 0)
        {
            GameObject result = cacheEffectObj.effects[0];
            return result;
        }
        return null;
    }

    /// <summary>
    /// Lists go under strEffect for cObj, creating the character's list or the named group as
    /// needed. Invalid input pools go and returns false, and adding an instance already listed
    /// returns true without adding it twice.
    /// </summary>
    public bool AddEffectGo(CGameObject cObj, string strEffect, GameObject go)
    {
        if (string.IsNullOrEmpty(strEffect) || go == null || cObj == null)
        {
            if (go != null)
            {
                EffectControl.DestroyEffect(go);
            }
            return false;
        }
        if (EffectControl.mObjEffectDic.ContainsKey(cObj))
        {
            List<CacheEffectObj> list = EffectControl.mObjEffectDic[cObj];
            // Find returns a copy or a default entry; adding to the copy's effects list updates
            // the stored group because that list is shared.
            CacheEffectObj cacheEffectObj = list.Find((CacheEffectObj x) => x.effectName == strEffect);
            if (cacheEffectObj.effects != null)
            {
                if (cacheEffectObj.effects.Contains(go))
                {
                    return true;
                }
                cacheEffectObj.effects.Add(go);
            }
            else
            {
                // A default entry means no group has this name yet, so the filled copy is appended
                // as a new group.
                cacheEffectObj.effectName = strEffect;
                cacheEffectObj.effects = new List<GameObject>();
                cacheEffectObj.effects.Add(go);
                list.Add(cacheEffectObj);
            }
        }
        else
        {
            List<CacheEffectObj> list = new List<CacheEffectObj>();
            CacheEffectObj item = default(CacheEffectObj);
            item.effectName = strEffect;
            item.effects = new List<GameObject>();
            item.effects.Add(go);
            list.Add(item);
            EffectControl.mObjEffectDic.Add(cObj, list);
        }
        return true;
    }

    /// <summary>
    /// Pools every effect listed for cObj and empties its list, while the character keeps its
    /// dictionary entry. DestroyEffect is called without cObj, so the lists being enumerated are
    /// not changed during iteration.
    /// </summary>
    public void DestroyObjectEffect(CGameObject cObj)
    {
        if (!EffectControl.mObjEffectDic.ContainsKey(cObj))
        {
            return;
        }
        List<CacheEffectObj> list = EffectControl.mObjEffectDic[cObj];
        if (list != null)
        {
            if (list.Count != 0)
            {
                using (List<CacheEffectObj>.Enumerator enumerator = list.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        CacheEffectObj cacheEffect = enumerator.Current;
                        using (List<GameObject>.Enumerator effectEnumerator = cacheEffect.effects.GetEnumerator())
                        {
                            while (effectEnumerator.MoveNext())
                            {
                                EffectControl.DestroyEffect(effectEnumerator.Current);
                            }
                        }
                    }
                }
                list.Clear();
            }
        }
    }
}
