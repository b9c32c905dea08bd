using System.Xml.Serialization;
using System.Security;

using System.Xml.Schema;

/// <summary>
/// 仙侣渐进包集合
/// </summary>
public class PartnerAddPackageData : TemplateDict<int, PropPackNew> {}
