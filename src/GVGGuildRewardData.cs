/*
 * Picks guild reward rows from the loaded array, either by rank range or as the first row present.
 */
using System;
using UnityEngine;

public class GVGGuildRewardData : TemplateDict<int, GVGRewardTpl>
{
    public GVGRewardTpl GetGuildRankAward(int rank)
    {
        // The first non-null entry whose range holds rank wins, so with overlapping ranges the
        // array order decides the result; returns null if none match.
        int count = data.Length;
        for (int i = 0; i < count; ++i)
        {
            if (null != data[i])
            {
                if (data[i].Contains(rank))
                {
                    return data[i];
                }
            }
        }
        return null;
    }

    public string GetGuildAwardRankName()
    {
        // Returns the RankName of the first non-null entry, whatever its range, or an empty string
        // when the array is empty or all entries are null.
        int count = data.Length;
        for (int i = 0; i < count; ++i)
        {
            if (null != data[i])
            {
                return data[i].RankName;
            }
        }
        return string.Empty;
    }
}
