/*
 * Holds reward rows keyed by integer ID, each with a score threshold and a raw reward string. The
 * table can also report the highest threshold configured.
 */
using System.Xml.Serialization;
using System.Xml;
using UnityEngine;

[System.Serializable]
[XmlTypeAttribute("Property")]
public class OfferRewardTaskReward : ITemplate<int>
{
    [SerializeField]
    private int _ID;
    [XmlAttribute("ID")]
    public int ID
    {
        get { return _ID; }
        set { _ID = value; }
    }

    [SerializeField]
    private int _ScoreTerm;
    [XmlAttribute("ScoreTerm")]
    public int ScoreTerm
    {
        get { return _ScoreTerm; }
        set { _ScoreTerm = value; }
    }

    [SerializeField]
    private string _RewardData;
    /// <summary>
    /// Kept as the raw attribute text; Init does not parse it.
    /// </summary>
    [XmlAttribute("RewardData")]
    public string RewardData
    {
        get { return _RewardData; }
        set { _RewardData = value; }
    }

    public int GetKey()
    {
        return ID;
    }

    public void Init()
    {
        
    }
}
public class OfferRewardTaskRewardData : TemplateDict<int, OfferRewardTaskReward>
{
    public override void Init()
    {
        base.Init();
    }

	/// <summary>
	/// 获取最大的 积分配置数
	/// </summary>
	/// <returns></returns>
	public int GetMaxScore()
	{
		// The scan starts from 0, so an empty table, or one with only negative ScoreTerm values,
		// returns 0. For ScoreTerm values 100, 300 and 200 it returns 300.
		int nMaxScore = 0;
		for (int i = 0; i < data.Length; i++)
		{
			if (data[i].ScoreTerm > nMaxScore)
				nMaxScore = data[i].ScoreTerm;
		}
		return nMaxScore;
	}
}
