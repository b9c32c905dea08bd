/*
 * Template dictionary of TxtTemplate records keyed by string.
 */
using System.Xml.Serialization;
using UnityEngine;

public class UiStringData : TemplateDict<string, TxtTemplate>
{

}
