/*
 * Runs the game's login screen: it picks a server, takes account credentials, and starts a login
 * through the LogicLogin stages. OnInit looks up the widgets, binds the buttons and builds the
 * pooled server and area lists. OnOpen restores the saved user and server, loads URLs and the
 * version text, shows the notice, and starts a timer that refreshes the server list. The chosen
 * server is kept in serverInfo and copied into Config.mCurServerInfo and the game login stage.
 * Depending on the server's IsHttp flag and the platform plugin, a login click goes to the web
 * stage, the game stage or the platform SDK, and OnLoginResult reports the outcome.
 */
using Galletro.Client.Logic;
using Galletro.Client.Core;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System;
using DG.Tweening;
using System.Linq;
using System.Text.RegularExpressions;

public class LoginPanel : PanelLogic
{
    /// <summary>
    /// Button showing the last server used. UpdateLastServer fills it from Config.mCurServerInfo,
    /// and clicking it confirms that server again.
    /// </summary>
    private GameObject mLastServer;

    private GameObject serverListPanel;
    private Transform serverListParent;
    private Transform areaListParent;

    private GameObject tempServerList;
    private GameObject tempAreaList;

    /// <summary>
    /// Area item whose SelectedBg is currently shown, so the next area click or CloseServerList can
    /// turn it off. It is null while no area is highlighted.
    /// </summary>
    private GameObject lastAreaBtn;

    private FrameMovie _mFrameMovie;
    private Image mImgLogo;
    private GameObject group1;

    private Button btnAccount;
    private Button btnMainLogin;
    private Text lblMainServer;

    private UGUISprite imageServerState;

    private Text textVersion;

    /// <summary>
    /// Credentials held between saving, the input fields and the login stages. GetLocalInfo fills
    /// them from saved data, and the login handlers overwrite them from the fields.
    /// </summary>
    private string mstrUserName = string.Empty;
    private string mstrPassword = string.Empty;

    /// <summary>
    /// Filled from the "FastLogin" HTTP config value in LoadConfig. FastRegist posts to it, so
    /// LoadConfig must have run first.
    /// </summary>
    private string fastLoginUrl = string.Empty;

    Button btnMask;
    GameObject mainPanel;
    GameObject registPanel;
    GameObject accuntPanel;
    Button btnGuideLogin;
    Button btnRegist;
    Button btnLogin;
    InputField registName;
    InputField registPw;
    InputField sureRegistPw;
    Button btnRegistNow;
    Button btnRegistLogin;
    Button btnLoginNow;
    Button btnVisitor;

    InputField loginName; 
    InputField loginPw;

    Button googleSignBtn;

    /// <summary>
    /// List item last passed to SetCurSelectServer. It is deselected when another item is chosen.
    /// </summary>
    private ServerListItem curSelectServer;
    private Button btnQuality;

    /// <summary>
    /// Server chosen on this panel. It can differ from Config.mCurServerInfo until a login or
    /// confirm copies it across, and it may be null when no server is known.
    /// </summary>
    private ServerInfo serverInfo;
    private string logoPath;
    /// <summary>
    /// A jar URL pointing into the assets folder inside the application package. Only the WWW
    /// request in LoadLogo reads it, through logoPath.
    /// </summary>
    string path = "jar:file://" + Application.dataPath + "!/assets/";

    protected LoginPanel() : base("LoginPanel") { }

