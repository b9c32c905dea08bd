/*
 * A word-list record whose comma-separated Text attribute is split into the strNames array by
 * Init.
 */
using System.Xml.Serialization;
using UnityEngine;


[System.Serializable]
[XmlType("Item")]
public class RandomNameTpl : ITemplate<int>
{
    [SerializeField]
    private int index;


    /// <summary>
    /// Has no SerializeField, so Unity keeps only strNames.
    /// </summary>
    private string text;


    [XmlAttribute("Index")]
    public int Index
    {
        get { return index; }
        set { index = value; }
    }

    [XmlAttribute("Text")]
    public string Text
    {
        get { return text; }
        set { text = value; }
    }



    [SerializeField]
    public string[] strNames;



    public int GetKey()
    {
        return (Index);
    }

    public void Init()
    {
        // A second call would split the emptied Text into one empty entry.
        strNames = this.Text.Split(',');
        this.Text = string.Empty;
    }
}
