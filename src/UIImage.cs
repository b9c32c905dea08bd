/*
 * Extends Image with a greyed-out state and an optional mask material for atlas sprites. In mask
 * mode with a packed sprite, each sprite and grey-flag pair gets a copied material from a static
 * reference-counted cache, tagged with _isGray and the sprite's UV rectangle. In plain mode the
 * image uses normalMaterial or a shared grey material. Setters and SetSprite go through
 * OnChangeMaskMaterial and ChangeMaterial, releasing the old cache reference before taking a new
 * one.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Eppy;

[ExecuteInEditMode()]
[AddComponentMenu("UI/UIImage")]
public class UIImage : Image
{
    /// <summary>
    /// Built once in Awake by the first instance and shared by every UIImage for the greyed,
    /// non-mask state.
    /// </summary>
    public static Material grayMaterial;

    [SerializeField]
    Material m_maskMaterial;
    protected Material normalMaterial;

    /// <summary>
    /// Sprite rectangle within its texture as x, y, width and height fractions, baked into each
    /// newly built cached material as _MainOffset.
    /// </summary>
    Vector4 mainUVOffset = Vector4.zero;

    [SerializeField]
    public bool _enable = true; // 是否灰度的设置属性

    [SerializeField]
    public bool _isMask = true;

    //mask shader相关处理
    class RefSpriteMaterial
    {
        public Material mat;
        public int refCount;
    }

    /// <summary>
    /// Shared by all instances. A material is built only on the first request for a pair, so later
    /// images with that pair reuse it with the base material and UV offset from that first request.
    /// </summary>
    static Dictionary<Tuple<Sprite, bool>, RefSpriteMaterial> maskSpriteMaterials = new Dictionary<Tuple<Sprite, bool>, RefSpriteMaterial>();

    /// <summary>
    /// 根据key得到material, key包括两个属性sprite/是否置灰(maskmaterial的_isGray默认是1，需要转为0表示需要置灰)
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    Material GetMaskSpriteMaterial(Tuple<Sprite, bool> key)
    {
        RefSpriteMaterial mat;
        if (!maskSpriteMaterials.TryGetValue(key, out mat))
        {
            mat = AddMaskSpriteMaterial(key);
        }

        // Counted on every call, hit or miss, so each call needs one matching
        // RemoveMaskSpriteMaterial.
        mat.refCount++;
        return mat.mat;
    }

    /// <summary>
    /// 根据key值，添加material属性
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    RefSpriteMaterial AddMaskSpriteMaterial(Tuple<Sprite, bool> key)
    {
        var mat = new RefSpriteMaterial();
        // Copies normalMaterial, which is the mask material in mask mode, so OnChangeMaskMaterial
        // must have set it first.
        mat.mat = new Material(this.normalMaterial);
        // The shader reads _isGray as 0 for grey and 1 for normal, so a true key (enabled) gives 1
        // exactly as the summary above describes.
        mat.mat.SetFloat("_isGray", key.Item2 ? 1 : 0);
        mat.mat.SetVector("_MainOffset", mainUVOffset);
        maskSpriteMaterials.Add(key, mat);
        return mat;
    }

    /// <summary>
    /// 引用计数
    /// </summary>
    /// <param name="key"></param>
    void RemoveMaskSpriteMaterial(Tuple<Sprite, bool> key)
    {
        RefSpriteMaterial mat;
        if (maskSpriteMaterials.TryGetValue(key, out mat))
        {
            mat.refCount--;
            // At zero, the next request for this pair builds a fresh material.
            if (mat.refCount <= 0)
            {
                maskSpriteMaterials.Remove(key);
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
                // Releases the reference held under the old flag before flipping it, so
                // ChangeMaterial can take one under the new key.
                RemoveMaskSpriteMaterial(Tuple.Create(sprite, isEnabled));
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
    /// 外部调用
    /// </summary>
    /// <param name="sprite"></param>
    public void SetSprite(Sprite sprite)
    {
        // Mirrors ChangeMaterial, which counts only packed sprites in mask mode, and must release
        // under the old sprite before it is replaced.
        if (isMask && this.sprite != null && this.sprite.packed)
        {
            RemoveMaskSpriteMaterial(Tuple.Create(this.sprite, isEnabled));
        }
        this.sprite = sprite;
        OnImageSpriteChanged();
        ChangeMaterial();
    }

    //当image.sprite改变时
    void OnImageSpriteChanged()
    {
        if (sprite == null || isMask == false || sprite.packingRotation == SpritePackingRotation.Any)
        {
            return;
        }
         
        if (maskMaterial != null)
        {
            var rect = sprite.textureRect;
            // mask的位置
            Vector2 texSize = new Vector2(sprite.texture.width, sprite.texture.height);
            Vector2 uvPos = rect.min;
            Vector2 uvSize = rect.size;
            // Example: a 128x64 rect at (256, 128) in a 1024x512 texture gives (0.25, 0.25, 0.125,
            // 0.125).
            mainUVOffset = new Vector4(uvPos.x / texSize.x, uvPos.y / texSize.y, uvSize.x / texSize.x, uvSize.y / texSize.y);
        }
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
        if (sprite == null)
        {
            return;
        }
        if (isMask)
        {
            if (sprite.packed)
            {
                // 图集的mask使用
                material = GetMaskSpriteMaterial(Tuple.Create(sprite, isEnabled));
            }
        }
        else
        {
            material = _enable ? normalMaterial : grayMaterial;
        }
    }

    protected override void Awake()
    {
        // Runs first so mainUVOffset is ready before OnChangeMaskMaterial builds any cached
        // material.
        OnImageSpriteChanged();
        if (grayMaterial == null)
        {
            grayMaterial = new Material(CookShaders.Find("Unlit/Transparent Grey"));
        }
        normalMaterial = this.defaultMaterial;
        OnChangeMaskMaterial();
    }

    protected override void OnDestroy()
    {
        RemoveMaskSpriteMaterial(Tuple.Create(sprite, isEnabled));        
    }
}
