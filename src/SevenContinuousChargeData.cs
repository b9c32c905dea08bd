/*
 * Declares a table of SevenContinuousChargeStruct rows with int keys.
 */
using System.Xml.Serialization;

public class SevenContinuousChargeData : TemplateDict<int, SevenContinuousChargeStruct>
{
}
