/*
 * Robot account rows read from XML and held in a table keyed by string ID with no extra methods.
 * Each row gives a user name, password, level, sex, job and camp.
 */
using System.Xml.Serialization;
using UnityEngine;

public class CreateRobotData : TemplateDict<string, CreateRobot>
{
}

[System.Serializable]
[XmlTypeAttribute("Property")]
public class CreateRobot : ITemplate<string>
{
    [XmlAttributeAttribute("ID")]
    public string ID
    {
        get { return _ID; }
        set { _ID = value; }
    }

    /// <summary>
    /// The XML attributes are capitalised (UserName, Password, Lv, Sex, Job, Camp) while the
    /// properties are lowercase, so data files must use the attribute spellings.
    /// </summary>
    [XmlAttributeAttribute("UserName")]
    public string userName
    {
        get { return _userName; }
        set { _userName = value; }
    }
    [XmlAttributeAttribute("Password")]
    public string password
    {
        get { return _password; }
        set { _password = value; }
    }
    [XmlAttributeAttribute("Lv")]
    public int lv
    {
        get { return _lv; }
        set { _lv = value; }
    }
    [XmlAttributeAttribute("Sex")]
    public int sex
    {
        get { return _sex; }
        set { _sex = value; }
    }
    [XmlAttributeAttribute("Job")]
    public int job
    {
        get { return _job; }
        set { _job = value; }
    }
    [XmlAttributeAttribute("Camp")]
    public int camp
    {
        get { return _camp; }
        set { _camp = value; }
    }

    [SerializeField]
    private string _ID;

    [SerializeField]
    private string _userName;

    [SerializeField]
    private string _password;

    [SerializeField]
    private int _lv;

    [SerializeField]
    private int _sex;

    [SerializeField]
    private int _job;

    [SerializeField]
    private int _camp;
    /// <summary>
    /// Keyed by ID, not by userName, so two rows may share a user name as long as their IDs differ.
    /// </summary>
    public string GetKey()
    {
        return ID;
    }

    public void Init()
    {
    }
}
