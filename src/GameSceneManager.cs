using System;
using UnityEngine;
using Galletro.Client.Core;
using Galletro.Client.Logic;

/// <summary>
/// Loads the world scene the server puts the player in. On the server's entry-scene event it
/// reads the scene object's properties (Resource = scene id, Nation), takes the scene's settings
/// from the SceneConfig template, drops the login stage, creates the engine scene and loads
/// Scenes/&lt;id&gt;/Scene into it. When the data is in, mbSceneLoaded is set, mSceneChanged runs
/// with true, the role is checked for readiness and the scene's music starts.
/// </summary>
public static class GameSceneManager
{
    /// <summary>The engine scene (terrain, units, paths).</summary>
    public static GameScene scene;
    /// <summary>The server's scene object (its properties).</summary>
    public static IGameScene mScene;
    public static int sceneID;
    public static string mstrSceneID = string.Empty;
    public static int lastSceneId;
    /// <summary>Result of the last challenge fight (1 = won), read after leaving its scene.</summary>
    public static int lastResult;
    public static int miNation;
    public static bool mbSceneLoaded;
    public static float mfSceneProgress;
    public static bool IsFirstEntryScene;
    public static bool bStationScene;
    public static bool bSceneInOutside;
    public static SceneType sceneType = SceneType.Normal;
    public static string strSceneType = string.Empty;
    /// <summary>Server grid: origin GSP, iGWC columns by iGHC rows of fGridSize cells.</summary>
    public static Vector3 GSP;
    public static int iGWC;
    public static int iGHC;
    public static float fGridSize = 1f;
    /// <summary>Runs with (bool true) each time a scene has been entered and loaded.</summary>
    public static UserDelegate mSceneChanged = new UserDelegate();

    public static void Initialize()
    {
        Events<SysEventServerEntryScene>.AddListener(OnEntryScene);
        Events<SysEventServerExitScene>.AddListener(OnExitScene);
    }

    public static void Release()
    {
        Events<SysEventServerEntryScene>.RemoveListener(OnEntryScene);
        Events<SysEventServerExitScene>.RemoveListener(OnExitScene);
        mScene = null;
        mbSceneLoaded = false;
        sceneID = 0;
        mstrSceneID = string.Empty;
    }

    static void OnExitScene(SysEventServerExitScene evt)
    {
        mbSceneLoaded = false;
        // Leaving the scene (or the game, on a role switch) takes its client objects, the role's listeners with them;
        // leaving the game (no event) also its property bindings, whose hidden panels ClearAllPanel destroyed unclosed.
        if (evt == null && ObjectManager.mRole != null) BindPropManager.OnRemoveObject(ObjectManager.mRole.mstrIdent);
        ObjectManager.RemovePlayerAll();
        ObjectManager.mRole = null;
    }

    static void OnEntryScene(SysEventServerEntryScene evt)
    {
        // The core's new scene replaced the old one's objects (a reconnect re-enters the same scene): their client objects go too.
        ObjectManager.RemovePlayerAll();
        ObjectManager.mRole = null;
        Game game = Instance.Get<Game>();
        mScene = game != null && game.GetCore() != null ? game.GetCore().GetCurrentScene() : null;
        if (mScene == null) return;

        string id = string.Empty;
        mScene.QueryPropString("Resource", ref id);
        int newId;
        int.TryParse(id, out newId);
        bool sameScene = scene != null && newId == sceneID;
        lastSceneId = sceneID;
        sceneID = newId;
        ItemPickUp.SetPickupDistance(sceneID);
        mstrSceneID = id;
        IsFirstEntryScene = !sameScene;
        miNation = 0;
        mScene.QueryPropInt("Nation", ref miNation);

        SceneConfig config = SceneConfigManager.GetCameraInfo(mstrSceneID);
        GSP = config != null ? config.GSP : Vector3.zero;
        iGWC = config != null ? config.iGWC : 0;
        iGHC = config != null ? config.iGHC : 0;
        strSceneType = config != null && config.strSceneType != null ? config.strSceneType : string.Empty;
        if (!Enum.TryParse(strSceneType, true, out sceneType)) sceneType = SceneType.Normal;
        bStationScene = GetSceneMode() == SceneMode.GuildStation;
        bSceneInOutside = sceneID < GameConfigManager.GetIntVal("MaxNormalScene");

        if (Instance.Contains<GameUnity>()) Instance.Get<GameUnity>().DestroyLoginStage();

        mbSceneLoaded = false;
        if (sameScene)
        {
            OnSceneLoaded();
            return;
        }
        if (scene != null) scene.Destroy();
        mfSceneProgress = 0f;
        UIManager.ShowLoadingPanel(true);
        GameScene newScene = new GameScene(false);
        scene = newScene;
        Config.sceneABPath = "scenes/" + mstrSceneID;
        ResourceManagerEx.LoadSceneData("Scenes/" + mstrSceneID + "/Scene", newScene, delegate (object[] args)
        {
            if (scene != newScene) return;
            // A missing scene file leaves the scene empty; it is still played.
            newScene.Read(null);
            newScene.loadTerrainTextureComplate = true;
            OnSceneLoaded();
        });
    }

