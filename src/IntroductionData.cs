/*
 * Orders introduction records from a random starting ID.
 */
using System.Xml.Serialization;
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class IntroductionData : TemplateDict<int, IntroductionTpl>
{
    /// <summary>
    /// randomSp is 1 to data.Length. IDs at or above it come first and the rest follow, each group
    /// in stored order, so IDs 1-5 with randomSp 3 give 3,4,5,1,2. Empty data yields an empty list.
    /// </summary>
    public List<IntroductionTpl> GetRandomList()
    {
        List<IntroductionTpl> list = new List<IntroductionTpl>();
        if (data.Length > 0)
        {
            List<IntroductionTpl> before = new List<IntroductionTpl>();
            int randomSp = UnityEngine.Random.Range(1, data.Length + 1);
            for (int i = 0; i < data.Length; i++)
            {
                if (data[i].ID >= randomSp)
                {
                    list.Add(data[i]);
                }
                else
                {
                    before.Add(data[i]);
                }
            }
            list = list.Concat(before).ToList();
        }
        return list;
    }
}
