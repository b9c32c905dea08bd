/*
 * Holds partner level rows looked up by partner id and level, with null for a missing pair. The
 * key is built from the same arguments as PartnerLevelTpl.GetKey.
 */
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Serialization;
using ProtoBuf;


public class PartnerLevelData : TemplateDict<string, PartnerLevelTpl>
{
    public override void Init()
    {
        base.Init();

    }
	
    public PartnerLevelTpl GetLevelInfoByIDAndLevel(string partnerID, int level)
    {
        if (HasTemplate(TemplateUtilTools.StringBuilder(partnerID, "_", level)))
            return GetTemplate(TemplateUtilTools.StringBuilder(partnerID, "_", level));

        return null;
    }
}
