/*
 * Wires the main in-game panel's buttons to their actions and drives its transient widgets: the
 * sliding function panel, the extend and hide toggles, the transfer progress bar, and the pulsing
 * auto-path and hang-up indicators. BindButtons attaches handlers once, and most of them open
 * another panel through UIManager. Shared flags such as animationEnd, showingFunction, isLeftOpen,
 * isRightUpBtnsOpen and transEffectLoading let later clicks and tween callbacks see what earlier
 * ones started. FindRoadCallBack and TopLblCallBack compete for the same indicator area, and the
 * hang-up state takes priority. Reset, OnChangeScene and OnClose restore, refresh or tear down the
 * panel when a scene starts, changes or ends.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using Galletro.Client.Core;
using Galletro.Client.Network;
using UnityEngine.UI;
public partial class PlayerMainPanel : PanelLogic
{
    /// <summary>
    /// Binds every main-panel button once, then sets up the escort and border buttons. Many
    /// handlers check scene, level or role state before opening a panel.
    /// </summary>
    private void BindButtons()
    {
        BindButton(climbEscortBtn, () =>
        {
            ObjectManager.mRole.EscortClimb(true);
        });

        // Clicking the head portrait refreshes the role red point and toggles the function panel.
        // SetFunctionState ignores the toggle while a slide is still running.
        BindButton(headBg, () =>
        {
            InitRoleRedPoint();
            SetFunctionState(!showingFunction);
            UpdateFunctionPanel();
        });

        // Auto hang-up starts only when the role is not using qinggong and has no task resource. A
        // task resource shows the hang-up error text first; otherwise the qinggong tip is shown.
        BindButton(hangUp, () =>
        {
            if (!ObjectManager.mRole.mDynamicUnit.yMoveControl.CheckQingGonging() && string.IsNullOrEmpty(ObjectManager.mRole.mstrTaskResource))
            {
                HangUpManager.SetHangUp();
            }
            else if (!string.IsNullOrEmpty(ObjectManager.mRole.mstrTaskResource))
            {
                SystemText.ShowNoneSystemText(TextManager.GetString("PlayerMainPanel_HandUpError"), true);
            }
            else
            {
                SystemText.ShowNoneSystemText(TextManager.GetString("PlayerMainPanel_QiongGongTip1"), true);
            }
        }, isInner: false);

        BindButton(hangUping, () =>
        {
            HangUpManager.CloseHangup();
        }, isInner: false);

        BindButton(sevenDayBtn, () =>
        {
            UIManager.CreatePanel<SevenDayAwardPanel>();
        }, isInner: false);

        // The map is not opened inside the tower scene.
        BindButton(mapBtn, () =>
        {
            if (GameSceneManager.bInTowerScene())
            {
                return;
            }

            UIManager.CreatePanel<MapPanel>();
        });

        BindButton(bag, () =>
        {
            UIManager.CreatePanel<CharacterMainPanel>(true, CharacterTab.BagTab);
        });

        BindButton(btnBagTip, () =>
        {
            UIManager.CreatePanel<BagExpansionPanel>();
        }, isInner: false);

        BindButton(hideTopBtn, OnHideTopBtnClick);

        // The flag is flipped only after it is used, so every test here reads the old state. The
        // function panel and welfare red point are refreshed only when the gift container is being
        // opened.
        BindButton(welfareBtn, () =>
        {
            giftContainer.SetActive(!isOpenWelfare);
            if (!isOpenWelfare)
            {
                UpdateFunctionPanel();
                IniWelfareRedPoint();
            }

            isOpenWelfare = !isOpenWelfare;
        });

        BindButton(rideBtn, OnRideBtnClick);
        // Called right after binding so the ride button's visibility matches the current scene
        // before any click.
        RefreshRideBtn();

        BindButton(returnBtn, () =>
        {
            // Prevents a second return panel when one is already open.
            if (!UIManager.HasPanel<ActivityReturnPanel>())
            {
                UIManager.CreatePanel<ActivityReturnPanel>();
            }
        });

        BindButton(activityBtn, () =>
        {
            UIManager.CreatePanel<ActivityPanel>();
        });


        BindButton(btnResetCam, () =>
        {
            Instance.Get<FirstPersonCameraControl>().ResetCameraView();
        }, isInner: false);

        BindButton("Button_Group", () =>
        {
            UIManager.CreatePanel<TeamPanel>();
        }, isSound: false, isInner: false);

        BindButton(extendBtn, OnExtendBtnClick);
        BindButton(firstPayBtn, () =>
        {
            UIManager.CreatePanel<CumulativeChargePanel>();
        });
        BindButton(monthCardBtn, () =>
        {
            UIManager.CreatePanel<MonthCardPanel>();
        });
        BindButton(payBtn, () =>
        {
            UIManager.CreatePanel<PayShoppingPanel>(true, ShopPanelTab.Charge);
        });
        BindButton(mallBtn, () =>
        {
            UIManager.CreatePanel<PayShoppingPanel>();
        });

        BindButton(specialVipBtn, () =>
        {
        }, isInner: false);

        BindButton(limitAcivityBtn, () =>
        {
            UIManager.CreatePanel<LimitActivityPanel>();
        }, isInner: false);

        BindButton(wonderfulBtn, () =>
        {
            UIManager.CreatePanel<WonderfulActivityPanel>();
        }, isInner: false);

        BindButton(limitGiftBtn, () =>
        {
            UIManager.CreatePanel<TimeLimitGiftPanel>();
        }, isInner: false);

        BindButton(marryBtn, () =>
        {
            // Below the configured level only the system text is shown and the marriage panel is
            // not created.
            if (ObjectManager.mRole.mLevel < GameConfigManager.GetIntVal("MarryPanelOpenLevel"))
            {
                SystemText.ShowNoneSystemText("sysinfo_MarryPanelOpenLevel");
            }
            else
            {
                UIManager.CreatePanel<MarryPanel>();
            }

        }, isInner: false);

        BindButton(divineBtn, () =>
        {
            UIManager.CreatePanel<DivineWeaponPanel>();
        }, isInner: false);
        
        BindButton(luckyBagBtn, () =>
        {
            UIManager.CreatePanel<LuckyBagPanel>();
        }, isInner: false);

        BindButton(mountRecruitBtn, () =>
        {
            UIManager.CreatePanel<MountRecruitPanel>();
        }, isInner: false);

        BindButton(flowerRankBtn, () =>
        {
            UIManager.CreatePanel<FlowerRankPanel>();
        }, isInner: false);

        BindButton(blankBtn, () =>
        {
            // The blank button hides the whole root and shows only the blank part, and
            // blankBackBtn reverses both.
            rootNode.SetActive(false);
            blankPart.SetActive(true);
        }, isInner: false);

        BindButton(blankBackBtn, () =>
        {
            rootNode.SetActive(true);
            blankPart.SetActive(false);
        }, isInner: false);

        BindButton(hangUpBtn, () =>
        {
            UIManager.CreatePanel<HangUpSettingPanel>();
        }, isInner: false);

        InitEscoetBtns();

        BindBorderButtons();
    }

    /// <summary>
    /// An item being added or about to be removed can change the fly-item count, so the quick-goto
    /// button is re-evaluated. Other update types are ignored.
    /// </summary>
    private void PackDataUpdataCallBack(UpdataType updataType, string obj_index = null, string name = null)
    {
        switch (updataType)
        {
            case UpdataType.ADD:
            case UpdataType.REMOVE_BEFORE:
                UpdateQuickGoto();
                break;
        }
    }

    /// <summary>
    /// The quick-goto button is shown only when the role holds at least one fly item, skill slot 5
    /// is active and the qinggong mask is not active. For example, with one fly item but slot 5
    /// hidden, the button stays hidden. The button is rebound to MoveHelp.FlyGoto on every call.
    /// </summary>
    private void UpdateQuickGoto(IGameSceneObject sceneObj = null)
    {
        if (ObjectManager.mRole.HaveEnoughItem(MoveHelp.flyItem, 1, false) == false||
                ((mbtnSkillAttacks[5].activeInHierarchy && qinggongMask.activeInHierarchy) || !mbtnSkillAttacks[5].activeInHierarchy)
            )
        {
            if (mPMPO.QuickGoto != null)
                mPMPO.QuickGoto.gameObject.SetActive(false);
        }
        else
            mPMPO.QuickGoto.gameObject.SetActive(true);

        BindButton(mPMPO.QuickGoto, MoveHelp.FlyGoto);
    }

    /// <summary>
    /// Opens the first-pay panel only when the level exactly equals the configured
    /// ShowFirstPayLevel and total pay is 0. A player who passes that level without paying does not
    /// get the panel here.
    /// </summary>
    private void ShowFirstPayPanel(IGameSceneObject sceneObj)
    {
        RedPointHelp.UpdateRedPoint(this);
        int playerLevel = 0;
        float totalPay = 0;
        ObjectManager.mRole.mDataObject.QueryPropInt("Level", ref playerLevel);
        ObjectManager.mRole.mDataObject.QueryPropFloat("TotalPay", ref totalPay);
        if (playerLevel == GameConfigManager.GetIntVal("ShowFirstPayLevel") && totalPay == 0)
        {
            UIManager.CreatePanel<FirstPayPanel>();
        }
    }

    void OnExtendBtnClick()
    {
        // Disabled while the tween runs, so a second click cannot start an overlapping slide.
        extendBtn.interactable = false;
        RectTransform rectTran = leftBtnAni.transform as RectTransform;
        // An open panel slides to minus its own width, which moves it out of view, and a closed
        // one slides back to 0. The flag, the button state and the arrow rotation are updated only
        // when the half-second tween completes.
        rectTran.DOAnchorPosX(rectTran.rect.width * (isLeftOpen ? -1 : 0), .5f).OnComplete(() =>
        {
            isLeftOpen = !isLeftOpen;
            extendBtn.interactable = true;
            extendBtnArrow.transform.eulerAngles = new Vector3(0, 0, isLeftOpen ? 0 : 180);
        });
    }

    public void OnRideBtnClick()
    {
        // Does nothing before the role object exists; otherwise the ride logic belongs to the
        // role.
        if (ObjectManager.mRole == null)
        {
            return;
        }

        ObjectManager.mRole.OnRideBtnClick();
    }
    public void ShowPricnessWish(int state)
    {
    }

    /// <summary>
    /// Shows the ride state through the button's sprite override, using the highlighted sprite for
    /// true and the disabled sprite for false. The same state is mirrored to the photo panel when
    /// it exists.
    /// </summary>
    public void ShowRideBtnState(bool val)
    {
        if (rideBtn == null)
        {
            return;
        }

        if (val)
        {
            rideBtn.image.overrideSprite = rideBtn.spriteState.highlightedSprite;
        }
        else
        {
            rideBtn.image.overrideSprite = rideBtn.spriteState.disabledSprite;
        }
        if(takePhotoPanel != null)
        {
            takePhotoPanel.SetMountBtnState(val);
        }
    }

    /// <summary>
    /// Only a VIP level above 0 changes anything. It hides the special VIP button and writes the
    /// level number into the VIPTitle child's text.
    /// </summary>
    public void ShowVipLevel()
    {
        if (ObjectManager.mRole.VipLevel > 0)
        {
            specialVipBtn.gameObject.SetActive(false);
            GameObject vipIcon = gameObject.FindChild("VIPTitle");
            vipIcon.gameObject.SetActive(true);
            if (vipIcon != null)
            {
                UIText txt = vipIcon.GetComponentInChildren<UIText>();
                txt.text = ObjectManager.mRole.VipLevel.ToString();
            }
        }
    }

    /// <summary>
    /// A nonzero slider value means a transfer bar is already running, so a second request is
    /// dropped. The new bar fills from 0 to 1 over time seconds (2 by default). When it completes,
    /// the effect is destroyed, the bar is hidden and reset, and callBack runs.
    /// </summary>
    public void ShowTransferSlider(Action callBack = null, bool isTranfer = true, float time = 2.0f)
    {
        if (transferSlider.value != 0)
        {
            return;
        }
        // Stops automatic pathing so the role does not keep moving during the transfer.
        FindRoadTool.BreakAutoMove();

        transferSlider.gameObject.SetActive(true);
        if (isTranfer)
        {
            if (transEffect != null)
            {
                EffectControl.DestroyEffect(transEffect);
                transEffect = null;
            }
            if ((transEffectLoading == false) || (transEffect == null && transEffectLoading))
            {
                // The effect loads asynchronously. transEffectLoading marks the pending load until
                // EffectCallBack stores the spawned object.
                Instance.Get<EffectControl>().PlayEffect("EModel_Transmit", ObjectManager.mRole, -1f, 1f, 0, EffectCallBack);
                transEffectLoading = true;
            }
            sliderDes.text = TextManager.GetUIString("Transfering");
        }
        else
        {
            // With isTranfer false no effect is played; only the label changes.
            sliderDes.text = TextManager.GetUIString("ChangeBody");
        }
        transferSlider.value = 0;

        transferSlider.DOValue(1, time).OnComplete(() =>
        {
            if (transEffect != null)
            {
                EffectControl.DestroyEffect(transEffect);
                transEffect = null;
            }
            CancleTransferSlider();
            if (callBack != null)
            {
                callBack();
            }
        });
    }

    /// <summary>
    /// Receives the spawned transmit effect and clears the pending-load flag, so later calls can
    /// destroy it.
    /// </summary>
    void EffectCallBack(GameObject obj)
    {
        transEffectLoading = false;
        transEffect = obj;
    }

    /// <summary>
    /// Killing the tween without completing it means the OnComplete set in ShowTransferSlider never
    /// fires, so a cancelled transfer does not run its callback. The value is reset to 0 so the
    /// next ShowTransferSlider call is not blocked.
    /// </summary>
    public void CancleTransferSlider()
    {
        if (transEffect != null)
        {
            EffectControl.DestroyEffect(transEffect);
            transEffect = null;
            transEffectLoading = false;
        }

        transferSlider.value = 0;
        transferSlider.DOKill(false);
        transferSlider.gameObject.SetActive(false);
    }

    /// <summary>
    /// The ride button is hidden in the boss hang-up scene and when the role has no mount data.
    /// Otherwise it is shown only if the current scene id appears in the mount template's
    /// canMountScenes list.
    /// </summary>
    public void RefreshRideBtn()
    {
        bool isShow = true;
        if (GameSceneManager.bInBossHangUpSceneScene())
        {
            isShow = false;
        }
        else
        {
            Dictionary<string, MountDataViewObjectItem> dataList = Instance.Get<MountDataView>().mountDataViewObjectItems;

            if (dataList == null || dataList.Count == 0)
            {
                isShow = false;
            }
            else
            {
                List<int> canShowSceneList = TemplateManager.GetTemplateData<MountShowTimeData>().canMountScenes;
                isShow = canShowSceneList.Contains(GameSceneManager.sceneID);
                Debug.Log("CanShowRide:" + GameSceneManager.sceneID);
            }
        }

        rideBtn.gameObject.SetActive(isShow);
    }

    public void SetReturnBtnState(bool show)
    {
        returnBtn.gameObject.SetActive(show);
    }

    /// <summary>
    /// Hiding the root also clears the find-road and hang-up indicators. Showing it restores them
    /// from the live auto-move and hang-up state. isClear is false here so the map route is not
    /// wiped.
    /// </summary>
    public void SetRootState(bool active)
    {
        root.SetActive(active);

        if (!active)
        {
            FindRoadCallBack(false);
            TopLblCallBack(false, false);
        }
        else
        {
            FindRoadCallBack(FindRoadTool.isAutoMoving);
            TopLblCallBack(HangUpManager.Hangup, false);
        }
    }

    /// <summary>
    /// All three expressions read the old flag before it flips. Opening the buttons shows the
    /// container, rotates the arrow 180 degrees and hides the border score, and closing does the
    /// reverse.
    /// </summary>
    public void OnHideTopBtnClick()
    {
        rightTopBtnContainer.SetActive(!isRightUpBtnsOpen);
        hideTopBtn.transform.eulerAngles = !isRightUpBtnsOpen ? new Vector3(0, 0, 180f) : Vector3.zero;
        bordScore.SetActive(isRightUpBtnsOpen);
        isRightUpBtnsOpen = !isRightUpBtnsOpen;
    }

    public void SetPressState(bool _isPress)
    {
        isPress = _isPress;
    }

    /// <summary>
    /// 打开主界面活动菜单,相关的活动里面处理
    /// </summary>
    public void SetFunctionState(bool showFunction)
    {
        // Calls made while a slide animation is still running are ignored. Callers such as Reset
        // can therefore have no effect during a slide.
        if (!animationEnd)
        {
            return;
        }

        animationEnd = false;
        showingFunction = showFunction;
        if (GameSceneManager.IsSecretScene())
        {
            SetSecretTimePartActive(!showingFunction);
        }
        // When showing, the follow, corner, border and camp-battle elements are hidden first. The
        // middle panel then slides to minus half its height with a back ease.
        if (showFunction)
        {
            btnFollowRole.gameObject.SetActive(!showFunction);
            hideRightTop.SetActive(!showFunction);
            hideLeftTop.SetActive(!showFunction);
            if (GameSceneManager.GetSceneMode() == SceneMode.Border)
            {
                borderPanel.SetActive(false);
            };
            if (GameSceneManager.GetSceneMode() == SceneMode.CampBattle ||
                GameSceneManager.GetSceneMode() == SceneMode.SingleCampBattleScene)
            {
                if (campBattlePart != null)
                {
                    campBattlePart.gameObject.SetActive(false);
                }
            }

            funPanelMid.gameObject.SetActive(true);
            funPanelMid.DOAnchorPosY(-funcPanelHeight * 0.5f, 0.5f).SetEase(Ease.InOutBack).OnComplete(() =>
            {
                animationEnd = true;
            });
        }
        else
        {
            // Listeners registered on onHideFucPanel run before the slide-out starts.
            onHideFucPanel.ExecuteCalls();

            // The panel is deactivated and the hidden elements are restored only after the slide
            // finishes. The follow-role button returns only when at least one partner exists.
            funPanelMid.DOAnchorPosY(funcPanelHeight * 0.5f, 0.5f).SetEase(Ease.InOutBack).OnComplete(() =>
            {
                funPanelMid.gameObject.SetActive(false);
                animationEnd = true;

                if (GameSceneManager.GetSceneMode() == SceneMode.Border)
                {
                    borderPanel.SetActive(true);
                }

                if (GameSceneManager.GetSceneMode() == SceneMode.CampBattle ||
                    GameSceneManager.GetSceneMode() == SceneMode.SingleCampBattleScene)
                {
                    if (campBattlePart != null)
                    {
                        campBattlePart.gameObject.SetActive(true);
                    }
                }
                btnFollowRole.gameObject.SetActive(!showFunction && Instance.Get<PartnerDataView>().dicPartnerDataViewObject.Count > 0);
                hideRightTop.SetActive(!showFunction);
                hideLeftTop.SetActive(!showFunction);
            });
        }
    }

    /// <summary>
    /// Returns the panel to its default layout for a new scene: it re-shows the standard groups,
    /// hides fight, boss and DPS elements, and collapses the function panel. It then refreshes the
    /// ride button, the camp-battle part, the chat tab and the fast-use panel.
    /// </summary>
    public void Reset()
    {
        activityPart.gameObject.SetActive(true);
        // The promote-power button is shown for scene ids below 500 and in the guild station.
        promotePowerBtn.gameObject.SetActive(GameSceneManager.sceneID < 500 || GameSceneManager.GetSceneMode() == SceneMode.GuildStation);
        welfareTimeDown.SetActive(false);
        isPress = false;

        TeamDpsPanelOpen(false);
        teamDPSBtn.gameObject.SetActive(false);
        LeftTopElem.gameObject.SetActive(true);

        fightTimeRoot.SetActive(false);
        followBossBtn.gameObject.SetActive(false);
        exitActive.gameObject.SetActive(true);
        BottomElem.gameObject.SetActive(true);
        bossRankPanel.SetActive(false);
        gameObject.SetActive(true);
        UIManager.SetJoyStickState(true);
        headBg.interactable = true;
        rightTopBtnContainer.SetActive(true);
        bordScore.SetActive(false);
        taskContainer.SetActive(true);
        SetFunctionState(false);
        hideTopBtn.gameObject.SetActive(true);
        RightTopElem.gameObject.SetActive(true);
        ClearRoleRedPoint();
        RefreshRideBtn();
        if (UIManager.HasPanel<CampBattleOverPanel>())
        {
            UIManager.GetPanelScript<CampBattleOverPanel>().HideSelf();
        }
        // Restores the chat tab buttons: tab 1 becomes clickable again, tab 0 is shown and tab 3
        // is hidden.
        leftTabs[1].m_TabBtn.interactable = true;
        leftTabs[0].m_TabBtn.gameObject.SetActive(true);
        //聊天恢复，如果当前不是公会消息就切换回去
        if (selected != EnumLeftFunc.Guild)
        {
            leftTabFunc[0]();
        }
        leftTabs[3].m_TabBtn.gameObject.SetActive(false);
        // A leftover camp-battle part is closed, dropped and has its pooled prefabs cleared, so
        // the next camp battle builds a fresh one.
        if (campBattlePart != null)
        {
            campBattlePart.Close();
            campBattlePart = null;
            PoolManagerUtils.ClearPools(PoolManagerUtils.PoolKey.Prefab_CampBattleLeft);
        }

        // The normal field layout, with mail, hang-up and left elements, is restored only outside
        // camp battle, single camp battle, arena and enemy challenge, and only when the role's
        // close-camera check is false. The guild station branch runs only when that first
        // condition fails.
        if ((GameSceneManager.GetSceneMode() != SceneMode.CampBattle &&
            GameSceneManager.GetSceneMode() != SceneMode.SingleCampBattleScene &&
            GameSceneManager.GetSceneMode() != SceneMode.Arena &&
            GameSceneManager.GetSceneMode() != SceneMode.EnemyChallenge) &&
            !ObjectManager.mRole.CheckCloseCamera())
        {
            secretPanel.SetActive(false);
            RightTopElem.gameObject.SetActive(true);
            hangUpObj.SetActive(true);
            LeftElem.gameObject.SetActive(true);
            mainPanel.gameObject.SetActive(ObjectManager.mRole.CheckFuncActivity(CRoleObject.FuncType.Mail, false));
            if (Instance.Get<PartnerDataView>().dicPartnerDataViewObject.Count > 0)
            {
                btnFollowRole.gameObject.SetActive(true);
            }

        }
        else if (GameSceneManager.GetSceneMode() == SceneMode.GuildStation)
        {
            GuildPanel.SetActive(true);
        }

        // An existing fast-use panel only refreshes its pack info; otherwise a new one is created.
        if (UIManager.HasPanel<FastUsePanel>())
        {
            UIManager.CallPanelFunc<FastUsePanel>((panel, args) =>
            {
                ((FastUsePanel)panel).RefreshPackInfoDic();
            });
        }
        else
        {
            UIManager.CreatePanel<FastUsePanel>();
        }
        SetCameraView();
    }

    private void Update()
    {
        TaskUpdate();
        // The qinggong slider refreshes every third frame to spread out its cost. Task, skill and
        // border updates run every frame.
        if (Time.frameCount % 3 == 0)
        {
            UpdateQingGongSlider();
        }
        SkillUpdate();
        BorderUpdate();
        if(GameSceneManager.GetSceneMode () == SceneMode.CampBattle || GameSceneManager.GetSceneMode () == SceneMode.SingleCampBattleScene)
        {
            if(campBattlePart != null)
            {
                campBattlePart.mBigmapController.UpdateRoleSpritePos();
            }
        }

        // While the function panel is open, a left click whose canvas-local y is below 170 closes
        // it. A forced guide step blocks the close so the guide target stays reachable.
        if (showingFunction && Input.GetKeyDown(KeyCode.Mouse0))
        {
            Vector2 vpos = Vector2.zero;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, Input.mousePosition,
                canvas.worldCamera, out vpos);
            if (vpos.y < 170)
            {
                if (UIManager.HasPanel<GuidePanel>() && UIManager.GetPanelScript<GuidePanel>().isInForceGuide)
                {
                    return;
                }
                SetFunctionState(false);
            }
        }
    }

    void OnDisable()
    {
        // Clears the pressed flag so a press does not stay latched while the panel is disabled.
        SetPressState(false);
    }

    public void ShowDeviceInfo(bool isOn)
    {
    }

    /// <summary>
    /// Releases what the panel registered: it clears the joystick reference, child parts and red
    /// points, and removes scene, mystical-book and activity-list callbacks. It also destroys the
    /// prefab pools this panel filled.
    /// </summary>
    protected override void OnClose(bool pushSelf = false)
    {
        UIManager.m_joystick = null;
        ClearMainViewRedPoint();
        CloseCharacterPanel();
        ClearChatPart();
        CloseWorldBossPart();

        if (m_minimapController != null)
        {
            m_minimapController.OnDispose();
        }

        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_CampBattleLeft);
        GameSceneManager.mSceneChanged.RemoveCalls(Clear);
        ObjectManager.mRole.mysticalBookRecordData.mysticalBookAddCallBack.RemoveCalls(MysticalBookChangedCallBack);
        UnBindTipFunc();
        UnInitRoleInfo();
        ClearTeamProp();
        UnRegistCallBack();
        SetPressState(false);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_WorldBoss_RankInfo);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_BorderPanel_RankInfo);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_BossInfoPrefab);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_PlayerMainPanelChatItem);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_CommenTeamItem);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_BossInvade_RankInfo);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_BossInvade_RobotItem);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_PracticeBossItem);

        MessageHandler.ShowActivityListCallBack -= OnUpdateActivityShow;
        EndSpecialScreenFit();
    }

    /// <summary>
    /// Rebuilds role info, closes open functions and the photo panel, then refreshes the minimap,
    /// wanted record, ride button, skills and team offer. It also subscribes the friend-request and
    /// gift-record callbacks.
    /// </summary>
    public void OnChangeScene(params object[] args)
    {
        InitRoleInfo();
        HideAllFunction();
        CloseTakePhotoPanel(true);
        OnChangeSceneMiniMapUpdate();
        InitWantedRecord();
        RefreshRideBtn();
        OnChangedSceneClearSkill();
        SwitchSceneTeamOffer();
        ObjectManager.mRole.applyRecord.FriendApplyRecordChange.AppendCalls(SetFriendRequestBtnState);
        ObjectManager.mRole.receiveGiftHistory.onRecordAdd.AppendCalls(SetGiftReceiveBtnState);
        OnChangeSceneTeam();
    }

    public void BreakCaiTime(bool value)
    {
        // Does nothing unless a collection bar is showing. Otherwise it hides the bar and its icon
        // group, destroys the collection timer and plays the break-collection action on the role.
        if (collectSlider.gameObject.activeInHierarchy == false)
        {
            return;
        }
        collectSlider.gameObject.SetActive(false);
        TimerManager.Destroy(collectTimerKey);
        collectImage.transform.parent.parent.gameObject.SetActive(false);
        ObjectManager.mRole.DoAction(ActionName.BreakCollection);
    }

    public void OnSelectionThirdPlayer(CGameObject selectobj, CGameObject oldselectobj)
    {
    }

    public void HidingThirdPlayerView()
    {
    }

    public string GetThirdPlayerSelecteIdent()
    {
        return null;
    }

    /// <summary>
    /// Updates the hang-up label only while the main panel exists, clearing the map route if
    /// hang-up stopped.
    /// </summary>
    public void HangUpClickCallBack(bool result)
    {
        if (UIManager.HasPanel<PlayerMainPanel>())
        {
            TopLblCallBack(result, true);
        }
    }

    /// <summary>
    /// Pulses objs[index] to 1.2x and back, then calls itself for the next index. The index wraps
    /// to 0 once it reaches the length of autoFindRoadObj, so the pulse cycles over and over. The
    /// chain ends only when StopAnimation kills the tweens, because killing skips OnComplete.
    /// </summary>
    void PlayAutoFindRoadAni(GameObject[] objs, int index)
    {
        if (index >= autoFindRoadObj.Length)
        {
            index = 0;
        }
        objs[index].transform.DOScale(Vector3.one * 1.2f, 0.2f).SetLoops(2, LoopType.Yoyo).OnComplete(() =>
        {
            if (index >= autoFindRoadObj.Length)
            {
                index = 0;
            }
            else
            {
                index++;
                PlayAutoFindRoadAni(objs, index);
            }
        });
    }

    public void FindRoadCallBack(bool result)
    {
        // Starting an auto-move during hang-up is ignored, so the hang-up indicator keeps
        // priority.
        if (result && HangUpManager.Hangup == true)//特殊情况不通过
        {
            return;
        }

        autoFindRoad.gameObject.SetActive(result);
        if (result)
        {
            // Restarting the pulse after a stop resets every scale and kills old tweens, so two
            // pulse chains never run at once.
            UpdateQuickGoto();
            StopAnimation(autoFindRoadObj);
            PlayAutoFindRoadAni(autoFindRoadObj, 0);
        }
        else
        {
            StopAnimation(autoFindRoadObj);
        }
    }

    /// <summary>
    /// Scale is reset before the kill, so an item stopped mid-pulse returns to its normal size.
    /// </summary>
    private void StopAnimation(GameObject[] animObjs)
    {
        for (int i = 0; i < animObjs.Length; i++)
        {
            animObjs[i].transform.localScale = Vector3.one;
            animObjs[i].transform.DOKill(false);
        }
    }

    /// <summary>
    /// result true means hang-up is active: the find-road pulse is replaced by the hang-up pulse.
    /// When hang-up ends during an auto-move, the find-road indicator comes back. The hangUp and
    /// hangUping buttons are swapped to match.
    /// </summary>
    public void TopLblCallBack(bool result, bool isClear = true)
    {
        if (result)
        {
            StopAnimation(autoFindRoadObj);
            autoFindRoad.gameObject.SetActive(false);
            PlayAnimation(hangupArray);
        }
        else
        {
            StopAnimation(hangupArray);
            if (FindRoadTool.isAutoMoving)
            {
                PlayAnimation(autoFindRoadObj);
                autoFindRoad.gameObject.SetActive(true);
                UpdateQuickGoto();
            }
        }
        HangUpObj.SetActive(result);
        hangUping.gameObject.SetActive(result);
        hangUp.gameObject.SetActive(!result);
        // The big map's route points are cleared only when hang-up ends and the caller asked for
        // clearing.
        if (isClear && UIManager.HasPanel<MapPanel>() && result == false)
        {
            UIManager.GetPanelScript<MapPanel>().mBigmapController.ClearRoutePoint(false);
        }
    }

    /// <summary>
    /// Stops any running pulse on the array before starting a new chain from index 0.
    /// </summary>
    private void PlayAnimation(GameObject[] arry)
    {
        StopAnimation(arry);
        PlayAutoFindRoadAni(arry, 0);
    }
}
