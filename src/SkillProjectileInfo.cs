/*
 * ScriptableObject asset of projectile settings tied to a skill and to effects by id strings; it
 * holds data only. Unlike SkillInfo, it carries no CreateAssetMenu attribute.
 */
using UnityEngine;


public class SkillProjectileInfo : ScriptableObject {
    public string Id;
    public string skillId;
    public string effectId;
    public string goundEffectId;
    public ProjectileMoveMethod projectileMoveMethod;
    public bool moveMethod_b_opt;
    public int maxEffects;
    public float projectileCreateDelay;
    public float projectileCreateDelayBetween;
    public bool buseVectorOffset;
    public string projectileCreateAtTagged;
    public int maxFlightDistance;
    public float maxLiveTime;
    public float height;
    public bool destroyProjectileOnHit;
    public bool lockProjectileUpDown;
    public bool bFlyBack;
    public bool bSecondaryHit;
    public int hitHeightPercentage;

    public Vector3 projectileCreateOffset;

    public float projectileMoveSpeed;

    public int targetingRadius;

    public int targetingAngle;

    public float targetingDistance;

    public bool bRandomAngle;

    [SerializeField]
    public SkillRangeInfo skillRange;
    /// <summary>
    /// Defaults to None; the other fields start at their type defaults: null strings, zero numbers
    /// and false flags.
    /// </summary>
    public BezierT bezierT = BezierT.None;
}
