/*
 * Attribute value kinds for binary XML: double or string.
 */
namespace TinyBinaryXml
{
    public enum TB_XML_ATTRIBUTE_TYPE
    {
        DOUBLE,
        STRING
    }
}
