/*
 * Builds the player settings screen. OnInit looks up its controls and wires the buttons for role
 * change, going offline and a redeem-code popup. It then loads saved SystemSetting values into the
 * toggles and sliders, and only after that binds handlers that write changes straight back.
 * Picture quality and the on-screen role count are held locally in selectGameQuality and
 * screenCount, which the quality tabs and the role slider set, and they are committed only in
 * OnClose along with a message to the server. While the panel is open it listens on four
 * SystemSetting callbacks and applies music and sound changes to SoundControl; OnClose removes
 * them.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 设置
/// </summary>
public class PlayerSettingPanel : PanelLogic
{
    private Button backBtn;
    private Button changeRoleBtn;
    private Button offLineBtn;
    private Button helpBtn;
    private Button annoceBtn;
    private Button giftBtn;
    private Button accBtn;
    private Button cdKeyBtn;
    private Button cdKeyCloseBtn;
    private Button comittBtn;
    private Toggle musicToggle;
    private Toggle cgSoundToggle;
    private Toggle effectToggle;
    private Toggle imageEffectToggle;
    private Toggle checkFps;
    private Slider musicSlider;
    private Slider effectSlider;
    private Slider screenRolesSlider;
    private Slider sensitivitySlider;
    private Text musicVol;
    private Text effectVol;
    private Text rolesNum;
    private Text lblSensitivity;
    private InputField cdKeyInput;
    private GameObject cdKeyPanel;
    /// <summary>
    /// Quality picked on the tabs; it is copied to SystemSetting.ImageQuality only when the panel
    /// closes.
    /// </summary>
    private GameQuality selectGameQuality;
    /// <summary>
    /// Role count shown on the slider; UpdateScreenCount writes it to SystemSetting.ScreenCount and
    /// sends it to the server on close.
    /// </summary>
    private int screenCount;

    /// <summary>
    /// Order of the quality tabs: each value is the index of its tab in InitQualityTabDic's array,
    /// and HIGH + 1 gives the array length of four.
    /// </summary>
    enum QualityTab
    {
        SUPERLOW,
        LOW,
        MIDDLE,
        HIGH
    }

    public PlayerSettingPanel(string name) : base(name)
    {
    }

    /// <summary>
    /// 初始化界面
    /// </summary>
    protected override void OnInit()
    {
        gameObject.SetActive(false);
        cdKeyInput = gameObject.FindChild<InputField>("CDKeyInput");
        comittBtn = gameObject.FindChild<Button>("confirmBtn");
        cdKeyCloseBtn = gameObject.FindChild<Button>("closeBtn");
        cdKeyPanel = gameObject.FindChild("CDKeyPanel");
        backBtn = gameObject.FindChild<Button>("LeftTopPanel/Image/backBtn");
        changeRoleBtn = gameObject.FindChild<Button>("CenterPanel/LeftPart/Grid/changeRole");
        offLineBtn = gameObject.FindChild<Button>("CenterPanel/LeftPart/Grid/offLine");
        helpBtn = gameObject.FindChild<Button>("CenterPanel/LeftPart/Grid/help");
        annoceBtn = gameObject.FindChild<Button>("CenterPanel/LeftPart/Grid/pronuce");
        giftBtn = gameObject.FindChild<Button>("CenterPanel/LeftPart/Grid/gift");
        accBtn = gameObject.FindChild<Button>("CenterPanel/LeftPart/accountInfo");
        cdKeyBtn = gameObject.FindChild<Button>("CenterPanel/LeftPart/Grid/CDKey");
        musicToggle = gameObject.FindChild<Toggle>("CenterPanel/RightPart/MusicEffect/music/Toggle");
        cgSoundToggle = gameObject.FindChild<Toggle>("CenterPanel/RightPart/MusicEffect/RoleSoundToggle");
        effectToggle = gameObject.FindChild<Toggle>("CenterPanel/RightPart/MusicEffect/effect/Toggle");
        imageEffectToggle = gameObject.FindChild<Toggle>("CenterPanel/RightPart/ViewEffect/ImageEffectToggle");
        checkFps = gameObject.FindChild<Toggle>("CenterPanel/RightPart/ViewEffect/FramesDetectionToggle");
        musicSlider = gameObject.FindChild<Slider>("CenterPanel/RightPart/MusicEffect/music/Slider");
        effectSlider = gameObject.FindChild<Slider>("CenterPanel/RightPart/MusicEffect/effect/Slider1");
        screenRolesSlider = gameObject.FindChild<Slider>("CenterPanel/RightPart/ScreenRoles/Slider2");
        sensitivitySlider = gameObject.FindChild<Slider>("CenterPanel/RightPart/ScreenRoles/LensSensitivity/Slider2");
        musicVol = gameObject.FindChild<Text>("CenterPanel/RightPart/MusicEffect/music/musicVol");
        effectVol = gameObject.FindChild<Text>("CenterPanel/RightPart/MusicEffect/effect/effectVol");
        rolesNum = gameObject.FindChild<Text>("CenterPanel/RightPart/ScreenRoles/roleNum");
        lblSensitivity = gameObject.FindChild<Text>("CenterPanel/RightPart/ScreenRoles/LensSensitivity/roleNum");

        BindButton(backBtn, delegate
        {
            HideSelf();
        });
        BindButton(changeRoleBtn, delegate
        {
            // Asks for confirmation first. On OK, a player in team mode sends the leave-team
            // message before Logout is called, so that message goes out while still logged in.
            SystemPrompt.ShowMsgBox(string.Empty, TextManager.GetUIString("LoginChangeRole"),
                PromptType.Style.CANCEL_OK, (data)=>
                {
                    if (GameSceneManager.GetSceneMode() == SceneMode.TeamWork)
                        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TEAM, (int)TeamPanel.SubMessageId.LeaveTeam);
                    PlatformUtils.instance.Logout();
                });
        });

        BindButton(cdKeyBtn, delegate
        {
            // Clears any previous code so the popup opens empty each time.
            cdKeyInput.text = string.Empty;
            cdKeyPanel.SetActive(true);
        });

        BindButton(cdKeyCloseBtn, delegate
        {
            cdKeyPanel.SetActive(false);
        });

        // Sends the entered code as-is with sub-id 4 and closes the popup at once, without waiting
        // for a reply.
        BindButton(comittBtn, delegate
        {
            // 发送事件  
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GMCC_MSG, 4, cdKeyInput.text);
            cdKeyPanel.SetActive(false);
        });

        BindButton(offLineBtn, delegate
        {
            // Sends the escape-lock message only after the player confirms.
            SystemPrompt.ShowMsgBox(string.Empty, TextManager.GetUIString("ConfirmEscapeLock"),
                PromptType.Style.CANCEL_OK, (data) =>
                {
                    GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_ESCAPE_LOCK);
                });
        });

        BindButton(helpBtn, delegate
        {
            GameScene.mainScene.DrawGridData();
        });

        BindButton(annoceBtn, delegate
        {

        });

        BindButton(giftBtn, delegate
        {

        });

        BindButton(accBtn, delegate
        {

        });

        // Loads saved settings before the handlers below are bound, so filling the controls cannot
        // run those handlers and write the values back.
        Init();

        BindToggle(musicToggle, delegate (bool isOn)
        {
            SystemSetting.Music = isOn;
        });
        BindToggle(cgSoundToggle, delegate (bool isOn)
        {
            SystemSetting.RoleSound = isOn;
        });

        BindToggle(effectToggle, delegate (bool isOn)
        {
            SystemSetting.Sound = isOn;
        });

        BindToggle(imageEffectToggle, delegate (bool isOn)
        {
            SystemSetting.ImageEffectSwitch = isOn;
        });

        BindToggle(checkFps, delegate (bool isOn)
        {
            SystemSetting.CheckFps = isOn;
        });

        BindSlider(musicSlider, delegate (float vol)
        {
            // The slider runs at twice the stored volume. A slider value of 0.8 stores MusicVoice
            // 0.4 and shows 80, and Init reverses this by doubling.
            SystemSetting.MusicVoice = vol * 0.5f;
            musicVol.text = (int)(vol * 100) + string.Empty;
        });
        BindSlider(effectSlider, delegate (float vol)
        {
            // Effect volume is stored one to one with the slider, and the label is the truncated
            // percentage, so 0.456 shows 45.
            SystemSetting.SoundVoice = vol;
            effectVol.text = (int)(vol * 100) + string.Empty;
        });

        BindSlider(screenRolesSlider, delegate (float vol)
        {
            // Only the local count changes here; it is committed when the panel closes. The cast
            // truncates, so 12.7 becomes 12.
            screenCount = (int)vol;
            rolesNum.text = (int)vol + string.Empty;
        });

        BindSlider(sensitivitySlider, delegate (float vol)
        {
            // Camera speed applies at once, unlike the role count, and its label truncates the
            // same way.
            SystemSetting.CameraSpeed = vol;
            lblSensitivity.text = (int)vol + string.Empty;
        });
        // Subscribed here and removed in OnClose, so these handlers only react between init and
        // close.
        SystemSetting.musicCallback.AppendCalls(on_music_event);
        SystemSetting.musicVoiceCallback.AppendCalls(on_musicVoice_event);
        SystemSetting.soundCallback.AppendCalls(on_sound_event);
        SystemSetting.soundVoiceCallback.AppendCalls(on_soundVoice_event);
    }

    protected override void OnClose(bool pushSelf = true)
    {
        // Quality, image effect and role count are committed here, not when the tab or slider
        // changes.
        SystemSetting.ImageQuality = selectGameQuality;
        SystemSetting.ImageEffectSwitch = imageEffectToggle.isOn;
        UpdateScreenCount();
        SystemSetting.musicCallback.RemoveCalls(on_music_event);
        SystemSetting.musicVoiceCallback.RemoveCalls(on_musicVoice_event);
        SystemSetting.soundCallback.RemoveCalls(on_sound_event);
        SystemSetting.soundVoiceCallback.RemoveCalls(on_soundVoice_event);
    }

    void ChangeScreenCountSlider(GameQuality quality)
    {
        // Choosing a quality replaces the role count with that quality's default, discarding any
        // value dragged on the slider.
        screenCount = SystemSetting.GetDefaultScreenCount(quality);
        ChangeScreenCountValue();
    }

    void ChangeScreenCountValue()
    {
        if (screenRolesSlider == null)
            return;
        // The range is set before the value, so the value is clamped into the configured min/max
        // rather than the slider's previous range.
        screenRolesSlider.maxValue = GameConfigManager.GetIntVal("Quality_ScreenRole_Max");
        screenRolesSlider.minValue = GameConfigManager.GetIntVal("Quality_ScreenRole_Min");
        screenRolesSlider.value = screenCount;
        rolesNum.text = screenCount + string.Empty;
    }

    void UpdateScreenCount()
    {
        // 播放人数是显示人数的1.3
        SystemSetting.ScreenCount = screenCount;
        // The server gets the count scaled by 1.3 and rounded: 10 sends 13, and 7 sends
        // RoundToInt(9.1) = 9.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SET_VISUAL_PLAYERS, Mathf.RoundToInt(screenCount * 1.3f));
    }

    void on_soundVoice_event(params object[] args)
    {
        // Volume changes are ignored while effects are off; on_sound_event restores the volume
        // when they are turned back on.
        if(!SystemSetting.Sound )
        {
            return;
        }
        // Expects exactly one boxed float; the cast throws if the argument is of another type.
        if(args == null || args.Length != 1)
        {
            return;
        }
        float vol = (float)args[0];
        Instance.Get<SoundControl>().BackSoundChange(vol);
    }

    void on_sound_event(params object[] args)
    {
        if(args == null || args.Length != 1)
        {
            return;
        }
        bool music = (bool)args[0];
        // When effects are turned off the slider is locked and the effect volume is set to zero.
        if(!music)
        {
            effectSlider.interactable = false;
            Instance.Get<SoundControl>().BackSoundChange(0f);
        }
        else
        {
            // Re-enables the slider and restores both it and the playing volume from the stored
            // SoundVoice.
            effectSlider.interactable = true;
            effectSlider.value = SystemSetting.SoundVoice;
            Instance.Get<SoundControl>().BackSoundChange(SystemSetting.SoundVoice);
        }
    }

    void on_musicVoice_event(params object[] args)
    {
        // Music volume changes are ignored while music is off.
        if (!SystemSetting.Music)
        {
            return;
        }
        if (args == null || args.Length != 1)
        {
            return;
        }
        float vol = (float)args[0];
        Instance.Get<SoundControl>().BackMusicChange(vol);
    }

    void on_music_event(params object[] args)
    {
        if(args == null||args.Length != 1)
        {
            return;
        }
        bool music = (bool)args[0];
        // Turning music off locks the slider and stops the background track. Turning it on
        // restarts the track through GameSceneManager.PlayBgSound rather than setting a volume
        // here.
        if(!music)
        {
            musicSlider.interactable = false;
            Instance.Get<SoundControl>().StopMusicBack();
        }
        else
        {
            musicSlider.interactable = true;
            GameSceneManager.PlayBgSound(music);
        }
    }

    void Init()
    {
        musicToggle.isOn = SystemSetting.Music;
        cgSoundToggle.isOn = SystemSetting.RoleSound;
        effectToggle.isOn = SystemSetting.Sound;
        // Runs the tab action for the saved quality. The int value of SystemSetting.ImageQuality
        // is the list index, so it must fall within the four tabs built in InitQualityTabDic.
        var list = InitQualityTabDic();
        list[(int)SystemSetting.ImageQuality]();

        // Overrides the image-effect state that the tab action just set, so the saved switch wins
        // over the quality default.
        imageEffectToggle.isOn = SystemSetting.ImageEffectSwitch;
        checkFps.isOn = SystemSetting.CheckFps;
        musicSlider.value = SystemSetting.MusicVoice * 2f;
        musicVol.text = (int)(musicSlider.value * 100) + string.Empty;
        effectSlider.value = SystemSetting.SoundVoice;
        effectVol.text = (int)(effectSlider.value * 100) + string.Empty;
        // Shows the slider's current value for now; ChangeScreenCountValue below replaces it with
        // the saved count.
        rolesNum.text = screenRolesSlider.value + string.Empty;
        sensitivitySlider.value = SystemSetting.CameraSpeed;
        lblSensitivity.text = (int)sensitivitySlider.value + string.Empty;
        selectGameQuality = SystemSetting.ImageQuality;
        // Replaces the quality default that the tab action put in screenCount with the saved
        // count.
        screenCount = SystemSetting.ScreenCount;
        ChangeScreenCountValue();
    }

    /// <summary>
    /// 初始化画质选择
    /// </summary>
    System.Collections.Generic.List<System.Action> InitQualityTabDic()
    {
        // One entry per QualityTab value, filled by index in the same order.
        ToggleTab[] arr = new ToggleTab[(int)QualityTab.HIGH + 1];
        int i = (int)QualityTab.SUPERLOW;
        ToggleTab tab = new ToggleTab();
        tab.m_TabBtn = gameObject.FindChild<Button>("Tab00");
        // Each tab button's selected marker is its own child with the same name.
        tab.m_ActiveObj = tab.m_TabBtn.gameObject.FindChild("Tab01Selected");
        tab.m_ToggleAction = () =>
        {
            // Super-low is the only tab that turns the image-effect toggle off. Every tab also
            // resets the role count to its quality default.
            selectGameQuality = GameQuality.SUPER_LOW;
            imageEffectToggle.isOn = false;
            ChangeScreenCountSlider(selectGameQuality);
        };
        arr[i] = tab;

        i = (int)QualityTab.LOW;
        tab = new ToggleTab();
        tab.m_TabBtn = gameObject.FindChild<Button>("Tab01");
        tab.m_ActiveObj = tab.m_TabBtn.gameObject.FindChild("Tab01Selected");
        tab.m_ToggleAction = () =>
        {
            selectGameQuality = GameQuality.LOW;
            imageEffectToggle.isOn = true;
            ChangeScreenCountSlider(selectGameQuality);
        };
        arr[i] = tab;

        i = (int)QualityTab.MIDDLE;
        tab = new ToggleTab();

        // Refuses this tab and shows the QualitySetting message when the recommended quality is
        // LOW.
        tab.m_ToggleEnableAction = () =>
        {
            if (SystemSetting.GetRecommendQuality() == GameQuality.LOW)
            {
                SystemText.ShowNoneSystemText(TextManager.GetUIString("QualitySetting"), true);
                return false;
            }
            return true;

        };
        tab.m_TabBtn = gameObject.FindChild<Button>("Tab02");
        tab.m_ActiveObj = tab.m_TabBtn.gameObject.FindChild("Tab01Selected");
        tab.m_ToggleAction = () =>
        {
            selectGameQuality = GameQuality.MIDDLE;
            imageEffectToggle.isOn = true;
            ChangeScreenCountSlider(selectGameQuality);
        };
        arr[i] = tab;

        i = (int)QualityTab.HIGH;
        tab = new ToggleTab();
        // Refuses this tab when the recommended quality is LOW or MIDDLE.
        tab.m_ToggleEnableAction = () =>
        {
            if (SystemSetting.GetRecommendQuality() == GameQuality.LOW
                || SystemSetting.GetRecommendQuality() == GameQuality.MIDDLE)
            {
                SystemText.ShowNoneSystemText(TextManager.GetUIString("QualitySetting"), true);
                return false;
            }
            return true;
        };
        tab.m_TabBtn = gameObject.FindChild<Button>("Tab03");
        tab.m_ActiveObj = tab.m_TabBtn.gameObject.FindChild("Tab01Selected");
        tab.m_ToggleAction = () =>
        {
            selectGameQuality = GameQuality.HIGH;

            imageEffectToggle.isOn = true;
            ChangeScreenCountSlider(selectGameQuality);
        };
        arr[i] = tab;
        // Returns BindTab's list of actions, which Init indexes by the saved quality.
        return BindTab(arr);
    }

    /// <summary>
    /// 打开界面
    /// </summary>
    /// <param name="showParams">参数</param>
    protected override void OnOpen(object[] showParams)
    {

    }
}
