/*
 * Holds the player-adjustable client settings in static fields, saves each one through PlayerPrefs
 * and reports changes through UserDelegate or Action callbacks. Init clears the UserDelegate
 * listeners and then loads every saved value. Listeners added before Init are therefore lost, and
 * those added after it must read the current values themselves. Setting ImageQuality runs
 * UpdateQuality, which copies per-quality tables from game configuration into the public tuning
 * fields, adjusts Unity quality, resolution, shadows and frame rate, and fires
 * imageQualityCallback last. Most setters act only when the value actually changes.
 */
using System;
using Define;
using UnityEngine;

public class SystemSetting
{
	#region Parameter Name
	
	/// <summary>
	/// These are the PlayerPrefs key names. Renaming one makes existing saved values unreadable,
	/// because loading then falls back to the defaults.
	/// </summary>
	static string StrFirst = "First";
	static string StrImageQuality = "ImageQuality";
	static string StrSpeakVoice = "SpeakVoice";
    static string StrFuseConfig = "FuseConfig";
	static string StrMusic = "Music";
	static string StrRoleSound = "RoleSound";
	static string StrMusicVoice = "MusicVoice";
	static string StrSound = "Sound";
	static string StrSoundVoice = "SoundVoice";
	static string StrSpeak = "Speak";
	static string StrScreenCount = "ScreenCount";
    static string StrPingBatteryTime = "PingBatteryTime";
	static string StrImageEffectSwitch = "ImageEffectSwitch";
	static string StrCameraSpeed = "CameraSpeed";
	static string StrCheckFps = "CheckFps";
	static string StrCameraView = "CameraView";
	#endregion
	
	#region Callback
	public static UserDelegate musicCallback = new UserDelegate();
	public static UserDelegate musicVoiceCallback = new UserDelegate();
	public static UserDelegate soundCallback = new UserDelegate();
	public static UserDelegate soundVoiceCallback = new UserDelegate();
	public static Action<bool> speakCallback = null;
    public static Action<bool> showPingCallback = null;
	public static Action<float> speakVoiceCallback = null;
	public static Action<bool> imageEffectSwitchCallback = null;
	#endregion
	
	#region Sys Setting Attrib
	static bool bping_battery_time = true;
    static bool first;
    static int fuseConfig;
	static bool music;
	static bool roleSound;
	static float musicVoice;
	static bool sound;
	static float soundVoice;
	static bool speak;
	static float speakVoice;
	static bool imageEffectSwitch;
	static int screenCount;
	static EnumView cameraView;
	static bool bCameraFree;
	static float cameraSpeed;
	static bool checkFps;
    #endregion


    public static UserDelegate imageQualityCallback = new UserDelegate();
    /// <summary>
    /// Starts at NONE, so when loading assigns any other quality it counts as a change and runs
    /// UpdateQuality.
    /// </summary>
    static GameQuality imageQuality = GameQuality.NONE; //default

    /// <summary>
    /// Public tuning values filled by the Update* methods from configuration. Each keeps its
    /// previous value, at first the one given here, when its configuration entry is missing or too
    /// short for the current quality.
    /// </summary>
    public static int effectWeight = 0;
    public static int soundNum = 0;
    public static int visibleStaticUnitNumPerFrame = 0;
    public static float tileCullingFactor = 0f;
    public static float dynamicCullingFactor = 0f;
    public static int multiThreadNum = 0;
    public static int frameRate = 0;
	public static int redPointNumPerFrame = 0;
    public static float pmpChatDealy = 2;
	public static bool realtimeShadowForMain = false;
	public static bool realtimeShadowForNPC = false;
	public static int maxHurtNumPerFrame = 0;
	public static int combineNumPerFrame = 0;
	public static int modelBlurSampleMaxNum = 0;
	public static int FindPathMaxTryDis = 0;

	public static Action<EnumView>  cameraViewCallback = null;
    public static bool bMeshCollider = false;

