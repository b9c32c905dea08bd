/*
 * Weather record read by XmlSerializer and keyed by Id. Position, rotation and scale arrive as
 * comma-separated text attributes. Init converts each into its Vector3 field and then clears the
 * text, so after Init only the vectors hold the values.
 */
using System;
using System.Xml.Serialization;
using UnityEngine ;
/// <summary>
/// 天气基类
/// </summary>
[Serializable]
[XmlType("Property")]
public class WeatherTpl : ITemplate<int>
{
    #region 成员变量
    [SerializeField]
    private int _ID;
    [SerializeField]
    private string _Name;
    [SerializeField]
    private string _Path;
    /// <summary>
    /// The three text fields lack SerializeField, so Unity keeps only the parsed vectors.
    /// </summary>
    private string _position;
    private string _rotation;
    private string _scale;
    [SerializeField]
    public Vector3 Position;
    [SerializeField]
    public Vector3 Rotation;
    [SerializeField]
    public Vector3 Scale;
    #endregion
    #region 属性
    [XmlAttribute("ID")]
    public int Id
    {
        get
        {
            return _ID;
        }
        set
        {
            _ID = value;
        }
    }
    [XmlAttribute("Name")]
    public string Name
    {
        get
        {
            return _Name;
        }
        set
        {
            _Name = value;
        }
    }
    [XmlAttribute("Path")]
    public string Path
    {
        get
        {
            return _Path;
        }
        set
        {
            _Path = value;
        }
    }
    [XmlAttribute("Position")]
    public string position
    {
        get
        {
            return _position;
        }
        set
        {
            _position = value;
        }
    }
    [XmlAttribute("Rotation")]
    public string rotation
    {
        get
        {
            return _rotation;
        }
        set
        {
            _rotation = value;
        }
    }
    [XmlAttribute("Scale")]
    public string scale
    {
        get
        {
            return _scale;
        }
        set
        {
            _scale = value;
        }
    }
    #endregion

    public int GetKey() { return Id; }
    public void Init()
    {
        // Each string needs exactly three numbers, e.g. "0,90,0" for rotation. A missing or
        // malformed string gives Vector3.zero, so a missing scale becomes zero, not one.
        Position = TemplateUtilTools.ParseVector3(position);
        Rotation = TemplateUtilTools.ParseVector3(rotation);
        Scale = TemplateUtilTools.ParseVector3(scale);
        // Clearing the text means a second Init resets all three vectors to zero.
        position = string.Empty;
        rotation = string.Empty;
        scale = string.Empty;
    }
}
