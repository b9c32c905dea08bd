/*
 * Serializable skill range records kept in a list on a ScriptableObject asset. SkillRangeInfo
 * needs [Serializable] so Unity stores its public fields inside skillRanges.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SkillRangeInfo
{        
    public string strID;
    public HitRangT strHitRangeType;    
    public HitRangeCylinder HitRangeCylinder;
    public HitRangeRectangular HitRangeRectangular;
    public int iHitRangePosCylinder;
    public float time;
    public float attackedDistance;
    public int attackedT;
    public string effectId;
    public bool bForcePlayEffect;
    public string attackedAnimCond = string.Empty;
}

public class SkillRangeInfoDict : ScriptableObject
{    
    public List<SkillRangeInfo> skillRanges = new List<SkillRangeInfo>();    
}