	/// <summary>
	/// Clears the four sound UserDelegates and imageQualityCallback, and nulls speakCallback; the
	/// other Action callbacks keep their targets.
	/// </summary>
	public static void Clear()
	{
		imageQualityCallback.ClearCalls();
		musicCallback.ClearCalls();
		musicVoiceCallback.ClearCalls();
		soundCallback.ClearCalls();
		soundVoiceCallback.ClearCalls();
		speakCallback = null;
	}

    public static void Init()
    {
        Clear();
        LoadDefaultConfig();
    }

    /// <summary>
    /// Booleans are stored as 1/0 ints and default to 1 (on). Defaults are 0.5 for music volume, 1
    /// for sound and speech volume, 30 for player count and 120 for camera speed.
    /// </summary>
    static void LoadDefaultConfig()
    {
        first = PlayerPrefs.GetInt(StrFirst, 1) == 1;
		music = PlayerPrefs.GetInt(StrMusic, 1) == 1;
		roleSound = PlayerPrefs.GetInt(StrRoleSound, 1) == 1;
		musicVoice = PlayerPrefs.GetFloat(StrMusicVoice, 0.5f);
		sound = PlayerPrefs.GetInt(StrSound, 1) == 1;
		soundVoice = PlayerPrefs.GetFloat(StrSoundVoice, 1f);
		speak = PlayerPrefs.GetInt(StrSpeak, 1) == 1;
		speakVoice = PlayerPrefs.GetFloat(StrSpeakVoice, 1);
		imageEffectSwitch = PlayerPrefs.GetInt(StrImageEffectSwitch, 1) == 1;
		checkFps = PlayerPrefs.GetInt(StrCheckFps, 1) == 1;
        // Assigned through the property rather than the field, so a saved quality that differs
        // from the current one is written back and UpdateQuality runs. With no saved value, the
        // default is what DetectRenderQuality.CheckAndroid reports.
        ImageQuality = (GameQuality)PlayerPrefs.GetInt(StrImageQuality, (int)DetectRenderQuality.CheckAndroid());
		screenCount = PlayerPrefs.GetInt(StrScreenCount, 30);
		cameraSpeed = PlayerPrefs.GetFloat(StrCameraSpeed, 120);
        // The free-camera flag is stored under the CameraView key.
        bCameraFree = PlayerPrefs.GetInt(StrCameraView,1) == 1;
        fuseConfig = PlayerPrefs.GetInt(StrFuseConfig, 0);
		bping_battery_time = PlayerPrefs.GetInt(StrPingBatteryTime, 1) == 1;

        // A saved count of 0 or below reaches ObjectManager as 1, while screenCount keeps the
        // saved value.
        ObjectManager.maxPlayerNum = screenCount <= 0 ? 1 : screenCount;
    }
    /// <summary>
    /// 第一次进入场景
    /// </summary>
    public static bool First
    {
        get { return first; }
        set 
        {
            // An unchanged value returns early, so no PlayerPrefs write happens.
            if (first == value)
                return;

            first = value;
            PlayerPrefs.SetInt(StrFirst, first ? 1 : 0);
        }
    }

    public static int FuseConfig
    {
        get { return fuseConfig; }
        set 
        {
            // Written to PlayerPrefs on every assignment, even when the value is unchanged.
            fuseConfig = value;
            PlayerPrefs.SetInt(StrFuseConfig, fuseConfig);
        }
    }
    
    /// <summary>
    /// 声音设置
	/// </summary>
    public static bool Music
    {
        get { return music; }
        set 
        {
            if (music == value)
                return;

            music = value;
            PlayerPrefs.SetInt(StrMusic, music ? 1 : 0);

            // Listeners receive the new on/off value.
            if (musicCallback != null)
                musicCallback.ExecuteCalls(value);
        }
    }

	/// <summary>
	/// 角色声音开关
	/// </summary>
	public static bool RoleSound
	{
		get { return roleSound; }
		set
		{
			if(roleSound == value)
				return;

			roleSound = value;
			PlayerPrefs.SetInt(StrRoleSound, roleSound ? 1 : 0);
		}
	}

