/*
 * Template dictionary holding TplTeamType records, keyed by the int from GetKey.
 */
using System.Xml.Serialization;
using UnityEngine;

public class TeamTypeData : TemplateDict<int, TplTeamType>
{

}
