/*
 * Supplies ranking-list rewards by day. Each seven_rank_list_reward row comes from an XML List
 * element and holds RankAward children, each giving a rank range and an award string.
 * seven_rank_list_rewardData picks a row by array position day minus 2. It then either converts
 * one range's award into display items, or builds a table of every range's items keyed by a label
 * such as "1" or "4-10".
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public class seven_rank_list_rewardData : TemplateDict<int, seven_rank_list_reward>
{
    public override void Init()
    {
        base.Init();
    }

    /// <summary>
    /// The row index is day - 2, so day 2 reads data[0] and day 3 reads data[1]. When day - 2 is
    /// not below data.Length, the method returns null.
    /// </summary>
    public List<PackDataViewBaseItem> GetAward(int day, int index)
    {
        int id = day - 2;
        if (id < data.Length)
        {
           return data[id].GetAward(index);
        }
        return null;
    }

    /// <summary>
    /// Unlike the overload above, this returns an empty dictionary instead of null when the day has
    /// no row.
    /// </summary>
    public Dictionary<string, Dictionary<ItemInfo, int>> GetAward(int day)
    {
        Dictionary<string, Dictionary<ItemInfo, int>> _awardList = new Dictionary<string, Dictionary<ItemInfo, int>>();
        int id = day - 2;
        if (id < data.Length)
        {
            List<RankAward> _award = data[id].mRankAwardList;
            foreach (RankAward iter in _award)
            {
                string range = string.Empty;
                // A single-rank range is labelled by its number alone: Start 1 and End 1 give "1",
                // while Start 4 and End 10 give "4-10".
                if (iter.Start == iter.End)
                {
                    range = iter.Start.ToString();
                }
                else
                {
                    range = UtilTools.StringBuilder(iter.Start, "-", iter.End);
                }
                Dictionary<ItemInfo, int> awardList = new Dictionary<ItemInfo, int>();
                // Ranges whose award string GetItemInfoByStr rejects are left out, and Add throws
                // if two ranges produce the same label.
                if (UtilsProp.GetItemInfoByStr(iter.Award, ref awardList))
                {
                    _awardList.Add(range, awardList);
                }
            }
            
        }

        return _awardList;
    }

}
[Serializable]
[XmlType(TypeName = "List")]
public class seven_rank_list_reward : ITemplate<int>
{
    [SerializeField] private int _id;
    [SerializeField] private string _Name;
    [SerializeField] private string _AwardTime;
    [SerializeField] private string _Mail;
    /// <summary>
    /// Filled from the repeated Property child elements, as set by the XmlElement attribute on
    /// mRankAwardList.
    /// </summary>
    [SerializeField] private List<RankAward> _rankAwardList;

    [XmlAttribute("AwardListID")]
    public int ID
    {
        get { return _id; }
        set { _id = value; }
    }

    [XmlAttribute("Name")]
    public string Name
    {
        get { return _Name; }
        set { _Name = value; }
    }

    [XmlAttribute("AwardTime")]
    public string AwardTime
    {
        get { return _AwardTime; }
        set { _AwardTime = value; }
    }

    [XmlAttribute("Mail")]
    public string Mail
    {
        get { return _Mail; }
        set { _Mail = value; }
    }

    [XmlElement("Property")]
    public List<RankAward> mRankAwardList
    {
        get { return _rankAwardList; }
        set { _rankAwardList = value;}
    }

    /// <summary>
    /// index is a position in the award list, not a RankAward ID, and the chosen award string goes
    /// to AwardManager.ConvertToList.
    /// </summary>
    public List<PackDataViewBaseItem> GetAward(int index)
    {
        return AwardManager.ConvertToList(_rankAwardList[index].Award, true, 1.0f, null, true);
    }

    public int GetKey()
    {
        return ID;
    }

    public void Init()
    {
    }
}

/// <summary>
/// One rank band with its award string, read from a Property child of the List element.
/// </summary>
[Serializable]
[XmlType(TypeName = "Property")]
public class RankAward
{
    [SerializeField] private int _id;
    [SerializeField] private int _Start;
    [SerializeField] private int _End;
    [SerializeField] private string _Award;

    [XmlAttribute("ID")]
    public int ID
    {
        get { return _id; }
        set { _id = value; }
    }

    [XmlAttribute("Start")]
    public int Start
    {
        get { return _Start; }
        set { _Start = value; }
    }

    [XmlAttribute("End")]
    public int End
    {
        get { return _End; }
        set { _End = value; }
    }
    
    [XmlAttribute("Award")]
    public string Award
    {
        get { return _Award; }
        set { _Award = value; }
    }

    
}
