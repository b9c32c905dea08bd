/*
 * Defines quest rows read from XML Property elements. Each row holds its accept and submit NPCs,
 * dialogs, criteria, level limits, rewards and display settings. GetDesc and GetSimpleDesc look up
 * localized text and, for daily activity count quests, format it with a scaled count. Init pulls
 * the first entry of QuestItem into _taskItem. TaskData returns a row by its integer ID, or null
 * when no row has that ID.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

[Serializable, XmlType("Property")]
public class Task : ITemplate<int>
{
    /// <summary>
    /// Task.ID
    /// </summary>
    [SerializeField]
    int _ID;
    [XmlAttribute("ID")]
    public int ID
    {
        get { return _ID; }
        set { _ID = value; }
    }

	/// <summary>
	/// Task.AutoSubmit 自动提交任务
	/// </summary>
	[SerializeField]
	int _AutoSubmit;
	[XmlAttribute("AutoSubmit")]
	public int AutoSubmit
	{
		get { return _AutoSubmit; }
		set { _AutoSubmit = value; }
	}

    /// <summary>
    /// Task.ActiveTaskNpc
    /// </summary>
    [SerializeField]
    string _ActiveTaskNpc;
    [XmlAttribute("ActiveTaskNpc")]
    public string ActiveTaskNpc
    {
        get { return _ActiveTaskNpc; }
        set { _ActiveTaskNpc = value; }
    }

    /// <summary>
    /// Task.SubmitTaskNpc
    /// </summary>
    [SerializeField]
    string _SubmitTaskNpc;
    [XmlAttribute("SubmitTaskNpc")]
    public string SubmitTaskNpc
    {
        get { return _SubmitTaskNpc; }
        set { _SubmitTaskNpc = value; }
    }

    /// <summary>
    /// Task.ActiveTaskDialog
    /// </summary>
    [SerializeField]
    string _ActiveTaskDialog;
    [XmlAttribute("ActiveTaskDialog")]
    public string ActiveTaskDialog
    {
        get { return _ActiveTaskDialog; }
        set { _ActiveTaskDialog = value; }
    }

    /// <summary>
    /// Task.Position
    /// </summary>
    [SerializeField]
    string _Position;
    /// <summary>
    /// Position is kept as a string; it is not parsed into coordinates in this class.
    /// </summary>
    [XmlAttribute("Position")]
    public string Position
    {
        get { return _Position; }
        set { _Position = value; }
    }

    /// <summary>
    /// Task.SubmitTaskDialog
    /// </summary>
    [SerializeField]
    string _SubmitTaskDialog;
    [XmlAttribute("SubmitTaskDialog")]
    public string SubmitTaskDialog
    {
        get { return _SubmitTaskDialog; }
        set { _SubmitTaskDialog = value; }
    }

    /// <summary>
    /// Task.Title
    /// </summary>
    [SerializeField]
    string _Title;
    [XmlAttribute("Title")]
    public string Title
    {
        get { return _Title; }
        set { _Title = value; }
    }

    /// <summary>
    /// Task.Type
    /// </summary>
    [SerializeField]
    int _Type;
    [XmlAttribute("Type")]
    public int Type
    {
        get { return _Type; }
        set { _Type = value; }
    }

    /// <summary>
    /// Task.CriteriaType
    /// </summary>
    [SerializeField]
    int _CriteriaType;
    /// <summary>
    /// This value is compared against ENUM_TASKTERMTYPE values to decide whether the description
    /// texts get formatted.
    /// </summary>
    [XmlAttribute("CriteriaType")]
    public int CriteriaType
    {
        get { return _CriteriaType; }
        set { _CriteriaType = value; }
    }

    /// <summary>
    /// Task.AwardID
    /// </summary>
    [SerializeField]
    string _AwardID;
    [XmlAttribute("AwardID")]
    public string AwardID
    {
        get {
            return _AwardID;
        }
        set {
           _AwardID = value;
        }
    }

    /// <summary>
    /// Task.Count
    /// </summary>
    [SerializeField]
    int _Count;
    /// <summary>
    /// In the description helpers, Count is multiplied by UIHelp.UIShowLevelTimes before it is
    /// shown.
    /// </summary>
    [XmlAttribute("Count")]
    public int Count
    {
        get { return _Count; }
        set { _Count = value; }
    }

    /// <summary>
    /// Task.Desc
    /// </summary>
    [SerializeField]
    string _Desc;
    [XmlAttribute("Desc")]
    public string Desc
    {
        get { return _Desc; }
        set { _Desc = value; }
    }

    /// <summary>
    /// Task.SimpleDesc
    /// </summary>
    [SerializeField]
    string _SimpleDesc;
    [XmlAttribute("SimpleDesc")]
    public string SimpleDesc
    {
        get { return _SimpleDesc; }
        set { _SimpleDesc = value; }
    }

	/// <summary>
	/// Desc is a text key, not display text; the localized string comes from TaskManager.GetString.
	/// </summary>
	public string GetDesc()
	{
		var desc = TaskManager.GetString(Desc);
		// Only daily activity count quests get a value substituted into the text; every other
		// criteria type returns the localized string unchanged.
		if (CriteriaType == (int)ENUM_TASKTERMTYPE.TTT_DAILY_ACTIVITY_COUNT)
		{
			// The shown number is scaled. For example, with Count 3 and a UIShowLevelTimes of 2
			// the text receives 6.
			desc = SystemEx.FormatEx(desc, Count * UIHelp.UIShowLevelTimes);
		}
		return desc;
	}

	/// <summary>
	/// Uses the same criteria check as GetDesc, but formats with two arguments.
	/// </summary>
	public string GetSimpleDesc()
	{
		var desc = TaskManager.GetString(SimpleDesc);
		if (CriteriaType == (int)ENUM_TASKTERMTYPE.TTT_DAILY_ACTIVITY_COUNT)
		{
			// The order of the arguments matters: the title, localized through TextManager rather
			// than TaskManager, fills the first placeholder, and the scaled count fills the
			// second.
			desc = SystemEx.FormatEx(desc, TextManager.GetString(Title), Count * UIHelp.UIShowLevelTimes);
		}
		return desc;
	}

    /// <summary>
    /// Task.TalkID
    /// </summary>
    [SerializeField]
    string _TalkID;
    [XmlAttribute("TalkID")]
    public string TalkID
    {
        get { return _TalkID; }
        set { _TalkID = value; }
    }

    /// <summary>
    /// Task.QuestItem
    /// </summary>
    [SerializeField]
    string _QuestItem;
    /// <summary>
    /// A comma-separated list; Init keeps only its first entry in _taskItem.
    /// </summary>
    [XmlAttribute("QuestItem")]
    public string QuestItem
    {
        get { return _QuestItem; }
        set { _QuestItem = value; }
    }
	/// <summary>
	/// Has no XmlAttribute, so it is not read as an attribute; Init fills it from QuestItem.
	/// </summary>
	public string _taskItem;

    /// <summary>
    /// Task.CG
    /// </summary>
    [SerializeField]
    int _CG;
    [XmlAttribute("CG")]
    public int CG
    {
        get { return _CG; }
        set { _CG = value; }
    }

    /// <summary>
    /// Task.isShow
    /// </summary>
    [SerializeField]
    int _isShow;
    [XmlAttribute("isShow")]
    public int isShow
    {
        get { return _isShow; }
        set { _isShow = value; }
    }

    /// <summary>
    /// Task.TransformResource
    /// </summary>
    [SerializeField]
    string _TransformResource;
    [XmlAttribute("TransformResource")]
    public string TransformResource
    {
        get { return _TransformResource; }
        set { _TransformResource = value; }
    }

    /// <summary>
    /// Task.CDTime
    /// </summary>
    [SerializeField]
    float _CDTime;
    [XmlAttribute("CDTime")]
    public float CDTime
    {
        get { return _CDTime; }
        set { _CDTime = value; }
    }

    /// <summary>
    /// Task.Switch
    /// </summary>
    [SerializeField]
    int _Switch;
    [XmlAttribute("Switch")]
    public int Switch
    {
        get { return _Switch; }
        set { _Switch = value; }
    }

    /// <summary>
    /// Task.Chapter
    /// </summary>
    [SerializeField]
    int _Chapter;
    [XmlAttribute("Chapter")]
    public int Chapter
    {
        get { return _Chapter; }
        set { _Chapter = value; }
    }

    /// <summary>
    /// Task.IntroduceNPCCG
    /// </summary>
    [SerializeField]
    int _IntroduceNPCCG;
    [XmlAttribute("IntroduceNPCCG")]
    public int IntroduceNPCCG
    {
        get { return _IntroduceNPCCG; }
        set { _IntroduceNPCCG = value; }
    }

    /// <summary>
    /// Task.TaskStar
    /// </summary>
    [SerializeField]
    int _TaskStar;
    [XmlAttribute("TaskStar")]
    public int TaskStar
    {
        get { return _TaskStar; }
        set { _TaskStar = value; }
    }

    /// <summary>
    /// Task.Scene
    /// </summary>
    [SerializeField]
    string _Scene;
    /// <summary>
    /// Kept as a string and not parsed here.
    /// </summary>
    [XmlAttribute("Scene")]
    public string Scene
    {
        get { return _Scene; }
        set { _Scene = value; }
    }

    /// <summary>
    /// Task.ShowLevel
    /// </summary>
    [SerializeField]
    int _ShowLevel;
    [XmlAttribute("ShowLevel")]
    public int ShowLevel
    {
        get { return _ShowLevel; }
        set { _ShowLevel = value; }
    }

    /// <summary>
    /// Task.CollectImage
    /// </summary>
    [SerializeField]
    string _CollectImage;
    [XmlAttribute("CollectImage")]
    public string CollectImage
    {
        get { return _CollectImage; }
        set { _CollectImage = value; }
    }

    /// <summary>
    /// Task.AcceptLevel
    /// </summary>
    [SerializeField]
    int _AcceptLevel;
    /// <summary>
    /// AcceptLevel and MaxLevel are stored as plain ints; nothing in this class compares them.
    /// </summary>
    [XmlAttribute("AcceptLevel")]
    public int AcceptLevel
    {
        get { return _AcceptLevel; }
        set { _AcceptLevel = value; }
    }

    /// <summary>
    /// Task.MaxLevel
    /// </summary>
    [SerializeField]
    int _MaxLevel;
    [XmlAttribute("MaxLevel")]
    public int MaxLevel
    {
        get { return _MaxLevel; }
        set { _MaxLevel = value; }
    }

	/// <summary>
	/// Task.AutoFindPath
	/// </summary>
	[SerializeField]
	int _AutoFindPath;
	[XmlAttribute("AutoFindPath")]
	public int AutoFindPath
	{
		get { return _AutoFindPath; }
		set { _AutoFindPath = value; }
	}
    /// <summary>
    /// Task.IsAuto
    /// </summary>
    [SerializeField]
    int _IsAuto;
    [XmlAttribute("IsAuto")]
    public int IsAuto
    {
        get { return _IsAuto; }
        set { _IsAuto = value; }
    }

    /// <summary>
    /// Task.ExtraCompleteUIEff
    /// </summary>
    [SerializeField]
    string _ExtraCompleteUIEff;
    [XmlAttribute("ExtraCompleteUIEff")]
    public string ExtraCompleteUIEff
    {
        get { return _ExtraCompleteUIEff; }
        set { _ExtraCompleteUIEff = value; }
    }

    /// <summary>
    /// Task.NpcList
    /// </summary>
    [SerializeField]
    string _NpcList;
    [XmlAttribute("NpcList")]
    public string NpcList
    {
        get { return _NpcList; }
        set { _NpcList = value; }
    }

    /// <summary>
    /// Task.TaskTip
    /// </summary>
    [SerializeField]
    string _TaskTip;
    [XmlAttribute("TaskTip")]
    public string TaskTip
    {
        get { return _TaskTip; }
        set { _TaskTip = value; }
    }

    /// <summary>
    /// Task.DelayTaskTip
    /// </summary>
    [SerializeField]
    float _DelayTaskTip;
    [XmlAttribute("DelayTaskTip")]
    public float DelayTaskTip
    {
        get { return _DelayTaskTip; }
        set { _DelayTaskTip = value; }
    }

    /// <summary>
    /// Task.ShowQG
    /// </summary>
    [SerializeField]
    string _ShowQG;
    [XmlAttribute("ShowQG")]
    public string ShowQG
    {
        get { return _ShowQG; }
        set { _ShowQG = value; }
    }

    /// <summary>
    /// Task.ClientAutoDo
    /// </summary>
    [SerializeField]
    int _ClientAutoDo;
    [XmlAttribute("ClientAutoDo")]
    public int ClientAutoDo
    {
        get { return _ClientAutoDo; }
        set { _ClientAutoDo = value; }
    }

    /// <summary>
    /// Task.GroupID
    /// </summary>
    [SerializeField]
    int _GroupID;
    [XmlAttribute("GroupID")]
    public int GroupID
    {
        get { return _GroupID; }
        set { _GroupID = value; }
    }

    /// <summary>
    /// Task.AutoTip
    /// </summary>
    [SerializeField]
    bool _AutoTip;
    /// <summary>
    /// Because this is a bool, the attribute must use XML boolean spelling such as true, false, 1
    /// or 0. Uppercase TRUE, as used in the sound rows, cannot be read into this property.
    /// </summary>
    [XmlAttribute("AutoTip")]
    public bool AutoTip
    {
        get { return _AutoTip; }
        set { _AutoTip = value; }
    }
    /// <summary>
    /// Task.sound
    /// </summary>
    [SerializeField]
    string sound;
    /// <summary>
    /// The attribute is named Sound, and its backing field is the lowercase sound.
    /// </summary>
    [XmlAttribute("Sound")]
    public string Sound
    {
        get { return sound; }
        set { sound = value; }
    }

    /// <summary>
    /// Rows are keyed by their integer ID.
    /// </summary>
    public int GetKey()
    {
        return ID;
    }

    /// <summary>
    /// Extracts the first item from QuestItem. For example, "1001,1002" gives _taskItem "1001", and
    /// a value with no comma is used whole.
    /// </summary>
    public void Init()
    {
        // A null or empty QuestItem skips the split, so _taskItem keeps whatever value it already
        // held.
        if (!string.IsNullOrEmpty(QuestItem))
        {
            string[] items = QuestItem.Split(',');
            if (items.Length > 0)
            {
                _taskItem = items[0];
            }
        }
    }
}

public class TaskData : TemplateDict<int, Task>
{

    #region ISerializable Members

    public override void Init()
    {
        base.Init();
    }

    #endregion

    /// <summary>
    /// Checks HasTemplate before GetTemplate so that an unknown ID returns null; callers must
    /// handle null.
    /// </summary>
    public Task GetTpl(int id)
    {
        if(HasTemplate(id))
            return GetTemplate(id);
        return null;
    }

}
