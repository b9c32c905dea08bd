/*
 * Describes a table of marriage options keyed by integer ID, each giving a ring, a start task, an
 * end task, a success effect and an award item as raw strings. MarryData stores these rows by ID
 * and adds nothing to the base dictionary. Because Init is empty, the strings are not parsed here
 * and callers receive them exactly as loaded.
 */
using System;
using CSProtocol;
using System.Xml.Serialization;

[Serializable]
[System.Xml.Serialization.XmlType("Property")]
public class MarryStruct : ITemplate<int>
{
	[UnityEngine.SerializeField]
	private int _ID;		//房间ID
	[XmlAttribute("ID")]
	public int ID
	{
		get
		{
			return _ID;
		}
		set
		{
			_ID = value;
		}
	}
	
	[UnityEngine.SerializeField]
	private string _RingID;
	[XmlAttribute("RingID")]
	public string RingID
	{
		get
		{
			return _RingID;
		}
		set
		{
			_RingID = value;
		}
	}
	
	[UnityEngine.SerializeField]
	private string _StartTask;		//开始任务
	[XmlAttribute("StartTask")]
	public string StartTask
	{
		get
		{
			return _StartTask;
		}
		set
		{
			_StartTask = value;
		}
	}
	
	[UnityEngine.SerializeField]
	private string _EndTask;		//完成任务
	[XmlAttribute("EndTask")]
	public string EndTask
	{
		get
		{
			return _EndTask;
		}
		set
		{
			_EndTask = value;
		}
	}
	
	[UnityEngine.SerializeField]
	private string _SuccessEffect;		//成功待遇
	[XmlAttribute("SuccessEffect")]
	public string SuccessEffect
	{
		get
		{
			return _SuccessEffect;
		}
		set
		{
			_SuccessEffect = value;
		}
	}
	
	[UnityEngine.SerializeField]
	private string _AwardItem;
	[XmlAttribute("AwardItem")]
	public string AwardItem
	{
		get
		{
			return _AwardItem;
		}
		set
		{
			_AwardItem = value;
		}
	}
    public void Init()
    {
    }

    /// <summary>
    /// The integer ID is the dictionary key, so two rows with the same ID share one key.
    /// </summary>
    public int GetKey()
    {
        return ID;
    }
}

public class MarryData : TemplateDict<int, MarryStruct>
{

}
