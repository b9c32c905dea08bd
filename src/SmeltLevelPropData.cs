/*
 * Int-keyed TemplateDict whose values are PropPackNew rows; no members are added.
 */
using System.Xml.Serialization;
using UnityEngine;



public class SmeltLevelPropData : TemplateDict<int, PropPackNew>
{
}
