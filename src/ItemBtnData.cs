/*
 * Collects ItemBtn records under int keys; Init only calls the base initialisation.
 */
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// 道具按钮配置
/// </summary>
public class ItemBtnData : TemplateDict<int, ItemBtn>
{
    public override void Init()
    {
        base.Init();
    }
}
