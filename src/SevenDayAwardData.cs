/*
 * Int-keyed table of TplSevenDayAward rows, with GetMaxStars scanning the data array for the
 * highest Stars value.
 */
using System.Xml.Serialization;
using UnityEngine;



public class SevenDayAwardData : TemplateDict<int, TplSevenDayAward>
{
    // Seven-day task types, numbered as CRoleObject.FuncType: Forge (12) and Secret (1).
    public enum FuncType { CopyMap = 1, IntensifySuccess = 12 }
    /// <summary>
    /// Starts from 0, so an empty table gives 0; Stars 3, 7, 5 give 7.
    /// </summary>
    public int GetMaxStars()
    {
        int rmax = 0;
        for(int i = 0; i < data.Length;i++)
        {
            if(data[i].Stars > rmax)
            {
                rmax = data[i].Stars;
            }
        }
        return rmax;
    }
   

}
