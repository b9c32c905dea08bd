/*
 * Battle map HUD showing the countdown, team and personal kill and death counts, and a minimap
 * drawn by GCFMap. The map config is looked up once at init for the current scene. The first open
 * hooks handlers onto the player role's callback lists and a Camp property binding, then opens the
 * map. Close closes the map and removes the same handlers. Each data callback receives a VarList
 * and a start index and reads its fields in order from there.
 */
using UnityEngine;
using UnityEngine.UI;
using Galletro.GameData;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;

public class SubMapPanel : SubPanelLogic
{
    private Text textLastTime;
    private Text textTeamKill;
    private Text textTeamDead;
    private Text textPersonKill;
    private Text textPersonDead;
    private Image imageMainTexture;

    private GCFMap gcfMap;
    private GVGMapConfigTpl mapConfig;

    private bool bPromptCountDown;

    protected override void OnInit()
    {
        base.OnInit();
        // The scene id is read once here, so the config stays the one for the scene current at
        // init.
        mapConfig = TemplateManager.GetTemplateData<GVGMapConfigData>().GetGCFMapConfig(GameSceneManager.sceneID, 0);
        if (mapConfig == null)
        {
            LogSystem.Log("MapConfig Error");
            Hide();
        }

        textLastTime = gameObject.FindChild<Text>("Up/Time");
        textTeamKill = gameObject.FindChild<Text>("Up/ScoreLeft/Value");
        textTeamDead = gameObject.FindChild<Text>("Up/ScoreRight/Valye");
        textPersonKill = gameObject.FindChild<Text>("Down/Kill/Value");
        textPersonDead = gameObject.FindChild<Text>("Down/Dead/Value");
        imageMainTexture = gameObject.FindChild<Image>("Map");
        // GCFMap is added to the map image and initialised here. It is opened later, in OnOpen,
        // with the config.
        gcfMap = imageMainTexture.gameObject.AddComponent<GCFMap>();
        gcfMap.Init();
        BindButton(imageMainTexture.GetComponent<Button>(), OnClickMiniMap);
    }

    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);

        if (!isOpened)
        {
            // Handlers are registered only on the first open.
            RegistCallBack();
            gcfMap.Open("SubMapPanel",mapConfig);
        }
    }

    protected override void OnClose()
    {
        // Unregisters with the same role null check as registration.
        base.OnClose();
        gcfMap.Close();
        UnRegistCallBack();
    }


    /// <summary>
    /// 刷新倒计时
    /// </summary>
    private void RefreshCountDown(int count, params object[] args)
    {
        if (textLastTime != null)
        {
            BindText(textLastTime, UtilTools.ConvertSecsToMinute(count));
        }
    }

    /// <summary>
    /// 点击小地图
    /// </summary>
    private void OnClickMiniMap()
    {
    }

    private void RegistCallBack()
    {
        // With no role present, nothing is hooked, so none of the callbacks below will fire.
        if (ObjectManager.mRole == null)
        {
            return;
        }
        ObjectManager.mRole.AddGCFMapObjectCallBack(OnGCFMapObjectCallBack);
        ObjectManager.mRole.GCFMapObjectPromptCallBack.AppendCalls(OnGCFMapObjectPromptCallBack);
        ObjectManager.mRole.GCFCountDownCallBack.AppendCalls(OnGCFCountDownCallBack);
        ObjectManager.mRole.GCFPlayerInfoCallBack.AppendCalls(OnGCFPlayerInfoCallBack);
        ObjectManager.mRole.GCFCampInfoCallBack.AppendCalls(OnGCFCampInfoCallBack);
        // A change of the role's Camp property calls OnCampChange.
        BindPropManager.BindProp(ObjectManager.mRole, "Camp", OnCampChange);
    }

    private void UnRegistCallBack()
    {
        if (ObjectManager.mRole == null)
        {
            return;
        }
        ObjectManager.mRole.RemoveGCFMapObjectCallBack(OnGCFMapObjectCallBack);
        ObjectManager.mRole.GCFMapObjectPromptCallBack.RemoveCalls(OnGCFMapObjectPromptCallBack);
        ObjectManager.mRole.GCFCountDownCallBack.RemoveCalls(OnGCFCountDownCallBack);
        ObjectManager.mRole.GCFPlayerInfoCallBack.RemoveCalls(OnGCFPlayerInfoCallBack);
        ObjectManager.mRole.GCFCampInfoCallBack.RemoveCalls(OnGCFCampInfoCallBack);
        BindPropManager.UnBindProp(ObjectManager.mRole, "Camp", OnCampChange);
    }
    #region 回调
    private void OnGCFMapObjectCallBack(params object[] args)
    {
        if (args == null)
        {
            return;
        }

        GCFMapObject mapObj = args[0] as GCFMapObject;
        if (mapObj == null)
        {
            return;
        }
        if (gcfMap != null)
        {
            // Buff-type map objects are not drawn. Every other type is forwarded with its id, x
            // and z position, camp and dead flag.
            if (mapObj.type == GCFObjTypes.GVG_OBJ_TYPE_BUFF)
            {
                return;
            }
            gcfMap.Refresh(mapObj.type, mapObj.objectID, mapObj.x, mapObj.z, mapObj.camp, mapObj.dead);
        }
    }

    private void OnGCFMapObjectPromptCallBack(params object[] args)
    {
        if (args == null || args.Length != 2)
        {
            return;
        }

        VarList var = args[0] as VarList;
        if (var == null)
        {
            return;
        }

        // args[1] is the index of the first field to read. Only one string, the prompt text, is
        // read.
        int currentIndex = (int)args[1];
        string info = var.GetString(currentIndex++, string.Empty);

        if (gcfMap != null)
        {
            gcfMap.ShowPrompt(info);
        }
    }

    private void OnGCFCountDownCallBack(params object[] args)
    {
        if (args == null || args.Length != 2)
        {
            return;
        }

        VarList var = args[0] as VarList;
        if (var == null)
        {
            return;
        }
        int currentIndex = (int)args[1];
        // Fields are the room state, then the remaining time.
        MessageDefine.RoomState roomState = (MessageDefine.RoomState)var.GetInt32(currentIndex++, 0);
        int lastTime = var.GetInt32(currentIndex++, 0);
        // In the play state with time left, the text is set at once and a named timer is started
        // that calls RefreshCountDown.
        if (lastTime > 0 && roomState == MessageDefine.RoomState.ROOM_STATE_PLAY_ING)
        {
            if (textLastTime != null)
            {
                BindText(textLastTime, UtilTools.ConvertSecsToMinute(lastTime));
            }
            TimerManager.AddTimerCount("CrossMapContainersTimeDown", lastTime, RefreshCountDown);
        }
        else if (lastTime - 1 > 0 && roomState == MessageDefine.RoomState.ROOM_STATE_PREPARE_ING)
        {
            CountDownPanel countDownPanel = UIManager.GetPanelScript<CountDownPanel>();
            if (countDownPanel != null)
            {
                countDownPanel.HideSelf();
            }
            UIManager.CreatePanel<CountDownPanel>(true, lastTime - 1, CountDownPanel.CountDownType.ready);
        }
    }

    private void OnGCFPlayerInfoCallBack(params object[] args)
    {
        if (args == null || args.Length != 2)
        {
            return;
        }

        VarList var = args[0] as VarList;
        if (var == null)
        {
            return;
        }

        int currentIndex = (int)args[1];
        // Two ints in sequence: the player's kills, then deaths.
        int killPlayerCount = var.GetInt32(currentIndex++, 0);
        int deadPlayerCount = var.GetInt32(currentIndex++, 0);

        if (textPersonKill != null)
        {
            BindText(textPersonKill, killPlayerCount.ToString());
        }
        // This check uses UnityEngine.Object's implicit bool, which is also false for a destroyed
        // Text.
        if (textPersonDead)
        {
            BindText(textPersonDead, deadPlayerCount.ToString());
        }
    }

    private void OnGCFCampInfoCallBack(params object[] args)
    {
        if (args == null || args.Length != 2)
        {
            return;
        }

        VarList var = args[0] as VarList;
        if (var == null)
        {
            return;
        }

        int currentIndex = (int)args[1];
        int firstCamp = var.GetInt32(currentIndex++, 0);

        int killNum = 0;
        int deadNum = 0;
        // Reads four fields: the first camp, that camp's value, one skipped field, then the other
        // camp's value. For fields [c1, 7, x, 3], if c1 matches the role's camp, kills are 7 and
        // deaths 3; otherwise deaths are 7 and kills 3.
        if (UtilTools.RelaSameCampByRole(firstCamp))
        {
            killNum = var.GetInt32(currentIndex++, 0);
            currentIndex++;
            deadNum = var.GetInt32(currentIndex++, 0);
        }
        else
        {
            deadNum = var.GetInt32(currentIndex++, 0);
            currentIndex++;
            killNum = var.GetInt32(currentIndex++, 0);
        }
        BindText(textTeamKill, killNum.ToString());
        BindText(textTeamDead, deadNum.ToString());
    }

    private void OnCampChange(IGameSceneObject obj)
    {
        // A camp change asks the role to refresh its map-object data for this map.
        ObjectManager.mRole.RefershGCFMapObjectData();
    }
    #endregion
}
