/*
 * Looks up TplVipRight records by string ID and reads the per-level values that TplVipRight.Init
 * split out, either as a rounded count or as a raw float. It can also check a right's unlock
 * level.
 */
using System.Xml.Serialization;
using UnityEngine ;

public class VipRightData : TemplateDict<string , TplVipRight>
{
    public VipRightData(){}

    /// <summary>
    /// 获取vip的当天最大次数
    /// </summary>
    public int GetVipMaxTimes(string id ,int vipLevel)
    {
        // Adds 0.5 and then truncates: 2.6 gives 3, 2.4 gives 2.
        return (int)(GetFloatVipMaxTimes(id, vipLevel) +0.5f);
    }
    /// <summary>
    /// 获取vip的当天最大次数 用于得到百分比之类的浮点型
    /// </summary>
    public float GetFloatVipMaxTimes(string id, int vipLevel)
    {
        TplVipRight tpl = GetTemplate(id);
        if (null != tpl)
        {
            int tempIndex = 0;
            if (vipLevel > tpl.valueArray.Length)
            {
                tempIndex = tpl.valueArray.Length - 1;
            }
            else
            {
                tempIndex = vipLevel;
            }
            // A vipLevel outside 0 to Length-1 returns 0; with three values, level 2 parses entry
            // 2 and level 3 returns 0.
            if (vipLevel < 0 || vipLevel >= tpl.valueArray.Length)
            {
                return 0;
            }
            else
            {
                return float.Parse(tpl.valueArray[tempIndex]);
            }
        }

        return 0;
    }
    /// <summary>
    /// 如果该vip等级已经开启对应的功能则返回true
    /// </summary>
    public bool bVipLevelOpen(string id, int vipLevel)
    {
        TplVipRight tpl = GetTemplate(id);
        if (null != tpl)
        {
            return vipLevel >= tpl.Level;
        }

        // An unknown id counts as not open.
        return false;
    }
}
