/*
 * Collects ItemInfo records under string keys; Init only calls the base initialisation.
 */
using System.Xml.Serialization;
using UnityEngine;

public class ItemClientData : TemplateDict<string, ItemInfo>
{
	public override void Init ()
	{
		base.Init ();
	}
}
