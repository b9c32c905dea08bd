/*
 * Holds per-bond level rows looked up by bond id and level.
 */
using System.Xml.Serialization;
using System.Security;
using System.Text;

using System.Xml.Schema;

/// <summary>
/// 仙侣羁绊特效等级数据集合
/// </summary>
public class PartnerBondLevelData : TemplateDict<string, PartnerBondLevelTpl>
{
    public override void Init()
    {
        base.Init();
    }
    /// <summary>
    /// 根据仙侣羁绊组id和仙侣羁绊特效等级获得对应数据
    /// </summary>
    /// <param name="BondID"></param>
    /// <param name="Level"></param>
    /// <returns></returns>
    public PartnerBondLevelTpl GetBondLevelDataByBondIDAndLevel(string BondID, int Level)
    {
        // The key is built from the same three arguments as PartnerBondLevelTpl.GetKey, so the two
        // must stay in the same order for lookups to hit. A missing pair returns null.
        if(HasTemplate(TemplateUtilTools.StringBuilder(BondID , "_" ,Level)))
            return GetTemplate(TemplateUtilTools.StringBuilder(BondID, "_", Level));
        return null;
    }
}
