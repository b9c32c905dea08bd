/*
 * Drives the main player character's client-side lifecycle. It waits until both the role's
 * resources and the scene are loaded, brings up the main HUD panel, and runs a long one-time setup
 * of audio, camera, chat, guild, auction, timers and server requests; on removal it tears the same
 * pieces down. It also answers affordability checks for currencies and items, opening exchange,
 * shop or tip panels when the player is short. Table-change callbacks from the game object are
 * passed to listeners held in m_dictTableListeners, keyed by table name, which RegistTableChange
 * fills. mRoleReady is the shared flag: set during OnRoleReady, cleared in OnRemoveObject, and
 * checked by CheckClientIsReady so setup runs once per entry.
 */
using UnityEngine;
using System;
using Galletro.CommonValuePool;
using Galletro;
using Galletro.Client.Core;
using Galletro.QuestSystem;
using Galletro.GUI;
using System.Collections.Generic;
using Galletro.PK;
using Galletro.Guild;
using D2D;
using Galletro.Pay;
using System.Security.Cryptography;
using ICSharpCode.SharpZipLib.Checksums;
using Galletro.Auction;
using Galletro.Movie;
using Galletro.Map;
using Galletro.Package;
using Galletro.FSM;
using Galletro.PartnerSystem;
using Galletro.BountySystem;
using Hot_Update_Scripts;
using Galletro.CoechyFightSystem;

public partial class CRoleObject : CGameObject
{
    /// <summary>
    /// Maps a currency type to the item id used to look up its item info; HaveEnoughMoney passes
    /// the result to UtilsProp.GetItemInfo for the tip panel. Types without a case, such as
    /// CAPITAL_Gold or CAPITAL_TRADE_SILVER, fall through to string.Empty.
    /// </summary>
    public  string GetCapitalId(MoneyRecordData.CapitalType curCapitalType)
    {

        switch (curCapitalType)
        {
            case MoneyRecordData.CapitalType.CAPITAL_COPPER:return "CapitalCopper";
            case MoneyRecordData.CapitalType.CAPITAL_BATTLE_SOUL: return "CapitalBattleSoul";
            case MoneyRecordData.CapitalType.CAPITAL_HONOR: return "CapitalExploit";
            case MoneyRecordData.CapitalType.CAPITAL_CAMPVALUE: return "CapitalCampvalue";
            case MoneyRecordData.CapitalType.CAPITAL_CHIVALRY: return "CapitalChivalry";
            case MoneyRecordData.CapitalType.CAPITAL_WISH: return "CapitalWishScore";
            case MoneyRecordData.CapitalType.CAPITAL_GUILD_CURRENCY: return "CapitalGuild";
            case MoneyRecordData.CapitalType.CAPITAL_DIVINE_MONEY: return "Item_CapitalDivine_1";
            case MoneyRecordData.CapitalType.CAPITAL_DIVINE_KEY: return "Item_CapitalKey_1";
            case MoneyRecordData.CapitalType.CAPITAL_LUCKY_MONEY: return "Item_CapitalLucky_1";
        }
        return string.Empty;
    }





    /// <summary>
    /// One-shot setup run by ClientIsReady once resources and scene are loaded. mRoleReady is set
    /// partway through, so a later exception still leaves the role marked ready. ClientIsReady
    /// catches and logs that exception, the remaining steps are skipped for this entry, and
    /// CheckClientIsReady will not rerun the method.
    /// </summary>
    void OnRoleReady()
    {
        Debug.Log("OnRoleReady");

        // Frees assets and memory left over from the loading phase before the heavier UI and
        // module setup begins.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();

        // The listener is attached once to the visual transform and kept in al;
        // OnRemoveObjectBefore destroys it and sets al back to null so the next entry creates a
        // new one.
        if (al == null)
        {
            al = mVisualTrans.gameObject.AddComponent<AudioListener>();
        }



        FirstPersonCameraControl fpcc = Instance.Get<FirstPersonCameraControl>();
        fpcc.enabled = true;
        fpcc.ChangeAL(al);
        GameCommand.ClientReady();

        PlayFootSound();
        mRoleReady = true;

        // Passing an empty property name refreshes the HP display from current data rather than
        // from one specific property change.
        OnPropHPChange(string.Empty);


        if (PlayerPrefs.GetInt("frist") == 0)
        {
            PlayerPrefs.SetInt("frist", 1);
        }


        // When isNorLogin is false, the server is asked once to resume pushing messages, and the
        // flag is then set so later calls in the session skip this step.
        if (Config.isNorLogin == false)
        {
            Debug.LogWarning("发送重新推送消息");
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_CONTINUE_ON_READY);
            Config.isNorLogin = true;
        }


        InitSdk();

       
        // GVoice is initialized once per process with mstrUid, guarded by its static inited flag.
        if (!GVoiceModule.GVoiceModuleInited)
        {
            GVoiceModule.InitGVoiceModule(mstrUid);
        }

        string strName = string.Empty;
        mDataObject.QueryPropWideStr("Name", ref strName);

