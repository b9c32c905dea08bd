/*
 * Integer-keyed table of PropPackNew rows with no behaviour of its own.
 */
using System.Xml.Serialization;
using ProtoBuf;

public class FashionBasePackData : TemplateDict<int, PropPackNew>
{
    public FashionBasePackData() { }

}
