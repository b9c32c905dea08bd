/*
 * Holds reward rows keyed by int ID, each covering a rank span from LowerRank to UpperRank for one
 * RankType. Init turns the comma-separated Capital and Item strings into the parallel itemIDs and
 * itemCnt lists and then empties those strings. RankRewardData filters the loaded rows by
 * RankType.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using UnityEngine;

 [XmlTypeAttribute("Property")]
[Serializable]
public class RankRewardTpl : ITemplate<int>
{

    [SerializeField]
    int id;
    [XmlAttribute("ID")]
    public int ID
    {
        get { return id; }
        set { id = value; }
    }

    [SerializeField]
    int lowerrank;
    [XmlAttribute("LowerRank")]
    public int LowerRank
    {
        get { return lowerrank; }
        set { lowerrank = value; }
    }

    [SerializeField]
    int upperrank;
    [XmlAttribute("UpperRank")]
    public int UpperRank
    {
        get { return upperrank; }
        set { upperrank = value; }
    }


    string capitalreward;
    [XmlAttribute("Capital")]
    public string CapitalReward
    {
        get { return capitalreward; }
        set { capitalreward = value; }
    }
    string itemreward;
    [XmlAttribute("Item")]
    public string ItemReward
    {
        get { return itemreward; }
        set { itemreward = value; }
    }

    /// <summary>
    /// 0表示世界等级，1表示帮派等级
    /// </summary>
    [SerializeField]
    short rankType;
    [XmlAttribute("RankType")]
    public short RankType
    {
        get { return rankType; }
        set { rankType = value; }
    }

    /// <summary>
    /// itemIDs[i] and itemCnt[i] describe the same reward; Init appends to both together, so their
    /// lengths stay equal.
    /// </summary>
    [SerializeField]
    public List<string> itemIDs = new List<string>();
    [SerializeField]
    public List<int> itemCnt = new List<int>();
    public int GetKey()
    {
        return ID;
    }

    /// <summary>
    /// Example: Capital "1:100,2:50" and Item "3001:2" are combined with a comma into
    /// "1:100,2:50,3001:2", giving itemIDs 1, 2, 3001 and itemCnt 100, 50, 2. Every entry needs an
    /// id:count form with an integer count, or int.Parse or the [1] index throws.
    /// </summary>
    public void Init()
    {
        string temp = string.Empty;
        if (!string.IsNullOrEmpty(ItemReward))
        {
            temp = TemplateUtilTools.StringBuilder(CapitalReward,  ",", ItemReward);
        }
        else
            temp = CapitalReward;
        string[] itemArray = temp.Split(',');
        for (int i = 0; i < itemArray.Length; i++)
        {
            string itemId = itemArray[i].Split(':')[0];
            int itemCount = int.Parse(itemArray[i].Split(':')[1]);
            itemIDs.Add(itemId);
            itemCnt.Add(itemCount);
        }

        // Clearing the sources means a second Init would parse an empty string with no ':' and
        // throw, so Init must run only once per row.
        CapitalReward = string.Empty;
        ItemReward = string.Empty;
        temp = string.Empty;

    }


}

public class RankRewardData : TemplateDict<int, RankRewardTpl>
{
   // Functions
   public RankRewardData() : base()
   {
   }

   public override void Init()
   {
      base.Init();
   }

   /// <summary>
   /// Scans the loaded array in order and returns a new list of the rows whose short RankType
   /// equals type; no match gives an empty list, not null.
   /// </summary>
   public List<RankRewardTpl> GetRankArrayByType(int type)
   {
       List<RankRewardTpl> rankArray = new List<RankRewardTpl>();
       for (int i = 0; i < this.data.Length; ++i)
       {
           if(this.data[i].RankType == type)
           {
               rankArray.Add(this.data[i]);
           }

       }
       return rankArray;
       
   }

}
