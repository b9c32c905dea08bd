/*
 * Table of RefineConsumeTpl cost rows keyed by int; Init only defers to the base table.
 */
using System.Xml.Serialization;
using UnityEngine;

public class RefineConsumeBetterData : TemplateDict<int, RefineConsumeTpl>
{
    // Functions
    public RefineConsumeBetterData()
        : base()
    {
    }

    public override void Init()
    {
        base.Init();
    }
}
