/*
 * Moves this effect object along a quadratic Bezier curve that starts at start, passes through
 * middle and heads toward the end transform. The curve is rebuilt from the current position each
 * frame, so the object follows an end that moves. On arrival it calls callBack and destroys
 * itself. If the end disappears or the object strays too far, it destroys itself without the
 * callback.
 */
using System;
using UnityEngine;

public class BezierMove : MonoBehaviour
{
    public Vector3 start;
    public Vector3 middle;
    public Transform end;

    private float CurveX;
    private float CurveY;
    private float CurveZ;

    private float BezierTime;

    public Action callBack;
    public float time;

    // Update is called once per frame
    void Update()
    {
        if(end == null || !end.gameObject.activeInHierarchy)
        {
            EffectControl.DestroyEffect(this.gameObject);
            BezierTime = 0f;
            return;
        }

        // BezierTime grows by deltaTime/time each frame. With time = 2 and 0.02 s frames, it rises
        // by 0.01 per frame.
        BezierTime += Time.deltaTime/time;
        CurveX = (1-BezierTime)*(1-BezierTime) * start.x + 2*BezierTime*(1-BezierTime) * middle.x + BezierTime* BezierTime*end.position.x;
        CurveY = (1 -BezierTime) * (1 - BezierTime) * start.y + 2 * BezierTime * (1 -BezierTime) * middle.y +BezierTime * BezierTime * end.position.y;
        CurveZ = (1 - BezierTime) * (1 - BezierTime) * start.z + 2 * BezierTime * (1 - BezierTime) * middle.z + BezierTime * BezierTime * end.position.z;
        transform.position = new Vector3(CurveX, CurveY, CurveZ);
        // Overwriting start makes the next frame's curve begin here, so the motion closes in on
        // end instead of tracing one fixed curve.
        start = transform.position;
        if (Vector3.Distance(transform.position, end.position) < 1)
        {
            transform.position = end.position;
            if (callBack != null)
            {
                callBack();
            }
            EffectControl.DestroyEffect(this.gameObject);
            BezierTime = 0f;
        }
        else if (Vector3.Distance(transform.position, end.position) > 1000)
        {
            EffectControl.DestroyEffect(this.gameObject);
            BezierTime = 0f;
        }
    }
}
