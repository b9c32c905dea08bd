/*
 * Template dictionary of TitleStruct records keyed by their int ID.
 */
using System.Xml.Serialization;
using UnityEngine;

public class TitleData : TemplateDict<int, TitleStruct>
{

}
