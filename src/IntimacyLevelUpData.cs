/*
 * Holds intimacy level rows and checks for the maximum.
 */
using System.Xml.Serialization;
using UnityEngine;


/// <summary>
/// 友密度配置
/// </summary>
public class IntimacyLevelUpData : TemplateDict<int, IntimacyLevelUp>
{
    public override void Init()
    {
        base.Init();
    }

    /// <summary>
    /// Scans for the largest Lv, then needs both level and exp to reach that row: with top level 10
    /// at Exp 500, (10, 500) gives true and (9, 999) gives false.
    /// </summary>
    public bool IsMaxIntimacy(int level, int exp)
    {
        int maxLevel = 0;
        for (int i = 0; i < data.Length; i++)
        {
            if (data[i].Lv >= maxLevel)
            {
                maxLevel = data[i].Lv;
            }
        }

        if (maxLevel <= level && GetTemplate(maxLevel).Exp <= exp)
        {
            return true;
        }

        return false;
    }
}
