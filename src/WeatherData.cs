/*
 * Template dictionary of WeatherTpl records keyed by their int ID.
 */
using System.Xml.Serialization;
using UnityEngine;
/// <summary>
/// 天气模板
/// </summary>
public class WeatherData : TemplateDict<int, WeatherTpl>
{
	public WeatherData() { }
	public override void Init()
	{
		base.Init();
	}
}
