/*
 * QingGongConfigTpl is one XML record keyed by a string ID, with integer Job, IsSpec and IsAuto
 * fields and TimeList, StartPos and EndPos strings that Init leaves unparsed. QingGongConfigData
 * adds a lookup that returns the record for an ID, or null when no record has that ID.
 */
using System.Xml.Serialization;
using UnityEngine;

[System.Serializable]
[XmlType("Property")]
public class QingGongConfigTpl : ITemplate<string>
{
    [SerializeField]
    private string id;

    [SerializeField]
    private int job;

    [SerializeField]
    private int isSpec;

    [SerializeField]
    private int isAuto;

    /// <summary>
    /// TimeList, StartPos and EndPos are kept as text, and nothing in this class splits them into
    /// times or positions.
    /// </summary>
    [SerializeField]
    private string timeList;

    [SerializeField]
    private string startPos;

    [SerializeField]
    private string endPos;

    public string GetKey()
    {
        return (ID);
    }

    public void Init()
    {
    }

    [XmlAttribute("ID")]
    public string ID
    {
        get { return id; }
        set { id = value; }
    }

    [XmlAttribute("Job")]
    public int Job
    {
        get { return job; }
        set { job = value; }
    }

    [XmlAttribute("IsSpec")]
    public int IsSpec
    {
        get { return isSpec; }
        set { isSpec = value; }
    }

    [XmlAttribute("IsAuto")]
    public int IsAuto
    {
        get { return isAuto; }
        set { isAuto = value; }
    }

    [XmlAttribute("TimeList")]
    public string TimeList
    {
        get { return timeList; }
        set { timeList = value; }
    }

    [XmlAttribute("StartPos")]
    public string StartPos
    {
        get { return startPos; }
        set { startPos = value; }
    }

    [XmlAttribute("EndPos")]
    public string EndPos
    {
        get { return endPos; }
        set { endPos = value; }
    }

}

public class QingGongConfigData : TemplateDict<string, QingGongConfigTpl>
{
    /// <summary>
    /// Checks HasTemplate before calling GetTemplate, so an unknown id returns null here whatever
    /// GetTemplate itself does with a missing key.
    /// </summary>
    public QingGongConfigTpl GetDataByID(string id)
    {
        if(this.HasTemplate(id))
        {
            return this.GetTemplate(id);
        }
        return null;
    }
}
