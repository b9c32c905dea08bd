/*
 * Describes playable role looks keyed by string Id: job, sex, icon name, high-detail model name,
 * and enter and leave times. RoleInfoData holds these rows. GetModelInfo finds the row for a job
 * and sex pair by scanning all rows, because the table key is the Id, not the job or sex.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
[XmlTypeAttribute("Property")]
[Serializable]
public class RoleInfoTpl : ITemplate<string>
{
    [SerializeField]
    private string _ID;
    /// <summary>
    ///ID
    /// </summary>
    [XmlAttribute("ID")]
    public string Id
    {
        get { return _ID; }
        set { _ID = value; }
    }

    /// <summary>
    /// EnterTime and LeaveTime are floats read directly from XML; no unit or range is checked here.
    /// </summary>
    [SerializeField]
    float enterTime;
    [XmlAttribute("EnterTime")]
    public float EnterTime
    {
        get { return enterTime; }
        set { enterTime = value; }
    }

    [SerializeField]
    float leaveTime;
    [XmlAttribute("LeaveTime")]
    public float LeaveTime
    {
        get { return leaveTime; }
        set { leaveTime = value; }
    }

    [SerializeField]
    private int _Job;
    /// <summary>
    ///职业 
    /// </summary>
    [XmlAttribute("Job")]
    public int Job
    {
        get { return _Job; }
        set { _Job = value; }
    }

    [SerializeField]
    private int _Sex;
    /// <summary>
    ///性别 
    /// </summary>
    [XmlAttribute("Sex")]
    public int Sex
    {
        get { return _Sex; }
        set { _Sex = value; }
    }

    [SerializeField]
    private string _Icon;
    /// <summary>
    ///头像名 
    /// </summary>
    [XmlAttribute("Icon")]
    public string Icon
    {
        get { return _Icon; }
        set { _Icon = value; }
    }

    [SerializeField]
    private string _HighModel;
    /// <summary>
    ///高精度模型名 
    /// </summary>
    [XmlAttribute("HighModel")]
    public string HighModel
    {
        get { return _HighModel; }
        set { _HighModel = value; }
    }
    public string GetKey()
    {
        return Id;
    }

    public void Init()
    {

    }
}


public class RoleInfoData : TemplateDict<string, RoleInfoTpl>
{
    // Functions
    public RoleInfoData()
        : base()
    {
    }

    public override void Init()
    {
        base.Init();
    }

    //获取角色模型
    public RoleInfoTpl GetModelInfo(int iJob, int iSex)
    {
        // Linear scan: the first row in GetAll order whose Job and Sex both match wins, null
        // entries are skipped, and no match returns null; if two rows share the same pair, the
        // later one is unreachable here.
        RoleInfoTpl[] _tpls = this.GetAll();
        for (int i = 0; i < _tpls.Length; ++i)
        {
            if (_tpls[i] != null && _tpls[i].Job == iJob && _tpls[i].Sex == iSex)
            {
                return _tpls[i];
            }
        }
        return null;
    }
}
