/*
 * World boss reward table read by XmlSerializer from BossInfo elements. BossID and SceneID come
 * from attributes, and a BossAwards array holds BossAward entries, each with an ID, a description
 * and an award group ID as text. Records are keyed by SceneID, so lookups go by scene rather than
 * by boss.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using UnityEngine;

/// <summary>
/// 世界Boss奖励信息
/// </summary>
[Serializable]
[XmlType("BossInfo")]
public class WorldBossAward : ITemplate<int>
{
    [SerializeField]
    private string _BossID;
    [SerializeField]
    private int _SceneID;
    /// <summary>
    /// Filled from the child elements of BossAwards; stays null when that element is absent.
    /// </summary>
    [SerializeField]
    private List<BossAward> _bossAwardList;
    [SerializeField]
    private string _ID;
    /// <summary>
    /// Boss模板ID
    /// </summary>
    [XmlAttribute("BossID")]
    public string BossID
    {
        get
        {
            return _BossID;
        }
        set
        {
            _BossID = value;
        }
    }
    /// <summary>
    /// Boss所在场景ID
    /// </summary>
    [XmlAttribute("SceneID")]
    public int SceneID
    {
        get
        {
            return _SceneID;
        }
        set
        {
            _SceneID = value;
        }
    }
    /// <summary>
    /// 击杀奖励集合
    /// </summary>
    [XmlArray("BossAwards")]
    public List<BossAward> bossAwardList
    {
        get
        {
            return _bossAwardList;
        }
        set
        {
            _bossAwardList = value;
        }
    }

    /// <summary>
    /// Uses SceneID rather than BossID or _ID, so two boss entries in one scene would share a key.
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
/// 击杀奖励
/// </summary>
[Serializable]
[XmlRoot("BossAward")]
public class BossAward
{

    /// <summary>
    /// BossAward implements no template interface and is read only as an item of the BossAwards
    /// array.
    /// </summary>
    [SerializeField]
    private string _ID;
    [SerializeField]
    private string _AwardDes;
    [SerializeField]
    private string _Award;
    /// <summary>
    /// 奖励模板ID
    /// </summary>
    [XmlAttribute("ID")]
    public string ID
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
    /// <summary>
    /// 排名奖励描述
    /// </summary>
    [XmlAttribute("AwardDes")]
    public string AwardDes
    {
        get
        {
            return _AwardDes;
        }
        set
        {
            _AwardDes = value;
        }
    }
    /// <summary>
    /// 对应奖励组ID
    /// </summary>
    [XmlAttribute("Award")]
    public string Award
    {
        get
        {
            return _Award;
        }
        set
        {
            _Award = value;
        }
    }
}
