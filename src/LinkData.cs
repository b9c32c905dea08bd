/*
 * String-keyed table of LinkTpl rows; Init only defers to TemplateDict.
 */
using System.Xml.Serialization;


public class LinkData : TemplateDict<string, LinkTpl>
{
    public override void Init()
    {
        base.Init();
    }

}
