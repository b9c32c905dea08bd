/*
 * Describes map region buttons. For each scene it records the nation, the sprites for the normal
 * and nearby states, a display name, a 2D position and a PVP value, and RegionBoundData collects
 * these rows. Although ID is a string from the Id attribute, the table's int key is SceneID, so
 * lookups go by scene; no member is derived.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[XmlTypeAttribute("Property")]
[Serializable]
public class RegionBound : ITemplate<int> {
    /// <summary>
    /// The XML attribute is spelled Id here, unlike the ID attribute that most other tables in this
    /// program use.
    /// </summary>
    [SerializeField]
    private string _id;
    /// <summary>
    /// ID
    /// </summary>
    [XmlAttribute("Id")]
    public string ID {
        get { return _id; }
        set { _id = value; }
    }

    [SerializeField]
    private int _SceneID;
    /// <summary>
    /// 场景ID
    /// </summary>
    [XmlAttribute("SceneID")]
    public int SceneID {
        get { return _SceneID; }
        set { _SceneID = value; }
    }

    [SerializeField]
    private int _Nation;
    /// <summary>
    /// 国家ID
    /// </summary>
    [XmlAttribute("Nation")]
    public int Nation {
        get { return _Nation; }
        set { _Nation = value; }
    }

    [SerializeField]
    private string _spriteNormal;
    /// <summary>
    /// 普通状态下按钮纹理
    /// </summary>
    [XmlAttribute("SpriteNormal")]
    public string spriteNormal {
        get { return _spriteNormal; }
        set { _spriteNormal = value; }
    }

    [SerializeField]
    private string _SpritePress;
    /// <summary>
    /// 靠近此区域时按钮纹理
    /// </summary>
    [XmlAttribute("SpritePress")]
    public string SpritePress {
        get { return _SpritePress; }
        set { _SpritePress = value; }
    }

    [SerializeField]
    private string _Name;
    /// <summary>
    /// 该地区区域名字
    /// </summary>
    [XmlAttribute("Name")]
    public string Name {
        get { return _Name; }
        set { _Name = value; }
    }

    [SerializeField]
    private float _posX;
    /// <summary>
    /// X坐标
    /// </summary>
    [XmlAttribute("PosX")]
    public float posX {
        get { return _posX; }
        set { _posX = value; }
    }

    [SerializeField]
    private float _posY;
    /// <summary>
    /// Y坐标
    /// </summary>
    [XmlAttribute("PosY")]
    public float posY {
        get { return _posY; }
        set { _posY = value; }
    }

    [SerializeField]
    private float _PVP;
    [XmlAttribute("PVP")]
    public float PVP {
        get { return _PVP; }
        set { _PVP = value; }
    }
    /// <summary>
    /// Keys by SceneID because ITemplate&lt;int&gt; needs an int and ID is a string; two rows with
    /// the same SceneID share one key.
    /// </summary>
    public int GetKey()
    {
        return SceneID;
    }

    public void Init()
    {

    }
}



/// <summary>
/// Has no Init override, so the base table initialisation applies unchanged.
/// </summary>
public class RegionBoundData : TemplateDict<int, RegionBound>
{
    public RegionBoundData(): base()
    {
    }
}
