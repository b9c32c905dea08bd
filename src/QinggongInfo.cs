using System;
using UnityEngine;

/// <summary>
/// One stage of a job's qinggong (jump, flight, sprint...), as stored in the qinggong table asset
/// (<see cref="QinggongInfoDist"/>).
/// </summary>
[Serializable]
public class QinggongInfo
{
    public string ID = string.Empty;
    public RoleJob job;
    public QinggongStage type;

    public QinggongYMoveUpType yUpMoveType;
    public QinggongXMoveUpType xMoveType;
    public QinggongXMoveDownType xMoveDownType;
    public QinggongEffectType effectType;
    public QinggongEffectType flowDownEffectType;

    public float xMoveRate;
    public float xMoveDownRate;
    public float perJumpHeight;
    public float perJumpTime;
    public float getReadyTime;
    public float yMovnDownGravityAcce;
    public int useStrengthValue;
    public bool canControl = true;
    public bool canBreakOff;

    /// <summary>Leg of the auto flight this stage is used for (1 = first leg, 0 = none).</summary>
    [SerializeField]
    private int flyIndex;

    /// <summary>Distance and time this stage covers in the auto flight.</summary>
    [SerializeField]
    private float flyDist;

    [SerializeField]
    private float flyTime;

    public int JobFlyIndex()
    {
        return flyIndex;
    }

    /// <summary>Gives the flight leg's distance and time; returns false (values kept) when the stage has none.</summary>
    public bool TryGetFlyDist(ref float dist, ref float time)
    {
        if (flyDist <= 0f)
            return false;
        dist = flyDist;
        time = flyTime;
        return true;
    }
}
