/*
 * Flies a projectile in a straight line toward a target point fixed at Start, and fires its
 * completion callbacks once it gets there. Start lifts and offsets the spawn point and picks the
 * target point from mTarget, from mTarVec, or from a default point ahead. It then turns the object
 * to face that point, and Update moves it forward each frame until it is within one step. Reset
 * and ReStart let an existing instance be reconfigured and re-aimed.
 */
using UnityEngine;

public class Bullet : MonoBehaviour
{
    public bool bSetOffsetY = true;
    public Vector3 mOffsetPos;

    public System.Action Complete;
    public System.Action<CGameObject> CompleteWithParams;
    public CGameObject mTarget;
    public Vector3 mTarVec = Vector3.zero;
    private bool inited = false;
    public bool TargetIsObj = true;

    public float Speed = 35;
    public float mfAttackDistance = 10;
    public const float OffsetY = 1.8f;
    public bool AutoDestory = true;

    private Transform mTrans;
    private float mfStep;

    /// <summary>
    /// Returns the point distance units ahead of trans in its local space, raised by OffsetY, or
    /// the origin when trans is null.
    /// </summary>
    public static Vector3 GetNoTargetDist(Transform trans, float distance)
    {
        if (trans == null)
        {
            return Vector3.zero;
        }
        Vector3 pos = Vector3.zero;
        pos.x = 0;
        pos.y = OffsetY;
        pos.z = distance;
        return trans.TransformPoint(pos);
    }

    public static Vector3 GetNoTargetDist(Quaternion rotation, Vector3 pos, Vector3 dir)
    {
        return pos + rotation * dir;
    }
    // Use this for initialization
    void Start()
    {
        mTrans = this.transform;

        if (bSetOffsetY)
        {
            Vector3 newPos = Vector3.zero;
            newPos.x = mTrans.position.x;
            newPos.y = mTrans.position.y + OffsetY;
            newPos.z = mTrans.position.z;
            mTrans.position = newPos;
        }
        // mOffsetPos is read in the object's local space and applied after the OffsetY lift.
        mTrans.position = mTrans.TransformPoint(mOffsetPos);
        if (TargetIsObj)
        {
            if (mTarget == null)
            {
                // A zero mTarVec means no point was supplied, so the bullet aims mfAttackDistance
                // ahead. A target exactly at the world origin is treated the same way.
                if (mTarVec.Equals(Vector3.zero))
                {
                    mTarVec = GetNoTargetDist(mTrans, mfAttackDistance);
                }
            }
            else
            {
                Vector3 tarPos = Vector3.zero;
                tarPos.x = mTarget.Position.x;
                tarPos.y = mTarget.Position.y + OffsetY;
                tarPos.z = mTarget.Position.z;
                mTarVec = tarPos;
            }
        }
        
        // The per-frame step starts from this frame's deltaTime; Update recomputes it every frame
        // from that frame's deltaTime.
        mfStep = Time.deltaTime * Speed;
        // Orientation is set once here. Update only moves along local forward, so a target that
        // moves after Start is not followed.
        mTrans.rotation = Quaternion.LookRotation(mTarVec - mTrans.position);
        inited = true;
    }

    // Update is called once per frame
    void Update()
    {
        // With Speed 35 and a 0.02 s frame the step is 0.7 units. The arrival check uses that same
        // step as its tolerance, so a point less than one step away counts as reached.
        mfStep = Time.deltaTime * Speed;
        mTrans.Translate(Vector3.forward * mfStep);
        if (MathUtils.Distance2DLessEqual(mTrans.position, mTarVec, mfStep))
        {
            mTrans.position = mTarVec;
            if(Complete != null)
            {
                try
                {
                    Complete();
                    Complete = null;
                }
                catch (System.Exception ex)
                {
                    Complete = null;
                    Destroy(this);
                    LogSystem.LogError("Complete  Error::", ex.ToString());
                }
            }
            if (CompleteWithParams != null)
            {
                try
                {
                    CompleteWithParams(mTarget);
                    CompleteWithParams = null;
                }
                catch (System.Exception ex)
                {
                    CompleteWithParams = null;
                    Destroy(this);
                    LogSystem.LogError("CompleteWithParams  Error::", ex.ToString());
                }
            }
            this.OnCached();
            if (AutoDestory)
            {
                gameObject.transform.parent = null;
                gameObject.SetActive(false);
                EffectControl.DestroyEffect(this.gameObject);
            }
        }
    }

    private void OnCached()
    {
        Complete = null;
        CompleteWithParams = null;
        mTarget = null;
    }

    public void Reset()
    {
        bSetOffsetY = true;
        mTarVec = Vector3.zero;
        TargetIsObj = true;
        Speed = 35;
        mfAttackDistance = 10;
        AutoDestory = true;
        mTarget = null;
    }

    public void ReStart()
    {
        // Before the first Start has run, Unity calls Start itself, so only an instance that has
        // already started is re-aimed here.
        if (inited)
        {
            Start();
        }
    }
}