	/// <summary>
	/// 音乐音量
	/// </summary>
	public static float MusicVoice
	{
		get { return musicVoice; }
		set 
		{
			// Values outside 0..1 are ignored silently.
			if(value > 1 || value < 0)
				return;

			// The new value is normalized with UtilTools.KeepFloat(value, 1), and differences
			// within ±0.09 of the stored volume are ignored. With 0.5 stored, a normalized 0.6
			// gives an off of about −0.1 and is stored, saved and broadcast; a normalized 0.55
			// gives −0.05 and changes nothing.
			float off = musicVoice - UtilTools.KeepFloat(value, 1);

			if( off > 0.09f || off < -0.09f)
			{
				musicVoice = UtilTools.KeepFloat(value, 1);
				PlayerPrefs.SetFloat(StrMusicVoice, musicVoice);

				if(musicVoiceCallback != null)
					musicVoiceCallback.ExecuteCalls(musicVoice);
			}
		}
	}

	/// <summary>
	/// 声音开关
	/// </summary>
	public static bool Sound
	{
		get { return sound; }
		set 
		{
			if (sound != value)
			{
				sound = value;
				PlayerPrefs.SetInt(StrSound, sound ? 1 : 0);
				
				if (soundCallback != null)
					soundCallback.ExecuteCalls(value);
			}
		}
	}

	/// <summary>
	/// 音效音量
	/// </summary>
	public static float SoundVoice
	{
		get { return soundVoice; }
		set 
        {
			if (value > 1 || value < 0)
				return;

			// Same ±0.09 rule as MusicVoice; soundVoiceCallback gets the normalized value, not the
			// raw argument.
			float off = soundVoice - UtilTools.KeepFloat(value, 1);
        
			if( off > 0.09f || off < -0.09f)
			{
				soundVoice = UtilTools.KeepFloat(value, 1);
				PlayerPrefs.SetFloat(StrSoundVoice, soundVoice);

				if(soundVoiceCallback != null)
					soundVoiceCallback.ExecuteCalls(soundVoice);
			}
		}
	}

	/// <summary>
	/// 语音开关
	/// </summary>
	public static bool Speak
	{
		get { return speak; }
		set 
		{
			if(speak != value)
			{
				speak = value;
				PlayerPrefs.SetInt(StrSpeak, speak ? 1 : 0);

				if(speakCallback != null)
					speakCallback(value);
			}
		}
	}
   
    ///<summary>
	/// 显示网络连接、显示电池剩余电量
	///</summary>
   public static bool BPing_battery_time{
       get{ return bping_battery_time; }
       set{
           if(bping_battery_time != value){
               bping_battery_time = value;
               PlayerPrefs.SetInt(StrPingBatteryTime, bping_battery_time ? 1 : 0);

               // showPingCallback is an Action and is not reset by Clear.
               if(showPingCallback != null)
                   showPingCallback(value);
           }
       }
   }

	/// <summary>
	/// 语音音量
	/// </summary>
	public static float SpeakVoice
	{
		get { return speakVoice; }
		set 
		{
			if (value > 1 || value < 0)
				return;
			
			// Same ±0.09 rule; speakVoiceCallback is an Action, called directly with the stored
			// value.
			float off = speakVoice - UtilTools.KeepFloat(value, 1);
			
			if( off > 0.09f || off < -0.09f)
			{
				speakVoice = UtilTools.KeepFloat(value, 1);
				PlayerPrefs.SetFloat(StrSpeakVoice, speakVoice);

				if(speakVoiceCallback != null)
				{
					speakVoiceCallback(speakVoice);				
				}
			}
		}
	}
	
	/// <summary>
	/// 图片特效开关
	/// </summary>
	public static bool ImageEffectSwitch
	{
		get { return imageEffectSwitch; }
		set 
		{
			if(imageEffectSwitch != value)
			{
				imageEffectSwitch = value;
				PlayerPrefs.SetInt(StrImageEffectSwitch, imageEffectSwitch ? 1 : 0);
				
				if(imageEffectSwitchCallback != null)
					imageEffectSwitchCallback(imageEffectSwitch);
			}
		}
	}

	/// <summary>
	/// 屏幕内显示玩家数量
	/// </summary>
	public static int ScreenCount
	{
		get{ return screenCount; }
		set{ 
			if(screenCount != value)
			{
				// ObjectManager.maxPlayerNum follows the new value at once, before it is saved.
				screenCount = value;
				ObjectManager.maxPlayerNum = screenCount;

				PlayerPrefs.SetInt(StrScreenCount, screenCount);
			}
		}
	}

