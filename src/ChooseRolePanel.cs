/*
 * Shows the account's existing roles in up to four fixed slots on the login screen, lets the
 * player pick one to preview as a 3D model, and sends the chosen name to enter the game.
 * GetRoleListData turns each non-deleted role's key-value string into a ChooseRoleInfo keyed by
 * its slot index, then fills the slot widgets. OnOpen preselects the role whose name an earlier
 * enter click saved, or else the first sorted slot, once the camera animation finishes. Selection,
 * create, enter and back clicks are all ignored while LoginStageLoader is still loading a model.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Galletro.Client.Core;
using Galletro.Client.Logic;
using Galletro.GameStage;

public class ChooseRolePanel : PanelLogic
{
    /// <summary>
    /// Flat view of one role, used both by the slot widgets and by the model preview; Index is the
    /// slot number and the key in dicRoles, and its default of -1 makes UpdateSelectRoleModel skip
    /// building a model.
    /// </summary>
    public class ChooseRoleInfo
    {
        public int Index = -1;
        public string RoleName;
        public string RolePhoto;
        public string RoleModel;
        public string RoleWeapon;
        public string weapenEff = String.Empty;
        public string clothEff = String.Empty;
        public int RoleSex;
        public int iRoleLevel;
        public int RoleWork;
        public int CreateRoleTime;
        public int iLastLoginTime;
        public int bindPlatform;
        public int RoleNation;
    }

    /// <summary>
    /// Number of slots; UpdateLeftRoleListItems walks slots 0 to 3 and gives up entirely when more
    /// roles than this are loaded.
    /// </summary>
    public const int ROLECOUNT = 4;

    List<GameObject> listRoleItems;
    Button btnEnterGame;
    RawImage imageRole;
    GameObject mouseControl;
    Text textName;
    /// <summary>
    /// Three career panels indexed by RoleWork minus one, so job 1 lights careers[0] and job 3
    /// lights careers[2].
    /// </summary>
    GameObject[] careers;

    ChooseRoleInfo curChooseRoleInfo;
    /// <summary>
    /// Keys are role indexes; mList holds the keys in the order GetRoleListData sorts them, and
    /// OnOpen takes mList[0] as its fallback pick.
    /// </summary>
    DictionaryEx<int, ChooseRoleInfo> dicRoles;

    Button btnClose;

    /// <summary>
    /// Slot widget currently highlighted; OnSelectRole compares against it so clicking the selected
    /// slot again does not rebuild the model.
    /// </summary>
    GameObject lastSelectedGo;

    public ChooseRolePanel() : base("ChooseRolePanel"){}

    /// <summary>
    /// Static accessor for other screens; returns null when the panel script cannot be found.
    /// </summary>
    public static ChooseRoleInfo GetCurrentChooseRole()
    {
        ChooseRolePanel panel = UIManager.GetPanelScript<ChooseRolePanel>();
        if (panel != null)
        {
            return panel.curChooseRoleInfo;
        }
        return null;
    }

    protected override void OnOpen(object[] showParams)
    {
        // Rebuilds dicRoles and the slot widgets first, so the name lookup below sees the current
        // role list.
        GetRoleListData();
        string sMyRoleName = string.Empty;
        // This name is written by OnClickEnterGameBtn through Config.SaveRoleName, so the last
        // role entered is preselected.
        Config.GetRoleName(ref sMyRoleName);
        ChooseRoleInfo tempChooseRole = null;
        for (int i = 0; i < dicRoles.mList.Count; ++i)
        {
            if (dicRoles[dicRoles.mList[i]].RoleName == sMyRoleName)
            {
                tempChooseRole = dicRoles[dicRoles.mList[i]];
                break;
            }
        }
        if (tempChooseRole == null)
        {
            curChooseRoleInfo = dicRoles[dicRoles.mList[0]];
        }
        else
        {
            curChooseRoleInfo = tempChooseRole;
        }
        // The selection is applied only when the camera move calls back; until then
        // curChooseRoleInfo is set but no slot is highlighted and no model is built.
        Instance.Get<LoginStageLoader>().CameraAnimatorChooseRole((args) =>
        {
            OnSelectRole(curChooseRoleInfo);
        });
        SetDownLoadPanelActive(true);
        StartSpecialScreenFit();
    }
    protected override void OnInit()
    {
        base.OnInit();

        careers = new GameObject[3];
        careers[0] = gameObject.FindChild("Root/BasePart/RightPanel/Career1");
        careers[1] = gameObject.FindChild("Root/BasePart/RightPanel/Career2");
        careers[2] = gameObject.FindChild("Root/BasePart/RightPanel/Career3");

        imageRole = gameObject.FindChild<RawImage>("Root/MainRole");
        mouseControl = imageRole.gameObject.FindChild("SpinWithMouse");
        btnEnterGame = gameObject.FindChild<Button>("Root/BasePart/DownPanel/EnterGameBtn");
        textName = gameObject.FindChild<Text>("Root/BasePart/DownPanel/NameBg/Text");
        btnClose = gameObject.FindChild<Button>("Root/BasePart/DownPanel/BackBtn");

        BindButton(btnEnterGame, OnClickEnterGameBtn, UIBase.ButtonAniType.shake, true, 0f, 118);
        BindButton(btnClose, OnClickBackBtn, UIBase.ButtonAniType.shake, true, 0f, 118);

        gameObject.FindChild("BtnDelRole").SetActive(false);

        // Created only when missing, so a repeat init keeps existing objects; GetRoleListData
        // calls Clear on dicRoles and needs it to exist.
        if (curChooseRoleInfo == null)
        {
            curChooseRoleInfo = new ChooseRoleInfo();
        }
        if (dicRoles == null)
        {
            dicRoles = new DictionaryEx<int, ChooseRoleInfo>();
        }

        Transform itemRoot = gameObject.FindChild<Transform>("Root/BasePart/LeftPanel/Content");
        if (listRoleItems == null)
        {
            listRoleItems = new List<GameObject>();
        }
        // Child order under Content defines slot order: child i shows the role whose Index is i,
        // so there must be at least ROLECOUNT children.
        for (int i = 0; i < itemRoot.childCount; ++i)
        {
            listRoleItems.Add(itemRoot.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Drops the preview model only if the loader is still registered, then hides the download
    /// panel that OnOpen showed.
    /// </summary>
    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        if (Instance.Contains<LoginStageLoader>())
        {
            Instance.Get<LoginStageLoader>().DestroyUIModel();
        }
        SetDownLoadPanelActive(false);
        EndSpecialScreenFit();
    }

    /// <summary>
    /// Toggles the separate download panel's object so it is visible only while role selection is
    /// open.
    /// </summary>
    private void SetDownLoadPanelActive(bool b)
    {
        DownloadPanel panel = UIManager.GetPanelScript<DownloadPanel>();
        if (panel != null)
        {
            panel.gameObject.SetActive(b);
        }
    }

    private void UpdateLeftRoleListItems()
    {
        // With more than four roles the slots are left as they were and only a log entry is
        // written.
        if (dicRoles.Count > ROLECOUNT)
        {
            LogSystem.Log("Role Count Error");
            return;
        }
        // Slots are filled by Index, not by list order; for example roles with Index 0 and 2 fill
        // slots 0 and 2, while slots 1 and 3 show the create button.
        for (int i = 0; i < ROLECOUNT; ++i)
        {
            if (dicRoles.ContainsKey(i))
            {
                UpdateRoleItem(listRoleItems[i], dicRoles[i]);
            }
            else
            {
                UpdateRoleItem(listRoleItems[i], null);
            }
        }
    }

    private void UpdateRoleItem(GameObject item, ChooseRoleInfo data)
    {
        GameObject roleInfo = item.FindChild("Role");
        GameObject newRole = item.FindChild("CreateRole");
        // An empty slot shows the create entry instead of role details.
        if (data == null)
        {
            roleInfo.SetActive(false);
            newRole.SetActive(true);
            BindButton(newRole.GetComponent<Button>(), () =>
                {
                    OnClickCreateRoleBtn();
                });
            return;
        }
        roleInfo.SetActive(true);
        newRole.SetActive(false);
        BindMaskIcon(roleInfo.FindChild<Image>("HeadIcon/headBg/icon"), UtilTools.GetPhotoByJobAndSex(data.RoleWork, data.RoleSex));

        // Job flags do not follow numeric order: RoleWork 2 shows Job1, 1 shows Job2 and 3 shows
        // Job3; RoleNation 1 or 2 shows the matching nation flag.
        roleInfo.FindChild("HeadIcon/Job/Job1").SetActive(data.RoleWork == 2);
        roleInfo.FindChild("HeadIcon/Job/Job2").SetActive(data.RoleWork == 1);
        roleInfo.FindChild("HeadIcon/Job/Job3").SetActive(data.RoleWork == 3);
        roleInfo.FindChild("HeadIcon/Job/Nation1").SetActive(data.RoleNation == 1);
        roleInfo.FindChild("HeadIcon/Job/Nation2").SetActive(data.RoleNation == 2);

        Text levelText = roleInfo.FindChild<Text>("Level/Text");
        if (levelText != null)
        {
            UIHelp.ShowOtherLevel(levelText, data.iRoleLevel, true);
        }
        BindText(roleInfo.FindChild<Text>("Name/Text"), data.RoleName);
        // The lambda captures this slot's data, so a click selects exactly the role drawn in this
        // slot.
        BindButton(roleInfo.GetComponent<Button>(), () =>
            {
                OnSelectRole(data);
            });
    }

    private void UpdateRightRoleInfo()
    {
        BindText(textName, curChooseRoleInfo.RoleName);
    }

    private void UpdateSelectRoleModel()
    {
        // Only slot indexes 0 to 3 get a model; a blank ChooseRoleInfo with Index -1 returns here.
        if (curChooseRoleInfo.Index < 0 || curChooseRoleInfo.Index>3)
        {
            return;
        }
		ChooseRoleInfo info = curChooseRoleInfo;

        if (info.RoleName.Length ==4 )
        {
            info.RoleName.Insert(3, "0");
        }

		// The template model id comes from the job and sex pair, while cloth, weapon and their
		// effects come from the role's own data.
		RoleInfoTpl templateInfo = TemplateManager.GetTemplateData<RoleInfoData>().GetModelInfo(curChooseRoleInfo.RoleWork, curChooseRoleInfo.RoleSex);
		
		RoleModel model = new RoleModel ();
		model.modelId = templateInfo.Id;
		model.gender = curChooseRoleInfo.RoleSex;
		model.path = ResourceDefine.ObjectPath;
		model.clothModel = curChooseRoleInfo.RoleModel;
		model.weapenModel = curChooseRoleInfo.RoleWeapon;
        model.weapenEff = curChooseRoleInfo.weapenEff;
        model.clothEff = curChooseRoleInfo.clothEff;
        // mouseControl is handed over so the loader can attach drag-to-spin to the preview.
        if (Instance.Contains<LoginStageLoader>())
        {
            Instance.Get<LoginStageLoader>().ChangeChooseRoleModel(curChooseRoleInfo.RoleSex,curChooseRoleInfo.RoleWork, mouseControl, model);
        }
    }
    /// <summary>
    /// Object-array overload that reselects the current role; it forwards only when a role is set.
    /// </summary>
    void OnSelectRole(params object[] args)
    {
        if (curChooseRoleInfo != null)
        {
            OnSelectRole(curChooseRoleInfo);
        }
    }
    void OnSelectRole(ChooseRoleInfo data)
    {
        // Ignored while a model is loading, so a click during the load changes nothing and must be
        // repeated.
        if(Instance.Get<LoginStageLoader>().IsLoadingModel)
        {
            return;
        }
        // data.Index picks the slot widget directly, so it must lie between 0 and ROLECOUNT - 1.
        GameObject item = listRoleItems[data.Index];
        // Only a different slot changes the selection; moving the highlight also clears the old
        // slot's SelectedBg.
        if(lastSelectedGo==null ||lastSelectedGo!=item)
        {
            curChooseRoleInfo = data;
            UpdateRightRoleInfo();
            item.FindChild("SelectedBg").SetActive(true);
            if( lastSelectedGo !=null)
            {
                lastSelectedGo.FindChild("SelectedBg").SetActive(false);
            }
            lastSelectedGo = item;

            for (int i = 0; i < careers.Length;++i)
            {
                careers[i].SetActive((data.RoleWork - 1) == i);
            }
            UpdateSelectRoleModel();
        }
    }
    private void OnClickCreateRoleBtn()
    {
        if(Instance.Get<LoginStageLoader>().IsLoadingModel)
        {
            return;
        }
        // Hides this panel and drops the preview model before opening the creation panel, so the
        // creation screen does not start with the selection model.
        UIManager.HidePanel(this);
        if (Instance.Contains<LoginStageLoader>())
        {
            Instance.Get<LoginStageLoader>().DestroyUIModel();
        }
        UIManager.CreatePanel<CreateRolePanel>();
    } 
    private void OnClickEnterGameBtn()
    {
        if (Instance.Get<LoginStageLoader>().IsLoadingModel)
        {
            return;
        }
        // When DLCManager reports that the role's level cannot continue with the current content,
        // an update check runs and entry stops.
        if (!DLCManager.CanRoleContinueGame(curChooseRoleInfo.iRoleLevel))
        {
            DLCManager.CheckAndUpdate(curChooseRoleInfo.iRoleLevel);
            return;
        }
        string name = curChooseRoleInfo.RoleName;
        // Saved before the request is sent, so OnOpen preselects this role next time even if
        // sending fails.
        Config.SaveRoleName(name);
        if (Config.useLoginLog)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("RoleName", name);
            LoginLogicLog.GetInstance().StartLog(LoginLogicLog.LogType.Login_Select_role_begin, dic);
        }
        // A false return shows an OK-only system prompt, which OnPromptTypeOk closes.
        if (!Instance.Get<Game>().GetCore().GetMainRequester().OnChooseRole(name))
        {
            //Hint UI
            PromptType temp = PoolManagerUtils.PopObject<PromptType>(PoolManagerUtils.PoolKey.Object_PromptType);
            temp.layer = 5;
            temp.title = TextManager.GetUIString("UI_Tips");
            temp.content = TextManager.GetString("ChooseRole_SendRoleFailed");
            temp.style = PromptType.Style.OK;
            temp.callback_ok = OnPromptTypeOk;
            UIManager.CreatePanel<SystemPrompt>(true, temp);
        }
        else
        {
            // On success the login logic is told which role to enter and to enter it
            // automatically.
            LogicLogin logic = (LogicLogin)Instance.Get<Game>().GetLogic(EmLogicType.EM_LOGIC_TYPE_LOGIN);
            Config.isNorLogin = true;
            Config.isChangeRole = true;
            logic.SelectedRole = name;
            logic.IsAutoEntrySelectedRole = true;
        }
    }
    private void OnClickBackBtn()
    {
        if (Instance.Get<LoginStageLoader>().IsLoadingModel)
        {
            return;
        }
        // Back logs out of the platform account rather than returning to an earlier panel.
        PlatformUtils.instance.Logout(string.Empty);
    }   
    private void GetRoleListData()
    {
        // Rebuilt from scratch on each open, so new and deleted roles are reflected.
        dicRoles.Clear();
        IGameCore cr = Instance.Get<Game>().GetCore();
        int count = cr.GetRoleCount();
        for (int i = 0; i < count; i++)
        {
            RoleData data = cr.GetRole(i);
            // Roles with a nonzero Deleted flag get no slot.
            if(data.Deleted != 0)
            {
                continue;
            }
            ChooseRoleInfo create = new ChooseRoleInfo();
            create.Index = data.RoleIndex;
            create.RoleName = data.Name;
            string role_para = data.Para;
            // Para holds Key,Value pairs separated by semicolons; for example
            // "Sex,1;Level,30;Job,2" gives RoleSex 1, iRoleLevel 30 and RoleWork 2, and keys not
            // matched below are ignored.
            string[] split = role_para.Split(';');
            for (int j = 0; j < split.Length; j++)
            {
                string[] para = split[j].Split(',');
                if (para.Length <= 0)
                {
                    continue;
                }
                if (para[0] == "Sex")
                {
                    create.RoleSex = UtilTools.IntParse(para[1]);
                }
                if (para[0] == "Level")
                {
                    create.iRoleLevel = UtilTools.IntParse(para[1]);
                }
                if (para[0] == "Job")
                {
                    create.RoleWork = int.Parse(para[1]);
                }
                if (para[0] == "Cloth")
                {
                    create.RoleModel = para[1];
                }
                if (para[0] == "Weapon")
                {
                    create.RoleWeapon = para[1];
                }
                if (para[0] == "RoleCreateTime" && para[1].Length > 0 && para[0] != string.Empty)
                {
                    create.CreateRoleTime = int.Parse(para[1]);
                }
                if (para[0] == "RoleLoginTime" && para[1].Length > 0 && para[0] != string.Empty)
                {
                    create.iLastLoginTime = int.Parse(para[1]);
                }
                if (para[0] == "Nation")
                {
                    create.RoleNation = int.Parse(para[1]);
                }
                if (para[0].Equals("OsType") && !string.IsNullOrEmpty(para[1]))
                {
                    create.bindPlatform = int.Parse(para[1]);
                }
            }

            dicRoles.Add(create.Index, create);
        }
        // Sorting the key list puts the lowest slot index first, which becomes the fallback pick
        // in OnOpen.
        dicRoles.mList.Sort(CompareRoleIndex);
        UpdateLeftRoleListItems();
    }
    /// <summary>
    /// For keys from 0 to 3 this is a plain ascending compare; for example (2, 0) returns 1, so key
    /// 0 sorts first.
    /// </summary>
    private int CompareRoleIndex(int x, int y)
    {
        if (x >= 0 && y <= 3)
        {
            if (x > y)
                return 1;
            if (x < y)
                return -1;
            return 0;
        }
        return -1;
    }
    /// <summary>
    /// Closes whichever system prompt is shown; the optional parameter lets it serve as the
    /// prompt's OK callback.
    /// </summary>
    void OnPromptTypeOk(PromptType data = null)
    {
        if (UIManager.HasPanel<SystemPrompt>())
        {
            UIManager.HidePanel(UIManager.GetPanelScript<SystemPrompt>());
        }
    }
    /// <summary>
    /// World position of the anchor where the download button sits, or Vector3.zero when the anchor
    /// is not found.
    /// </summary>
    public Vector3 GetDownLoadPos()
    {
        if (gameObject.FindChild<Transform>("Root/BasePart/DownPanel/DownloadBtnPos") != null)
        {
            return gameObject.FindChild<Transform>("Root/BasePart/DownPanel/DownloadBtnPos").position;
        }
        else
        {
            return Vector3.zero;
        }
    }

    private void StartSpecialScreenFit()
    {
    }
    private void EndSpecialScreenFit()
    {
    }
}
