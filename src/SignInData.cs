/*
 * Groups TplSignUp rows by the number after the first '/' in each ID. Init builds signDic after
 * base.Init, and GetCurMonthSignData then returns that month's list, or null for a month with no
 * rows.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;



public class SignInData : TemplateDict<string, TplSignUp>
{
    public Dictionary<int, List<TplSignUp>> signDic = new Dictionary<int, List<TplSignUp>>();
   
    public override void Init()
    {
        base.Init();
        TplSignUp[] signArray=GetAll();
        for(int i=0;i<signArray.Length;i++)
        {
            string ID=signArray[i].ID;
            // Takes the second '/'-separated part, so "a/3" goes to month 3. An ID with no '/' or
            // a non-number there throws.
            int n = int.Parse(ID.Split('/')[1]);
            if (signDic.ContainsKey(n))
            {
                signDic[n].Add(signArray[i]);
            }
            else
            {
                List<TplSignUp> list = new List<TplSignUp>();
                list.Add(signArray[i]);
                signDic[n] = list;
            }
        }
    }

    public List<TplSignUp> GetCurMonthSignData(int month)
    {
        List<TplSignUp> list;
        if (signDic.TryGetValue(month, out list))
        {
            return list;
        }
        return null;
    }
}
