/*
 * Attaches a warning effect to its object. Awake starts an asynchronous load of the warning
 * prefab, and the loaded instance is parented here, raised 0.3 units, then shown or hidden per the
 * latest SetWarningArea call.
 */
using UnityEngine;

public class MonsterWarningArea : MonoBehaviour
{
    private GameObject mIns = null;

    private bool mActive = true;

    private Transform mTrans;

    private void Awake()
    {
        mTrans = transform;

        if (mIns == null)
        {
            LoadPrefabNpcWarning();
        }


    }
    private void LoadPrefabNpcWarning()
    {
        ResourceManagerEx.LoadRes(UtilTools.StringBuilder(ResourceDefine.ModelEffectPath, "EModel_Warning_02"), (args) =>
        {
            Object res = args[0] as Object;
            if (res != null)
            {
                mIns = CacheObjects.Instantiate(res, Vector3.zero, Quaternion.identity) as GameObject;
                if (mIns != null)
                {
                    mIns.transform.parent = mTrans;
                    mIns.transform.localScale = Vector3.one * 1.0f;
                    mIns.transform.localPosition = Vector3.up * 0.3f;
                    // Applies whatever state was requested while the load was pending.
                    mIns.SetActive(mActive);
                }
            }
        }, LoadedWeight.Low, TYPERES.ETE_PREFAB);
    }

    /// <summary>
    /// mIns is set only after the asynchronous load finishes; until then the state is kept and
    /// applied when it loads.
    /// </summary>
    public void SetWarningArea(bool b)
    {
        mActive = b;
        if (mIns != null)
        {
            mIns.SetActive(b);
        }
    }
}
