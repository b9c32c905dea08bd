/*
 * Table of NpcTalkTpl rows keyed by NpcID; its Init only defers to the base.
 */
using System.Xml.Serialization;
using System.Security;

using System.Xml.Schema;
using UnityEngine;

/// <summary>
/// npc谈话模板数据
/// </summary>
public class NpcTalkData : TemplateDict<string, NpcTalkTpl>
{
	public override void Init()
	{
		base.Init();
	}
}
