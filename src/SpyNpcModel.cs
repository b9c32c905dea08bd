/*
 * Maps each NPC ID to a list of damage ranges, and each range names a model path. GetSpyModelPath
 * finds the NPC's row, then returns the path of the first range that contains the given damage
 * value. The ranges are read from a SpyDamageValues element nested inside each Npc element.
 */
#region Usings

using UnityEngine;
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
#endregion Usings

#region SpyNpcModel

/// <summary>
/// Rows are elements named Npc rather than Property.
/// </summary>
[Serializable, XmlType("Npc")]
public class SpyNpcModel : ITemplate<string>
{
    /// <summary>
    /// SpyNpcModel.id
    /// </summary>
    [SerializeField]
    string _id;
    [XmlAttribute("ID")]
    public string ID
    {
        get { return _id; }
        set { _id = value; }
    }

    [SerializeField]
    List<SpyDamageValue> _SpyDamageValues;

    /// <summary>
    /// XmlArray wraps the list in a SpyDamageValues element, with one child element per range.
    /// </summary>
    [XmlArray(ElementName = "SpyDamageValues")]
    public List<SpyDamageValue> SpyDamageValues
    {
        get { return _SpyDamageValues; }
        set { _SpyDamageValues = value; }
    }

    public string GetKey()
    {
        return ID;
    }

    public void Init() { }
}
#endregion SpyNpcModel

#region SpyDamageValue

/// <summary>
/// One damage band: Min and Max are both inclusive bounds, and ModelPath is the model to use for
/// values inside the band.
/// </summary>
[Serializable, XmlRoot("SpyDamageValue")]
public class SpyDamageValue
{

    [SerializeField]
    int _Min;
    [XmlAttribute("Min")]
    public int Min
    {
        get { return _Min; }
        set { _Min = value; }
    }

    [SerializeField]
    int _Max;
    [XmlAttribute("Max")]
    public int Max
    {
        get { return _Max; }
        set { _Max = value; }
    }

    [SerializeField]
    string _ModelPath;

    [XmlAttribute("ModelPath")]
    public string ModelPath
    {
        get { return _ModelPath; }
        set { _ModelPath = value; }
    }

}

#endregion SpyDamageValue

public class SpyNpcModelData : TemplateDict<string, SpyNpcModel>
{
    #region ISerializable Members

    public override void Init()
    {
        base.Init();
    }

    #endregion

    /// <summary>
    /// Scans the NPC's ranges in list order and returns at the first range that contains the value,
    /// so when ranges overlap the earlier one wins. For example, with ranges 0-10 and 11-20, a
    /// value of 10 returns the first path, 15 returns the second, and 25 returns an empty string.
    /// </summary>
    public string GetSpyModelPath(string npcId, int spyDamageValue)
    {
        // HasTemplate is checked first so that an unknown NPC ID skips the lookup altogether.
        if(HasTemplate(npcId))
        {
            List<SpyDamageValue> spyDamageValueList = GetTemplate(npcId).SpyDamageValues;
            for (int i = 0; i < spyDamageValueList.Count;++i)
            {
                if(spyDamageValue >= spyDamageValueList[i].Min && spyDamageValue <= spyDamageValueList[i].Max)
                {
                    return spyDamageValueList[i].ModelPath;
                }
            }
        }
        // An empty string, not null, signals an unknown NPC or a value that falls outside every
        // range.
        return string.Empty;
    }
}
