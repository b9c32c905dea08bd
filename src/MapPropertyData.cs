/*
 * Stores a scale value and X and Y offsets for each map, keyed by the map ID string. All three
 * numbers are floats read straight from XML attributes. Init does no processing, so callers get
 * them exactly as loaded.
 */
using System;

using System.Xml.Serialization;
using System.Xml;
using UnityEngine;

public class MapPropertyData : TemplateDict<string, MapProperty>
{
    public override void Init()
    {
        base.Init();
    }
}

/// <summary>
/// 地图配置模块
/// </summary>
[Serializable]
[System.Xml.Serialization.XmlType("Property")]
public class MapProperty : ITemplate<string>
{
    [SerializeField]
    private string _mapId;
    [SerializeField]
    private float _scaleToReal;
    [SerializeField]
    private float _offsetX;
    [SerializeField]
    private float _offsetY;

    /// <summary>
    /// Bound to the ID attribute; GetKey returns this value as the table key.
    /// </summary>
    [XmlAttribute("ID")]
    public string mapId
    {
        get { return _mapId; }
        set { _mapId = value; }
    }

    [XmlAttribute("scaleToReal")]
    public float scaleToReal
    {
        get { return _scaleToReal; }
        set { _scaleToReal = value; }
    }

    [XmlAttribute("offsetX")]
    public float offsetX
    {
        get { return _offsetX; }
        set { _offsetX = value; }
    }

    [XmlAttribute("offsetY")]
    public float offsetY
    {
        get { return _offsetY; }
        set { _offsetY = value; }
    }

    #region 接口
    public string GetKey()
    {
        return mapId;
    }

    public void Init()
    {
    }
    #endregion
}
