/*
 * Describes per-scene camera and presentation settings read from XML attributes under a string ID.
 * Most vector settings are kept as raw strings, and TemplateUtilTools.ParseVector3 parses them
 * each time the Vector3 property is read. GSP is the exception: it is parsed once when its
 * attribute is set and then stored as a vector. A few read-only wrappers apply defaults over the
 * raw integer values. Init does nothing, so the values are usable straight after loading.
 */
using System;
using System.Xml.Serialization;

[Serializable]
[XmlType("Property")]
public class SceneConfig : ITemplate<string>
{
    [XmlAttribute("ID")]
    public string strID
    {
        get { return _strID;}
        set { this._strID = value; }
    }
    
    [XmlAttribute("Rotate")]
    public float fRotate
    {
        get { return _fRotate;}
        set { this._fRotate = value; }
    }
    
    [XmlAttribute("OffsetPos")]
    public string OffsetPosSet
    {
        get { return _OffsetPos;}
        set { this._OffsetPos = value; }
    }
    
    [XmlIgnoreAttribute]
    public UnityEngine.Vector3 OffsetPos
    {
        get
        {
            // Nothing is cached: each read parses _OffsetPos again, so code that reads it often
            // should keep the result in a local.
            return TemplateUtilTools.ParseVector3(_OffsetPos);
        }
    }
    
    [XmlAttribute("OffsetRot")]
    public string OffsetRotSet
    {
        get { return _OffsetRot;}
        set { this._OffsetRot = value; }
    }
    
    /// <summary>
    /// 摄像机角度
    /// </summary>
    [XmlIgnoreAttribute]
    public UnityEngine.Vector3 OffsetRot
    {
        get
        {
            // Uses the same on-read parsing as OffsetPos, here over the OffsetRot attribute text.
            return TemplateUtilTools.ParseVector3(_OffsetRot);
        }
    }
    
    [XmlAttribute("FarClipPlane")]
    public int farClipPlane
    {
        get { return _farClipPlane;}
        set { this._farClipPlane = value; }
    }
    
    /// <summary>
    /// 场景摄像机视野范围(默认250)
    /// </summary>
    public float FarClipPlane
    {
        get
        {
            // Zero becomes 250, and zero is also what a missing FarClipPlane attribute leaves. Any
            // other value, such as 400 or a negative one, is returned unchanged, widened to float.
            if (farClipPlane == 0)
                return 250;
            return farClipPlane;
        }
    }
    
    [XmlAttribute("CameraView")]
    public int cameraView
    {
        get { return _cameraView;}
        set { this._cameraView = value; }
    }
    
    /// <summary>
    /// This is a read-only pass-through of cameraView. Because it has no setter, XmlSerializer does
    /// not map it.
    /// </summary>
    public int CameraView
    {
        get
        {
            return cameraView;
        }
    }
    
    /// <summary>
    /// 场景背景音乐
    /// </summary>
    [XmlAttribute("BgMusic")]
    public string strBgMusic
    {
        get { return _strBgMusic;}
        set { this._strBgMusic = value; }
    }
    
    [XmlAttribute("ViewField")]
    public int iViewField
    {
        get { return _iViewField;}
        set { this._iViewField = value; }
    }
    
    /// <summary>
    /// 场景特效
    /// </summary>
    [XmlAttribute("BornEffect")]
    public string strBornEffect
    {
        get { return _strBornEffect;}
        set { this._strBornEffect = value; }
    }
    
    [XmlAttribute("GSP")]
    public string GSPSet
    {
        // Reading this yields Vector3.ToString() output, a rounded display format, not the
        // original attribute text.
        get {return GSP.ToString();}
        // The value is parsed as soon as the attribute is assigned, so GSP is ready before Init
        // runs.
        set { GSP = TemplateUtilTools.ParseVector3(value); }
    }
    
    /// <summary>
    /// 迷雾参数
    /// </summary>
    public UnityEngine.Vector3 GSP;
    
    [XmlAttribute("GWC")]
    public int iGWC
    {
        get { return _iGWC;}
        set { this._iGWC = value; }
    }
    
    [XmlAttribute("GHC")]
    public int iGHC
    {
        get { return _iGHC;}
        set { this._iGHC = value; }
    }
    
    [XmlAttribute("SceneType")]
    public string strSceneType
    {
        get { return _strSceneType;}
        set { this._strSceneType = value; }
    }
    
    /// <summary>
    /// This is separate from fRotate: rotate reads the sceneRotate attribute, while fRotate reads
    /// Rotate.
    /// </summary>
    [XmlAttribute("sceneRotate")]
    public float rotate
    {
        get { return _rotate;}
        set { this._rotate = value; }
    }
    
    [XmlAttribute("offsetForward")]
    public float offsetForward
    {
        get { return _offsetForward;}
        set { this._offsetForward = value; }
    }
    
    [XmlAttribute("minMoveSpeed")]
    public float minMoveSpeed
    {
        get { return _minMoveSpeed;}
        set { this._minMoveSpeed = value; }
    }
    
    [XmlAttribute("maxMoveSpeed")]
    public float maxMoveSpeed
    {
        get { return _maxMoveSpeed;}
        set { this._maxMoveSpeed = value; }
    }
    
    [XmlAttribute("smoothTime")]
    public float smoothTime
    {
        get { return _smoothTime;}
        set { this._smoothTime = value; }
    }
    
	
	public string GetKey()
	{
		return strID;
	}
	
	public void Init()
	{
	}
    
	[UnityEngine.SerializeField] private string _strID;
	[UnityEngine.SerializeField] private float _fRotate;
	[UnityEngine.SerializeField] private string _OffsetPos;
	[UnityEngine.SerializeField] private string _OffsetRot;
	/// <summary>
	/// Stays 0 when the attribute is absent, and FarClipPlane reads that 0 as 250.
	/// </summary>
	[UnityEngine.SerializeField] private int _farClipPlane;
	[UnityEngine.SerializeField] private int _cameraView;
	[UnityEngine.SerializeField] private string _strBgMusic;
	[UnityEngine.SerializeField] private int _iViewField;
	[UnityEngine.SerializeField] private string _strBornEffect;
	[UnityEngine.SerializeField] private int _iGWC;
	[UnityEngine.SerializeField] private int _iGHC;
	[UnityEngine.SerializeField] private string _strSceneType;
	[UnityEngine.SerializeField] private float _rotate;
	[UnityEngine.SerializeField] private float _offsetForward;
	[UnityEngine.SerializeField] private float _minMoveSpeed;
	[UnityEngine.SerializeField] private float _maxMoveSpeed;
	[UnityEngine.SerializeField] private float _smoothTime;
}

public class SceneConfigData : TemplateDict<string, SceneConfig>
{
    public override void Init()
    {
        base.Init();
    }
}
