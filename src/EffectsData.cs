/*
 * Skill effect definitions keyed by the ID attribute, which lands in strName. Each EffectInfo row
 * gives a play type, looping, an asset path, a delay, a parent flag, position and rotation
 * offsets, movement parameters, a scale and a dummy point name. EffectsData patches each finished
 * row so that a zero scale becomes 1, and the row's own Init rewrites backslashes in the path to
 * forward slashes.
 */
using System;
using System.Xml.Serialization;

/// <summary>
/// 技能特效
/// </summary>
public class EffectsData : TemplateDict<string, EffectInfo>
{
    public EffectsData() { }

    /// <summary>
    /// A Scale attribute that is left out reads as 0, the float default. Only exactly 0 is
    /// replaced: 0 becomes 1, while 0.5 or a negative value is kept as it is.
    /// </summary>
    protected override void OnRowFinished(EffectInfo template)
    {
        // The base handling runs before the scale default is applied.
        base.OnRowFinished(template);

        if (template.fScale == 0f)
        {
            template.fScale = 1f;
        }
    }
}

[System.Serializable]
[XmlTypeAttribute("Property")]
public class EffectInfo : ITemplate<string>
{
    /// <summary>
    /// Not read from XML and never assigned in this class; the key comes from strName instead.
    /// </summary>
    [XmlIgnoreAttribute]
    public string Name { get; set; }

    [UnityEngine.SerializeField]
    private string _strName;
    /// <summary>
    /// The ID attribute fills strName, which is the dictionary key.
    /// </summary>
    [XmlAttributeAttribute("ID")]
    public string strName
    {
        get { return _strName; }
        set { _strName = value; }
    }

    [UnityEngine.SerializeField]
    private int _PlayType = 0;
    [XmlAttributeAttribute("PlayType")]
    public int PlayType
    {
        get { return _PlayType; }
        set { _PlayType = value; }
    }

    [UnityEngine.SerializeField]
    private bool _Loop;
    [XmlAttributeAttribute("Loop")]
    public bool Loop
    {
        get { return _Loop; }
        set { _Loop = value; }
    }

    [UnityEngine.SerializeField]
    private string _strEffectPath;
    [XmlAttributeAttribute("EffectPath")]
    public string strEffectPath
    {
        get { return _strEffectPath; }
        set { _strEffectPath = value; }
    }

    [UnityEngine.SerializeField]
    private float _fDelayFrame;
    [XmlAttributeAttribute("FDelayFrame")]
    public float fDelayFrame
    {
        get { return _fDelayFrame; }
        set { _fDelayFrame = value; }
    }

    [UnityEngine.SerializeField]
    private int _parentT = 0;
    /// <summary>
    /// Filled from the InParent attribute, not from parentT.
    /// </summary>
    [XmlAttributeAttribute("InParent")]
    public int parentT
    {
        get { return _parentT; }
        set { _parentT = value; }
    }

    // 特效位置 高度偏移
    [UnityEngine.SerializeField]
    private float _OffsetY;
    [XmlAttributeAttribute("OffsetY")]
    public float OffsetY
    {
        get { return _OffsetY; }
        set { _OffsetY = value; }
    }

    // 特效位置 水平偏移
    [UnityEngine.SerializeField]
    private float _OffsetX;
    [XmlAttributeAttribute("OffsetX")]
    public float OffsetX
    {
        get { return _OffsetX; }
        set { _OffsetX = value; }
    }

    // 特效位置 纵深偏移
    [UnityEngine.SerializeField]
    private float _OffsetZ;
    [XmlAttributeAttribute("OffsetZ")]
    public float OffsetZ
    {
        get { return _OffsetZ; }
        set { _OffsetZ = value; }
    }

    /// <summary>
    /// Unlike the float offsets, this is an int, so a fractional OffsetRX value in the data cannot
    /// be read.
    /// </summary>
    [UnityEngine.SerializeField]
    private int _OffsetRX;
    [XmlAttributeAttribute("OffsetRX")]
    public int OffsetRX
    {
        get { return _OffsetRX; }
        set { _OffsetRX = value; }
    }

    #region MoveEffect

    [UnityEngine.SerializeField]
    private int _iWeight;
    [XmlAttributeAttribute("Weight")]
    public int iWeight
    {
        get { return _iWeight; }
        set { _iWeight = value; }
    }

    [UnityEngine.SerializeField]
    private float _fAngleY;
    [XmlAttributeAttribute("AngleY")]
    public float fAngleY
    {
        get { return _fAngleY; }
        set { _fAngleY = value; }
    }

    [UnityEngine.SerializeField]
    private int _iDynamicRot;
    [XmlAttributeAttribute("DynamicRot")]
    public int iDynamicRot
    {
        get { return _iDynamicRot; }
        set { _iDynamicRot = value; }
    }

    [UnityEngine.SerializeField]
    private int _iSpeed;
    [XmlAttributeAttribute("Speed")]
    public int iSpeed
    {
        get { return _iSpeed; }
        set { _iSpeed = value; }
    }

    [UnityEngine.SerializeField]
    private bool _bLookAtCamera;
    [XmlAttributeAttribute("LookAtCamera")]
    public bool bLookAtCamera
    {
        get { return _bLookAtCamera; }
        set { _bLookAtCamera = value; }
    }

    [UnityEngine.SerializeField]
    private bool _bFollow;
    [XmlAttributeAttribute("Follow")]
    public bool bFollow
    {
        get { return _bFollow; }
        set { _bFollow = value; }
    }

    [UnityEngine.SerializeField]
    private float _fScale;
    /// <summary>
    /// After loading, EffectsData rewrites a zero here to 1.
    /// </summary>
    [XmlAttributeAttribute("Scale")]
    public float fScale
    {
        get { return _fScale; }
        set { _fScale = value; }
    }

    #endregion

    #region 挂点

    [UnityEngine.SerializeField]
    private string _DummyPointName;
    [XmlAttributeAttribute("DummyPointName")]
    public string DummyPointName
    {
        get { return _DummyPointName; }
        set { _DummyPointName = value; }
    }
    #endregion

    #region ITemplateImpl

    public string GetKey()
    {
        return strName;
    }
    /// <summary>
    /// Requires EffectPath to be present, since Replace is called on it. A path like Fx\Hit becomes
    /// Fx/Hit.
    /// </summary>
    public void Init()
    {
        strEffectPath = strEffectPath.Replace( "\\","/");
    }

    #endregion
}
