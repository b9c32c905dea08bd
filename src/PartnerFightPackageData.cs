using System.Xml.Serialization;
using System.Security;

using System.Xml.Schema;

/// <summary>
/// 仙侣战斗参数集合（包含当前计算、出战、助战额外计算系数）
/// </summary>
public class PartnerFightPackageData : TemplateDict<int, PartnerFightPackageTpl> {}
