/*
 * Inspector-editable offset, curves, scale and duration for a tween; the component contains no
 * logic.
 */
using DG.Tweening;
using UnityEngine;

public class MyCurve : MonoBehaviour
{
    public Vector2 OffSet;

    //偏移值曲线
    public AnimationCurve positionCurve;

    //大小值曲线
    public AnimationCurve scaleCurve;
    
    //放大值
    public float scale = 1f;

    //时间
    public float time = 1f;
}
