/*
 * Camera move targets read from XML, each with a target position and camera position and rotation
 * offsets. All are kept as raw strings and held in a table keyed by ID. Nothing here parses these
 * strings, so every reader converts them itself.
 */
using UnityEngine;
using System.Xml.Serialization;

[System.Serializable]
[XmlTypeAttribute("Property")]
public class CameraGotoConfig : ITemplate<string>
{
    /// <summary>
    /// XML attribute "ID" binds to the lowercase property id, which is also the key.
    /// </summary>
    [XmlAttributeAttribute("ID")]
    public string id
    {
        get { return _id; }
        set { _id = value; }
    }
    /// <summary>
    /// Attribute and property share the spelling "GotoPostion", so data files must use it exactly.
    /// </summary>
    [XmlAttributeAttribute("GotoPostion")]
    public string GotoPostion
    {
        get { return _GotoPostion; }
        set { _GotoPostion = value; }
    }
    [XmlAttributeAttribute("CameraPosOffset")]
    public string CameraPosOffset
    {
        get { return _CameraPosOffset; }
        set { _CameraPosOffset = value; }
    }
    [XmlAttributeAttribute("CameraRotOffset")]
    public string CameraRotOffset
    {
        get { return _CameraRotOffset; }
        set { _CameraRotOffset = value; }
    }

    [SerializeField]
    private string _id;

    [SerializeField]
    private string _GotoPostion;

    [SerializeField]
    private string _CameraPosOffset;

    [SerializeField]
    private string _CameraRotOffset;
    public string GetKey()
    {
        return id;
    }
    /// <summary>
    /// Empty, so the offsets remain unparsed strings after loading.
    /// </summary>
    public void Init()
    {
    }
}

public class CameraGotoConfigData : TemplateDict<string, CameraGotoConfig>
{
    public override void Init()
    {
        base.Init();
    }
}
