/*
 * Tracks a scale change on its own transform. Play removes the component at once when the current
 * x scale already equals the target. Otherwise Play only sets the playing flag. Finish clears the
 * flag, removes the component and logs.
 */
using UnityEngine;
using BCL;

public class ScaleBuffEffect : MonoBehaviour
{
    private Transform mTrans;

    private bool bPlaying = false;
    public bool Playing
    {
        get { return this.bPlaying; }
    }

    void Awake()
    {
        this.mTrans = this.transform;
    }

    public void Play(float _time, float _scale)
    {
        if (mTrans == null)
            this.mTrans = this.transform;
        if (this.mTrans == null)
            return;
        float scale = this.mTrans.localScale.x;
        if (MathUtils.FloatEquals(scale, _scale))
        {
            GameObject.Destroy(this);
            return;
        }
        this.bPlaying = true;

    }

    private void Finish()
    {
        this.bPlaying = false;
        GameObject.Destroy(this);
        LogSystem.Log("Finish");
    }

    void OnDestroy()
    {
        mTrans = null;
    }
}
