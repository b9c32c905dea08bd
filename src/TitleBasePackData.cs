/*
 * Template dictionary of PropPackNew records keyed by int.
 */
using System.Xml.Serialization;
using UnityEngine;

public class TitleBasePackData : TemplateDict<int, PropPackNew>
{

}