	/// <summary>
	/// 各画质下屏幕内默认显示玩家数量
	/// </summary>
	public static int GetDefaultScreenCount(GameQuality imageQuality)
	{
		// HIGH, MIDDLE and LOW each have their own configuration key; any other quality, including
		// SUPER_LOW, uses the SuperLow key.
		int count = 0;
		switch (imageQuality)
		{
		case GameQuality.HIGH:
			count = GameConfigManager.GetIntVal("Quality_ScreenRole_High_Default");
			break;
		case GameQuality.MIDDLE:
			count = GameConfigManager.GetIntVal("Quality_ScreenRole_Middle_Default");
			break;
		case GameQuality.LOW:
			count = GameConfigManager.GetIntVal("Quality_ScreenRole_Low_Default");
			break;
		default:
			count = GameConfigManager.GetIntVal("Quality_ScreenRole_SuperLow_Default");
			break;
		}
		return count;
	}

    /// <summary>
    /// 图像质量
    /// </summary>
    public static GameQuality ImageQuality
    {
        get { return imageQuality; }
        set
        {
            if (imageQuality != value)
            {
                // The field is set before UpdateQuality runs, so every helper reads the new
                // quality.
                imageQuality = value;
                Debug.Log("Set Image Quality : " + imageQuality);
                PlayerPrefs.SetInt(StrImageQuality, (int)imageQuality);
                UpdateQuality();
            }
        }
    }
	/// <summary>
	/// 相机模式
	/// </summary>
	public static EnumView CameraView
	{
		get{ return cameraView;}
		set
		{
			if(cameraView != value)
			{
				cameraView = value;
				if(cameraViewCallback != null)
					cameraViewCallback(cameraView);
			}
		}
	}


	/// <summary>
	/// 是否自由模式
	/// </summary>
	public static bool BCameraFree
	{
		get{ return bCameraFree;}
		set
		{
			if(bCameraFree != value)
			{
				bCameraFree = value;
				PlayerPrefs.SetInt(StrCameraView,(bCameraFree ? 1 : 0));
			}
		}
	}


	/// <summary>
	/// 自由移动相机的速度
	/// </summary>
	public static float CameraSpeed
	{
		get{ return cameraSpeed;}
		set
		{
			cameraSpeed = value;
			PlayerPrefs.SetFloat(StrCameraSpeed,cameraSpeed);
		}
	}

    public static void UpdateQuality()
    {
        // Outside play mode nothing is applied, although the setter has already saved the value.
        if (!Application.isPlaying)
            return;

        // The helpers run in a fixed order and imageQualityCallback fires last, so listeners see
        // every derived value already updated.
        UpdateEffectQuality(imageQuality);
        UpdateSoundQuality(imageQuality);
        UpdateVisibleStaticUnitPerFrameLimit(imageQuality);
        UpdateCullingDis(imageQuality);
        UpdateMultiThreadNum(imageQuality);
        UpdateResolution(imageQuality);
        UpdateMaxHDModelNum(imageQuality);
        UpdateGrassDensity(imageQuality);
		UpdateRedPointNumPerFrame(imageQuality);
        UpdateHurtNumPerFrame(imageQuality);
        UpdateShadowQuality(imageQuality);
        UpdateCombineNumPerFrame(imageQuality);
        UpdateFrameRate(imageQuality);
        UpdateUnityQuality(imageQuality);
        UpdatePMPChatDealy(imageQuality);
		UpdateModelBlurSampleMaxNum(imageQuality);
        UpdateFindPathMaxTryDis(imageQuality);
        imageQualityCallback.ExecuteCalls(imageQuality);
    }

