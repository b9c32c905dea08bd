/*
 * Fashion item definitions keyed by ConfigID. Each row has a predecessor ID, a type, sex, class
 * and camp limits, a model name, unlock costs, an icon, a colour level, a head-model flag and an
 * effect name. FashionMainData finds rows by key, by an ID with a colour number appended, or by
 * scanning all rows for a model's head flag or effect.
 */
using System;
using System.Xml.Serialization;
using ProtoBuf;
using UnityEngine;

[System.Serializable]
[XmlTypeAttribute("Property")]
public class FashionMainTpl : ITemplate<string>
{
    [UnityEngine.SerializeField]
    private string configID;
    [XmlAttributeAttribute("ConfigID")]
    public string ConfigID
    {
        get { return configID; }
        set { configID = value; }
    }

    [UnityEngine.SerializeField]
    private string preFashionID;
    [XmlAttributeAttribute("PreFashionID")]
    public string PreFashionID
    {
        get { return preFashionID; }
        set { preFashionID = value; }
    }

    [UnityEngine.SerializeField]
    private int type;
    [XmlAttributeAttribute("Type")]
    public int Type
    {
        get { return type; }
        set { type = value; }
    }

    [UnityEngine.SerializeField] 
    private int sexLimit;
    [XmlAttributeAttribute("SexLimit")]
    public int SexLimit
    {
        get { return sexLimit; }
        set { sexLimit = value; }
    }

    [UnityEngine.SerializeField]
    private int classLimit;
    [XmlAttributeAttribute("ClassLimit")]
    public int ClassLimit
    {
        get { return classLimit; }
        set {classLimit = value;  }
    }
    
    [UnityEngine.SerializeField]
    private string model;
    [XmlAttributeAttribute("Model")]
    public string Model
    {
        get { return model; }
        set { model = value; }
    }

    [UnityEngine.SerializeField]
    private string unlockFee;
    [XmlAttributeAttribute("UnlockFee")]
    public string UnlockFee
    {
        get { return unlockFee; }
        set { unlockFee = value; }
    }

    [UnityEngine.SerializeField]
    private string unlockItems;
    [XmlAttributeAttribute("UnlockItems")]
    public string UnlockItems
    {
        get { return unlockItems; }
        set { unlockItems = value; }
    }

    [UnityEngine.SerializeField]
    private string outputDesc;
    [XmlAttributeAttribute("OutputDesc")]
    public string OutputDesc
    {
        get { return outputDesc; }
        set { outputDesc = value; }
    }

    [UnityEngine.SerializeField]
    private string icon;
    [XmlAttributeAttribute("Icon")]
    public string Icon
    {
        get { return icon; }
        set { icon = value;}
    }

    [UnityEngine.SerializeField]
    private int colorLevel;
    [XmlAttributeAttribute("ColorLevel")]
    public int ColorLevel
    {
        get { return colorLevel; }
        set { colorLevel = value;}
    }

    [UnityEngine.SerializeField]
    private int campLimit;
    [XmlAttributeAttribute("CampLimit")]
    public int CampLimit
    {
        get { return campLimit; }
        set { campLimit = value; }
    }

    /// <summary>
    /// HaveHeadModel reads this flag through the row's Model.
    /// </summary>
    [UnityEngine.SerializeField]
    private bool _HasHead;
    [XmlAttributeAttribute("HasHead")]
    public bool HasHead
    {
        get { return _HasHead; }
        set { _HasHead = value; }
    }

    [UnityEngine.SerializeField]
    private string _EffName;
    [XmlAttributeAttribute("EffName")]
    public string EffName
    {
        get { return _EffName; }
        set { _EffName = value; }
    }

    #region ITemplateImpl

    /// <summary>
    /// ConfigID is the key, so GetFashionTpl(id, color) only finds rows whose ConfigID ends in the
    /// colour digits.
    /// </summary>
    public string GetKey()
    {
        return ConfigID;
    }
    public void Init()
    { }
    #endregion
}


public class FashionMainData : TemplateDict<string, FashionMainTpl>
{
    public FashionMainData() { }

    public FashionMainTpl GetFashionTpl(string id, int color )
    {
        // The colour is appended as text, so id 3001 with color 2 looks up 30012; the result is
        // null when no such key exists.
        string key = id + color;
        if (HasTemplate(key))
        {
            return GetTemplate(key);
        }
        return null;
    }

    /// <summary>
    /// Returns null rather than throwing for an unknown ID.
    /// </summary>
    public FashionMainTpl GetFashionTpl(string id)
    {
        if (HasTemplate(id))
        {
            return GetTemplate(id);
        }
        return null;
    }

    public bool HaveHeadModel(string modelId)
    {
        // Returns HasHead of the first row whose Model matches, or false when none does.
        foreach (var tpl in data)
        {
            if (tpl.Model == modelId)
                return tpl.HasHead;
        }
        return false;
    }

    public string GetEffByModel(string modelId, RehandlePart part)
    {
        string ret = string.Empty;
        // Body maps to Type 1 and Weapon to Type 0. Any other part keeps -1 and then only matches
        // a row whose Type is -1.
        int type = -1;
        switch (part)
        {
            case RehandlePart.Body: type = 1; break;
            case RehandlePart.Weapon: type = 0; break;
        }

        // The scan does not stop at a match, so when several rows share the model and type, the
        // last one's EffName wins; the result is an empty string if none match.
        foreach (var tpl in data)
        {
            if (tpl.Model == modelId && tpl.Type == type)
                ret = tpl.EffName;
        }
        return ret;
    }
}