        int aid = -1;
        mDataObject.QueryPropInt("AccountID", ref aid);

        string name = string.Empty;
        mDataObject.QueryPropString("Account", ref name);

        // Server time is requested after a 0.5 second delay rather than immediately.
        TimerManager.AddDelayTimer("DelaySyncServerTime", 0.5f, (object[] args) =>
        {
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GET_SERVERTIME);
        });


        PartnerInit();

        onFunctionOpen.AppendCalls(OnFunctionOpen);
        InitRedPacket();

        InitActivityTimer();
        MessageHandler.OnCommerceList(0);
       
        InitGuild();
        CheckGuideStep();

        InitAuction();


        SecretInitialize();

        // The visible player count sent to the server is the screen setting scaled by 1.3 and
        // rounded; for example, ScreenCount 20 gives 26.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SET_VISUAL_PLAYERS, Mathf.RoundToInt(SystemSetting.ScreenCount * 1.3f));

        OnCampBattleChangeCallBack();

        RequestMailData();

        SceneMode sceneMode = GameSceneManager.GetSceneMode();
        // Fast-use display is enabled only in the Main scene mode and turned off in every other
        // mode, so the flag is set again on each entry.
        if (sceneMode == SceneMode.Main)
        {
            ObjectManager.mRole.mbShowaFastUse = true;
        }
        else
        {
            ObjectManager.mRole.mbShowaFastUse = false;
        }


        InitPackage();

        SetBorderActivityState();

        //重连成功后可能会有未处理的系统提示文本信息
        if (UIManager.HasPanel<SystemText>())
        {
            UIManager.GetPanelScript<SystemText>().Reset();
        }

        Instance.Get<RedPointTiperManager>().Initialize();

        // sceneMode is passed as args[0] to OnCallPlayerMainViewPanel, which casts it back to
        // choose scene-specific HUD state.
        UIManager.CallPanelFunc<PlayerMainPanel>(OnCallPlayerMainViewPanel, sceneMode);


        // Chat channels are set up once per process, guarded by the static bSetChannelToggle flag,
        // using the role's Name property.
        if (!ChatModule.bSetChannelToggle)
        {
            ChatModule.SetChannelToggle(strName, 100, false, false);
            ChatModule.Init();
            ChatModule.bSetChannelToggle = true;
        }




        WorldBossManager.Init();

        // If the last scene was a challenge scene and its result was 1, a timed prompt offers a
        // move to the prison; confirming sends PRISONER with argument 3.
        if (CheckIsChallengeScene(GameSceneManager.lastSceneId)
        && GameSceneManager.lastResult == 1)
        {
            SystemPrompt.ShowMsgBox("", TextManager.GetString("EnemyChallengePanel_Goto2"),
                     PromptType.Style.CANCEL_OK,
                     (data) =>
                     {//监狱
                         GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_PRISONER, 3);
                     }, null,
                     null, null, string.Empty,
                     string.Empty,
                     true, 0, null,
                     PromptType.LimitTimeType.Sure);
        }

        // External subscribers are notified after the bulk of setup, with a null argument.
        if (OnRoleReadyCallBack != null)
        {
            OnRoleReadyCallBack(null);
        }

        GameSceneManager.PlayBgSound(false);


        Instance.Get<SkillControl>().AddEventListener();


        if (mDataObject != null)
        {
            mDataObject.QueryPropString("CurHateTarget", ref mCurHateTarget);
        }

        // Motion blur on the main camera is switched off only when both the camera and the
        // component exist.
        if (Camera.main != null)
        {
            MotionBlur mb = Camera.main.GetComponent<MotionBlur>();
            if (mb != null)
            {
                mb.enabled = false;
            }
        }
        ReadyToClimbEscort();
        MessageHandler.OnLogicRequestWelfareList(BelongType.BELONG_TYPE_ALL);

        MessageHandler.OnLogicGetShopList();
        MessageHandler.OnClientQueryBossState();

        LogSystem.Log("End OnRoleReady");

        // The FPS check runs against mPlayerMainPanel, which CheckClientIsReady assigns before
        // ClientIsReady calls this method.
        Instance.Get<GameUnity>().CheckFps(mPlayerMainPanel);
        OnLogicSendToken();
    }

    /// <summary>
    /// Only escort members start polling. CheckEscortID then runs every 0.5 seconds under the name
    /// "ReadyToClimbEscort" until it destroys that timer itself.
    /// </summary>
    private void ReadyToClimbEscort()
    {
        if (IsEscortMumber())
        {
            TimerManager.AddTimerRepeat("ReadyToClimbEscort", 0.5f, CheckEscortID);
        }

    }
    /// <summary>
    /// Decides whether a scene CG plays on entry. With no CG template, or with a non-looping CG
    /// whose scene id already has a record in sceneCgData, it only hides the loading panel.
    /// Otherwise an empty Introduce starts the CG sequence directly. A non-empty Introduce shows
    /// CGShowPanel and hides loading, then after 3 seconds sends RECORD_PLAY_CG_SCENE and hides the
    /// panel if it is still open.
    /// </summary>
    private void CheckPlayCG()
    {
      if (TemplateManager.GetTemplateData<SceneCGData>().HasTemplate(GameSceneManager.sceneID))
      {
          SceneCG scene = TemplateManager.GetTemplateData<SceneCGData>().GetTemplate(GameSceneManager.sceneID);

          if (scene.IsLoop == 0 && sceneCgData.HasKey(GameSceneManager.sceneID))
          {
              UIManager.CallPanelFunc<LoadingPanel>((view, args) =>
                  {
                      UIManager.ShowLoadingPanel(false);
                  });

          }
          else
          {
              if (string.IsNullOrEmpty(scene.Introduce))
              {
                  Instance.Get<SequenceControl>().StarCG(SequenceControl.CGMode.SceneCG, scene.CG);
              }
              else
              {
                  UIManager.CreatePanel<CGShowPanel>(true, 1, scene.Introduce);
                  UIManager.CallPanelFunc<CGShowPanel>((view,args)=>{
                      UIManager.ShowLoadingPanel(false);
                      TimerManager.AddDelayTimer("SceneCGOver", 3f, (objects) =>
                      {
                          GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_RECORD_PLAY_CG_SCENE);

                          if (UIManager.HasPanel<CGShowPanel>())
                          {
                              UIManager.GetPanelScript<CGShowPanel>().HideSelf();
                          }
                      });
                  });
              }
          }
        }
        else
        {
            UIManager.CallPanelFunc<LoadingPanel>((view, args) =>
            {
                UIManager.ShowLoadingPanel(false);
            });
        }

    }

    public void GetFreeAward(FreeAwardType type)
    {
    }

    /// <summary>
    /// True only when the award template exists, a record exists for its AwardID, and that record's
    /// state is 1; any missing piece gives false.
    /// </summary>
    public bool HasFreeAward(FreeAwardType type)
    {
        TplFreeAward awardTpl = TemplateManager.GetTemplateData<FreeAwardData>().GetTemplate((int)type);
        if (awardTpl != null)
        {
            FreeAwardRecordItem recordItem = freeAwardRecordData.GetRecordItem(awardTpl.AwardID);
            if (recordItem != null)
            {
                return recordItem.state == 1;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns true only when the current amount covers needMoney and needMoney is not -1. A need
    /// of -1 always counts as short and leaves leftMoney at 1. Otherwise leftMoney is the
    /// shortfall: 30 held and 100 needed gives 70, which the copper and trade-silver branches pass
    /// to ExchangePanel. Every short path returns false, and the chosen action runs only when
    /// jumpTo is true.
    /// </summary>
    public bool HaveEnoughMoney(MoneyRecordData.CapitalType type, int needMoney, bool jumpTo = true, Action completeCallBack = null, bool showTip = true)
    {
        int leftMoney = 1;
        // The stored value is truncated to int before the comparison.
        int curMoney = (int)moneyData.GetMoneyValueByType((int)type);

        if (curMoney >= needMoney && needMoney != -1)
        {
            return true;
        }

        if (needMoney != -1)
        {
            leftMoney = needMoney - curMoney;
        }

        string showStr = string.Empty;
        Action action = null;

        switch (type)
        {
            case MoneyRecordData.CapitalType.CAPITAL_COPPER:

                // The delegate captures leftMoney and completeCallBack, so the panel opens with
                // the shortfall computed above.
                action = delegate
                {
                    UIManager.CreatePanel<ExchangePanel>(true, MoneyRecordData.CapitalType.CAPITAL_COPPER, leftMoney, completeCallBack);
                };
                if (showTip)
                {
                    SystemText.ShowMsgTips("ui_form_guild_20", PromptType.Style.OK);
                }

               
                break;
            case MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER:

                action = delegate
                {
                    UIManager.CreatePanel<ExchangePanel>(true, MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER, leftMoney, completeCallBack);
                };
                if (showTip)
                {
                    SystemText.ShowMsgTips("sys_secret_scene_22", PromptType.Style.OK);
                }
              
                break;

            case MoneyRecordData.CapitalType.CAPITAL_Gold:

                action = delegate
                {
                    if (UIManager.HasPanel<PayShoppingPanel>())
                    {
                        // If the shop panel is already open, the action stored at tab index 3 is
                        // invoked instead of creating a second panel.
                        UIManager.GetPanelScript<PayShoppingPanel>().m_characterTabActions[3]();
                    }
                    else
                    {
                        UIManager.CreatePanel<PayShoppingPanel>(true, ShopPanelTab.Charge);
                    }
                };
                if (showTip)
                {
                    SystemText.ShowMsgTips("ui_form_nation_official_module_35", PromptType.Style.OK);
                }
                break;


            // These five types only pick a text key here; the block after the switch builds their
            // action and shows the tip.
            case MoneyRecordData.CapitalType.CAPITAL_BATTLE_SOUL:
                showStr = "sys_shop_battle_soul_not_enough";
                break;
            case MoneyRecordData.CapitalType.CAPITAL_CAMPVALUE:
                showStr = "sys_shop_campvalue_not_enough";
                break;
            case MoneyRecordData.CapitalType.CAPITAL_CHIVALRY:
                showStr = "sys_shop_chivalry_not_enough";
                break;
            case MoneyRecordData.CapitalType.CAPITAL_WISH:
                showStr = "sys_shop_honor_not_enough";
                break;
            case MoneyRecordData.CapitalType.CAPITAL_GUILD_CURRENCY:
                showStr = "sys_shop_guild_not_enough";
                break;
            // Divine and lucky money show a tip but set no action, so nothing opens even when
            // jumpTo is true.
            case MoneyRecordData.CapitalType.CAPITAL_DIVINE_MONEY:
                if (showTip) SystemText.ShowMsgTips("sys_shop_divine_not_enough", PromptType.Style.OK);
                break;
            case MoneyRecordData.CapitalType.CAPITAL_LUCKY_MONEY:
                if (showTip) SystemText.ShowMsgTips("sys_shop_lucky_not_enough", PromptType.Style.OK);
                break;
            // Types not listed here, including CAPITAL_HONOR, show nothing and open nothing, but
            // still return false.
            default:
                break;
        }

        if (type == MoneyRecordData.CapitalType.CAPITAL_BATTLE_SOUL || type == MoneyRecordData.CapitalType.CAPITAL_CAMPVALUE ||
            type == MoneyRecordData.CapitalType.CAPITAL_CHIVALRY || type == MoneyRecordData.CapitalType.CAPITAL_WISH ||
                type == MoneyRecordData.CapitalType.CAPITAL_GUILD_CURRENCY )
        {
            // The tip panel shows the item info for the currency's id from GetCapitalId.
            action = delegate
            {
                 UIManager.CreatePanel<ItemTipPanel>(true,
                       UtilsProp.GetItemInfo(ObjectManager.mRole.GetCapitalId(type), 0), true);
            }; 
            if (showTip) SystemText.ShowMsgTips(showStr, PromptType.Style.OK);
        }

        if (action != null && jumpTo)
            action();

        return false;
    }

    /// <summary>
    /// Follows the same contract as HaveEnoughMoney for items: true only when the count covers
    /// needNum and needNum is not -1. A request of -1 is treated as needing one item when the shop
    /// panel opens.
    /// </summary>
    public bool HaveEnoughItem(string itemId, int needNum, bool jumpTo = true, Action completeCallBack = null)
    {
        int curNum = ObjectManager.mRole.GetItemCountByItemId(itemId);

        if (curNum >= needNum && needNum != -1)
        {
            return true;
        }
        if (needNum == -1)
        {
            needNum = 1;
        }

        if (jumpTo)
        {
            FastShopTpl fTpl = TemplateManager.GetTemplateData<FastShopData>().GetTemplate(itemId);
            // The fast shop opens only for items with a template whose SalePlace is nonzero. The
            // need-more text is shown whenever jumpTo is true, whether or not the shop opened.
            if (fTpl != null && fTpl.SalePlace != 0)
            {
                UIManager.CreatePanel<FastShopPanel>(true, itemId, needNum,completeCallBack);
            }
            SystemText.ShowNoneSystemText(TextManager.GetUIString("MountPanel_NeedMoreItem"), true);
        }

        return false;
    }

    /// <summary>
    /// Timer callback for "ReadyToClimbEscort". It stops polling when the role has no EscortID or
    /// AutoGetOn is not 1, or once CheckAndFindEscort reports success. While mDataObject is null it
    /// returns without destroying the timer, so polling continues.
    /// </summary>
    void CheckEscortID(object[] args)
    {
        if (mDataObject == null)
        {
            return;
        }
        int iEscortId = 0;
        mDataObject.QueryPropInt("EscortID", ref iEscortId);

        int iGetOn = 0;
        mDataObject.QueryPropInt("AutoGetOn", ref iGetOn);

        if (iEscortId == 0 || iGetOn != 1)
        {
            TimerManager.Destroy("ReadyToClimbEscort");
        }
        else
        {
            if (CheckAndFindEscort())
            {
                TimerManager.Destroy("ReadyToClimbEscort");
            }
             
        }
        
    }

    /// <summary>
    /// Panel callback from OnRoleReady that resets the main HUD for the current scene; args[0] must
    /// hold the scene mode. Qinggong is enabled first and then turned off again by the secret,
    /// daily-zone, arena, enemy-challenge and welfare branches.
    /// </summary>
    private void OnCallPlayerMainViewPanel(PanelLogic view, params object[] args)
    {
        if (view == null)
        {
            return;
        }
        PlayerMainPanel menuScript = view as PlayerMainPanel;
        if (menuScript == null)
        {
            return;
        }
        menuScript.Reset();

        menuScript.OnRoleEnter();

        menuScript.InitFollowRole(OnFightPartnerVo);



        menuScript.RegistBorderTaskInfo();
        menuScript.RegistDailyTaskInfo();

        menuScript.InitMainViewRedPoint();
        menuScript.ExitTowerScene();
        menuScript.RefreshAllChatItems();
        menuScript.BindTipFunc();

        menuScript.RefreshMarryFuncBtn();

        // The download panel is hidden and then created again while the DlcAward property is 0 or
        // client DLC is not complete.
        if (UIManager.HasPanel<DownloadPanel>())
        {
            UIManager.GetPanelScript<DownloadPanel>().HideSelf();
        }
        int dlcNum = 0;
        ObjectManager.mRole.mDataObject.QueryPropInt("DlcAward", ref dlcNum);
        if (dlcNum == 0 || !DLCManager.IsClientDLCCompleted())
        {
            UIManager.CreatePanel<DownloadPanel>();
        }

        SceneMode sceneMode = (SceneMode)(int)args[0];
        ObjectManager.mRole.CanUseQinggong(true);
        if (GameSceneManager.IsSecretScene())
        {
            menuScript.activityPart.gameObject.SetActive(false);
        }
        if (sceneMode == SceneMode.Border)
        {
            menuScript.OnEnterBorderScene();
        }
        else
        {
            menuScript.OnExitBorderScene();
        }
        if (GameSceneManager.BInBossInvade())
        {
            menuScript.EnterBossInvadeScene();
        }

        // Only the first matching branch of this chain runs. Camp battle is checked against both
        // the passed mode and the current SingleCampBattleScene mode.
        if (sceneMode == SceneMode.CampBattle || GameSceneManager.GetSceneMode() == SceneMode.SingleCampBattleScene)
        {
            menuScript.LoadCampBattlePart();
        }
        else if (GameSceneManager.bInBossHangUpSceneScene())
        {
            menuScript.OnEnterBossScene();
        }
        else if (GameSceneManager.bInTowerScene())
        {
            menuScript.EnterTowerScene();
        }
       
        else if (sceneMode == SceneMode.ScreenSecret || sceneMode == SceneMode.GuardSecret || sceneMode == SceneMode.SneakOnSecretScene)
        {

            menuScript.OpenSecretPanel(false);
            ObjectManager.mRole.CanUseQinggong(false);
        }
        else if (GameSceneManager.bInDailyZone())
        {
            menuScript.OpenSecretPanel(false, true);

            HangUpManager.SetHangUp();
            ObjectManager.mRole.CanUseQinggong(false);
        }
        else if (sceneMode == SceneMode.GuildStation)
        {
            menuScript.OpenGuildStationPanel();
        }
        else if (sceneMode == SceneMode.Arena)
        {
            menuScript.EntryArena();
            ObjectManager.mRole.CanUseQinggong(false);
        }
        else if (sceneMode == SceneMode.TeamWork)
        {
            menuScript.OpenSecretPanel(true);
            menuScript.EnterTeamZone();
        }
        else if (sceneMode == SceneMode.WorldBoss)
        {
            menuScript.OpenWorldBossPart();
        }
        else if (sceneMode == SceneMode.EnemyChallenge)
        {
            menuScript.HideRightTopElem();
            ObjectManager.mRole.CanUseQinggong(false);
        }
        // The welfare check sits outside the chain, so it applies on top of whichever branch ran
        // above.
        if (GameSceneManager.bInWelfareScene())
        {
            ObjectManager.mRole.CanUseQinggong(false);
            menuScript.OnEnterTimeLimitScene();
        }
    }


    /// <summary>
    /// Adds QinggongShowControl to the GameControl object only if it is not there yet, and routes
    /// stage changes to ShowQGGuide on the main panel.
    /// </summary>
    public void InitQGShow()
    {
        GameObject gameObject = GameObject.Find("GameControl");
        if (gameObject.GetComponent<QinggongShowControl>() == null)
        {
            QinggongShowControl qqsControl = gameObject.AddComponent<QinggongShowControl>();
            qqsControl.CanChangeStageCallback = ShowQGGuide;
        }
    }

    void ShowQGGuide(QinggongStage stage)
    {
       mPlayerMainPanel.ShowQGGuide(stage);
    }

    /// <summary>
    /// Entry gate for role setup that can be called repeatedly. It returns at once if mRoleReady is
    /// set, and proceeds only when both bRoleResReady and GameSceneManager.mbSceneLoaded are true.
    /// When the main panel is missing, the panel is created and ClientIsReady runs in the panel
    /// callback, so mPlayerMainPanel is assigned before setup in either path.
    /// </summary>
    public void CheckClientIsReady()
    {
        LogSystem.Log(ToString(), " Begin  CheckClientIsReady", " mRoleReady:", mRoleReady, " bRoleResReady:", bRoleResReady, "  GameSceneManager.mbSceneLoaded:", GameSceneManager.mbSceneLoaded);
        if (mRoleReady)
        {
            return;
        }

        Debug.Log("Check Client Ready:" + GameSceneManager.mbSceneLoaded);
        if (bRoleResReady && GameSceneManager.mbSceneLoaded)
        {
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();

            if (!UIManager.HasPanel<PlayerMainPanel>())
            {
                UIManager.CreatePanel<PlayerMainPanel>();
                UIManager.CallPanelFunc<PlayerMainPanel>((panel, obj) =>
                {
                    mPlayerMainPanel = panel as PlayerMainPanel;
                    ClientIsReady();
                }, null);
            }
            else
            {
                mPlayerMainPanel = UIManager.GetPanelScript<PlayerMainPanel>();
                ClientIsReady();
            }
        }
    }

    /// <summary>
    /// Camera init and CG handling run only while the loading panel exists. OnRoleReady is wrapped
    /// so that an exception is logged and AutoCrossMap still runs.
    /// </summary>
    void ClientIsReady()
    {
        if (UIManager.HasPanel<LoadingPanel>())
        {
            CacheObjects.miDestroyCount = 0;
            Instance.Get<FirstPersonCameraControl>().InitCamera();
            CheckPlayCG();
            UIManager.ShowSnapshotPanel();
        }

        try
        {
            OnRoleReady();
        }
        catch (Exception e)
        {
            LogSystem.LogError("OnRoleReady", e.ToString());
        }

        AutoCrossMap();
    }

    /// <summary>
    /// Undoes the setup done by OnRoleReady and related init before the base removal: the audio
    /// listener, camera listener, skill and red-point listeners, guild, activity timers, package,
    /// and task and table callbacks. The base call comes last, so these releases happen while the
    /// object is still intact.
    /// </summary>
    public override void OnRemoveObjectBefore(bool bImmediatelyDelete = false)
    {
        if (al != null)
        {
            GameObject.Destroy(al);
        }
        al = null;

        if (UIManager.HasPanel<TaskDialoguePanel>())
        {
            UIManager.GetPanelScript<TaskDialoguePanel>().HideSelf();
        }

        FirstPersonCameraControl fpcc = Instance.Get<FirstPersonCameraControl>();

        fpcc.ResetAL();

        HideRoleArrow();

        LoopWeather.SetTarget(null);
        Instance.Get<SkillControl>().RemoveEventListener();

        Instance.Get<RedPointTiperManager>().Release();

        ChangeSceneRemoveActivityTip();
        onFunctionOpen.RemoveCalls(OnFunctionOpen);
        ClearGuild();
        RoleClear();
        ClearActivityTimers();
        ClearGCFData();

        UIManager.HideAllPanelAboveNormal();

        ClearSocial();

        ReleasePackage();

        UnRegistTaskEventCallback();

        UnRegistTableChange();

        UnRegistViewListeners();
        if (mPlayerMainPanel != null) mPlayerMainPanel.OnSceneExit(); // mirror of OnRoleEnter (OnCallPlayerMainViewPanel)
        ServerCustom.UnRegistRoleCallBack();
        CheckPosManager.Clear();

        ReleaseYMoveControl();

        // Guide events stay registered in camp battle, single camp battle and secret scenes; every
        // other scene unregisters them.
        if (GameSceneManager.GetSceneMode() == SceneMode.CampBattle ||
            GameSceneManager.GetSceneMode() == SceneMode.SingleCampBattleScene ||
                 GameSceneManager.IsSecretScene())
        {

        }
        else
        {
            UnRegistGuideEvents();
        }


        base.OnRemoveObjectBefore(bImmediatelyDelete);
    }
    /// <summary>
    /// Runs after the base removal and clears per-entry references. Resetting mRoleReady lets
    /// CheckClientIsReady run setup again on the next entry.
    /// </summary>
    public override void OnRemoveObject()
    {
        base.OnRemoveObject();

        mRoleControl = null;
        mAudioSource = null;
        mAutoCompleteBackFun = null;
        if (mSafeArea != null)
            mSafeArea.Clear();

        mSafeArea = null;
        mRoleReady = false;



        SpecialCullingManager.RefreshWorshipNpc();
    }

    /// <summary>
    /// Skips everything, including the base call, when there is no data object. playedEffect is a
    /// one-shot flag, cleared before the group-change effect is shown, so the effect plays once
    /// each time the flag is set.
    /// </summary>
    public override void OnLocation()
    {
        if (mDataObject == null)
        {
            return;
        }
        base.OnLocation();
        GameSceneManager.SetGotoCamera();
        if (MoveHelp.playedEffect)
        {
            MoveHelp.playedEffect = false;
            ObjectManager.mRole.ShowChangeGroupEff(true, true);
        }
    }

    /// <summary>
    /// Delegates to CampManager with this role as the first argument and the other object as the
    /// second.
    /// </summary>
    public MessageDefine.CampRela GetRelationShip(CGameObject cObj)
    {
        return CampManager.GetNationRelaByScene(this, cObj);
    }

    public void MainRoleUpdate()
    {
        Instance.Get<RedPointTiperManager>().MineUpdate();
    }

    /// <summary>
    /// When a scene exists and its enableDynamicGrid equals bValue, the flag is flipped, leaving it
    /// at !bValue; if it already differs, it is left as is.
    /// </summary>
    public void SetSceneEnabledDGrid(bool bValue)
    {
        if (GameSceneManager.scene != null && GameSceneManager.scene.enableDynamicGrid == bValue)
            GameSceneManager.scene.enableDynamicGrid = !bValue;
    }

    /// <summary>
    /// Returns whether the role's current Position lies inside the safe area, as decided by
    /// TestInSafeArea.
    /// </summary>
    public bool GetSceneEnabledDGrid()
    {
        return TestInSafeArea(Position);
    }

    void RequestRedPointData()
    {
        MessageHandler.OnLogicQueryAwardRedPoint();
    }

    #region 数据包表改变

    /// <summary>
    /// Each table callback in this region looks up listeners by table name and forwards the event
    /// to every listener in registration order. Tables with no entry are ignored, and a listener
    /// registered twice for one table receives each event twice.
    /// </summary>
    public override void OnTableAdd(IGameObject obj, GameTable table)
    {
        List<IRecordListener> listeners = null;
        if (m_dictTableListeners.TryGetValue(table.GetName(), out listeners))
        {
            if (listeners != null)
                foreach (IRecordListener listener in listeners)
                {
                    listener.OnRecordAdd(this, table);
                }
        }
    }

    /** Table被清空的消息
    @param   pGameObject 当前主角对象
    @param   pTable 改变的表
    */
    public override void OnTableClear(IGameObject obj, GameTable table)
    {
        List<IRecordListener> listeners = null;
        if (m_dictTableListeners.TryGetValue(table.GetName(), out listeners))
        {
            if (listeners != null)
                foreach (IRecordListener listener in listeners)
                {
                    listener.OnRecordClear(this, table);
                }
        }
    }

    /** 表添加一行
    @param   pGameObject 当前主角对象
    @param   pTable 改变的表
    @param   nRow    行号
    */
    public override void OnTableNewRow(IGameObject obj, GameTable table, int nRow)
    {
        List<IRecordListener> listeners = null;
        if (m_dictTableListeners.TryGetValue(table.GetName(), out listeners))
        {
            if (listeners != null)
                foreach (IRecordListener listener in listeners)
                {
                    listener.OnRecordNewRow(this, table, nRow);
                }
        }
    }

    /** Table被删除
    @param   pGameObject 当前主角对象
    */
    public override void OnTableRemoved(IGameObject obj, string strName)
    {
        // Lookup uses the removed table's name string, since no table object is passed to this
        // callback.
        List<IRecordListener> listeners = null;
        if (m_dictTableListeners.TryGetValue(strName, out listeners))
        {
            if (listeners != null)
                foreach (IRecordListener listener in listeners)
                {
                    listener.OnRecordRemoved(this, strName);
                }
        }
    }

    /** 表删除一行
    @param   pGameObject 当前主角对象
    @param   pTable 改变的表
    @param   nRow    行号
    */
    public override void OnTableRemovRow(IGameObject obj, GameTable table, int nRow)
    {
        List<IRecordListener> listeners = null;
        if (m_dictTableListeners.TryGetValue(table.GetName(), out listeners))
        {
            if (listeners != null)
                foreach (IRecordListener listener in listeners)
                {
                    listener.OnRecordRemovRow(this, table, nRow);
                }
        }
    }

    /** 表中的一项数据改变
    @param   pGameObject 当前主角对象
    @param   pTable 改变的表
    @param   nRow    行号
    @param   nCol    列号
    */
    public override void OnTableValueChanged(IGameObject obj, GameTable table, int nRow, int nCol)
    {
        List<IRecordListener> listeners = null;
        if (m_dictTableListeners.TryGetValue(table.GetName(), out listeners))
        {
            if (listeners != null)
                foreach (IRecordListener listener in listeners)
                {
                    listener.OnRecordValueChanged(this, table, nRow, nCol);
                }
        }
    }

    #endregion

    /// <summary>
    /// The list for a table name is created on first registration; duplicate registrations are not
    /// checked.
    /// </summary>
    public void RegistTableListener(string strTableName, IRecordListener listener)
    {
        List<IRecordListener> listeners = null;
        if (!m_dictTableListeners.TryGetValue(strTableName, out listeners))
        {
            listeners = new List<IRecordListener>();
            m_dictTableListeners.Add(strTableName, listeners);
        }
        listeners.Add(listener);
    }

    /// <summary>
    /// OnUnRegist is called whenever the table name has a list, even if this listener is not in it.
    /// The dictionary entry stays in place after its list becomes empty.
    /// </summary>
    public void UnRegistTableListener(string strTableName, IRecordListener listener)
    {
        List<IRecordListener> listeners = null;
        if (m_dictTableListeners.TryGetValue(strTableName, out listeners))
        {
            listener.OnUnRegist(this, strTableName);
            listeners.Remove(listener);
        }
    }

    /// <summary>
    /// Binds each server-side table name to the record object that tracks it, so changes reach that
    /// object through the table callbacks above. Lookup is by exact name, so a name that does not
    /// match the server's table means its record never receives events. OnRemoveObjectBefore calls
    /// UnRegistTableChange during teardown.
    /// </summary>
    void RegistTableChange()
    {
        RegistTableListener("mystical_book_rec", mysticalBookRecordData);

        RegistTableListener("seven_day_obj_award", sevenDayRecordData);

        RegistTableListener("mystical_book_can_activate", mysticalBookActiveData);

        RegistTableListener("mystical_book_baptise", mysticalBookBaptiseData);

        RegistTableListener("QuestRepeatRecord", questRepeatRecordData);

        RegistTableListener("mystical_book_baptise_result", mysticalBookResultBaptiseData);

        //Buff
        RegistTableListener("event_timer_rec", eventBuffData);

        //刷怪

        RegistTableListener("drop_limit_rec", killMonsterNumRecordData);

        //远古塔
        RegistTableListener("tower_pass_rec", towerPassRecordData);
        RegistTableListener("world_tower_rec", towerRecordData);

        RegistTableListener("use_meridian_item_rec", useMeridianItem);

        //组队
        RegistTableListener("request_rec", teamRequestRecordData);
        RegistTableListener("nearby_team_rec", teamNearByRecordData);
        RegistTableListener("team_rec", teamMemberRecordData);

        //限时活动
        RegistTableListener("dynamic_act_award_record", dynamicActivityRecordData);


        RegistTableListener("activity_award_rec", activityDegreeRecordData);
        //日常活动
        RegistTableListener("daily_activity_rec", activityRecordData);

        //被动技能
        RegistTableListener("passive_skill_rec", passiveSkillRecordData);

        //技能CD
        RegistTableListener("cooldown_rec", skillCDData);

        //货币
        RegistTableListener("capital_rec", moneyData);

        //任务内容,优先级低,客户端需要外部管理查询动作
        RegistTableListener("QuestRecord", taskRecordData);

        //任务完成
        RegistTableListener("QuestRewarded", taskCompleteRecordData);

        //仇敌名单
        RegistTableListener("enemy_rec", enemyRecord);

        //密探
        RegistTableListener("accept_offer_reward_rec", wantedTrackRecordData);

        RegistTableListener("SpyActiveRewardRec", spyActiveRewardRecordData);

        //改造信息
        RegistTableListener("EquBaptiseRec", refineApplyRecordData);


        RegistTableListener("guild_finish_rec", functionUnLockRecordData);

        //强化信息
        RegistTableListener("EquStrengthenRec", equipRecordData);

        RegistTableListener("pet_bond_rec", partnerBondRecordData);
		
		RegistTableListener("pet_help_rec", partnerHelpRecordData);

        //大佬密室
        RegistTableListener("clone_scene_rec", cloneSceneRecordData);

        RegistTableListener("friend_apply_rec", applyRecord);
        RegistTableListener("friend_rec", friendRecord);
        RegistTableListener("friend_recommend_rec", friendRecommendRecord);
        RegistTableListener("nearby_recommend_rec", nearRecommendRecord);
        RegistTableListener("friend_receive_flower_rec", receiveGiftHistory);
        RegistTableListener("friend_send_flower_rec", sendGiftHistory);
        RegistTableListener("blacklist_rec", blackListRecord);

        //引导
        RegistTableListener("guide_step_rec", guideRecordData);


        //师徒
        RegistTableListener("masteraprtc_rec", masterApprenticeReccord);
        RegistTableListener("masteraprtc_fight", masterApprenticeFightReccord);

        // 宠物状态
        RegistTableListener("pet_state_rec", partnerRecordDate);

        //充值查询
        RegistTableListener("payed_info", payRecordData);

        //秘境掉落记录
        RegistTableListener("secret_daily_drop_rec", secretDailyDropRecordData);

        //红包
        RegistTableListener("take_red_packet_rec", takeRedPacketRecord);

        RegistTableListener("ride_feed_rec", rideFeedRecordData);

        RegistTableListener("shop_commerce_purchase_record", commerceRecordData);

        RegistTableListener("guild_mutual_rec", guildMutualRecordData);

        RegistTableListener("pet_array_rec", partnerArrayRecordData);

        RegistTableListener("fashion_rec", fashionRecordData);
        RegistTableListener("fashion_unlock_rec", fashionUnLockRecordData);
        // play_cg_rec feeds sceneCgData, which CheckPlayCG reads to skip a non-looping CG for a
        // scene that already has a record.
        RegistTableListener("play_cg_rec", sceneCgData);
        RegistTableListener("snatch_treasure_record", SnatchTreasureData);

        RegistTableListener("rec_marker_skin", markAppearanceRecordData);

        RegistTableListener("title_rec", titleRecordData);



        //结婚申请表
        RegistTableListener("lovers_applied_rec", confessRecordData);

        //七天礼记录
        RegistTableListener("seven_daily_gift_rec", sevenGiftRecordData);

    }
}