    /// <summary>
    /// HIGH maps to Unity quality level 3, MIDDLE to 2 and every other quality to 1. Only HIGH
    /// enables the distortion shaders.
    /// </summary>
    static void UpdateUnityQuality(GameQuality imageQuality)
    {
        int level = 0;
        switch (imageQuality)
        {
            case GameQuality.HIGH:
                level = 3;
                ToggleDistortionShaders(true);
                break;
            case GameQuality.MIDDLE:
                level = 2;
				ToggleDistortionShaders(false);
                break;
            default:
                level = 1;
				ToggleDistortionShaders(false);
                break;
        }
        QualitySettings.SetQualityLevel(level);
    }

    ///<summary>
    ///筛选特效权重
    ///</summary>
    static void UpdateEffectQuality(GameQuality imageQuality)
    {
        // Configuration strings are comma-separated lists indexed by the quality's integer value;
        // with "10,8,5,3" and a quality value of 2, effectWeight becomes 5. A missing entry or an
        // index past the end keeps the old value, and a non-numeric entry makes int.Parse throw.
        string s = GameConfigManager.GetConfigDataById("Quality_SkillEffect");
        if (!string.IsNullOrEmpty(s))
        {
            string[] temp = s.Split(',');
            if ((int)imageQuality >= 0 && (int)imageQuality < temp.Length)
            {
                effectWeight = int.Parse(temp[(int)imageQuality]);
            }
        }
    }
    ///<summary>
    ///筛选音效播放数量
    ///</summary>
    static void UpdateSoundQuality(GameQuality imageQuality)
    {
        string s = GameConfigManager.GetConfigDataById("Quality_Sound");
        if (!string.IsNullOrEmpty(s))
        {
            string[] temp = s.Split(',');
            if ((int)imageQuality >= 0 && (int)imageQuality < temp.Length)
            {
                soundNum = int.Parse(temp[(int)imageQuality]);
            }
        }
    }
    ///<summary>
    ///筛选每帧加载资源数
    ///</summary>

    public static void UpdateVisibleStaticUnitPerFrameLimit(GameQuality imageQuality)
    {
        string s = GameConfigManager.GetConfigDataById("Quality_VisibleStaticUnitPerFrame");
        if (!string.IsNullOrEmpty(s))
        {
            string[] temp = s.Split(',');
            if ((int)imageQuality >= 0 && (int)imageQuality < temp.Length)
            {
                visibleStaticUnitNumPerFrame = int.Parse(temp[(int)imageQuality]);
            }
        }
    }
    ///<summary>
    ///筛选裁剪距离因子
    ///</summary>
    public static void UpdateCullingDis(GameQuality imageQuality)
    {
        string s = GameConfigManager.GetConfigDataById("Quality_TileCullingDistance");
        if (!string.IsNullOrEmpty(s))
        {
            string[] temp = s.Split(',');
            if ((int)imageQuality >= 0 && (int)imageQuality < temp.Length)
            {
                // Entries are percentages, so an entry of 80 gives a factor of 0.8.
                tileCullingFactor = int.Parse(temp[(int)imageQuality]) * 0.01f;
            }
        }
        s = GameConfigManager.GetConfigDataById("Quality_DynamicUnitCullingDistance");
        if (!string.IsNullOrEmpty(s))
        {
            string[] temp = s.Split(',');
            if ((int)imageQuality >= 0 && (int)imageQuality < temp.Length)
            {
                dynamicCullingFactor = int.Parse(temp[(int)imageQuality]) * 0.01f;
            }
        }
    }
    ///<summary>
    ///设置屏幕分辨率缩放
    ///</summary>
    static void UpdateResolution(GameQuality imageQuality)
    {

        // HIGH and any unlisted quality, such as NONE, use High resolution; LOW and MIDDLE share
        // Low.
        ResolutionConstrain.ResolutionType rType = ResolutionConstrain.ResolutionType.High;
        switch (imageQuality)
        {
            case GameQuality.HIGH:
            default:
                rType = ResolutionConstrain.ResolutionType.High;
                break;
            case GameQuality.LOW:
            case GameQuality.MIDDLE:
                rType = ResolutionConstrain.ResolutionType.Low;
                break;
            case GameQuality.SUPER_LOW:
                rType = ResolutionConstrain.ResolutionType.SuperLow;
                break;
        }
        ResolutionConstrain.Instance.UpdateResolution(rType);
    }

