/*
 * Trade limits per item read from XML, keyed by string item ID in a table with no extra logic.
 * Each row holds a price and the counts that may be sold and purchased.
 */
using System.Xml.Serialization;
using UnityEngine;

[System.Serializable]
[XmlTypeAttribute("Property")]
public class CommerceItem : ITemplate<string>
{
    [XmlAttributeAttribute("ID")]
    public string ID
    {
        get { return _ID; }
        set { _ID = value; }
    }
    /// <summary>
    /// A long, so prices beyond the 32-bit int range load without overflow.
    /// </summary>
    [XmlAttributeAttribute("ItemPrice")]
    public long ItemPrice
    {
        get { return _ItemPrice; }
        set { _ItemPrice = value; }
    }

    /// <summary>
    /// SaleAbleNum and PurchaseAbleNum are separate limits, and nothing here relates one to the
    /// other.
    /// </summary>
    [XmlAttributeAttribute("SaleAbleNum")]
    public int SaleAbleNum
    {
        get { return _SaleAbleNum; }
        set { _SaleAbleNum = value; }
    }
    [XmlAttributeAttribute("PurchaseAbleNum")]
    public int PurchaseAbleNum
    {
        get { return _PurchaseAbleNum; }
        set { _PurchaseAbleNum = value; }
    }

    [SerializeField]
    private string _ID;
    [SerializeField]
    private long _ItemPrice;
    [SerializeField]
    private int _SaleAbleNum;
    [SerializeField]
    private int _PurchaseAbleNum;
    
    public string GetKey()
    {
        return ID;
    }

    public void Init()
    {
    }
}

public class CommerceItemData : TemplateDict<string, CommerceItem>
{
    public override void Init()
    {
        base.Init();
    }
}
