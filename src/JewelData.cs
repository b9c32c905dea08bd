/*
 * String-keyed jewel item table; Init only defers to TemplateDict.
 */
using System.Xml.Serialization;


public class JewelData : TemplateDict<string, JewelItemInfo>
{
    public override void Init()
    {
        base.Init();
    }

}