    ///<summary>
    ///筛选草密度
    ///</summary>
    static void UpdateGrassDensity(GameQuality imageQuality)
    {
        // Dynamic detail is on only at HIGH.
        DetailRenderer.dynamicDetail = imageQuality == GameQuality.HIGH;
        string s = GameConfigManager.GetConfigDataById("Quality_GrassDensity");
        if (!string.IsNullOrEmpty(s))
        {
            string[] temp = s.Split(',');
            if ((int)imageQuality >= 0 && (int)imageQuality < temp.Length)
            {
                float oldDetailDensity = DetailRenderer.detailDensity;
                DetailRenderer.detailDensity = float.Parse(temp[(int)imageQuality]);
                // The grass mesh is rebuilt only when the density actually changed and a main
                // scene with a detail renderer exists.
                if (oldDetailDensity != DetailRenderer.detailDensity
                    && GameScene.mainScene != null
                    && GameScene.mainScene.detailRenderer != null)
                {
                    GameScene.mainScene.detailRenderer.BuildMesh(Vector3.zero, 1000, DetailRenderer.detailDensity);
                }
            }
        }
    }
    ///<summary>
    ///筛选多线程数量
    ///</summary>
    public static void UpdateMultiThreadNum(GameQuality imageQuality)
    {
        string s = GameConfigManager.GetConfigDataById("Quality_MultiThreadNum");
        if (!string.IsNullOrEmpty(s))
        {
            string[] temp = s.Split(',');
            if ((int)imageQuality >= 0 && (int)imageQuality < temp.Length)
            {
                multiThreadNum = int.Parse(temp[(int)imageQuality]);
            }
        }
    }
    ///<summary>
    ///筛选游戏帧率
    ///</summary>
    public static void UpdateFrameRate(GameQuality imageQuality)
    {
        string s = GameConfigManager.GetConfigDataById("Quality_FrameRate");
        if (!string.IsNullOrEmpty(s))
        {
            string[] temp = s.Split(',');
            if ((int)imageQuality >= 0 && (int)imageQuality < temp.Length)
            {
                frameRate = int.Parse(temp[(int)imageQuality]);
                // The parsed value is applied to Unity's targetFrameRate at once.
                Application.targetFrameRate = frameRate;
            }
        }
    }
    ///<summary>
    ///筛选HD 模型数量
    ///</summary>
    public static void UpdateMaxHDModelNum(GameQuality imageQuality)
    {
        string s = GameConfigManager.GetConfigDataById("Quality_MaxHDModelNum");
        if (!string.IsNullOrEmpty(s))
        {
            string[] temp = s.Split(',');
            if ((int)imageQuality >= 0 && (int)imageQuality < temp.Length)
            {
                // Written straight into ObjectManager rather than into a field of this class.
                ObjectManager.maxHDPlayerNum = int.Parse(temp[(int)imageQuality]);
            }
        }
    }

	
	public static void UpdateRedPointNumPerFrame(GameQuality imageQuality)
    {
        string s = GameConfigManager.GetConfigDataById("Quality_RedPointNumPerFrame");
        if (!string.IsNullOrEmpty(s))
        {
            string[] temp = s.Split(',');
            if ((int)imageQuality >= 0 && (int)imageQuality < temp.Length)
            {
				redPointNumPerFrame = int.Parse(temp[(int)imageQuality]);
            }
        }
    }
    ///<summary>
    ///PMP 聊天延时
    ///</summary>
    public static void UpdatePMPChatDealy(GameQuality imageQuality)
    {
        string s = GameConfigManager.GetConfigDataById("Quality_PMPChatDealy");
        if (!string.IsNullOrEmpty(s))
        {
            string[] temp = s.Split(',');
            if ((int)imageQuality >= 0 && (int)imageQuality < temp.Length)
            {
                // Parsed as a float; the field keeps its starting value of 2 when configuration
                // never sets it.
                pmpChatDealy = float.Parse(temp[(int)imageQuality]);
            }
        }
    }

