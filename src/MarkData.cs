/*
 * String-keyed table of Mark records; Init only defers to TemplateDict.
 */
using System.Xml.Serialization;


public class MarkData : TemplateDict<string, Mark>
{
    public override void Init()
    {
        base.Init();
    }
}
