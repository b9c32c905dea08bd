/*
 * Int-keyed TemplateDict of SevenDailyGiftStruct rows with no additions.
 */
using System.Xml.Serialization;
using UnityEngine;



public class SevenDailyGiftData : TemplateDict<int, SevenDailyGiftStruct>
{

}
