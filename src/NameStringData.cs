/*
 * Declares a string-keyed table of TxtTemplate rows and relies wholly on TemplateDict for loading
 * and lookup.
 */
using System.Xml.Serialization;
using UnityEngine;


//常规姓氏
public class NameStringData : TemplateDict<string, TxtTemplate>
{
    public NameStringData()
    { }
}
