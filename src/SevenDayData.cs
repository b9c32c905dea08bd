/*
 * Answers TplSevenDay lookups by linear scans of the data array, so every result keeps the array's
 * order.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;



public class SevenDayData : TemplateDict<string, TplSevenDay>
{

    public List<TplSevenDay> GetDayList(int day, bool isRank = false)
    {
        List<TplSevenDay> list = new List<TplSevenDay>();
        for (int i=0;i<data.Length;i++)
        {
            if (data[i].IndexDay == day && data[i].IsServerDay == isRank)
            {
                list.Add(data[i]);
            }
        }
        return list;
    }

    //获得下一个档次 
    public TplSevenDay GetNextRankInfo(int day,int value)
    {
        for (int i = 0; i < data.Length; i++)
        {
            if (data[i].IndexDay == day && data[i].IsServerDay==true && data[i].Condition > value)
            {
                return data[i];
            }
        }
        return null;
    }


    /// <summary>
    /// 存储的所用天数的Index
    /// </summary>
    /// <returns></returns>
    public List<int> GetTotalDayList()
    {
        List<int> list = new List<int>();
        for (int i = 0; i < data.Length; i++)
        {
           // Keeps first-seen order: IndexDay 2, 1, 2 gives [2, 1], unsorted.
           if(!list.Contains(data[i].IndexDay))
           {   
                list.Add(data[i].IndexDay);
           }
        }
        return list;
    }




}
