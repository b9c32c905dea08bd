/*
 * Each frame copies the target's position onto this object, and destroys its own game object
 * through DestroyUtils once the target is null or destroyed.
 */
using UnityEngine;

public class FollowTarget : MonoBehaviour
{
    public Transform mTarget;
    private Transform mTrans;

    private void Start()
    {
        mTrans = transform;
    }

    private void Update()
    {
        if (mTarget != null)
        {
            mTrans.position = mTarget.position;
        }
        else
        {
            DestroyUtils.GameDestory(gameObject);
        }
    }

    private void OnDestroy()
    {
        mTarget = null;
        mTrans = null;
    }
}
