/*
 * Holds a skill effect's object plus load, destroy and flag state, and matches effects by nonzero
 * flag.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public struct GVG_SkillEffect
{
    public GameObject GVG_SkillEffectObject;
    public bool bLoadEffect;
    public int effectFlag;
    public bool bDestroy;

    #region GameObject

    public bool Null { get { return GVG_SkillEffectObject == null; } }

    #endregion

    public bool Equals(int effect)
    {
        // Zero never matches, even 0 against 0.
        if (effectFlag == 0 || effect == 0)
        {
            return false;
        }

        return effectFlag == effect;
    }
}
