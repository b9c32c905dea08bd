/*
 * Finds guild rank configs either by ID key or by scanning for the first range that holds a
 * number.
 */
using System;
using UnityEngine;

public class GVGGuildRankConfigData : TemplateDict<int, GVGGuildRankConfigTpl>
{
    public GVGGuildRankConfigTpl GetGuildRankConfigByRank(int rank)
    {
        GVGGuildRankConfigTpl t = null;

        // Checking HasTemplate first means an unknown rank returns null instead of being passed to
        // GetTemplate.
        if (HasTemplate(rank))
        {
            t = GetTemplate(rank);
        }
        
        return t;
    }

    public GVGGuildRankConfigTpl GetGuildRankConfigByNum(int num)
    {
        // Entries are scanned in array order, so when ranges overlap the earlier entry wins; the
        // method returns null when no entry's Contains accepts num.
        int count = data.Length;
        for (int i = 0; i < count; ++i)
        {
            if (null != data[i])
            {
                if (data[i].Contains(num))
                {
                    return data[i];
                }
            }
        }
        return null;
    }
}
