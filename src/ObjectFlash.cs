/*
 * Makes an object's renderers flash brightly and fade back by driving a "_ShineValue" shader float
 * through a per-renderer MaterialPropertyBlock. Start caches every child renderer, including
 * inactive ones, and flashes once. Flash restarts the effect, Update decays the value linearly to
 * zero over m_ShineTimeMax, and reset or destroy writes zero back.
 */
using UnityEngine;

public class ObjectFlash : MonoBehaviour
{
    private Renderer[] mSkinnedMeshRender = null;
    private MaterialPropertyBlock mShineBlock = null;
    /// <summary>
    /// 闪烁动画持续时间
    /// </summary>
    public float m_ShineTimeMax = 0.15f;

    /// <summary>
    /// 闪烁效果计时
    /// </summary>
    private float m_ShineTimer;
    /// <summary>
    /// 闪烁效果开关
    /// </summary>
    private bool m_bUpdateShineEff = false;
    /// <summary>
    /// 闪烁效果的数值
    /// </summary>
    private float m_ShineValue = 0;

    // Use this for initialization
	void Start ()
	{
        mSkinnedMeshRender = this.gameObject.GetComponentsInChildren<Renderer>(true);
        // The object flashes once as soon as it starts.
        Flash();
	}

    public void Flash()
    {
        m_ShineValue = 0;
        m_ShineTimer = 0;
        m_bUpdateShineEff = true;
    }

    public void ResetShineEff()
    {
        m_ShineTimer = 0;
        m_ShineValue = 0;
        m_bUpdateShineEff = false;
        RefreshShineEff(0);
    }

    void OnDestroy()
    {
        // _ShineValue is zeroed on the cached renderers so they don't stay lit.
        RefreshShineEff(0);
        m_ShineValue = 0;
        m_ShineTimer = 0;
        m_bUpdateShineEff = false;
        mSkinnedMeshRender = null;
    }

    /// <summary>
    /// Shine falls linearly from 1 to 0. With the default 0.15 s, a timer at 0.05 s gives ratio
    /// 0.333 and value 0.667. At 0.15 s or later the flash stops at 0.
    /// </summary>
    protected void UpdateShineEff(float delta)
    {
        m_ShineTimer += delta;
        if (m_ShineTimer >= m_ShineTimeMax)
        {
            m_bUpdateShineEff = false;
            // 回弹
            m_ShineTimer = 0;
            m_ShineValue = 0;
        }
        else
        {
            float kShineRatio = m_ShineTimer / m_ShineTimeMax;
            m_ShineValue = 1f - kShineRatio;
        }
        RefreshShineEff(m_ShineValue);
    }

    protected void RefreshShineEff(float shineValue)
    {
        if (mSkinnedMeshRender != null)
        {
            for(int i =0;i<mSkinnedMeshRender.Length;i++)
            {
                if(mSkinnedMeshRender[i] == null)
                {
                    continue;
                }
                // A property block on this renderer keeps the flash local to this object without
                // copying its materials.
                Material[] ms = mSkinnedMeshRender[i].sharedMaterials;
                foreach (Material m in ms)
                {
                    if (m != null)
                    {
                        if (m.HasProperty("_ShineValue"))
                        {
                            // One scratch block is reused for every renderer; GetPropertyBlock
                            // reloads that renderer's existing overrides first, so only
                            // _ShineValue changes.
                            if (mShineBlock == null) mShineBlock = new MaterialPropertyBlock();
                            mSkinnedMeshRender[i].GetPropertyBlock(mShineBlock);
                            mShineBlock.SetFloat("_ShineValue", shineValue);
                            mSkinnedMeshRender[i].SetPropertyBlock(mShineBlock);
                            // One block covers the whole renderer, so once any material has the
                            // property the rest need not be checked.
                            break;
                        }
                    }
                }

            }
        }
    }
    
	// Update is called once per frame
	void Update ()
	{
	    if (m_bUpdateShineEff)
	    {
	        UpdateShineEff(Time.deltaTime);
	    }
        else if (m_ShineValue > 0)
        {
            ResetShineEff();
        }
	}
}
