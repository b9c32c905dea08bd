/*
 * Describes one level of a mount skill read from XML, keyed by the skill ID joined with the level.
 * Init splits the colon-separated upgrade cost strings into the plain fields itemId, needNum and
 * needGoldCoin.
 */
using System.Xml.Serialization;
using System;
using UnityEngine;


[Serializable]
[XmlType("Property")]
public class MountSkillConfig : ITemplate<string>
{
    [SerializeField]
    private string _skillId;
    [SerializeField]
    private int _level;
    [SerializeField]
    private string _id;
    [SerializeField]
    private string _upgradeItem;
    [SerializeField]
    private string _upgradeCapitals;
    //前台使用的数据
    public string itemId;
    public int needNum;
    public int needGoldCoin;


    [XmlAttribute("SkillID")]
    public string skillId
    {
        get { return _skillId; }
        set { _skillId = value; }
    }


    [XmlAttribute("Level")]
    public int level
    {
        get { return _level; }
        set { _level = value; }
    }

    [XmlAttribute("ID")]
    public string id
    {
        get { return _id; }
        set { _id = value; }
    }

    [XmlAttribute("UpgradeItems")]
    public string upgradeItem
    {
        get { return _upgradeItem; }
        set { _upgradeItem = value; }
    }

    [XmlAttribute("UpgradeCapitals")]
    public string upgradeCapitals
    {
        get { return _upgradeCapitals; }
        set { _upgradeCapitals = value; }
    }

    public string GetKey()
    {
        // No separator is added between the two parts, so skillId "301" at level 2 gives the key
        // "3012".
        return skillId + level;
    }

    public void Init()
    {
        // A row with no upgrade item returns early, leaving itemId null and needNum and
        // needGoldCoin at 0; upgradeCapitals is then never read.
        if (string.IsNullOrEmpty(upgradeItem))
        {
            return;
        }
        //解析道具信息
        string[] itemParts = upgradeItem.Split(':');
        // For UpgradeItems "5001:3", itemId becomes "5001" and needNum 3. A value without a colon
        // throws here.
        itemId = itemParts[0];
        needNum = int.Parse(itemParts[1]);
        //解析货币信息
        string[] capitalParts = upgradeCapitals.Split(':');
        // Only the part after the first colon is kept, so "1:200" gives needGoldCoin 200 and drops
        // the leading part. A null upgradeCapitals throws when the item string is set.
        needGoldCoin = int.Parse(capitalParts[1]);
    }
}
