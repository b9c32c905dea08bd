/*
 * Collects ItemCompose records under string keys; Init only calls the base initialisation.
 */
using System.Xml.Serialization;
using UnityEngine;

public class ItemComposeData : TemplateDict<string, ItemCompose>
{
    public override void Init()
    {
        base.Init();
    }
}
