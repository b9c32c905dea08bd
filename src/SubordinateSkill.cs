/*
 * Defines a skill row whose Params string lists pairs of a function name and a skill slot index.
 * GetIndex resolves the slot index for one function name. Rows are keyed by SkillId rather than by
 * their ID attribute.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Xml.Serialization;


[Serializable, XmlType("Property")]
public class SubordinateSkill : ITemplate<string>
{
    /// <summary>
    /// SubordinateSkill.ID
    /// </summary>
    [SerializeField]
    string _ID;
    [XmlAttribute("ID")]
    public string ID
    {
        get { return _ID; }
        set { _ID = value; }
    }

    /// <summary>
    /// SubordinateSkill.SkillId
    /// </summary>
    [SerializeField]
    string _SkillId;
    [XmlAttribute("SkillId")]
    public string SkillId
    {
        get { return _SkillId; }
        set { _SkillId = value; }
    }

    /// <summary>
    /// SubordinateSkill.Params
    /// </summary>
    [SerializeField]
    string _Params;
    [XmlAttribute("Params")]
    public string Params
    {
        get { return _Params; }
        set { _Params = value; }
    }

    /// <summary>
    /// 获取开启功能的技能槽索引 技能槽索引 未开放时为-1
    /// </summary>
    /// <param name="functionName"></param>
    /// <returns></returns>
    public int GetIndex(string functionName)
    {
        // Params is expected in the form "name,index;name,index". For example, "A,2;B,5" with
        // functionName "B" splits into "A,2" and "B,5", the second splits into "B" and "5", and
        // the method returns 5.
        var paras = Params.Split(';');
        foreach(string para in paras)
        {
            var tempStr = para.Split(',');
            if(tempStr.Length > 0 && tempStr[0].Equals(functionName))
            {
                // int.Parse throws a FormatException if the text after the comma is not an
                // integer.
                return int.Parse(tempStr[1]);
            }
        }
        // Returns -1 when no entry names the function.
        return -1;
    }

    /// <summary>
    /// The dictionary key is SkillId, not ID.
    /// </summary>
    public string GetKey()
    {
        return SkillId;
    }

    public void Init() { }
}
