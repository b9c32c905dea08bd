/*
 * Drives one projectile effect. MakeActive starts a LeanTween move, either along middlePoints for
 * QuadraticBezier or straight to targetLocation for LinearBezier. For the main player,
 * CheckCollision runs during or at the end of the flight. CheckCollision asks SkillProcessControl
 * for targets inside skillRange at the projectile's current position and facing, applies damage
 * and reports hits through AttackedCalculate. The object is handed back through RecycleEffect, and
 * MakeActive resets bDestroyed and hitList so a recycled instance can fly again.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillProjectile : MonoBehaviour
{
    [HideInInspector]
    public FarSkillAttack fsa;
    [HideInInspector]
    public bool destroyProjectileOnHit = true;
    public float moveSpeed;
    [HideInInspector]
    public Vector3 targetLocation;
    [HideInInspector]
    public Transform targetTr;
    [HideInInspector]
    public Vector3 followOffset;
    [HideInInspector]
    public Transform createAtDummy;
    private Transform _tr;
    private SkillProcessControl spc;
    [HideInInspector]
    public SkillRangeInfo skillRange;
    [HideInInspector]
    public SkillInfo skill;
    [HideInInspector]
    public BezierT bezier;
    [HideInInspector]
    public Vector3[] middlePoints;
    [HideInInspector]
    public bool bMoveBack;
    [HideInInspector]
    public bool bSecondaryHit;
    [HideInInspector]
    public bool bMainPlayer;
    [HideInInspector]
    public string groundEffectId = string.Empty;

    /// <summary>
    /// Shared by all projectiles and incremented before each report, so every hit message carries a
    /// new sequence number.
    /// </summary>
    public static int hitIndex;
    private bool bDestroyed;
    public System.Action<GameObject> RecycleEffect;
    /// <summary>
    /// Holds targets already damaged in pass-through mode, so one flight hits each target once;
    /// MoveBack clears it at the halfway point.
    /// </summary>
    private List<CGameObject> hitList = new List<CGameObject>();
    private List<CGameObject> attackedTargets = new List<CGameObject>();

    void Awake()
    {
        _tr = base.transform;
    }

    void Start()
    {

        spc = Instance.Get<SkillProcessControl>();
    }

    /// <summary>
    /// Does nothing unless fsa is set, spc has been fetched in Start and the projectile is still
    /// live. A missing or dead role recycles the projectile at once.
    /// </summary>
    private void CheckCollision()
    {
        if(fsa != null)
        {
            if (spc == null || bDestroyed)
                return;
            if (ObjectManager.mRole == null || ObjectManager.mRole.Dead)
            {
                if (RecycleEffect != null)
                {
                    RecycleEffect(this.gameObject);
                }
                bDestroyed = true;
                return;
            }
            List<CGameObject> listdest = spc.GetSkillTarget(skillRange, _tr.position, _tr.forward, skill, ObjectManager.mRole);
            if (listdest != null && listdest.Count > 0)
            {
                // Hit-and-vanish: every target found this frame takes damage together, then the
                // projectile is recycled and bDestroyed blocks further checks.
                if(destroyProjectileOnHit)
                {
                    spc.PlayObjActionDamage(listdest, skill, skillRange, ObjectManager.mRole);
                    AttackedCalculate(listdest);
                    if (RecycleEffect != null)
                    {
                        RecycleEffect(this.gameObject);
                    }
                    bDestroyed = true;
                }
                else
                {
                    // Pass-through: only targets not yet in hitList are damaged and reported, and
                    // attackedTargets is reused to gather just this frame's new hits.
                    attackedTargets.Clear();
                    for (int i = 0; i < listdest.Count; i++)
                    {
                        if (!hitList.Contains(listdest[i]))
                        {
                            hitList.Add(listdest[i]);
                            attackedTargets.Add(listdest[i]);
                            spc.PlayObjActionDamage(ObjectManager.mRole, listdest[i], skillRange);
                        }
                    }
                    if (attackedTargets.Count > 0)
                    {
                        AttackedCalculate(attackedTargets);
                    }
                }
            }
        }
       
    }

    private void AttackedCalculate(List<CGameObject> attackedObjs)
    {
        // hitIndex still advances and the sound still plays when skill is null; only the server
        // message is skipped.
        ++hitIndex;
        if (skill != null)
        {
            spc.SendMsgToServer(skill.ID, spc.Uid, hitIndex, attackedObjs, null, true);
        }
        Instance.Get<PlayEffectContorl>().PlaySound(ObjectManager.mRole, "4100015", true);
    }
    
    public virtual void MakeActive()
    {
        bDestroyed = false;
        hitList.Clear();
        enabled = true;

        // 二次贝塞尔曲线
        if (bezier == BezierT.QuadraticBezier)
        {
            // Distance is truncated to whole units: 12.7 units at moveSpeed 6 gives dis 12,
            // pathTime 2 and time2 1.
            int dis = (int)Vector3.Distance(_tr.position, targetLocation);
            float pathTime = dis / moveSpeed;
            float time2 = pathTime / 2;
            float calcTime = 0;

            LTDescr descr = LeanTween.move(this.gameObject, middlePoints, pathTime);
            descr.setOrientToPath(true);

            if (bMoveBack)
            {
                if (bMainPlayer)
                {
                    descr.setOnUpdate((Vector3 v) =>
                    {
                        CheckCollision();
                        calcTime += Time.deltaTime;
                        // At the halfway time, hitList is cleared so the return trip can hit the
                        // same targets again. calcTime then restarts from -1, so another clear
                        // would need time2 + 1 more; with pathTime 2, that falls after the tween
                        // ends.
                        if (calcTime >= time2)
                        {
                            calcTime = -1;
                            hitList.Clear();
                        }
                    });
                }
                // A returning projectile is recycled at the end without a final collision check.
                descr.onComplete = () =>
                {
                    RecycleEffect(this.gameObject); ;
                };
            }
            else
            {
                // Without MoveBack, collision is tested once, at the end point.
                descr.onComplete = () =>
                {
                    if (bMainPlayer)
                    {
                        CheckCollision();
                    }
                    RecycleEffect(this.gameObject);
                };
            }
        }
        else if (bezier == BezierT.LinearBezier)
        {
            float pathTime = Vector3.Distance(_tr.position, targetLocation) / moveSpeed;
            LTDescr descr = LeanTween.move(this.gameObject, targetLocation, pathTime);
            descr.tweenType = LeanTweenType.linear;
            descr.setEase(LeanTweenType.easeOutQuad);

            // Facing is set once toward the target, because CheckCollision uses _tr.forward.
            _tr.forward = (targetLocation - _tr.position).normalized;

            if (bMainPlayer)
            {
                descr.setOnUpdateVector3((Vector3 pos) =>
                {
                    CheckCollision();
                });
            }
            descr.onComplete = () =>
            {
                // The optional ground effect plays where the projectile stopped, before it is
                // recycled.
                if (!string.IsNullOrEmpty(groundEffectId))
                {
                    Instance.Get<EffectControl>().PlayPosEffect(groundEffectId, base.transform.position, -1, null);
                }
                RecycleEffect(this.gameObject);
            };
        }
    }
}
