using System.Xml.Serialization;
using UnityEngine;



/// <summary>
/// Int-keyed table of SnatchTresureTpl rows; Init only calls the base Init.
/// </summary>
public class SnatchTresureData : TemplateDict<int, SnatchTresureTpl>
{
    public override void Init()
    {
        base.Init();
    }
}
