/*
 * Looks up per-slot values of a strengthening level.
 */
using System;

public class IndexStrenLevelData : TemplateDict<string, IndexStrenLevel>
{
    public override void Init()
    {
        base.Init();
    }

    /// <summary>
    /// 获取指定强化等级下对应部位的信息
    /// </summary>
    /// <param name="strengthLv"></param>
    /// <param name="index"></param>
    /// <returns></returns>
    public string GetRefineIDInfo(string strengthLv,int index)
    {
        // index is one-based: 1 gives Weapon and 8 gives Shoes, while 0 or above 8 throws
        // IndexOutOfRangeException. An unknown level returns an empty string.
        if (HasTemplate(strengthLv))
        {
            return GetTemplate(strengthLv).Pos[index-1];
        }
        return String.Empty;
    }
}
