/*
 * Holds the unlock requirement for one mount skill, read from XML and keyed by skillId. Init turns
 * the colon-separated UnlockItems text into itemId and needNum.
 */
using System.Xml.Serialization;
using System;
using UnityEngine;


[Serializable]
[XmlType("Property")]
public class MountSkillUnlock : ITemplate<string>
{
    [SerializeField]
    private string _id;

    [SerializeField]
    private string _skillId;

    [SerializeField]
    private string _unlockItems;

    [SerializeField]
    private int _unlockStep;
    //前台赋值
    public string itemId;
    public int needNum;
    [XmlAttribute("ID")]
    public string id
    {
        get { return _id; }
        set { _id = value; }
    }

    [XmlAttribute("SkillID")]
    public string skillId
    {
        get { return _skillId; }
        set { _skillId = value; }
    }


    [XmlAttribute("UnlockItems")]
    public string unlockItems
    {
        get { return _unlockItems; }
        set { _unlockItems = value; }
    }


    [XmlAttribute("UnlockStep")]
    public int unlockStep
    {
        get { return _unlockStep; }
        set { _unlockStep = value; }
    }

    /// <summary>
    /// The key is skillId, not id, so lookups must pass a skill ID.
    /// </summary>
    public string GetKey()
    {
        return skillId;
    }

    public void Init()
    {
        // An empty UnlockItems leaves itemId null and needNum 0. Otherwise "7001:2" gives itemId
        // "7001" and needNum 2.
        if (string.IsNullOrEmpty(unlockItems))
        {
            return;
        }
        //解析道具信息
        string[] temp = unlockItems.Split(':');
        itemId = temp[0];
        needNum = int.Parse(temp[1]);
    }
}
