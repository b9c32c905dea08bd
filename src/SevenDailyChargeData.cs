/*
 * Int-keyed TemplateDict of SevenDailyChargeStruct rows that adds no members.
 */
using System.Xml.Serialization;
using UnityEngine;



public class SevenDailyChargeData : TemplateDict<int, SevenDailyChargeStruct>
{

}