    static void OnSceneLoaded()
    {
        mfSceneProgress = 1f;
        mbSceneLoaded = true;
        mSceneChanged.ExecuteCalls(true);
        // The loading panel stays until the role is ready: ClientIsReady sets the camera and the scene's CG up while it shows, and closes it.
        if (ObjectManager.mRole != null) ObjectManager.mRole.CheckClientIsReady();
        PlayBgSound(false);
    }

    /// <summary>Plays the scene's music when music is on; <paramref name="restart"/> starts it over.</summary>
    public static void PlayBgSound(bool restart)
    {
        if (!SystemSetting.Music) return;
        SceneConfig config = SceneConfigManager.GetCameraInfo(mstrSceneID);
        if (config == null || string.IsNullOrEmpty(config.strBgMusic)) return;
        SoundControl sound = Instance.Get<SoundControl>();
        if (restart) sound.StopMusicBack();
        sound.PlayMusicBg(config.strBgMusic);
    }

    /// <summary>Puts the camera behind the role after it was placed.</summary>
    public static void SetGotoCamera()
    {
        if (Instance.Contains<FirstPersonCameraControl>()) Instance.Get<FirstPersonCameraControl>().InitCamera();
    }

    public static void SetCameraImmidietely()
    {
        if (Instance.Contains<FirstPersonCameraControl>()) Instance.Get<FirstPersonCameraControl>().SetCameraImmediately();
    }

    /// <summary>Play mode of the current scene, from its SceneClient template's script.</summary>
    public static SceneMode GetSceneMode()
    {
        SceneClientData data = TemplateManager.GetTemplateData<SceneClientData>();
        if (data == null || !data.HasTemplate(sceneID)) return SceneMode.Normal;
        return GetSceneType(data.GetTemplate(sceneID).script);
    }

    /// <summary>Play mode named by a scene script ("Arena", "GuildStation"...; a "Scene" suffix is allowed).</summary>
    public static SceneMode GetSceneType(string script)
    {
        SceneMode mode;
        if (string.IsNullOrEmpty(script)) return SceneMode.Normal;
        if (Enum.TryParse(script, true, out mode)) return mode;
        if (script.EndsWith("Scene") && Enum.TryParse(script.Substring(0, script.Length - 5), true, out mode)) return mode;
        return SceneMode.Normal;
    }

    public static SceneType GetSceneType()
    {
        return sceneType;
    }

    public static bool IsSecretScene()
    {
        SceneMode mode = GetSceneMode();
        return mode == SceneMode.AwardSecret || mode == SceneMode.MoneySecret || mode == SceneMode.GuardSecret
            || mode == SceneMode.ScreenSecret || mode == SceneMode.ItemSecret || mode == SceneMode.SneakOnSecretScene
            || mode == SceneMode.Swordsman || mode == SceneMode.Meridian;
    }

    /// <summary>In one of the daily zones (see CRoleObject.m_dailyZones).</summary>
    public static bool bInDailyZone()
    {
        return CRoleObject.m_dailyZones.ContainsKey(GetSceneMode());
    }

    public static bool bInTowerScene()
    {
        return GetSceneMode() == SceneMode.WorldTower;
    }

    public static bool IsArenaScene()
    {
        return GetSceneMode() == SceneMode.Arena;
    }

    public static bool IsCampBattleScene()
    {
        SceneMode mode = GetSceneMode();
        return mode == SceneMode.CampBattle || mode == SceneMode.SingleCampBattleScene;
    }

    public static bool IsEnemyChallengeScene()
    {
        return GetSceneMode() == SceneMode.EnemyChallenge;
    }

    /// <summary>In the welfare (time-limited) scene: the scene of target position "SWTY".</summary>
    public static bool bInWelfareScene()
    {
        TargetPositionData data = TemplateManager.GetTemplateData<TargetPositionData>();
        string id = GameConfigManager.GetConfigDataById("SWTY");
        return data != null && !string.IsNullOrEmpty(id) && data.HasTemplate(id) && data.GetTemplate(id).SceneID == mstrSceneID;
    }

    /// <summary>In one of the boss hang-up scenes (config "BossHangUpScene", comma separated).</summary>
    public static bool bInBossHangUpSceneScene()
    {
        return Array.IndexOf(GameConfigManager.GetStrVal("BossHangUpScene").Split(','), mstrSceneID) >= 0;
    }

    /// <summary>In one of the boss invasion scenes (config "BossInvadeDataScene", "day|scene" entries).</summary>
    public static bool BInBossInvade()
    {
        foreach (string entry in GameConfigManager.GetStrVal("BossInvadeDataScene").Split(','))
        {
            string[] parts = entry.Split('|');
            if (parts.Length > 1 && parts[1] == mstrSceneID) return true;
        }
        return false;
    }

    /// <summary>In the newcomers' scene (config "NewComerScene").</summary>
    public static bool bInNewComerScene()
    {
        return sceneID != 0 && sceneID == GameConfigManager.GetIntVal("NewComerScene");
    }
}
