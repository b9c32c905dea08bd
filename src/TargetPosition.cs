/*
 * Defines target positions read from XML as three coordinate strings plus sprite and scene values.
 * TargetPositionData holds them keyed by their string id. Init turns the coordinate strings into
 * the position vector and then blanks the strings, so after Init the vector is the only place the
 * coordinates live.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Xml.Serialization;

public class TargetPositionData : TemplateDict<string, TargetPosition>
{
    #region ISerializable Members

    public override void Init()
    {
        base.Init();
    }

    #endregion
}

[Serializable, XmlType("Property")]
public class TargetPosition : ITemplate<string>
{
    /// <summary>
    /// TargetPosition.'position'
    /// </summary>
    [SerializeField]
    public Vector3 position;

    /// <summary>
    /// TargetPosition.id
    /// </summary>
    [SerializeField]
    string _id;
    [XmlAttribute("ID")]
    public string id
    {
        get { return _id; }
        set { _id = value; }
    }

    /// <summary>
    /// Unlike the other backing fields, the coordinate strings have no SerializeField, so Unity
    /// does not serialize them; only the XML fills them.
    /// </summary>
    string _PosX;
    [XmlAttribute("PosX")]
    public string PosX
    {
        get { return _PosX; }
        set { _PosX = value; }
    }

    string _PosY;
    [XmlAttribute("PosY")]
    public string PosY
    {
        get { return _PosY; }
        set { _PosY = value; }
    }

    string _PosZ;
    [XmlAttribute("PosZ")]
    public string PosZ
    {
        get { return _PosZ; }
        set { _PosZ = value; }
    }

    /// <summary>
    /// TargetPosition.Sprite
    /// </summary>
    [SerializeField]
    float _Sprite;
    [XmlAttribute("Sprite")]
    public float Sprite
    {
        get { return _Sprite; }
        set { _Sprite = value; }
    }

    /// <summary>
    /// TargetPosition.SceneID
    /// </summary>
    [SerializeField]
    string _SceneID;
    [XmlAttribute("SceneID")]
    public string SceneID
    {
        get { return _SceneID; }
        set { _SceneID = value; }
    }

    public string GetKey()
    {
        return id;
    }

    /// <summary>
    /// Must run after the XML has been loaded, because it reads the coordinate strings set by
    /// deserialization.
    /// </summary>
    public void Init()
    {
        //解析坐标
        position.x = TemplateUtilTools.FloatParse(PosX, 0);
        // Each axis is parsed separately, with 0 passed as the second argument to FloatParse.
        position.y = TemplateUtilTools.FloatParse(PosY, 0);
        position.z = TemplateUtilTools.FloatParse(PosZ, 0);
        // Blanking the strings means a second call to Init would parse empty strings instead of
        // the loaded values, so Init should run once per row.
        PosX = string.Empty;
        PosY = string.Empty;
        PosZ = string.Empty;
    }
}
