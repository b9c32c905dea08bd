using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Eppy;

[ExecuteInEditMode()]
[AddComponentMenu("UI/UIRawImage")]
public class UIRawImage : RawImage
{
    public static Material grayMaterial;
    [SerializeField]
    Material m_maskMaterial;
    protected Material normalMaterial;

    [SerializeField]
    public bool _enable = true; // 是否灰度的设置属性

    [SerializeField]
    public bool _isMask = true;

    //mask shader相关处理
    class RefTextrueMaterial
    {
        public Material mat;
        public int refCount;
    }

    /// <summary>
    /// One counted material per (texture, grey flag) pair and base material, so the same texture in
    /// the same state on the same base reuses one material.
    /// </summary>
    static Dictionary<Tuple<Tuple<Texture, bool>, Material>, RefTextrueMaterial> maskTextureMaterials = new Dictionary<Tuple<Tuple<Texture, bool>, Material>, RefTextrueMaterial>();

    /// <summary>
    /// 根据key得到material, key包括texture/是否置灰及所用的material(maskmaterial的_isGray默认是1，需要转为0表示需要置灰)
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    Material GetMaskTextureMaterial(Tuple<Tuple<Texture, bool>, Material> key)
    {
        RefTextrueMaterial mat;
        if (!maskTextureMaterials.TryGetValue(key, out mat))
        {
            mat = AddMaskTextureMaterial(key);
        }

        // Counts one holder per call, so each Get needs a matching Remove with the same key.
        mat.refCount++;
        return mat.mat;
    }

    /// <summary>
    /// 根据key值，添加material属性
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    RefTextrueMaterial AddMaskTextureMaterial(Tuple<Tuple<Texture, bool>, Material> key)
    {
        var mat = new RefTextrueMaterial();
        // Copies normalMaterial as it is now; unlike UIImage, no UV offset is set.
        mat.mat = new Material(normalMaterial);
        // 0 means grey to the shader, so an enabled key stores 1, as in the summary above.
        mat.mat.SetFloat("_isGray", key.Item1.Item2 ? 1 : 0);
        maskTextureMaterials.Add(key, mat);
        return mat;
    }

    /// <summary>
    /// 引用计数
    /// </summary>
    /// <param name="key"></param>
    void RemoveMaskTextureMaterial(Tuple<Tuple<Texture, bool>, Material> key)
    {
        RefTextrueMaterial mat;
        if (maskTextureMaterials.TryGetValue(key, out mat))
        {
            mat.refCount--;
            if (mat.refCount <= 0)
            {
                maskTextureMaterials.Remove(key);
            }
        }
    }

    /// <summary>
    /// 灰度设置
    /// </summary>
    /// <value><c>true</c> if is enabled; otherwise, <c>false</c>.</value>
    public bool isEnabled
    {
        get
        {
            return _enable;
        }

        set
        {
            if (_enable != value)
            {
                // Releases the old key first, since isEnabled is part of the key and changes on
                // the next line.
                RemoveMaskTextureMaterial(Tuple.Create(Tuple.Create(texture, isEnabled), normalMaterial));
                _enable = value;
                ChangeMaterial();
            }
        }
    }

    /// <summary>
    /// 通用shader/mask shader切换
    /// </summary>
    /// <value><c>true</c> if is mask; otherwise, <c>false</c>.</value>
    public bool isMask
    {
        get
        {
            return _isMask;
        }

        set
        {
            if (_isMask != value)
            {
                _isMask = value;
                OnChangeMaskMaterial();
            }
        }
    }

    public Material maskMaterial
    {
        get
        {
            return m_maskMaterial;
        }
        set
        {
            if (m_maskMaterial != value)
            {
                m_maskMaterial = value;
                OnChangeMaskMaterial();
            }
        }
    }

    /// <summary>
    /// 动态设置纹理
    /// </summary>
    /// <param name="texture"></param>
    public void SetTexture(Texture texture)
    {
        this.texture = texture;
        // Goes through the full material switch so the new texture gets a material for its own
        // key.
        OnChangeMaskMaterial();
    }

    /// <summary>
    /// 切换material
    /// </summary>
    public void OnChangeMaskMaterial()
    {
        if (isMask && maskMaterial != null)
        {
            normalMaterial = maskMaterial;
        }
        else
        {
            normalMaterial = this.defaultMaterial;
        }
        ChangeMaterial();
    }

    void ChangeMaterial()
    {
        if (texture == null)
        {
            return;
        }
        if (isMask)
        {
            // Unlike UIImage, every texture in mask mode takes a shared mask material, with no
            // packing check.
            material = GetMaskTextureMaterial(Tuple.Create(Tuple.Create(texture, isEnabled), normalMaterial));
        }
        else
        {
            material = _enable ? normalMaterial : grayMaterial;
        }
    }

    protected override void Awake()
    {
        if (grayMaterial == null)
        {
            grayMaterial = new Material(CookShaders.Find("Unlit/Transparent Grey"));
        }
        // Starts from the default material; OnChangeMaskMaterial then swaps in the mask material
        // when isMask is set and one is assigned.
        normalMaterial = this.defaultMaterial;
        OnChangeMaskMaterial();
    }

    protected override void OnDestroy()
    {
        // Returns this instance's count for its current texture and grey state.
        RemoveMaskTextureMaterial(Tuple.Create(Tuple.Create(texture, isEnabled), normalMaterial));        
    }
}
