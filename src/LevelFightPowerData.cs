/*
 * Maps a level to a Power value. LevelFightPower reads its level from the ID attribute and returns
 * it as the table key, and Init does nothing.
 */
using System;

using System.Xml.Serialization;
using System.Xml;
using UnityEngine;

public class LevelFightPowerData : TemplateDict<int, LevelFightPower>
{
}

[Serializable]
[System.Xml.Serialization.XmlType("Property")]
public class LevelFightPower : ITemplate<int>
{

    [SerializeField]
    private int _Level;
    [SerializeField]
    private int _Power;

    [XmlAttribute("ID")]
    public int Level
    {
        get { return _Level; }
        set { _Level = value; }
    }

    [XmlAttribute("Power")]
    public int Power
    {
        get { return _Power; }
        set { _Power = value; }
    }

    #region 接口
    public int GetKey()
    {
        return Level;
    }

    public void Init()
    {
    }
    #endregion
}
