using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Tower awards keyed by string.
/// </summary>
public class TowerAwardData : TemplateDict<string, Reward>
{
}
