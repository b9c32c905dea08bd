/*
 * Provides queries over team offer rows by level limit, camp and entry NPC. Every query is a
 * linear scan in row order, either over the inherited data array or over the array returned by
 * GetAll. The single-row queries return the first match or null, and the list queries return empty
 * lists when nothing matches.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
public class TeamOfferData : TemplateDict<int, TplTeamOffer>
{
    #region ISerializable Members

	/// <summary>
    /// 玩家等级悬赏
	/// </summary>
	/// <param name="level">Level.</param>
	/// <param name="nation"></param>
	public List<TplTeamOffer> GetLevelWantedList (int level, int nation)
	{
		// Collects every row whose LimitLevel and Camp both match exactly; the list is empty when
		// none do.
		List<TplTeamOffer> list = new List<TplTeamOffer>();
		for (int i = 0; i < data.Length; i++) 
		{
			if(data[i].LimitLevel == level && data[i].Camp == nation){
				list.Add(data[i]);
			}	
		}
		return list;
	}

	public TplTeamOffer GetDataByNpcID(string id)
	{
		// Returns the first row whose EntryNpc equals id, or null when no row matches.
		for (int i = 0; i < data.Length; i++) 
		{
			if(data[i].EntryNpc.Equals(id)){
				return data[i];
			}	
		}
		return null;
	}

	/// <summary>
    /// 获取影响玩家界面显示的悬赏榜
	/// </summary>
    public TplTeamOffer GetOfferDataByLevel(int level, int nation)
    {
        // Uses the same filter as GetLevelWantedList but stops at the first match.
        for (int i = 0; i < data.Length; i++)
        {
            if (data[i].LimitLevel == level && data[i].Camp == nation)
            {
                return data[i];
            }
        }
        return null;
    }

    /// <summary>
    /// 获取等级页签
    /// </summary>
    public List<int> GetLevelTabList(int nation)
    {
        List<int> tabList = new List<int>();
        // Starting at 0 means a first matching row whose LimitLevel is 0 adds no tab.
        int tempLevel = 0;
        for (int i = 0; i < data.Length; i++)
        {
            // A level is added whenever it differs from the last level added, so repeats only
            // collapse when they are adjacent. For example, the nation's levels 10, 10, 20, 10
            // give the tabs 10, 20, 10.
            if (data[i].LimitLevel != tempLevel && data[i].Camp == nation)
            {
                tempLevel = data[i].LimitLevel;
                tabList.Add(tempLevel);
            }
        }
        return tabList;
    }

    public TplTeamOffer GetTplOfferByNpcID(string id)
    {
        // Performs the same first-match search on EntryNpc, but over the array from GetAll instead
        // of data.
        TplTeamOffer[] tpls = GetAll();
        for (int i = 0; i < tpls.Length; i++)
        {
            TplTeamOffer tpl = tpls[i];
            if (tpl.EntryNpc.Equals(id))
            {
                return tpl;
            }
        }
        return null;
    }
    #endregion
}
