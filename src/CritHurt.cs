/*
 * Runs a short-lived popup on a reused or newly added component. Begin records the object's
 * current local position as its anchor. StartFn then resets the timers, snaps the object back to
 * that anchor, picks a random lift point and a drop point below it, and hides it at zero scale.
 * Update counts down a 1.1 second lifetime; at zero it hands the component to onFinished, or
 * destroys the object when no callback is set. Before that, once Second is set by TweenFinished1,
 * each frame eases the object toward the drop point until the one second m_timer runs out.
 */
using System;
using UnityEngine;


/// <summary>
/// Floating crit number. It starts at scale zero and, after about 1.1 seconds, either destroys
/// itself or hands itself to onFinished; once TweenFinished1 shows it at half scale, it floats.
/// </summary>
public class CritHurt : MonoBehaviour
{
    /// <summary>
    /// Receives the finished component so the caller can recycle or destroy it instead of this
    /// class destroying the object.
    /// </summary>
    public delegate void OnFinished(CritHurt spring);
    public float m_timer = 1.0f;
    private Vector3 target = Vector3.zero;
    /// <summary>
    /// Total lifetime in seconds, counted down in Update whether or not Second is set; StartFn
    /// resets it to 1.1.
    /// </summary>
    private float mfDesotryTime = 1.1f;
    public OnFinished onFinished;
    private Transform mTrans;

    /// <summary>
    /// Set only by TweenFinished1 and cleared when m_timer expires; while it is false, Update only
    /// runs the lifetime countdown.
    /// </summary>
    private bool Second = false;

    private Vector3 SecondTarget = Vector3.zero;
    private Vector3 ThiryTarget = Vector3.zero;

    void Awake()
    {
        mTrans = transform;
    }


    public static CritHurt Begin(GameObject go, OnFinished onFinish)
    {
        CritHurt ss = go.GetComponent<CritHurt>();
        if (ss == null)
        {
            ss = go.AddComponent<CritHurt>();
        }
        // Must be captured before StartFn, which snaps the object back to this point and derives
        // both random targets from it.
        ss.target = ss.transform.localPosition;
        ss.onFinished = onFinish;
        ss.StartFn();

        return ss;
    }
    void StartFn()
    {
        if (mTrans == null)
        {
            // When the Transform is already gone (OnDestroy clears it), the callback runs once and
            // is dropped so a later StartFn does not call it again.
            if (onFinished != null)
            {
                onFinished(this);
                onFinished = null;
            }
            return;
        }

        Second = false;
        m_timer = 1f;
        mfDesotryTime = 1.1f;


        mTrans.localPosition = target;
        Vector3 sess = Vector3.zero;
        sess.x = target.x + 70 + UnityEngine.Random.Range(90, 0);
        sess.y = target.y + 20 + UnityEngine.Random.Range(0, 50);
        sess.z = 0;


        // Example: with target (0,0), x lands in [-100,-50) and y in [70,120), so the lift point
        // sits up and to the left; ThiryTarget then keeps that x and lowers y by a random offset.
        sess.x = target.x + UnityEngine.Random.Range(-100, -50);
        sess.y = target.y + 70 + UnityEngine.Random.Range(0, 50);
        sess.z = 0;

        SecondTarget = sess;

        sess.x = SecondTarget.x;
        sess.y = SecondTarget.y - UnityEngine.Random.Range(100, 50);
        sess.z = 0;

        ThiryTarget = sess;


        // Zero scale keeps the number invisible until TweenFinished1 sets it to half size.
        mTrans.localScale = Vector3.zero;
    }


    private void TweenFinished1()
    {
        if (mTrans == null && onFinished != null)
        {
            onFinished(this);
            return;
        }

        Vector3 vess = Vector3.zero;
        vess.x = 0.5f;
        vess.y = 0.5f;
        vess.z = 0;
        mTrans.localScale = vess;
        Second = true;
    }

    private void Update()
    {
        // This counts from StartFn, so the float phase is cut off once 1.1 seconds have passed in
        // total, even if m_timer has time left.
        mfDesotryTime -= Time.deltaTime;
        // The lifetime is not reset here, so while it stays at or below zero this branch runs on
        // every frame until the component is restarted or destroyed.
        if (mfDesotryTime <= 0)
        {
            if (gameObject != null)
            {
                if (onFinished != null)
                {
                    onFinished(this);
                }
                else
                {
                    Destroy(gameObject);
                }
            }
            else
            {
                Destroy(this);
            }
            return;
        }

        if (!Second)
        {
            return;
        }

        if (mTrans == null && onFinished != null)
        {
            onFinished(this);
            return;

        }
        m_timer -= Time.deltaTime;
        if (m_timer <= 0)
        {
            Second = false;
            m_timer = 1f;

            if (onFinished != null)
            {
                onFinished(this);
            }
            else if (gameObject != null)
            {
                Destroy(gameObject);
            }

            return;

        }
        // Lerp with t = deltaTime closes that fraction of the remaining gap each frame (about 1.7
        // percent at 60 fps), so the number slows as it nears ThiryTarget.
        mTrans.localPosition = Vector3.Lerp(mTrans.localPosition, ThiryTarget, 1f * Time.deltaTime);

    }

    void OnDestroy()
    {
        // Clearing mTrans lets the null checks in StartFn, TweenFinished1 and Update detect a
        // destroyed component.
        mTrans = null;
    }
}
