/*
 * Maps a VIP level to a TimeInterval value for skill points. The VIP level is the key, and
 * PartnerSkillPointData fetches the row for a level.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[XmlTypeAttribute("Property")]
[Serializable]
public class PartnerSkillPointTpl : ITemplate<int>
{
    [XmlAttributeAttribute("VIPLevel")]
    public int vipLevel
    {
        get
        {
            return viplevel;
        }
        set
        {
            viplevel = value;
        }
    }

    [XmlAttributeAttribute("TimeInterval")]
    public int timeInterval
    {
        get
        {
            return timeinterval;
        }
        set
        {
            timeinterval = value;
        }
    }

    public int GetKey()
    {
        return vipLevel;
    }

    public void Init()
    {
    }
    [SerializeField] private int viplevel;
    [SerializeField] private int timeinterval;
}


public class PartnerSkillPointData : TemplateDict<int, PartnerSkillPointTpl>
{
    /// <summary>
    /// 通过VIP等级查找技能点回复信息
    /// </summary>
    public PartnerSkillPointTpl GetSkillPointInfoByVipLevel(int vipLevel)
    {
        return GetTemplate(vipLevel);
    }
}
