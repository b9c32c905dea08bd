/*
 * Loads cutscene records from XML, keyed by ID and linked into chains through NextCGID.
 * CGData.GetCGList walks one chain into a list, starting from a given ID. The walk follows
 * NextCGID until it reaches an ID with no record. TplCG.Init parses the Position and Rotation
 * strings into the position and rotation vectors and then blanks the strings. After Init,
 * therefore, only the vectors hold usable values.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public class CGData : TemplateDict<int, TplCG>
{
    /// <summary>
    /// Recursive: appends the record for cgID to the caller's list and returns that same list. For
    /// 5 → 6 → 9, where 9 has no record, the list gains 5 then 6. Chains have to end at a missing
    /// ID, because a loop such as 5 → 6 → 5 never reaches the stop case.
    /// </summary>
    public List<TplCG> GetCGList(int cgID, List<TplCG> list)
    {
        TplCG cg = GetTemplate(cgID);
        if (cg != null)
        {
            list.Add(cg);
            return GetCGList(cg.NextCGID, list);
        }

        // The stop case is reached once GetTemplate returns null. The caller's list comes back
        // unchanged if even the first ID has no record.
        return list;
    }
}

[System.Serializable]
[XmlTypeAttribute("Property")]
public class TplCG : ITemplate<int>
{
    [XmlAttributeAttribute("ID")]
    public int ID
    {
        get { return _ID; }
        set { _ID = value; }
    }

    [XmlAttributeAttribute("Resource")]
    public string Resource
    {
        get { return _Resource; }
        set { _Resource = value; }
    }

    [XmlAttributeAttribute("ShowAll")]
    public int ShowAll
    {
        get { return _ShowAll; }
        set { _ShowAll = value; }
    }

    [XmlAttributeAttribute("Position")]
    public string Position
    {
        get { return _Position; }
        set { _Position = value; }
    }

    [XmlAttributeAttribute("Rotation")]
    public string Rotation
    {
        get { return _Rotation; }
        set { _Rotation = value; }
    }

    [XmlAttributeAttribute("NextCGID")]
    public int NextCGID
    {
        get { return _NextCGID; }
        set { _NextCGID = value; }
    }

    [XmlAttributeAttribute("IsLocal")]
    public int IsLocal
    {
        get { return _IsLocal; }
        set { _IsLocal = value; }
    }

    [XmlAttributeAttribute("IsDontTweenCam")]
    public int IsDontTweenCam
    {
        get { return _IsDontTweenCam; }
        set { _IsDontTweenCam = value; }
    }

    [XmlAttributeAttribute("ChangeModel")]
    public string ChangeModel
    {
        get { return _ChangeModel; }
        set { _ChangeModel = value; }
    }

    [XmlAttributeAttribute("ShowFadeInOut")]
    public int ShowFadeInOut
    {
        get { return _ShowFadeInOut; }
        set { _ShowFadeInOut = value; }
    }

    [XmlAttributeAttribute("IsWaitForLoad")]
    public int IsWaitForLoad
    {
        get { return _IsWaitForLoad; }
        set { _IsWaitForLoad = value; }
    }

    [XmlAttributeAttribute("IsSceneCG")]
    public int IsSceneCG
    {
        get { return _IsSceneCG; }
        set { _IsSceneCG = value; }
    }

    [XmlAttributeAttribute("IsSkipCG")]
    public int IsSkipCG
    {
        get { return _IsSkipCG; }
        set { _IsSkipCG = value; }
    }

    /// <summary>
    /// Set only by Init from the Position text; rotation below comes from Rotation the same way.
    /// </summary>
    [SerializeField]
    public Vector3 position;

    [SerializeField]
    public Vector3 rotation;

    [SerializeField]
    private int _ID;

    [SerializeField]
    private string _Resource;

    [SerializeField]
    private int _ShowAll;

    /// <summary>
    /// Unlike the other backing fields, these two lack SerializeField, so Unity does not serialize
    /// them. Combined with the blanking in Init, the raw text exists only between XML load and
    /// Init.
    /// </summary>
    private string _Position;

    private string _Rotation;

    [SerializeField]
    private int _NextCGID;

    [SerializeField]
    private int _IsLocal;

    [SerializeField]
    private int _IsDontTweenCam;

    [SerializeField]
    private string _ChangeModel;

    [SerializeField]
    private int _ShowFadeInOut;

    [SerializeField]
    private int _IsWaitForLoad;

    [SerializeField]
    private int _IsSceneCG;

    [SerializeField]
    private int _IsSkipCG;

    public int GetKey()
    {
        return ID;
    }

    /// <summary>
    /// Run once per record: after the first call Position and Rotation are empty, so a second call
    /// would reparse empty text into the vectors.
    /// </summary>
    public void Init()
    {
        position = TemplateUtilTools.ParseVector3(Position);
        rotation = TemplateUtilTools.ParseVector3(Rotation);
        Position = string.Empty;
        Rotation = string.Empty;
    }
}
