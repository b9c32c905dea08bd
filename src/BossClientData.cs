/*
 * Defines two XML-loaded record types for boss content and a keyed table for one of them. Each XML
 * attribute is bound to a property that reads and writes a private field marked for Unity
 * serialization. TplBossInvadeStage rows build their key from StageNpc plus ID divided by 10.
 * Their Init turns the StagePos text into NpcPos. TplBossTrain rows are keyed by ID alone and held
 * in BossInvadeTrainData. Init has to run after loading and before NpcPos is read, because nothing
 * else sets that field.
 */
using UnityEngine;
using System.Xml.Serialization;

[System.Serializable]
[XmlTypeAttribute("Property")]
public class TplBossInvadeStage : ITemplate<string>
{
    [XmlAttributeAttribute("ID")]
    public int ID
    {
        get { return _ID; }
        set { _ID = value; }
    }

    [XmlAttributeAttribute("StagePos")]
    public string StagePos
    {
        get { return _StagePos; }
        set { _StagePos = value; }
    }

    [XmlAttributeAttribute("ProtectRevivePos")]
    public string ProtectRevivePos
    {
        get { return _ProtectRevivePos; }
        set { _ProtectRevivePos = value; }
    }

    [XmlAttributeAttribute("DefendRevivePos")]
    public string DefendRevivePos
    {
        get { return _DefendRevivePos; }
        set { _DefendRevivePos = value; }
    }

    [XmlAttributeAttribute("Camp")]
    public int Camp
    {
        get { return _Camp; }
        set { _Camp = value; }
    }

    [XmlAttributeAttribute("StageNpc")]
    public string StageNpc
    {
        get { return _StageNpc; }
        set { _StageNpc = value; }
    }

    [SerializeField]
    private int _ID;

    [SerializeField]
    private string _StagePos;

    [SerializeField]
    private string _ProtectRevivePos;

    [SerializeField]
    private string _DefendRevivePos;

    [SerializeField]
    private int _Camp;

    [SerializeField]
    private string _StageNpc;

    /// <summary>
    /// Filled only by Init from StagePos, so it stays at (0,0,0) until Init runs.
    /// </summary>
    [SerializeField]
    public Vector3 NpcPos;

    public string GetKey()
    {
        // Integer division drops the last digit of ID: for the same StageNpc, IDs 120 through 129
        // all pass 12 here and so share one key.
        return TemplateUtilTools.StringBuilder(StageNpc, ID / 10);
    }

    public void Init()
    {
        // StagePos is expected as "x,z", for example "12.5,30", which gives (12.5, 0, 30). Height
        // is fixed at 0 and any parts after the second are ignored. Fewer than two parts throws
        // IndexOutOfRangeException, non-numeric text throws FormatException, and float.Parse reads
        // the text with the current culture.
        string[] posStr = StagePos.Split(',');
        NpcPos = new Vector3(float.Parse(posStr[0]), 0, float.Parse(posStr[1]));
    }
}

/// <summary>
/// Table of TplBossTrain rows keyed by their integer ID, with no behaviour beyond TemplateDict.
/// </summary>
public class BossInvadeTrainData : TemplateDict<int, TplBossTrain>
{
}

[System.Serializable]
[XmlTypeAttribute("Property")]
public class TplBossTrain : ITemplate<int>
{
    [XmlAttributeAttribute("ID")]
    public int ID
    {
        get { return _ID; }
        set { _ID = value; }
    }

    [XmlAttributeAttribute("CapitalType")]
    public int CapitalType
    {
        get { return _CapitalType; }
        set { _CapitalType = value; }
    }

    [XmlAttributeAttribute("CapitalCost")]
    public int CapitalCost
    {
        get { return _CapitalCost; }
        set { _CapitalCost = value; }
    }

    [XmlAttributeAttribute("GrowHP")]
    public int GrowHP
    {
        get { return _GrowHP; }
        set { _GrowHP = value; }
    }

    [XmlAttributeAttribute("Reward")]
    public string Reward
    {
        get { return _Reward; }
        set { _Reward = value; }
    }

    [SerializeField]
    private int _ID;

    [SerializeField]
    private int _CapitalType;

    [SerializeField]
    private int _CapitalCost;

    [SerializeField]
    private int _GrowHP;

    [SerializeField]
    private string _Reward;

    public int GetKey()
    {
        return ID;
    }

    public void Init()
    {
    }
}