	public static void UpdateShadowQuality(GameQuality imageQuality)
	{
		
		// The shadow flags come from the quality alone, not from configuration. HIGH turns on
		// both, MIDDLE only the Main flag, and every other quality neither.
		switch (imageQuality)
		{
		case GameQuality.HIGH:
			realtimeShadowForMain = true;
			realtimeShadowForNPC = true;
			break;
		case GameQuality.MIDDLE:
			realtimeShadowForMain = true;
			realtimeShadowForNPC = false;
			break;
		case GameQuality.LOW:
		case GameQuality.SUPER_LOW:
		default:
			realtimeShadowForMain = false;
			realtimeShadowForNPC = false;
			break;
		}
	}

    public static void UpdateHurtNumPerFrame(GameQuality imageQuality)
    {
        string s = GameConfigManager.GetConfigDataById("Quality_HurtTextNum");
        if (!string.IsNullOrEmpty(s))
        {
            string[] temp = s.Split(',');
            if ((int)imageQuality >= 0 && (int)imageQuality < temp.Length)
            {
                maxHurtNumPerFrame = int.Parse(temp[(int)imageQuality]);
            }
        }
    }
	/// <summary>
	/// The arguments are not read. The index comes from the static imageQuality field, which the
	/// setter has already updated before UpdateQuality calls this method.
	/// </summary>
	public static void UpdateCombineNumPerFrame(params object[] args)
	{
		string s = GameConfigManager.GetConfigDataById("Quality_CombineNumPerFrame");
		if (!string.IsNullOrEmpty(s))
		{
			string[] temp = s.Split(',');
			if ((int)imageQuality >= 0 && (int)imageQuality < temp.Length)
			{
				combineNumPerFrame = int.Parse(temp[(int)imageQuality]);
			}
		}
	}
	public static void UpdateModelBlurSampleMaxNum(params object[] args)
	{
		string s = GameConfigManager.GetConfigDataById("Quality_ModelBlurMaxNum");
		if (!string.IsNullOrEmpty(s))
		{
			string[] temp = s.Split(',');
			if ((int)imageQuality >= 0 && (int)imageQuality < temp.Length)
			{
				modelBlurSampleMaxNum = int.Parse(temp[(int)imageQuality]);
			}
		}
	}
    
	public static void UpdateFindPathMaxTryDis(params object[] args)
    {
        string s = GameConfigManager.GetConfigDataById("Quality_FindRoadMaxTryDis");
        if (!string.IsNullOrEmpty(s))
        {
            string[] temp = s.Split(',');
            if ((int)imageQuality >= 0 && (int)imageQuality < temp.Length)
            {
                FindPathMaxTryDis = int.Parse(temp[(int)imageQuality]);
            }
        }
    }
    public static void ChangeCameraView(EnumView view)
    {
        // Sets the field directly, so cameraViewCallback does not fire, unlike with the CameraView
        // setter.
        cameraView = view;
    }

    /// <summary>
    /// Toggles distortion shaders.
    /// </summary>
    /// <param name="toogle">if set to <c>true</c> [toogle].</param>
    public static void ToggleDistortionShaders(bool toogle)
    {
        // Does nothing until CookShaders has an instance.
        if (CookShaders.Instance == null)
            return;

        // Using Distort
        var shader = CookShaders.Find("Custom/Sandl_Distortion");
        if (shader != null)
            shader.maximumLOD = toogle ? 200 : 100;

        // using DistortForColorBalance
        shader = CookShaders.Find("Miteto/Water");
        if (shader != null)
            shader.maximumLOD = toogle ? 200 : 100;
    }

    /// <summary>
    /// Gets the recommend quality.
    /// </summary>
    /// <returns>recommend quality.</returns>
    public static GameQuality GetRecommendQuality()
    {
        // The LOW starting value is replaced. The result is whatever
        // DetectRenderQuality.CheckAndroid reports, the same default that loading uses.
        GameQuality quality = GameQuality.LOW;
        quality = DetectRenderQuality.CheckAndroid();

        return quality;
    }


	public static bool CheckFps
	{
		get
		{
			return checkFps;
		}

		set
		{
			if(checkFps != value)
			{
				checkFps = value;
				PlayerPrefs.SetInt(StrCheckFps, checkFps ? 1 : 0);
			}
		}
	}

}
