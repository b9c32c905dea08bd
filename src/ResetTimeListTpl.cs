/*
 * Maps each reset timer type, stored as an int ID, to a Clock string that lists reset times.
 * ResetTimeListData returns those times as separate strings for a requested ResetTimerTypes value.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[XmlTypeAttribute("Property")]
[Serializable]
public class ResetTimeListTpl : ITemplate<int>
{
    [SerializeField]
    private int _ID;
    /// <summary>
    ///ID
    /// </summary>
    [XmlAttribute("ID")]
    public int ID
    {
        get { return _ID; }
        set { _ID = value; }
    }

    [SerializeField]
    private string _Name;
    /// <summary>
    ///Name 
    /// </summary>
    [XmlAttribute("Name")]
    public string Name
    {
        get { return _Name; }
        set { _Name = value; }
    }

    [SerializeField]
    private string _Clock;
    /// <summary>
    ///时间点，多个时间用逗号隔开，格式为“通背_月_日_周几_时_分”
    /// </summary>
    [XmlAttribute("Clock")]
    public string Clock
    {
        get { return _Clock; }
        set { _Clock = value; }
    }

    public int GetKey()
    {
        return ID;
    }

    public void Init()
    {
        
    }

}


public class ResetTimeListData : TemplateDict<int, ResetTimeListTpl>
{
    // Functions
    public ResetTimeListData()
        : base()
    {
    }

    public override void Init()
    {
        base.Init();
    }

    /// <summary>
    /// 根据重置时间类型获取重置时间列表
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public string[] GetRefreshTime(ResetTimerTypes type)
    {
        // The enum is cast to int and used as the template key, so ResetTimerTypes values must
        // equal the row IDs.
        ResetTimeListTpl tpl = this.GetTemplate((int) type);
        if (tpl != null)
        {
            // Example: Clock "A,B" gives two strings, and an empty Clock gives one empty string; a
            // missing row returns null rather than an empty array.
            return tpl.Clock.Split(',');
        }
        return null;
    }
}
