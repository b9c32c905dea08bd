/*
 * Inspector-assigned references to an effect's component arrays; the class adds no behavior
 * itself.
 */
using UnityEngine;


public class EffectSerializeData : MonoBehaviour
{
    public NcDuplicator nd;
    public NcSpriteAnimation[] nsaArray;
    public NcCurveAnimation[] ncaArray;
    public NcDelayActive[] adaArray;
    public NcUvAnimation[] nuaArray;
    public ParticleSystem[] psArray;
    public Animation[] animArray;
}
