/*
 * Another NpcClientTpl table keyed by ID; its Init only defers to the base.
 */
using System.Xml.Serialization;
using ProtoBuf;
using UnityEngine;

public class NpcTrapClientData : TemplateDict<string, NpcClientTpl>
{
    public override void Init()
    {
        base.Init();

    }

	
}