    /// <summary>
    /// Must run after the panel hierarchy exists. It registers the hidden Temp objects as pool
    /// templates, so the later PopPrefab calls clone from them.
    /// </summary>
    void InitServerList()
    {
        mLastServer = FindChild(gameObject, "ServerListPanelMask/ServerListPanel/LastServer/LastServerBtn");
        serverListPanel = FindChild(gameObject, "ServerListPanelMask");
        serverListParent = FindChild<Transform>(serverListPanel, "ServerListPanel/ServerList/Scroll/Viewport/List");
        areaListParent = FindChild<Transform>(serverListPanel, "ServerListPanel/AreaList/Scroll/Viewport/List");
        tempServerList = FindChild(serverListPanel, "ServerListPanel/ServerList/Scroll/Temp");
        tempAreaList = FindChild(serverListPanel, "ServerListPanel/AreaList/Scroll/Temp");
        serverListPanel.SetActive(false);

        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_AreaGrounpItem, tempAreaList);
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_ServerItem, tempServerList);

        BindButton(mLastServer.GetComponent<Button>(), OnClickLastServer, UIBase.ButtonAniType.shake, true, 0f, 118);
        // Tapping the list background closes the list and returns every pooled item.
        BindButton(FindChild<Button>(serverListPanel,"BG"),()=> CloseServerList(), UIBase.ButtonAniType.shake, true, 0f, 118);
    }


    void OpenServerList()
    {
        // The area highlight is reset before UpdateAreaList, which clicks the default area itself.
        lastAreaBtn = null;
        UpdateAreaList();
        serverListPanel.SetActive(true);
    }

    void CloseServerList()
    {
        // Each loop below keeps reading child 0, because i-- undoes the i++. The loop ends only
        // when PushPrefab takes the child out from under the parent and childCount falls to 0.
        if (lastAreaBtn != null) FindChild(lastAreaBtn, "SelectedBg").SetActive(false);
        lastAreaBtn = null;
        if (serverListParent != null)
            for (int i = 0; i < serverListParent.childCount; i++)
            {
                PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_ServerItem,serverListParent.GetChild(i).gameObject);
                i--;
            }

        if (areaListParent != null)
            for (int i = 0; i < areaListParent.childCount; i++)
            {
                PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_AreaGrounpItem, areaListParent.GetChild(i).gameObject);
                i--;
            }
        serverListPanel.SetActive(false);
    }

    /// <summary>
    /// Shows the last-server button only when the saved server's IP is still in the current server
    /// list, so a server that was removed is hidden. The status sprite name is "00" followed by 4
    /// minus the state, so state 1 gives "003" and state -1 gives "005".
    /// </summary>
    void UpdateLastServer()
    {
        if (Config.mCurServerInfo != null && ServerStateManager.GetInstance().serverList.ContainsKey(Config.mCurServerInfo.IP))
        {
            Text serverName = FindChild<Text>(mLastServer, "LastServerNameText");
            UGUISprite statusIcon = FindChild<UGUISprite>(mLastServer, "StatusIcon");

            serverName.text = Config.mCurServerInfo.Name;
            statusIcon.spriteName = "00" + (4 - Config.mCurServerInfo.State); 
            FindChild(mLastServer, "New").SetActive(Config.mCurServerInfo.NewService == 1);
            mLastServer.SetActive(true); 
        }
        else
        {
            mLastServer.SetActive(false);
        }
    }

    /// <summary>
    /// An area key that is missing leaves the list as it was. Otherwise the old items are pooled
    /// and one item is built for each server in the area. The first item is highlighted when
    /// nothing is selected. Otherwise only the first item whose IP and Name both match serverInfo
    /// is highlighted, and if none matches, no item is.
    /// </summary>
    void UpdateServerList(int areaIndex)
    {
        List<ServerInfo> serverinfoArray;
        if (!ServerStateManager.GetInstance().areaDic.TryGetValue(areaIndex, out serverinfoArray))
        {
            return;
        }

        if (serverListParent != null)
            for (int i = 0; i < serverListParent.childCount; i++)
            {
                PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_ServerItem, serverListParent.GetChild(i).gameObject);
                i--;
            }
		
        bool isSelected = false;
        for (int i = 0; i < serverinfoArray.Count; i++)
        {
            var serInfo = serverinfoArray[i];

            GameObject serverItemClone = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_ServerItem);
            serverItemClone.transform.AttachTo(serverListParent);
            serverItemClone.name = serInfo.ID.ToString();
            // A new ServerListItem component is added every time the item is popped.
            ServerListItem sServerListItem = serverItemClone.AddComponent<ServerListItem>();

            sServerListItem.Init();
            // The item gets a reference back to this panel, so a click on it can reach
            // SetCurSelectServer.
            sServerListItem.loginPanel = this;
            sServerListItem.Open(serInfo);
            sServerListItem.UpdateSelectGo(false);

            if (!isSelected)
            {
				if (serverInfo == null){
					sServerListItem.UpdateSelectGo (true);
					isSelected = true;
				}else
				{
					if (serverInfo.IP == serInfo.IP && serverInfo.Name == serInfo.Name)
					{
						sServerListItem.UpdateSelectGo (true);
						isSelected = true;
					}
				}
            }
        }
    }

    /// <summary>
    /// Nothing is built while areaDic is null or empty, which also keeps areaList[0] below from
    /// failing. Area items are added under areaListParent without clearing it first, and
    /// CloseServerList is what empties it.
    /// </summary>
    void UpdateAreaList()
    {
        if (ServerStateManager.GetInstance().areaDic == null || ServerStateManager.GetInstance().areaDic.Count <= 0)
            return;
        UpdateLastServer();
        var areaList = ServerStateManager.GetInstance().areaDic.Keys.ToList();


        for (int i = 0; i < areaList.Count; i++)
        {
            GameObject areaItem = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_AreaGrounpItem);
            areaItem.transform.AttachTo(areaListParent);
            // The GameObject name carries the area key. OnClickAreaBtn parses it back, and the
            // FindChild call below looks it up.
            areaItem.name = areaList[i].ToString();

            Text label = FindChild<Text>(areaItem, "AreaNameText");

            if (Config.mServerGroupDic.ContainsKey(areaList[i]))
            {
                label.text = Config.mServerGroupDic[areaList[i]];
            }
            else
            {
                // Areas with no configured group name use a localized format filled with the key,
                // so area 3 is labelled with the format's {0} replaced by 3.
                label.text = string.Format(TextManager.GetUIString("LoginPanel_ServerLiset_AreaName"), areaList[i]);
            }

            areaItem.SetActive(true);

            BindButton(areaItem.GetComponent<Button>(), () => { OnClickAreaBtn(areaItem); }, UIBase.ButtonAniType.shake, true, 0f, 118);

        }

        // The first area is the default unless the selected server's AreaGroupId is one of the
        // keys. Selecting the area then fills the server list.
        int index = areaList[0];

        if (serverInfo != null && areaList.Contains(serverInfo.AreaGroupId))
        {
            index = serverInfo.AreaGroupId;
        }

        var temp = areaListParent.FindChild(index.ToString());
        if (temp != null)
            OnClickAreaBtn(temp.gameObject);
    }

    /// <summary>
    /// Maps a server state to a localized status string in a color tag. For example, -1 gives
    /// yellow with ServerStatus01, 0 gives green with ServerStatus02, 1 gives blue with
    /// ServerStatus03, and 2 gives ServerStatus04. Any other value falls back to the same result as
    /// -1.
    /// </summary>
    public static string GetServerState(int state)
    {
        string curStatus = "ServerStatus0";
        string formatStr = TextManager.GetUIString("RolePanel_Bond_isActivated");
        switch (state)
        {
            case -1:
                return string.Format(formatStr, "yellow", TextManager.GetString(curStatus + 1));
            case 0:
                return string.Format(formatStr, "green", TextManager.GetString(curStatus + 2));
            case 1:
                return string.Format(formatStr, "blue", TextManager.GetString(curStatus + 3));
            case 2:
                return string.Format(formatStr, "read", TextManager.GetString(curStatus + 4));
        }

        return string.Format(formatStr, "yellow", TextManager.GetString(curStatus + 1));
    }

    /// <summary>
    /// Public entry for a list item's selection. A null info changes nothing. Otherwise the
    /// previous item is deselected, both the item and the info are stored, and the server is
    /// confirmed at once, which also closes the list.
    /// </summary>
    public void SetCurSelectServer(ServerListItem item, ServerInfo info)
    {
        if (info == null)
            return;

        if (curSelectServer != null)
        {
            curSelectServer.SetSelected(false);
        }

        curSelectServer = item;
        serverInfo = info;

        OnClickServerComfrimBtn();
    }

    private void OnClickAreaBtn(GameObject btn)
    {
        if (btn == null)
            return;

        if (lastAreaBtn != null) FindChild(lastAreaBtn, "SelectedBg").SetActive(false);
        FindChild(btn, "SelectedBg").SetActive(true);

        lastAreaBtn = btn;
        // The name must be the numeric area key set in UpdateAreaList, because int.Parse throws on
        // anything else.
        int index = int.Parse(btn.name);
        UpdateServerList(index);
    }

    /// <summary>
    /// Uses Config.mCurServerInfo as it is, and OnClickServerComfrimBtn reads its fields.
    /// </summary>
    void OnClickLastServer()
    {
        serverInfo = Config.mCurServerInfo;
        OnClickServerComfrimBtn();
    }

    /// <summary>
    /// Needs serverInfo to be non-null. A state outside the range from StateNew up to but not
    /// including StateStop shows a notice, with the server remark or a stock maintenance message
    /// when the remark is empty. The server is still selected and sent to the login stage either
    /// way.
    /// </summary>
    void OnClickServerComfrimBtn()
    {
        CloseServerList();
        lblMainServer.text = serverInfo.Name;
        imageServerState.spriteName = "00" + (4 - serverInfo.State);
        if (serverInfo.State < (int)StauesType.StateNew || serverInfo.State >= (int)StauesType.StateStop)
        {	
			SystemPrompt.ShowMsgBox(TextManager.GetUIString("DownloadPanel_Desc02"),
				string.IsNullOrEmpty(serverInfo.Sremark) ? ErrorCode.GetErrorStr((int)ErrorCode.EmStageErrorCode.DOSS_SERVER_MAINTENANCE_LIMIT, string.Empty) : serverInfo.Sremark,
				PromptType.Style.OK);
        }

        SetLogicLogin();
    }

    /// <summary>
    /// Only the game stage's IP and port change here. The user name and password are set later, in
    /// OnLoginSuccess.
    /// </summary>
    private void SetLogicLogin()
    {
        LogicLogin logicLogin = Instance.Get<Game>().GetLogic<LogicLogin>(EmLogicType.EM_LOGIC_TYPE_LOGIN);
        GameLoginStage stageLogin = logicLogin.StageLoginGame;
        stageLogin.ServerIP = serverInfo.IP;
        stageLogin.ServerPort = serverInfo.Port;
    }


    protected override void OnInit()
    {
        base.OnInit();

        // Path.Combine appends "Logo.png" after the trailing slash of the jar URL.
        logoPath = Path.Combine(path, "Logo.png");

        Config.isNorLogin = false;

        btnMask = FindChild<Button>(gameObject,"AccuntPanelMask");
        btnAccount = FindChild<Button>(gameObject, "Group1/AccuntBtn");
        btnMainLogin = FindChild<Button>(gameObject, "Group1/LoginInBtn");


        lblMainServer = FindChild<Text>(gameObject, "Group1/ServerListBtn/ServerListBtnText");

        mainPanel = FindChild(gameObject, "AccuntPanelMask/MainPanel");
        registPanel = FindChild(gameObject, "AccuntPanelMask/RegistPanel");
        accuntPanel = FindChild(gameObject, "AccuntPanelMask/AccuntPanel");
        btnGuideLogin = FindChild<Button>(gameObject, "AccuntPanelMask/MainPanel/GuideLoginBtn");
        btnRegist  = FindChild<Button>(gameObject, "AccuntPanelMask/MainPanel/RegisterBtn");
        btnLogin = FindChild<Button>(gameObject, "AccuntPanelMask/MainPanel/AccLoginInBtn");
        googleSignBtn = FindChild<Button>(gameObject, "AccuntPanelMask/MainPanel/GoogleSignBtn");
        registName = FindChild<InputField>(gameObject, "AccuntPanelMask/RegistPanel/UserName");
        registPw = FindChild<InputField>(gameObject, "AccuntPanelMask/RegistPanel/PassWord");
        sureRegistPw = FindChild<InputField>(gameObject, "AccuntPanelMask/RegistPanel/ComfirmPassWord");
        btnRegistNow = FindChild<Button>(gameObject, "AccuntPanelMask/RegistPanel/RegisterBtn");
        btnRegistLogin = FindChild<Button>(gameObject, "AccuntPanelMask/RegistPanel/AccLoginInBtn");
        btnLoginNow = FindChild<Button>(gameObject, "AccuntPanelMask/AccuntPanel/AccLoginInBtn");
        btnVisitor = FindChild<Button>(gameObject, "VisitorLoginBtn");
        loginName = FindChild<InputField>(gameObject, "AccuntPanelMask/AccuntPanel/UserName");
        loginPw = FindChild<InputField>(gameObject, "AccuntPanelMask/AccuntPanel/PassWord");
        btnQuality = FindChild<Button>(gameObject, "Group1/QualityBtn");

        // The frame movie is looked up only at MID quality or higher, so _mFrameMovie stays null
        // on lower settings. OnOpen shows it only at HIGH.
        if ((int)SystemSetting.ImageQuality >= (int)GameQuality.MID)
        {
            _mFrameMovie = FindChild<FrameMovie>(gameObject, "FrameMovie");
            _mFrameMovie.RegistMovieEvent((int)LobbyPanel.MovieType.MOVIE_BG_LOGIN, () => { _mFrameMovie.Finish();});
        }
        mImgLogo = FindChild<Image>(gameObject, "Logo");
        group1 = FindChild(transform.gameObject,"Group1");
        imageServerState = FindChild<UGUISprite>(gameObject, "Group1/ServerListBtn/Icon");
        textVersion = FindChild<Text>(gameObject, "Group1/Version");


        BindButtons();
        InitServerList();
    }

    /// <summary>
    /// The order matters. GetLocalInfo may set Config.mCurServerInfo from saved data, and
    /// SetLastServer then uses it or falls back to the recommended server. LoadConfig must come
    /// before any web login because it sets the web stage URL.
    /// </summary>
    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        group1.SetActive(true);


        // The account button is hidden when a platform user plugin handles accounts.
        btnAccount.gameObject.SetActive(!PluginManager.IsEnableUser());
        GetLocalInfo();
        LoadConfig();
        ShowNotive();
        SetLastServer();


		// After 1.6 seconds the logo is shown and its material's _Alpha is tweened from 0 to 1
		// over 1 second with an OutCubic ease.
		TimerManager.AddDelayTimer ("Logo",1.6f,delegate(object[] args) {
			mImgLogo.gameObject.SetActive(true);
			float tempValue = 0f;
			DOTween.To(()=> tempValue, x=> tempValue = x,1, 1).SetEase(Ease.OutCubic).OnUpdate(()=>{
				mImgLogo.material.SetFloat("_Alpha",tempValue);
			});
		});

        if (_mFrameMovie != null && SystemSetting.ImageQuality == GameQuality.HIGH)
        {
            _mFrameMovie.gameObject.SetActive(true);
        }

        LogicLogin logicLogin = Instance.Get<Game>().GetLogic<LogicLogin>(EmLogicType.EM_LOGIC_TYPE_LOGIN);

        // Login results reach this panel only while it is open. OnClose clears the callback again.
        logicLogin.LoginCB = OnLoginResult;

		GameVisualObjectController goController = (GameVisualObjectController)Instance.Get<Game>().VisualController;
		if (goController != null && btnMainLogin != null)
		{
			goController.RegisterGameObject((int)EmVisualControllerObjType.EM_GAMEOBJ_TYPE_LOGIN_BT_LOGIN, btnMainLogin.gameObject);
		}

        if (Instance.Contains<LoginStageLoader>())
        {
            Instance.Get<LoginStageLoader>().CameraAnimation();
        }

        // The server list is refreshed through the "LoginPanelRequestServerList" timer, which
        // OnClose destroys.
        TimerManager.AddTimer("LoginPanelRequestServerList", 15.0f, (args) =>
        {
            RequestServerList();
        });
    }

    /// <summary>
    /// Coroutine that waits for the WWW request for logoPath to finish and then passes the
    /// downloaded texture to the callback.
    /// </summary>
    IEnumerator LoadLogo(Action<Texture2D> callback)
    {
        WWW logo = new WWW(logoPath);
        yield return logo;
        callback(logo.texture);
    }

    /// <summary>
    /// Undoes what OnOpen set up: the refresh timer, the visual-object registration of the login
    /// button, the LoginCB hook and the logo timer. The Game instance is checked first because it
    /// may already be gone when the panel closes.
    /// </summary>
    protected override void OnClose(bool pushSelf)
    {
        TimerManager.Destroy("LoginPanelRequestServerList");

        GameVisualObjectController goController = (GameVisualObjectController)Instance.Get<Game>().VisualController;

        if (goController != null)
        {
            goController.RemoveGameObject((int)EmVisualControllerObjType.EM_GAMEOBJ_TYPE_LOGIN_BT_LOGIN);
        }

        base.OnClose(pushSelf);

        if (Instance.Contains<Game>())
        {
            LogicLogin logicLogin = Instance.Get<Game>().GetLogic<LogicLogin>(EmLogicType.EM_LOGIC_TYPE_LOGIN);

		    if (logicLogin != null)
                logicLogin.LoginCB = null;
        }

		TimerManager.Destroy ("Logo");
      
    }

    void BindButtons()
    {
        BindImage(mImgLogo, ResourceDefine.NewPath + "Logo1");

        BindButton("ServerListBtn", OnClickServerListBtn, UIBase.ButtonAniType.shake, false, false, 118);
        BindButton("NoticeBtn", () => { UIManager.CreatePanel<NoticePanelU>(true, NoticePanelU.NoticeStyle.NOTICE, null, new Action(OnClickNoticeComfirmBtn)); }, UIBase.ButtonAniType.shake, false, false, 118);
        BindButton("ProtocolBtn", () => { UIManager.CreatePanel<NoticePanelU>(true, NoticePanelU.NoticeStyle.PROTOCOL, new Action(OnClickNoticeComfirmBtn), null); }, UIBase.ButtonAniType.shake, false, false, 118);

        BindButton("LoginInBtn", OnClickLoginBtn, UIBase.ButtonAniType.shake, false, false, 118);

        // The account button opens the main account panel and hides Group1.
        BindButton("AccuntBtn", () => { ShowAccMain(true); }, UIBase.ButtonAniType.shake, false, false, 118);

        // The mask's default action closes the account panels and shows Group1 again. The register
        // and login buttons rebind it so that one tap goes back to the main panel and restores
        // this default.
        BindButton(btnMask,()=>{btnMask.gameObject.SetActive(false);group1.SetActive(true); },UIBase.ButtonAniType.shake, true, 0f, 118);
        BindButton(btnGuideLogin, OnLogicGuideLogin, UIBase.ButtonAniType.shake, true, 0f, 118);
        BindButton(btnRegist, () => {
            registPanel.SetActive(true);
            mainPanel.SetActive(false);
            BindButton(btnMask, () => {
                registPanel.SetActive(false);
                mainPanel.SetActive(true);
                BindButton(btnMask, () => { btnMask.gameObject.SetActive(false); group1.SetActive(true); }, UIBase.ButtonAniType.shake, true, 0f, 118);
            }, UIBase.ButtonAniType.shake, true, 0f, 118);
        }, UIBase.ButtonAniType.shake, true, 0f, 118);
        BindButton(btnLogin, () => {
            accuntPanel.SetActive(true);
            mainPanel.SetActive(false);
            BindButton(btnMask, () => {
                accuntPanel.SetActive(false);
                mainPanel.SetActive(true);
                BindButton(btnMask, () => { btnMask.gameObject.SetActive(false); group1.SetActive(true); }, UIBase.ButtonAniType.shake, true, 0f, 118);
            }, UIBase.ButtonAniType.shake, true, 0f, 118);
        }, UIBase.ButtonAniType.shake, true, 0f, 118);
        BindButton(btnRegistNow, () => { OnClickRegistBtn(false); }, UIBase.ButtonAniType.shake, true, 0f, 118);
        BindButton(btnRegistLogin, () => { OnClickRegistBtn(true); }, UIBase.ButtonAniType.shake, true, 0f, 118);
        // The typed name and password are copied into the fields first, and then the same login
        // path as the main button runs.
        BindButton(btnLoginNow, () => { OnClickAccLoginInBtn(); OnClickLoginBtn(); }, UIBase.ButtonAniType.shake, true, 0f, 118);
        BindButton(btnVisitor, OnLogicGuideLogin, UIBase.ButtonAniType.shake, true, 0f, 118);
        BindButton(btnQuality, () => {
            UIManager.CreatePanel<QualitySelectPanel>();
        }, UIBase.ButtonAniType.shake, true, 0f, 118);

    }

    /// <summary>
    /// Hides the notice panel if one exists and, on a first run, opens the quality selection.
    /// </summary>
    void OnClickNoticeComfirmBtn()
    {
        if (UIManager.HasPanel<NoticePanelU>())
        {
            UIManager.HidePanel(UIManager.GetPanelScript<NoticePanelU>());
        }

        if (SystemSetting.First)
        {
            UIManager.CreatePanel<QualitySelectPanel>();
        }
    }

    /// <summary>
    /// All work runs in the CheckEnoughMemory callback. With no server, a tip is shown and the
    /// account panels are reset. With no user name and no plugin accounts, the account panel opens
    /// instead. Otherwise the server and credentials are saved and the login is sent on one of
    /// three paths.
    /// </summary>
    public void OnClickLoginBtn()
    {
        PlatformUtils.CheckEnoughMemory(false, () =>
        {
        	if (serverInfo == null) {
				SystemPrompt.ShowMsgBox(TextManager.GetUIString("UI_Tips"), TextManager.GetUIString("LoginPanel_Tip5"), PromptType.Style.OK);
	            mainPanel.gameObject.SetActive(true);
	            btnMask.gameObject.SetActive(false);
	            registPanel.gameObject.SetActive(false);
	            accuntPanel.gameObject.SetActive(false);
	            group1.SetActive(true);
				return;
			}

            if (string.IsNullOrEmpty(mstrUserName) && !PluginManager.IsEnableUser())
            {
                ShowAccMain(true);
                return;
            }

            Config.mCurServerInfo = serverInfo;

            // The server and user name are saved (the password is not kept) before the user name
            // and password are reread from the input fields below, so the name stored is the one
            // held before this click.
            Config.SaveLocalLoginInfo(mstrUserName, mstrPassword, Config.mCurServerInfo.Name, Config.mCurServerInfo.IP);

            LogicLogin logicLogin = Instance.Get<Game>().GetLogic<LogicLogin>(EmLogicType.EM_LOGIC_TYPE_LOGIN);
            if (!PluginManager.IsEnableUser())
            {
                // The credentials are reread from the UserName and PassWord objects that FindChild
                // resolves.
                mstrUserName = FindChild<InputField>(gameObject, "UserName").text;
                mstrPassword = FindChild<InputField>(gameObject, "PassWord").text;
                Debug.Log("OnClickLoginBtn:" + mstrUserName);
                // IsHttp == 1 sends the login through the web stage. Other values log straight
                // into the game server with the typed credentials.
                if (Config.mCurServerInfo.IsHttp == 1 )
                {
                    logicLogin.IsChargeLogin = true;
                    OnLocalLoginSuccess(mstrUserName, mstrPassword);
                }
                    
                else
                {
                    logicLogin.IsChargeLogin = false;
                    OnLoginSuccess(mstrUserName, mstrPassword);
                }
            }
            else
            {
                logicLogin.IsChargeLogin = true;                
                // With plugin accounts the platform SDK runs the login. OnThridLoginSuccess then
                // receives its result.
                PlatformUtils.instance.Login();
            }

        });
    }

    /// <summary>
    /// The checks run in order: an empty name or password returns without a message, then the name
    /// needs at least one ASCII letter, must not contain characters in the CJK range U+4E00 to
    /// U+9FA5, must have a matching confirmation, and must have a password of at least 6
    /// characters. For example, "abc" with the password "12345" passes the name checks and stops at
    /// the length check. The bLogin argument is not read here.
    /// </summary>
    void OnClickRegistBtn(bool bLogin)
    {
        if (string.IsNullOrEmpty(registName.text) || string.IsNullOrEmpty(registPw.text))
        {
            return;
        }
        if(!Regex.IsMatch(registName.text, "[a-zA-Z]"))
        {
            SystemPrompt.ShowMsgBox(string.Empty, TextManager.GetUIString("LoginPanel_Tip1"), PromptType.Style.OK);
            return;
        }
        if (Regex.IsMatch(registName.text, "[\u4e00-\u9fa5]"))
        {
            SystemPrompt.ShowMsgBox(string.Empty, TextManager.GetUIString("LoginPanel_Tip4"), PromptType.Style.OK);
            return;
        }

        if (!registPw.text.Equals(sureRegistPw.text))
        {
            SystemPrompt.ShowMsgBox(string.Empty, TextManager.GetUIString("LoginPanel_Tip2"), PromptType.Style.OK);
            return;
        }
        if (registPw.text.Length < 6)
        {
            SystemPrompt.ShowMsgBox(string.Empty, TextManager.GetUIString("LoginPanel_Tip3"), PromptType.Style.OK);
            return;
        }
        StringBuilder rnBuilder = new StringBuilder();
        rnBuilder.Append("account=" + registName.text);
        rnBuilder.Append("&password=" + registPw.text);
        rnBuilder.Append("&repassword=" + sureRegistPw.text);
        Config.mCurServerInfo = serverInfo;
        // The saved user name is the one held before this registration. The new name and
        // password are assigned just below.
        Config.SaveLocalLoginInfo(mstrUserName, mstrPassword, Config.mCurServerInfo.Name, Config.mCurServerInfo.IP);

        LogicLogin logicLogin = Instance.Get<Game>().GetLogic<LogicLogin>(EmLogicType.EM_LOGIC_TYPE_LOGIN);

        // The new name and password go straight into the same login path as OnClickLoginBtn.
        mstrUserName = registName.text;
        mstrPassword = registPw.text;

        if (Config.mCurServerInfo.IsHttp == 1)
        {
            logicLogin.IsChargeLogin = true;
            OnLocalLoginSuccess(mstrUserName, mstrPassword);
        }
        else
        {
            logicLogin.IsChargeLogin = false;
            OnLoginSuccess(mstrUserName, mstrPassword);
        }
    }


    /// <summary>
    /// Copies the account-panel fields into the stored credentials and returns to the main view. It
    /// does not log in by itself.
    /// </summary>
    void OnClickAccLoginInBtn()
    {
        mstrUserName = loginName.text;
        mstrPassword = loginPw.text;
        btnMask.gameObject.SetActive(false);
        group1.SetActive(true);
    }

    /// <summary>
    /// True shows the mask with only the main account panel and hides Group1. False hides the mask
    /// and main panel and shows Group1, so the register and account panels are hidden either way.
    /// </summary>
    void ShowAccMain(bool bShow)
    {
        btnMask.gameObject.SetActive(bShow);
        mainPanel.gameObject.SetActive(bShow);
        registPanel.gameObject.SetActive(!bShow);
        accuntPanel.gameObject.SetActive(!bShow);
        group1.SetActive(!bShow);
    }

    private void OnClickServerListBtn()
    {
        OpenServerList();
    }
		
    /// <summary>
    /// Loads the saved credentials along with the server name and IP. The saved server is restored
    /// only if an entry in Config.mDictServerList matches both the name and the IP, and the first
    /// match is used. Otherwise Config.mCurServerInfo keeps its current value.
    /// </summary>
    void GetLocalInfo()
    {
        string name = string.Empty;
        string ip = string.Empty;
        Config.GetLocalLoginInfo(ref mstrUserName, ref mstrPassword, ref name, ref ip);

        var server = Config.mDictServerList.Where((ServerInfo info) =>
        {
            return (info.Name == name && info.IP == ip);
        }
        ).ToList();

        if (server.Count > 0)
        {
            Config.mCurServerInfo = server[0];
            LogicLogin logicLogin = Instance.Get<Game>().GetLogic<LogicLogin>(EmLogicType.EM_LOGIC_TYPE_LOGIN);
            GameLoginStage stageLogin = logicLogin.StageLoginGame;
            stageLogin.ServerIP = Config.mCurServerInfo.IP;
            stageLogin.ServerPort = Config.mCurServerInfo.Port;
        }
    }

    /// <summary>
    /// A saved server wins over the recommended one. The saved user name, and the password typed
    /// earlier in this run if any, are also filled into the login fields.
    /// </summary>
    void SetLastServer()
    {
        if (Config.mCurServerInfo == null)
        {
            SetRecommendServer();
        }
        else
        {
            serverInfo = Config.mCurServerInfo;
            lblMainServer.text = Config.mCurServerInfo.Name;
            loginName.text = mstrUserName;
            loginPw.text = mstrPassword;
            // Same sprite rule as elsewhere: state 0 gives "004".
            imageServerState.spriteName = "00" + (4 - serverInfo.State);
        }
    }

    /// <summary>
    /// Same state range test as OnClickServerComfrimBtn, but it shows the raw remark and does
    /// nothing when no server is selected.
    /// </summary>
    void CheckServerInfo()
    {
        	if (serverInfo != null)
        	{
		        if (serverInfo.State < (int)StauesType.StateNew || serverInfo.State >= (int)StauesType.StateStop)
		        {
					SystemPrompt.ShowMsgBox(TextManager.GetUIString("DownloadPanel_Desc02"), serverInfo.Sremark, PromptType.Style.OK);
		        }
			}
    }

    /// <summary>
    /// Uses the server manager's recommended server when there is one and pushes it to the game
    /// login stage. Otherwise only the "NoServer" text is shown, and serverInfo keeps its previous
    /// value.
    /// </summary>
    private void SetRecommendServer()
    {
        ServerInfo data = ServerStateManager.GetInstance().GetRecommendServerInfo();

        if (data != null)
        {
            serverInfo = data;
            lblMainServer.text = data.Name;
            imageServerState.spriteName = "00" + (4 - data.State);
            SetLogicLogin();
        }
        else
        {
            lblMainServer.text = TextManager.GetUIString("NoServer");
        }
    }

    /// <summary>
    /// Reuses an open notice panel by updating its content, so opening the login screen twice does
    /// not stack two notices.
    /// </summary>
    void ShowNotive()
    {
        if (UIManager.HasPanel<NoticePanelU>())
        {
            UIManager.GetPanelScript<NoticePanelU>().UpdateContext(NoticePanelU.NoticeStyle.NOTICE, null, OnClickNoticeComfirmBtn);
        }
        else
        {
            UIManager.CreatePanel<NoticePanelU>(true, NoticePanelU.NoticeStyle.NOTICE, null, new Action(OnClickNoticeComfirmBtn));
        }
    }

    void LoadConfig()
    {

        fastLoginUrl = Config.GetStringHttpVal("FastLogin");

        LogicLogin logicLogin = Instance.Get<Game>().GetLogic<LogicLogin>(EmLogicType.EM_LOGIC_TYPE_LOGIN);

        logicLogin.StageLoginWeb.Url = Config.GetStringHttpVal("AccLoginUrl");


        textVersion.text = string.Format("App {0}\n v{1}.{2}.{3}.{4}", Config.packageInfo.versionName, Config.packageInfo.versionCode, Config.remotedALLVersion, Config.remotedRVLVersion, Config.remotedLVLVersion);
    }

    /// <summary>
    /// Logs in with the guide account from the HTTP config. The locals shadow the fields, so the
    /// values reach mstrUserName and mstrPassword only through the input fields and
    /// OnClickAccLoginInBtn. The login method is PASSWORD for the two calls and is left as
    /// THIRDPARTY afterward, whatever it was before.
    /// </summary>
    void OnLogicGuideLogin()
    {
        PlatformUtils.loginMethod = PlatformLoginMethod.PASSWORD;
        string mstrUserName = Config.GetStringHttpVal("GuideAccount");
        string mstrPassword = Config.GetStringHttpVal("GuidePassword");

        loginName.text = mstrUserName;
        loginPw.text = mstrPassword;


        OnClickAccLoginInBtn();
        OnClickLoginBtn();
        PlatformUtils.loginMethod = PlatformLoginMethod.THIRDPARTY;
    }


    /// <summary>
    /// Public callback for a platform login. The uid and token are put on the web stage as a
    /// third-party login, and platform is only logged.
    /// </summary>
    public void OnThridLoginSuccess(string uid, string pwd, string platform, string extInfo = "")
    {
        LogicLogin login = Instance.Get<Game>().GetLogic<LogicLogin>(EmLogicType.EM_LOGIC_TYPE_LOGIN);

        WebLoginStage loginStage = login.StageLoginWeb;
        loginStage.UID = uid;
        loginStage.Token = pwd;
        loginStage.extInfo = extInfo;
        loginStage.bThirdLogin = true;
        Debug.Log("OnThridLoginSuccess uid:" + uid + " platform:" + platform);

        login.StartWith(loginStage);
    }

    /// <summary>
    /// In whitelist mode only the account id is sent and the login counts as third-party. Otherwise
    /// the user name and password are sent as a normal web login.
    /// </summary>
    void OnLocalLoginSuccess(string userName, string pwd)
    {
        LogicLogin login = Instance.Get<Game>().GetLogic<LogicLogin>(EmLogicType.EM_LOGIC_TYPE_LOGIN);

        WebLoginStage loginStage = login.StageLoginWeb;

        if (Config.useWriteListLogin)
        {
            loginStage.AccountId = userName;
            loginStage.bThirdLogin = true;
        }
        else
        {
            loginStage.UserName = userName;
            loginStage.Password = pwd;
            loginStage.bThirdLogin = false;
        }

        login.StartWith(loginStage);
    }

    /// <summary>
    /// Shows a message for account and connection failures and then fires a pooled
    /// ClientEventConnectEnd. Success and unknown results fire nothing. A non-empty errorCode must
    /// be numeric text, because int.Parse throws otherwise.
    /// </summary>
    void OnLoginResult(EmLoginResult result, string errorCode = "")
    {
        bool bError = false;

        Debug.LogError("Login Panel OnLoginResult:" + result.ToString()+" error Code:"+errorCode);

        switch (result)
        {
            case EmLoginResult.EM_LOGIN_RESULT_ACC_ERROR:
                {
                    var errStr = TextManager.GetString("LoginPanel_AccuntError");
                    if (!string.IsNullOrEmpty(errorCode))
                    {
                        errStr = ErrorCode.GetErrorStr(int.Parse(errorCode), errStr);
                    }
                    SystemPrompt.ShowMsgBox(TextManager.GetUIString("UI_Tips"), errStr, PromptType.Style.OK);
                    // After an account error the login fields are cleared so that the stale
                    // credentials are not sent again.
                    loginPw.text = string.Empty;
                    loginName.text = string.Empty;
                    bError = true;
                    break;
                }

            case EmLoginResult.EM_LOGIN_RESULT_CON_ERROR:
            case EmLoginResult.EM_LOGIN_RESULT_TRANS_FAILED:
            case EmLoginResult.EM_LOGIN_RESULT_WEB_FAILED:
            case EmLoginResult.EM_LOGIN_RESULT_WEB_ST_FAILED:
                {
                    var errStr = TextManager.GetSysString("ConnectFail");
                    if (!string.IsNullOrEmpty(errorCode))
                    {
                        // The maintenance code shows the selected server's own remark when it has
                        // one. This reads serverInfo, so a server must be selected.
                        if (errorCode == ((int)ErrorCode.EmStageErrorCode.DOSS_SERVER_MAINTENANCE_LIMIT).ToString() && !string.IsNullOrEmpty(serverInfo.Sremark))
                        {
                            errStr = serverInfo.Sremark;
                        }
                        else
                        {
                            errStr = ErrorCode.GetErrorStr(int.Parse(errorCode), errStr);
                        }
                    }

                    SystemPrompt.ShowMsgBox(
                        TextManager.GetUIString("UI_Tips"),
                        errStr,
                        PromptType.Style.OK,
                        data => 
                        { 
                            // Closing the connection-error box logs out of the platform session.
                            PlatformUtils.instance.Logout(string.Empty); 
                        }
                    );

                    bError = true;
                    break;
                }
            case EmLoginResult.EM_LOGIN_RESULT_SUCCESS:
                break;
            default:
                break;
        }

        if (bError)
        {
            // The event is created from its pool, fired, and then returned to the same pool.
            ClientEventConnectEnd conEndEvent = TEventsPool<ClientEventConnectEnd>.Instance().Create();
            Events<ClientEventConnectEnd>.Fire(conEndEvent);
            TEventsPool<ClientEventConnectEnd>.Instance().Destory(conEndEvent);
        }
    }

    /// <summary>
    /// Adds a temporary ConfigUpdater, runs its LoadServerList coroutine on this panel, and removes
    /// the component in the completion callback. If the selected server's IP is missing from the
    /// new list, the selection falls back to the recommended server. Otherwise its name and status
    /// icon are refreshed.
    /// </summary>
    private void RequestServerList()
    {
        Debug.Log("request serverlist on login panel");
        var configUpdater = gameObject.AddComponent<ConfigUpdater>();

        if (configUpdater != null)
        {
            StartCoroutine(configUpdater.LoadServerList(() =>
            {
                Destroy(configUpdater);
                if (serverInfo != null && !ServerStateManager.GetInstance().serverList.ContainsKey(serverInfo.IP))
                {
                    serverInfo = null;
                }

                if (serverInfo == null)
                {
                    SetRecommendServer();
                }
                else
                {
                    lblMainServer.text = serverInfo.Name;
                    imageServerState.spriteName = "00" + (4 - serverInfo.State);
                }
            }));
        }
    }

    /// <summary>
    /// Without a selected server the list is opened instead. Otherwise the game stage gets the
    /// credentials and the server address and is started.
    /// </summary>
    void OnLoginSuccess(string strUserName, string strPassword)
    {
        if (serverInfo == null)
        {
            OpenServerList();
            return;
        } 

        Config.mCurServerInfo = serverInfo;
        LogicLogin logicLogin = Instance.Get<Game>().GetLogic<LogicLogin>(EmLogicType.EM_LOGIC_TYPE_LOGIN);
        GameLoginStage stageLogin = logicLogin.StageLoginGame;
        stageLogin.UserName = strUserName;
        stageLogin.Password = strPassword;
        stageLogin.ServerIP = Config.mCurServerInfo.IP;
        stageLogin.ServerPort = Config.mCurServerInfo.Port;
        logicLogin.StartWith(stageLogin);
    }

    /// <summary>
    /// Blocking form POST to url with the device's unique identifier as a header. The body is
    /// encoded with Encoding.Default, the reply is read as UTF-8, and the raw text is returned.
    /// Network or HTTP errors from GetRequestStream or GetResponse propagate to the caller.
    /// </summary>
    string Regist(string url, string data)
    {
        string result = string.Empty;
        Uri uri = new Uri(url);
        HttpWebRequest httpRequest = WebRequest.Create(uri) as HttpWebRequest;
        httpRequest.Method = "POST";
        httpRequest.ContentType = "application/x-www-form-urlencoded";
        httpRequest.Accept = "application/json";

        httpRequest.Headers.Add(string.Format("X-JB-Id:{0}", SystemInfo.deviceUniqueIdentifier));
        byte[] data1 = Encoding.Default.GetBytes(data);
        httpRequest.ContentLength = data1.Length;
        using (var stream = httpRequest.GetRequestStream())
        {
            stream.Write(data1, 0, data1.Length);
            stream.Close();
        }

        using (HttpWebResponse httpResponse = httpRequest.GetResponse() as HttpWebResponse)
        {
            StreamReader reader = new StreamReader(httpResponse.GetResponseStream(), Encoding.UTF8);
            result = reader.ReadToEnd();
        }

        return result;
    }

    /// <summary>
    /// Same request pattern as Regist but without a body, sent to fastLoginUrl. It returns the
    /// reply text.
    /// </summary>
    string FastRegist()
    {
        string result = string.Empty;

        Uri uri = new Uri(fastLoginUrl);
        HttpWebRequest httpRequest = WebRequest.Create(uri) as HttpWebRequest;
        httpRequest.Method = "POST";
        httpRequest.ContentType = "application/x-www-form-urlencoded";
        httpRequest.Accept = "application/json";

        httpRequest.Headers.Add(string.Format("X-JB-Id:{0}", SystemInfo.deviceUniqueIdentifier));
        
        using (HttpWebResponse httpResponse = httpRequest.GetResponse() as HttpWebResponse)
        {
            StreamReader reader = new StreamReader(httpResponse.GetResponseStream(), Encoding.UTF8);
            result = reader.ReadToEnd();
        }

        return result;
    }

    /// <summary>
    /// A code of "10000" counts as success: after the box is dismissed, the registered name and
    /// password are copied into the login fields and, when bLogin is set, the login runs. Any other
    /// code is looked up in ErrorCode, and the registration fields are cleared on dismissal. A null
    /// dictionary is only logged.
    /// </summary>
    void CheckJsonInfo(Dictionary<string, object> info, bool bLogin)
    {
        if (info != null)
        {
            if (info.ContainsKey("code") && info["code"].ToString().Equals("10000"))
            {
                SystemPrompt.ShowMsgBox(string.Empty, "注册成功", PromptType.Style.OK, data =>
                {
                    loginName.text = registName.text;
                    loginPw.text = registPw.text;
                    btnMask.gameObject.SetActive(false);
                    registPanel.gameObject.SetActive(false);
                    group1.SetActive(true);
                    if (bLogin)
                    {
                        OnClickAccLoginInBtn();
                        OnClickLoginBtn();
                    }
                });
            }
            else
            {
                string errString = "注册失败";
                if (info.ContainsKey("code"))
                {
                    // The code must be numeric text, because int.Parse throws otherwise.
                    errString = ErrorCode.GetErrorStr(int.Parse(info["code"].ToString()), errString);

                }
                SystemPrompt.ShowMsgBox(string.Empty, errString, PromptType.Style.OK, data =>
                {
                    registName.text = string.Empty;
                    registPw.text = string.Empty;
                    sureRegistPw.text = string.Empty;
                });
            }
        }
        else
        {
            LogSystem.LogError("Error JsonInfo！");
        }
    }
}
