/*
 * Component that stores hit-range shape values and links a PlayEffectInfo asset with an index; it
 * holds data only.
 */
using UnityEngine;

public class ShapeParams : MonoBehaviour
{
    public HitRangT strHitRangeType;

    public float fDistance;

    public int iMaxRadius;

    public int iMinRadius;

    public int iAngle;

    public int iWidth;

    public int iHeight;

    public int iHitRangePosCylinder;
    public PlayEffectInfo effectAsset;
    public int index;
}
