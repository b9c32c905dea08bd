/*
 * Pop-up action menu for another player. OnOpen takes a list of named actions, the player's
 * Information and a data object. It clones a template button for each action and shows the
 * player's name, guild and head icon. mDic maps each clone to its action, so the shared click
 * handler finds the action by the pressed object, calls it with the stored data and closes the
 * menu. The close button and the Root background also close it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

/// <summary>
/// Label and action of one menu button. The action receives the data object passed as the third
/// open parameter.
/// </summary>
public class SystemBtnItem
{
	public string name;
    public delegate void CallFunc(object data);
	public CallFunc fun;

	public SystemBtnItem(string name, CallFunc fun)
	{
		this.name = name;
		this.fun = fun;
	}
}

/// <summary>
/// Player details passed to the menu. Only name, guild, job and sex are read here.
/// </summary>
public class Information
{
    public int country;
	public string name=string.Empty;
	public string guild=string.Empty;
	public int level;
	public int sex;
	public int job;
	public bool bSpe;
	
	public Information(string name,int country, int level, string guild, int sex, int job, bool spe = false)
	{
		this.name = name;
        this.country = country;
		this.level = level;
		this.guild = guild;
		this.sex = sex;
		this.job = job;
		bSpe = spe;
    }
}

public class SystemBtnList : PanelLogic
{
	Text textRoleName;
	Text textRoleGuildName;

	Transform buttonParent;
    GameObject button;

    UGUISprite head;

    GameObject textGuildDesc;

    /// <summary>
    /// Lookup from each generated button to its action, used by OnClickBtns to dispatch a click.
    /// </summary>
    Dictionary<GameObject, SystemBtnItem.CallFunc> mDic;

    /// <summary>
    /// Third open parameter, handed to whichever action is clicked.
    /// </summary>
    object data;

    public SystemBtnList():base("SystemBtnList")
    {
    }


    protected override void OnInit()
    {

        base.OnInit();
        if (mDic == null)
        {
            mDic = new Dictionary<GameObject, SystemBtnItem.CallFunc>();
        }
        head = gameObject.FindChild<UGUISprite>("imageRoleHead");
        textRoleName = gameObject.FindChild<Text>("Root/BG/textRoleName");
        textRoleGuildName = gameObject.FindChild<Text>("Root/BG/textGuildName");
        buttonParent = gameObject.FindChild<Transform>("Root/BG/Grid");
        textGuildDesc = gameObject.FindChild("Root/BG/textGuildDesc");
        button = gameObject.FindChild("temp");

        BindButton("btnClose", delegate
        {
            HideSelf();
        });

        BindButton("Root", delegate
        {
            HideSelf();
        });
    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        // Exactly three parameters are required: the action list, the Information and the data
        // object.
        if (showParams.Length != 3)
        {
            LogSystem.Log("SystemBtnList OpenParam Error");
            HideSelf();
            return;
        }
        List<SystemBtnItem> items = null;
        bool errorFlag = false;
        Information info = null;
        // Each check overwrites errorFlag, so the flag reflects only the third parameter; the first two
        // are checked again below. A true flag means the parameters are usable, not that an error occurred.
        if (showParams[0] != null)
        {
            items = showParams[0] as List<SystemBtnItem>;
            errorFlag = true;
        }
        else
        {
            errorFlag = false;
        }
        if (showParams[1] != null)
        {
            info = showParams[1] as Information;
            errorFlag = true;
        }
        else
        {
            errorFlag = false;
        }
        if (showParams[2] != null)
        {
            data = showParams[2];
            errorFlag = true;
        }
        else
        {
            errorFlag = false;
        }
        // items and info are null here when the parameter was missing or of the wrong type, since
        // as returns null on a failed cast.
        if (errorFlag && items != null && info != null)
        {
            GenerateButtons(items);
            UpdateRoleInfo(info);
        }
        else
        {
            LogSystem.Log("SystemBtnList OpenParam Error");
            HideSelf();

        }
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        mDic = null;
    }

	void GenerateButtons(List<SystemBtnItem> bi)
	{
		for (int i = 0; i < bi.Count; i++)
		{
            // Each clone gets its label and is wired to the shared handler through the first
            // EventTrigger entry, so the template needs that component with at least one entry.
            GameObject tempGo = GameObject.Instantiate(button);
            gameObject.FindChild<Text>("Text", tempGo).text = bi[i].name;
            tempGo.GetComponent<EventTrigger>().triggers[0].callback.AddListener(OnClickBtns);
            
            tempGo.transform.AttachTo(buttonParent);
            tempGo.SetActive(true);
            if (!mDic.ContainsKey(tempGo))
            {
                mDic.Add(tempGo, bi[i].fun);
            }
        }
    }

    void UpdateRoleInfo(Information info)
    {
        BindText(textRoleName, info.name);
        // The guild name and its caption are both hidden when the guild is empty.
        textRoleGuildName.gameObject.SetActive(!string.IsNullOrEmpty(info.guild));
        textGuildDesc.SetActive(!string.IsNullOrEmpty(info.guild));
        if(!string.IsNullOrEmpty(info.guild))
        {
            BindText(textRoleGuildName, info.guild);
        }
        HttpManager.SetPlayerHeadIcon(info.name, info.job, info.sex, head);
    }

    void OnClickBtns(BaseEventData ItemData)
    {
        PointerEventData pointerData = ItemData as PointerEventData;
        // pointerPress is the object the press began on, which identifies the clicked clone. The
        // menu closes after any click, even one not found in the map.
        if (mDic.ContainsKey(pointerData.pointerPress))
        {
            mDic[pointerData.pointerPress](data);
        }
        HideSelf();
    }
}
