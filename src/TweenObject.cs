using UnityEngine;

public class TweenObject : MonoBehaviour
{
    public Vector3 mvTarget;

    public float mfSpeed = 10;
    private float mfStep;

    Vector3 mvForward;
    Vector3 mvAddDis;    
    Transform mTrans;

    // Use this for initialization
    void Start()
    {
        mTrans = transform;
        mvForward = (mvTarget - mTrans.position).normalized;
        // Distance moved per second; scaled by each frame's deltaTime in Update.
        mvAddDis = mvForward * mfSpeed;
    }

    // Update is called once per frame
    void Update()
    {
        mTrans.position = mTrans.position + mvAddDis * Time.deltaTime;
        if (GameScene.mainScene != null)
        {
            Vector3 pos = Vector3.zero;
            pos.x = mTrans.position.x;
            pos.z = mTrans.position.z;
            // Keeps the object on the ground each frame.
            pos.y = GameScene.mainScene.SampleHeight(mTrans.position, true);
            mTrans.position = pos;
        }

        // mfStep is never set, so this is 0.5 plus its default; arrival snaps to the target and
        // removes only this component.
        if (MathUtils.Distance2DLessEqual(mTrans.position, mvTarget, mfStep + 0.5f))
        {
            mTrans.position = mvTarget;
            Object.Destroy(this);
        }
    }
}
