/*
 * Loads revenge-challenge settings keyed by int ID: costs, challenge count, CG names, reward
 * strings, answer time, distance and a needed item, all as read from XML. Init splits PathFindURL
 * into a scene name and a Vector3, stored in targetScene and targetPos, and then clears the
 * string. After loading, the path is reached only through those two fields. RevengeArenaConfigData
 * is the table of these rows.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
[XmlTypeAttribute("Property")]
[Serializable]
public class RevengeArenaConfig : ITemplate<int>
{
    [SerializeField]
    private int _ID;
    /// <summary>
    ///ID
    /// </summary>
    [XmlAttribute("ID")]
    public int ID
    {
        get { return _ID; }
        set { _ID = value; }
    }

    [SerializeField]
    private int _MoneyNum;
    /// <summary>
    ///复仇需要的金钱
    /// </summary>
    [XmlAttribute("MoneyNum")]
    public int MoneyNum
    {
        get { return _MoneyNum; }
        set { _MoneyNum = value; }
    }

    [SerializeField]
    private int _ChallengeNum;
    /// <summary>
    ///复仇挑战的次数
    /// </summary>
    [XmlAttribute("ChallengeNum")]
    public int ChallengeNum
    {
        get { return _ChallengeNum; }
        set { _ChallengeNum = value; }
    }

    /// <summary>
    /// This field has no SerializeField, so Unity does not serialize it; it only carries the XML
    /// value until Init parses it.
    /// </summary>
    private string _PathFindURL;
    /// <summary>
    ///寻路地址
    /// </summary>
    [XmlAttribute("PathFindURL")]
    public string PathFindURL
    {
        get { return _PathFindURL; }
        set { _PathFindURL = value; }
    }

    [SerializeField]
    private int _CGName;
    /// <summary>
    ///复仇仇人CG名称
    /// </summary>
    [XmlAttribute("CGName")]
    public int CGName
    {
        get { return _CGName; }
        set { _CGName = value; }
    }

    [SerializeField]
    private float _RevengeDistance;
    [XmlAttribute("RevengeDistance")]
    public float RevengeDistance
    {
        get { return _RevengeDistance; }
        set { _RevengeDistance = value; }
    }

    [SerializeField]
    private string _BeHeadCG;
    [XmlAttribute("BeHeadCG")]
    public string BeHeadCG
    {
        get { return _BeHeadCG; }
        set { _BeHeadCG = value; }
    }

    [SerializeField]
    private string _RevengeWinReward;
    [XmlAttribute("RevengeWinReward")]
    public string RevengeWinReward
    {
        get { return _RevengeWinReward; }
        set { _RevengeWinReward = value; }
    }

    [SerializeField]
    private string _RevengeLoseReward;
    [XmlAttribute("RevengeLoseReward")]
    public string RevengeLoseReward
    {
        get { return _RevengeLoseReward; }
        set { _RevengeLoseReward = value; }
    }

    [SerializeField]
    private int _ChallengeAnswerTime;
    [XmlAttribute("ChallengeAnswerTime")]
    public int ChallengeAnswerTime
    {
        get { return _ChallengeAnswerTime; }
        set { _ChallengeAnswerTime = value; }
    }

    [SerializeField]
    private string _CNeedItem;
    /// <summary>
    /// 复仇消耗的物品，物品将被绑定
    /// </summary>
    [XmlAttribute("NeedItem")]
    public string NeedItem
    {
        get { return _CNeedItem; }
        set { _CNeedItem = value; }
    }

    /// <summary>
    /// targetScene and targetPos hold the parsed PathFindURL and keep their existing values when
    /// the string does not have exactly four parts.
    /// </summary>
    [SerializeField]
    public string targetScene;
    [SerializeField]
    public Vector3 targetPos;

    public int GetKey()
    {
        return ID;
    }

    public void Init()
    {
        // Example: "Town,12.5,0,-8" splits into four parts, giving targetScene "Town" and
        // targetPos (12.5, 0, -8); any other part count leaves both fields untouched. A null
        // PathFindURL throws here.
        string[] posArray = PathFindURL.Split(',');
        if (posArray.Length == 4)
        {
            targetScene = posArray[0];
            targetPos.x = TemplateUtilTools.FloatParse(posArray[1], 0);
            targetPos.y = TemplateUtilTools.FloatParse(posArray[2], 0);
            targetPos.z = TemplateUtilTools.FloatParse(posArray[3], 0);
        }

        // Cleared even when parsing was skipped, so a second Init splits an empty string into one
        // part and changes nothing.
        PathFindURL = string.Empty;
    }
}

public class RevengeArenaConfigData : TemplateDict<int, RevengeArenaConfig>
{
    // Functions
    public RevengeArenaConfigData()
        : base()
    {
    }

    public override void Init()
    {
        base.Init();
    }
}
