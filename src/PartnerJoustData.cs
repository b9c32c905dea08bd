/*
 * Table of PartnerJoustTpl rows keyed by partner ID; its Init only defers to the base.
 */
using System.Xml.Serialization;
using ProtoBuf;


public class PartnerJoustData : TemplateDict<string, PartnerJoustTpl>
{
    public override void Init()
    {
        base.Init();
    }
}
