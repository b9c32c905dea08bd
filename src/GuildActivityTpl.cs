/*
 * Defines guild activity rows keyed by Type. Each row has comma-separated award, scene and trap
 * lists and a list of weekday time windows, all read from XML. Init turns the raw strings into
 * typed lists, converts each window's clock-time strings into seconds since midnight, and then
 * clears the raw strings. GuildLocalActivityData wraps the rows and fetches one by Type.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using System;
[Serializable]
[XmlType("Active")]
public class GuildLocalActivityTpl : ITemplate<int>
{
    /// <summary>
    /// Filled by Init from AwardList. The parsed fields carry [SerializeField] while the raw string
    /// fields below do not, so Unity serialization keeps only the parsed forms.
    /// </summary>
    [SerializeField]
    public string[] awardList = null;
    [SerializeField]
    public List<int> sceneList = null;
    [SerializeField]
    public List<TrapData> trapList = null;
    [SerializeField]
    int type;
    [XmlAttribute("Type")]
    public int Type
    {
        get { return type; }
        set { type = value; }
    }
    [SerializeField]
    int openlv;
    [XmlAttribute("OpenLv")]
    public int OpenLv
    {
        get { return openlv; }
        set { openlv = value; }
    }
    [SerializeField]
    int openposition;
    [XmlAttribute("OpenPosition")]
    public int OpenPosition
    {
        get { return openposition; }
        set { openposition = value; }
    }
    [SerializeField]
    int speopen;
    [XmlAttribute("SpeOpen")]
    public int SpeOpen
    {
        get { return speopen; }
        set { speopen = value; }
    }
    [SerializeField]
    int enterposition;
    [XmlAttribute("EnterPosition")]
    public int EnterPosition
    {
        get { return enterposition; }
        set { enterposition = value; }
    }

    string awardlist;
    [XmlAttribute("AwardList")]
    public string AwardList
    {
        get { return awardlist; }
        set { awardlist = value; }
    }
    string scenelist;
    [XmlAttribute("SceneList")]
    public string SceneList
    {
        get { return scenelist; }
        set { scenelist = value; }
    }
    string traplist;
    [XmlAttribute("TrapList")]
    public string TrapList
    {
        get { return traplist; }
        set { traplist = value; }
    }

    [SerializeField]
    string uiIcon;
    /// <summary>
    /// 城战界面的小图标
    /// </summary>
    [XmlAttribute("UIIcon")]
    public string UIIcon
    {
        get { return uiIcon; }
        set { uiIcon = value; }
    }

    [SerializeField]
    List<WeekDayUnit> units;
    [XmlArray("Units")]
    public List<WeekDayUnit> Units
    {
        get { return units; }
        set { units = value; }
    }

    public int GetKey()
    {
        return Type;
    }

    public void Init()
    {
        // Award entries stay strings and empty pieces are kept, so "a,,b" gives three entries with
        // an empty middle one.
        if (!string.IsNullOrEmpty(AwardList))
        {
            this.awardList = AwardList.Split(new char[] { ',' });
        }
        // Each scene piece must parse as an int, so "101,102" gives [101, 102], and a non-numeric
        // piece makes int.Parse throw.
        if (!string.IsNullOrEmpty(SceneList))
        {
            string[] arr = SceneList.Split(',');

            sceneList = new List<int>();

            int len = arr.Length;
            for (int i = 0; i < len; ++i)
            {
                sceneList.Add(int.Parse(arr[i]));
            }
        }

        if (!string.IsNullOrEmpty(TrapList))
        {
            string[] arr = TrapList.Split(',');
            trapList = new List<TrapData>();
            int len = arr.Length;

            // Traps come in index,count pairs: "5,2,7,1" gives (5,2) and (7,1). An odd piece count
            // returns from Init here with trapList empty, before the Units conversion and the
            // clearing of the raw strings below.
            if (len % 2 != 0)
            {
                return;
            }

            for (int i = 0; i < len; i += 2)
            {
                // TrapData is assigned field by field without new, which C# allows only for a
                // struct; mode starts at 0 for every pair.
                TrapData data;
                data.index = int.Parse(arr[i]);
                data.count = int.Parse(arr[i + 1]);
                data.mode = 0;

                trapList.Add(data);
            }
        }

        // Only the time of day is used: "20:30:15" becomes 20*3600 + 30*60 + 15 = 73815 seconds.
        // Convert.ToDateTime parses with the current culture, and a blank string leaves that
        // seconds field unchanged.
        for (int i = 0; i < this.Units.Count; i++)
        {
            if (!string.IsNullOrEmpty(this.Units[i].Start))
            {
                DateTime time = Convert.ToDateTime(this.Units[i].Start);
                this.Units[i].start = time.Hour * 3600 + time.Minute * 60 + time.Second;
            }
            if (!string.IsNullOrEmpty(this.Units[i].End))
            {
                DateTime time = Convert.ToDateTime(this.Units[i].End);
                this.Units[i].end = time.Hour * 3600 + time.Minute * 60 + time.Second;
            }
            if (!string.IsNullOrEmpty(this.Units[i].Spe))
            {
                DateTime time = Convert.ToDateTime(this.Units[i].Spe);
                this.Units[i].spe = time.Hour * 3600 + time.Minute * 60 + time.Second;
            }
        }

        // With the raw strings emptied, a second Init call skips the list parsing and keeps the
        // lists already built.
        AwardList = string.Empty;
        SceneList = string.Empty;
        TrapList = string.Empty;
    }

}
[Serializable]
[XmlRoot("WeekDayUnit")]
public class WeekDayUnit
{
    [SerializeField]
    int week;
    [XmlAttribute("Week")]
    public int Week
    {
        get { return week; }
        set { week = value; }
    }

    string _start;
    [XmlAttribute("Start")]
    public string Start
    {
        get { return _start; }
        set { _start = value; }
    }
    string _end;
    [XmlAttribute("End")]
    public string End
    {
        get { return _end; }
        set { _end = value; }
    }
    string _spe;
    [XmlAttribute("Spe")]
    public string Spe
    {
        get { return _spe; }
        set { _spe = value; }
    }
    /// <summary>
    /// Seconds since midnight, written by GuildLocalActivityTpl.Init from Start, End and Spe. The
    /// string properties lack [SerializeField], so these ints are what Unity serialization keeps.
    /// </summary>
    [SerializeField]
    public int start;
    [SerializeField]
    public int end;
    [SerializeField]
    public int spe;

}

public class GuildLocalActivityData : TemplateDict<int, GuildLocalActivityTpl>
{
    public override void Init()
    {
        base.Init();
    }
    public int GetTotalActivityCount()
    {
        return data.Length;
    }
    /// <summary>
    /// mode is matched against each row's Type key; null data gives null instead of a lookup.
    /// </summary>
    public GuildLocalActivityTpl GetActivityUnit(int mode)
    {
        if (data != null)
            return GetTemplate(mode);
        return null;
    }
}
