/*
 * Table of RefineConsumeTpl cost rows keyed by int; Init only defers to the base table.
 */
using System.Xml.Serialization;
using UnityEngine;

public class RefineAddConsumeSpecialData : TemplateDict<int, RefineConsumeTpl>
{
    // Functions
    public RefineAddConsumeSpecialData()
        : base()
    {
    }

    public override void Init()
    {
        base.Init();
    }
}
