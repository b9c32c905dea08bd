/*
 * Card definitions read from XML and stored in a table keyed by string ID. Each card has display
 * text, a sprite name, several integer flags and an awards string. Init on both the record and the
 * table adds nothing, so every field is used exactly as loaded.
 */
using System.Xml.Serialization;
using UnityEngine;

[System.Serializable]
[XmlTypeAttribute("Property")]
public class CardTpl : ITemplate<string>
{
    [XmlAttributeAttribute("ID")]
    public string ID
    {
        get { return _ID; }
        set { _ID = value; }
    }
    
    [XmlAttributeAttribute("Name")]
    public string Name
    {
        get { return _Name; }
        set { _Name = value; }
    }

    [XmlAttributeAttribute("CardDesc")]
    public string CardDesc
    {
        get { return _CardDesc; }
        set { _CardDesc = value; }
    }
    [XmlAttributeAttribute("GetDesc")]
    public string GetDesc
    {
        get { return _GetDesc; }
        set { _GetDesc = value; }
    }
    [XmlAttributeAttribute("CardSprite")]
    public string CardSprite
    {
        get { return _CardSprite; }
        set { _CardSprite = value; }
    }
    /// <summary>
    /// IsRecommend, HasLimitTime and CardType are plain integers, and nothing here limits which
    /// values they may take.
    /// </summary>
    [XmlAttributeAttribute("IsRecommend")]
    public int IsRecommend
    {
        get { return _IsRecommend; }
        set { _IsRecommend = value; }
    }
    [XmlAttributeAttribute("HasLimitTime")]
    public int HasLimitTime
    {
        get { return _HasLimitTime; }
        set { _HasLimitTime = value; }
    }
    [XmlAttributeAttribute("CardType")]
    public int CardType
    {
        get { return _CardType; }
        set { _CardType = value; }
    }
    /// <summary>
    /// Kept as one unparsed string; any splitting into individual awards is done by readers.
    /// </summary>
    [XmlAttributeAttribute("Awards")]
    public string Awards
    {
        get { return _Awards; }
        set { _Awards = value; }
    }

    [SerializeField]
    private string _ID;

    [SerializeField]
    private string _Name;

    [SerializeField]
    private string _CardDesc;

    [SerializeField]
    private string _GetDesc;

    [SerializeField]
    private string _CardSprite;

    [SerializeField]
    private int _IsRecommend;

    [SerializeField]
    private int _HasLimitTime;

    [SerializeField]
    private int _CardType;

    [SerializeField]
    private string _Awards;

    /// <summary>
    /// Returns ID unchanged, so a card loaded without an ID has a null key.
    /// </summary>
    public string GetKey()
    {
        return ID;
    }

    public void Init()
    {
    }
}

public class CardClientData : TemplateDict<string, CardTpl>
{
    public override void Init()
    {
        base.Init();
    }
}
