/*
 * Table of RefineConsumeTpl cost rows keyed by int; Init only defers to the base table.
 */
using System.Xml.Serialization;
using UnityEngine;

public class RefineAddConsumeNormalData : TemplateDict<int, RefineConsumeTpl>
{
    // Functions
    public RefineAddConsumeNormalData()
        : base()
    {
    }

    public override void Init()
    {
        base.Init();
    }
}
