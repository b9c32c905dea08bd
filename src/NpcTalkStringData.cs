using System.Xml.Serialization;


#region NpcStringTalk.xml
/// <summary>
/// NpcStringTpl中的xml的属性
/// </summary>
public class NpcTalkStringData : TemplateDict<string, TxtTemplate> {}
#endregion NpcStringTalk.xml
