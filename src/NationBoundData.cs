/*
 * Declares an int-keyed table of NationBoundTemplate rows and relies wholly on TemplateDict for
 * loading and lookup.
 */
using System.Xml.Serialization;
using UnityEngine;


public class NationBoundData : TemplateDict<int, NationBoundTemplate>
{
    public NationBoundData()
    { }
}
