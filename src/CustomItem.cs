using UnityEngine;

/// <summary>
/// 项目复用脚本
/// </summary>
public class CustomItem : CustomItemBase
{
    void Start()
    {

    }

	/// <summary>
	/// 设置物品信息
	/// </summary>
	override public void SetInfo(object value)
	{
		
	}

    void Update()
    {

    }
}
