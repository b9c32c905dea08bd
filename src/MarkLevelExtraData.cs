/*
 * Int-keyed table of PropPackNew records with no behavior of its own.
 */
using System.Xml.Serialization;
public class MarkLevelExtraData : TemplateDict<int, PropPackNew>
{
}
