/*
 * Int-keyed table of PropPackNew records, adding nothing to TemplateDict.
 */
using System.Xml.Serialization;

public class JewelBasePackData : TemplateDict<int, PropPackNew>
{
}
