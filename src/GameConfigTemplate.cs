/*
 * Stores configuration as pairs of a string ID and a string Value, read from the attributes of
 * Property elements and held in GameConfigData under the string key that GetKey returns.
 */
using System;
using System.Xml.Serialization;
using SG;
using UnityEngine;

/// <summary>
/// 模板数据
/// </summary>
public class GameConfigData : TemplateDict<string, GameConfig>
{
    public override void Init()
    {
        base.Init();
    }
}

/// <summary>
/// 模板数据
/// </summary>
[System.Serializable]
[XmlTypeAttribute("Property")]
public class GameConfig : ITemplate<string>
{
    [UnityEngine.SerializeField]
    private string _ID;
    [UnityEngine.SerializeField]
    private string _Value;

    [XmlAttributeAttribute("ID")]
    public string ID
    {
        get { return _ID; }
        set { _ID = value; }
    }

    /// <summary>
    /// Values stay as text and Init does no conversion, so the caller must parse any number or flag
    /// it needs.
    /// </summary>
    [XmlAttributeAttribute("Value")]
    public string Value
    {
        get { return _Value; }
        set { _Value = value; }
    }

    public string GetKey()
    {
        return this.ID;
    }

    public void Init()
    {
    }
}
