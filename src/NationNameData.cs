/*
 * Declares a string-keyed table of NationNameTemplate rows; its Init only runs the base loading.
 */
using System.Xml.Serialization;
using UnityEngine;


public class NationNameData : TemplateDict<string, NationNameTemplate>
{
	public NationNameData ()
	{}

    public override void Init()
    {
        base.Init();
    }
}
