using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// VIP rule table keyed by level ID.
/// </summary>
public class VipRuleData : TemplateDict<int, VIPRule>
{
    public VipRuleData(){}
}
