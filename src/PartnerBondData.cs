/*
 * Holds bond groups keyed by bond id. Looking up a missing id returns null, and every group can be
 * listed at once.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Security;

using System.Xml.Schema;
using System.Linq;

/// <summary>
/// 仙侣羁绊组数据集合
/// </summary>
public class PartnerBondData : TemplateDict<string, PartnerBondTpl>
{
    public override void Init()
    {
        base.Init();
    }
    /// <summary>
    /// 根据仙侣羁绊组id获取该组所有仙侣羁绊信息
    /// </summary>
    /// <param name="BondID">仙侣羁绊组id</param>
    /// <returns></returns>
    public PartnerBondTpl GetBondInfoByBondID(string BondID)
    {
        if(HasTemplate(BondID))
            return GetTemplate(BondID);

        return null;
    }
    /// <summary>
    /// 获取所有仙侣羁绊组id
    /// </summary>
    /// <returns></returns>
    public List<PartnerBondTpl> GetBonds()
    {
        // ToList builds a new list on each call, so a caller may reorder or trim it without
        // touching data. The rows themselves are still shared.
        return data.ToList();
    }
}
