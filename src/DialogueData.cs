/*
 * Dialogue scripts keyed by No. Each DialogueTpl carries a camera position and rotation, display
 * names and an ordered list of Talk lines read from a Talks element. Each Talk gives one line's
 * duration, text, alternate text, sound, options, and a model shown with its own camera placement.
 * All values stay as raw strings or numbers, and DialogueData only runs the base initialization.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[XmlTypeAttribute("Property")]
public class DialogueTpl : ITemplate<string>
{
    [SerializeField]
    private string _No;
    [XmlAttributeAttribute("No")]
    public string No
    {
        get { return _No; }
        set { _No = value; }
    }

    /// <summary>
    /// Position and rotation are kept as raw strings, and nothing in this class parses them into
    /// vectors.
    /// </summary>
    [SerializeField]
    private string _CameraPos;
    [XmlAttributeAttribute("CameraPos")]
    public string CameraPos
    {
        get { return _CameraPos; }
        set { _CameraPos = value; }
    }

    [SerializeField]
    private string _CameraRot;
    [XmlAttributeAttribute("CameraRot")]
    public string CameraRot
    {
        get { return _CameraRot; }
        set { _CameraRot = value; }
    }

    [SerializeField]
    private string _NickName;
    [XmlAttributeAttribute("NickName")]
    public string NickName
    {
        get { return _NickName; }
        set { _NickName = value; }
    }

    [SerializeField]
    private string _NPCName;
    [XmlAttributeAttribute("NPCName")]
    public string NPCName
    {
        get { return _NPCName; }
        set { _NPCName = value; }
    }

    [SerializeField]
    private List<Talk> _TalkDataList;

    /// <summary>
    /// Read from a Talks element whose children are Talk elements, the default item name for this
    /// type. If Talks is missing, the list stays null.
    /// </summary>
    [XmlArrayAttribute("Talks")]
    public List<Talk> TalkDataList
    {
        get { return _TalkDataList; }
        set { _TalkDataList = value; }
    }

    /// <summary>
    /// No is the dictionary key.
    /// </summary>
    public string GetKey() { return No; }
    public void Init() { }

}

/// <summary>
/// XmlRoot only matters when a Talk is serialized on its own as a document root.
/// </summary>
[Serializable]
[XmlRootAttribute("Talk")]
public class Talk
{
    [SerializeField]
    private string _Id;
    [XmlAttributeAttribute("Id")]
    public string Id
    {
        get { return _Id; }
        set { _Id = value; }
    } 

    [SerializeField]
    private string _Name;
    [XmlAttributeAttribute("Name")]
    public string Name
    {
        get { return _Name; }
        set { _Name = value; }
    }

    /// <summary>
    /// 持续时间
    /// </summary>
    [SerializeField]
    private float _Time;
    [XmlAttributeAttribute("Time")]
    public float Time
    {
        get { return _Time; }
        set { _Time = value; }
    }
    /// <summary>
    /// 对话内容
    /// </summary>
    [SerializeField]
    private string _Content;
    [XmlAttributeAttribute("Content")]
    public string Content
    {
        get { return _Content; }
        set { _Content = value; }
    }

    [SerializeField]
    private string _Content1;
    /// <summary>
    /// Content1 is read from the ContentCT attribute, not from Content1, so data files must use
    /// ContentCT.
    /// </summary>
    [XmlAttributeAttribute("ContentCT")]
    public string Content1
    {
        get { return _Content1; }
        set { _Content1 = value; }
    }

    /// <summary>
    /// 声音
    /// </summary>
    [SerializeField]
    private string _Sound;
    [XmlAttributeAttribute("Sound")]
    public string Sound
    {
        get { return _Sound; }
        set { _Sound = value; }
    }

    /// <summary>
    /// 对话选项
    /// </summary>
    [SerializeField]
    private string _Options;
    /// <summary>
    /// Options is a single unparsed string, and no splitting into choices happens here.
    /// </summary>
    [XmlAttributeAttribute("Options")]
    public string Options
    {
        get { return _Options; }
        set { _Options = value; }
    }

    [SerializeField]
    private string _ShowModel;
    [XmlAttributeAttribute("ShowModel")]
    public string ShowModel
    {
        get { return _ShowModel; }
        set { _ShowModel = value; }
    }

    /// <summary>
    /// 展示摄影机位置
    /// </summary>
    [SerializeField]
    private string _ShowCameraPos;
    [XmlAttributeAttribute("ShowCameraPos")]
    public string ShowCameraPos
    {
        get { return _ShowCameraPos; }
        set { _ShowCameraPos = value; }
    }

    /// <summary>
    /// 展示摄影机角度
    /// </summary>
    [SerializeField]
    private string _ShowCameraRot;
    [XmlAttributeAttribute("ShowCameraRot")]
    public string ShowCameraRot
    {
        get { return _ShowCameraRot; }
        set { _ShowCameraRot = value; }
    }
}

public class DialogueData : TemplateDict<string, DialogueTpl> 
{
    public DialogueData() { }
    public override void Init()
    {
        base.Init();
    }
}
