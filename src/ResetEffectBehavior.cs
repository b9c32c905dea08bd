/*
 * Replays an effect object in place. EffectReset zeroes the transform, then walks the effect's
 * child components type by type and rewinds each: sprite, curve, delay and UV animations, particle
 * systems that play on awake, and legacy Animations. Each component array is looked up on first
 * use, inactive children included, and cached in a field. Children added after that first lookup
 * are not seen by later resets. An effect containing an NcDuplicator is logged and returns after
 * only its transform is reset.
 */
using UnityEngine;

public class ResetEffectBehavior : MonoBehaviour
{
    private NcSpriteAnimation[] nsaArray;
    private NcCurveAnimation[] ncaArray;

    private NcDelayActive[] adaArray;

    private NcUvAnimation[] nuaArray;

    private ParticleSystem[] psArray;
    private Animation[] animArray;

    private NcDuplicator nd;
    private GameObject oEffect;

    void Awake()
    {
        // oEffect is assigned only here, so EffectReset does nothing if Awake has not run.
        oEffect = this.gameObject;
    }

    public void EffectReset()
    {
        if (oEffect == null) return;
        Transform t = oEffect.transform;
        // World and local values are both written; for a parented object the local assignments
        // decide where it ends up.
        t.position = Vector3.zero;
        t.rotation = Quaternion.identity;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        if (nd == null)
        {
            // nd is cached like the arrays, so once a duplicator is found every later call stops
            // at the check below.
            nd = oEffect.GetComponentInChildren<NcDuplicator>();
        }
        if (nd != null)
        {
            LogSystem.Log(oEffect.name, " NcDuplicator cannot be replayed.");
            return;
        }
        if (nsaArray == null)
        {
            // Passing true includes inactive children in the search.
            nsaArray = oEffect.GetComponentsInChildren<NcSpriteAnimation>(true);
        }
        if (nsaArray != null)
        {
            for (int i = 0; i < nsaArray.Length; i++)
            {
                if (nsaArray[i] != null)
                {
                    nsaArray[i].ResetAnimation();
                }
            }
        }
        if (ncaArray == null)
        {
            ncaArray = oEffect.GetComponentsInChildren<NcCurveAnimation>(true);
        }
        if (ncaArray != null)
        {
            for (int i = 0; i < ncaArray.Length; i++)
            {
                if (ncaArray[i] != null)
                {
                    ncaArray[i].ResetAnimation();
                }
            }
        }
        if (adaArray == null)
        {
            adaArray = oEffect.GetComponentsInChildren<NcDelayActive>(true);
        }
        if (adaArray != null)
        {
            for (int i = 0; i < adaArray.Length; i++)
            {
                if (adaArray[i] != null)
                {
                    adaArray[i].ResetAnimation();
                }
            }
        }
        if (nuaArray == null)
        {
            nuaArray = oEffect.GetComponentsInChildren<NcUvAnimation>(true);
        }
        if (nuaArray != null)
        {
            for (int i = 0; i < nuaArray.Length; i++)
            {
                if (nuaArray[i] != null)
                {
                    nuaArray[i].ResetAnimation();
                }
            }
        }
        if (psArray == null)
        {
            psArray = oEffect.GetComponentsInChildren<ParticleSystem>(true);
        }
        if (psArray != null)
        {
            for (int i = 0; i < psArray.Length; i++)
            {
                ParticleSystem p = psArray[i];
                // Systems that play on awake are stopped, cleared, rewound and restarted; the
                // others are left alone.
                if (p != null && p.playOnAwake)
                {
                    p.Stop();
                    p.Clear();
                    p.time = 0;
                    p.Play();
                    p.startLifetime = p.startLifetime;
                }
            }
        }
        if (animArray == null)
        {
            animArray = oEffect.GetComponentsInChildren<Animation>(true);
        }
        if (animArray != null)
        {
            for (int i = 0; i < animArray.Length; i++)
            {
                Animation anim = animArray[i];
                if (anim == null) continue;
                // Every clip state is rewound to 0 before Play, so the default clip starts from
                // its beginning.
                foreach (AnimationState state in anim)
                {
                    state.time = 0;
                }
                anim.Play();
            }
        }

    }
}
