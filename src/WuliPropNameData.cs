/*
 * Holds physical property names as RefinePropName rows keyed by string.
 */
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// 物理属性
/// </summary>
public class WuliPropNameData : TemplateDict<string, RefinePropName>
{
    public override void Init()
    {
        base.Init();
    }
}
