/*
 * Photo-mode panel. On open it records the main camera's culling mask, hides unrelated UI and
 * forces all visibility toggles on. It also shows the player's info and, at frame end, switches
 * graphics quality to the recommended level. The take-photo button hides the controls and waits
 * for the end of the frame. It then reads the screen into a texture shown at 0.6 scale with save
 * and cancel buttons. Save writes a PNG to a platform-specific folder and returns to shooting. The
 * toggles edit a working mask that is applied to the camera. HidePanel restores the mask, the UI
 * and the quality.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.IO;
using Management;
using ObjectExtern;
using DG.Tweening;
using UnityEngine.EventSystems;

public class TakePhotoPanel : SubPanelLogic
{
    /// <summary>
    /// Used on Android when this folder exists; otherwise the persistent data path is used.
    /// </summary>
    private const string AndriodDCIM = "sdcard/DCIM";

    /// <summary>
    /// Timestamp name built in StartTakePhoto; OnClickSaveBtn does nothing while it is empty.
    /// </summary>
    private string fileName = string.Empty;
    private string destination = string.Empty;

    private Camera mainCamera;
    private GameObject joy;

    private GameObject photoPart;
    private RawImage tmpImage;
    private GameObject tmpImageBG;

    //录图部分
    private GameObject attachInfoPart;
    private GameObject baseInfoPart;
    private Text textName;
    private Text textLevel;
    private Text textServer;
    private Text textPower;
    private GameObject job1;
    private GameObject job2;
    private GameObject job3;


    //保存部分
    private GameObject savePart;

    //操作部分
    private GameObject operatePart;
    private Button btnTakePhoto;
    private GameObject optionGo;
    private Toggle toggleShowOther;
    private Toggle toggleShowInfo;
    private Toggle toggleShowMonster;
    private Toggle toggleShowHeadInfo;
    private Button btnMount;
    private Transform btnQingGong;

    //保存原有状态
	private int oriCullingMask;
    private PlayerHeadPanel playerHeadPanel;
    private PlayerMainPanel playerMainPanel;

    private int qgIndex;
    /// <summary>
    /// Working culling mask edited by the toggles; starts equal to the original mask.
    /// </summary>
    private int tempMask;
    /// <summary>
    /// Holds MIDDLE until SetQualityFinal(true) runs, so closing before that restores MIDDLE.
    /// </summary>
    GameQuality orgQuality = GameQuality.MIDDLE;
    protected override void OnInit()
    {
        base.OnInit();
        // The save folder is resolved once, when the panel initializes.
        GenerateSavePath();

        photoPart = gameObject.FindChild("PhotoPart");
        tmpImage = photoPart.FindChild<RawImage>("RawImage");
        tmpImageBG = photoPart.FindChild("bg");

        attachInfoPart = photoPart.FindChild("AttachInfo");
        baseInfoPart = attachInfoPart.FindChild("BaseInfo");

        textName = baseInfoPart.FindChild<Text>("Name");
        textLevel = baseInfoPart.FindChild<Text>("Level");
        textServer = baseInfoPart.FindChild<Text>("Server");
        textPower = baseInfoPart.FindChild<Text>("PowerValue");
        job1 = baseInfoPart.FindChild("Career1");
        job2 = baseInfoPart.FindChild("Career2");
        job3 = baseInfoPart.FindChild("Career3");

        savePart = photoPart.FindChild("SavePart");

        
        operatePart = gameObject.FindChild("OperatePart");

        btnTakePhoto = operatePart.FindChild<Button>("BtnTakePhoto");
        btnQingGong = operatePart.FindChild<Transform>("skill05");

        optionGo = operatePart.FindChild("BtnOption/Options");
        toggleShowOther = optionGo.FindChild<Toggle>("Toggle1");
        toggleShowInfo = optionGo.FindChild<Toggle>("Toggle2");
        toggleShowMonster = optionGo.FindChild<Toggle>("Toggle3");
        toggleShowHeadInfo = optionGo.FindChild<Toggle>("Toggle4");
        optionGo.SetActive(true);

        BindButton(btnTakePhoto, OnClickTakePhotoBtn, ButtonAniType.shake, true);
        BindButton(operatePart.FindChild<Button>("BtnClose"), () => { HidePanel(true); }, ButtonAniType.shake, true);
        BindButton(operatePart.FindChild<Button>("BtnOption"), () => { optionGo.SetActive(!optionGo.activeSelf); }, 
            ButtonAniType.shake, true);

        btnMount = operatePart.FindChild<Button>("BtnMount");
        BindButton(btnMount, OnClickMountClick, ButtonAniType.shake,true);

        BindToggle(toggleShowOther, OnToggle1Changed, true);
        BindToggle(toggleShowInfo, OnToggle2Changed, true);
        BindToggle(toggleShowMonster, OnToggle3Changed, true);
        BindToggle(toggleShowHeadInfo, OnToggle4Changed, true);

        BindButton(savePart.FindChild<Button>("BtnSave"), OnClickSaveBtn, ButtonAniType.shake, true);
        // Discards the capture and returns to the shooting controls.
        BindButton(savePart.FindChild<Button>("BtnCancel"), () => { StartTakePhoto(); joy.SetActive(true); }, ButtonAniType.shake, true);

        // The camera and joystick are fetched once here and reused on every later open.
        mainCamera = GameSceneManager.scene.mainCamera;
        joy = VCAnalogJoystickBase.GetInstance("stick").gameObject;
        if (ObjectManager.mRole != null)
        {
            // Mount button sprite reflects the riding state at init time.
            SetMountBtnState(ObjectManager.mRole.isOnMount);
        }

    }
    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);

        // Prepare runs first because it records the culling mask before the toggles are forced on.
        TakePhotoPrepare();
        RefreshBaseInfo();
        StartTakePhoto();
        // The quality switch is deferred to the end of the frame by the coroutine.
        StartCoroutine(SetQuality(true));
        optionGo.SetActive(true);
    }

    public void HidePanel(bool bNormalClose)
    {
        if (playerMainPanel != null)
        {
            playerMainPanel.EndTakePhotoMode();
        }

        // A non-normal close skips restoring head info, the culling mask, the system text and the
        // download panel. The role arrow and the quality are restored on every close.
        if (bNormalClose)
        {
            if (playerHeadPanel != null)
            {
                playerHeadPanel.SetOtherHIActive(true);
                playerHeadPanel.SetRoleHIActive(false, true, true);
            }

            mainCamera.cullingMask = oriCullingMask;
            SystemText tmp = UIManager.GetPanelScript<SystemText>();
            if (tmp != null)
            {
                tmp.gameObject.SetActive(true);
            }

            DownloadPanel dPanel = UIManager.GetPanelScript<DownloadPanel>();
            if (dPanel != null)
            {
                dPanel.gameObject.SetActive(true);
            }
        }

        ObjectManager.mRole.DisplayRoleArrow();
        SetQualityFinal(false);
        Hide();
    }

    private void GenerateSavePath()
    {
        if (Application.platform== RuntimePlatform.Android)
        {
            // Example: on Android with the DCIM folder present, files go to
            // "sdcard/DCIM/ScreenShots/". That folder is created if it is missing.
            if (Directory.Exists(AndriodDCIM))
            {
                destination = AndriodDCIM + "/ScreenShots/";
            }
            else
            {
                destination = Application.persistentDataPath + "/ScreenShots/";
            }

            if (Directory.Exists(destination) == false)
            {
                Directory.CreateDirectory(destination);
                Directory.SetCreationTime(destination, System.DateTime.Now);
            }

        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            destination = Application.persistentDataPath + "/";
        }
        else
        {
            destination = Application.dataPath + "/";
        }
    }

    private void SetQualityFinal(bool bStart)
    {
        if (bStart)
        {
            // The current quality is saved only on start, so a later call with false can put it
            // back.
            orgQuality = SystemSetting.ImageQuality;
            SystemSetting.ImageQuality = SystemSetting.GetRecommendQuality();
        }
        else
        {
            SystemSetting.ImageQuality = orgQuality;
        }
        // Effects are switched off only at SUPER_LOW and on at LOW, MIDDLE and HIGH; other values
        // leave the switch as it is.
        switch (SystemSetting.ImageQuality)
        {
            case GameQuality.SUPER_LOW:
                SystemSetting.ImageEffectSwitch = false;
                break;
            case GameQuality.LOW:
                SystemSetting.ImageEffectSwitch = true;
                break;
            case GameQuality.MIDDLE:
                SystemSetting.ImageEffectSwitch = true;
                break;
            case GameQuality.HIGH:
                SystemSetting.ImageEffectSwitch = true;
                break;
            default:
                break;
        }
    }

    private IEnumerator SetQuality(bool bStart)
    {
        yield return new WaitForEndOfFrame();
        SetQualityFinal(bStart);
    }

    #region 相机拍摄

    /// <summary>
    /// 启动拍摄组件相关（UI操作部分和拍照等待部分）
    /// </summary>
    private void StartTakePhoto()
    {      
        ResetPhotoPart();
        operatePart.SetActive(true);
        photoPart.SetActive(false);
        // The name is the year, month, day, hour, minute and second joined with no separators or
        // zero padding, followed by ".png".
        fileName = UtilTools.StringBuilder(new object[] { System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day,
            System.DateTime.Now.Hour, System.DateTime.Now.Minute, System.DateTime.Now.Second, ".png" });
        // The mount button is shown only when the mount view has at least one item.
        btnMount.gameObject.SetActive(Instance.Get<MountDataView>().mountDataViewObjectItems != null && Instance.Get<MountDataView>().mountDataViewObjectItems.Count>0);
        joy.SetActive(true);
    }
    private void ResetPhotoPart()
    {
        Texture oldTexture = tmpImage.texture;
        // The old capture is detached before it is destroyed; textures created at runtime are not
        // freed by Unity without Destroy.
        tmpImage.texture = null;
        if (oldTexture != null)
        {
            Destroy(oldTexture);
        }
        tmpImage.GetComponent<RectTransform>().localScale = Vector3.one;
        savePart.SetActive(false);
    }

    private void ResetOperatePart()
    {
        optionGo.SetActive(false);
    }
    /// <summary>
    /// 拍摄前的准备工作
    /// </summary>
    private void TakePhotoPrepare()
    {
		// Both masks start from the camera's current mask.
		oriCullingMask = tempMask = mainCamera.cullingMask;
        PlayerHeadPanel head = UIManager.GetPanelScript<PlayerHeadPanel>();
        if (head != null)
        {
            playerHeadPanel = head;
            playerHeadPanel.SetOtherHIActive(false);
            playerHeadPanel.SetRoleHIActive(true, true, true);
        }

        PlayerMainPanel mainPanel = UIManager.GetPanelScript<PlayerMainPanel>();
        if (mainPanel != null)
        {
            playerMainPanel = mainPanel;
            if (playerMainPanel.QinggongImg != null)
            {
                // 附灵玉三出来的轻功按钮
                GameObject skillQinggong = playerMainPanel.SkillQingGong;
                // The main panel's qinggong image and slider are moved under this panel's skill05
                // button only while that skill is active, and the button is shown only then.
                if ( skillQinggong != null && skillQinggong.activeSelf)
                {
                    playerMainPanel.QinggongImg.transform.AttachTo(btnQingGong, true);
                    playerMainPanel.QingGongSlider.transform.AttachTo(btnQingGong, true);
                }
                //是否显示额外的轻功
                btnQingGong.gameObject.SetActive(skillQinggong != null && skillQinggong.activeSelf);
            }
        }

		ObjectManager.mRole.HideRoleArrow();
        SystemText tmp = UIManager.GetPanelScript<SystemText>();
        if (tmp!=null)
        {
            tmp.gameObject.SetActive(false);
        }

        DownloadPanel dPanel = UIManager.GetPanelScript<DownloadPanel>();
        if (dPanel != null)
        {
            dPanel.gameObject.SetActive(false);
        }
        // Every toggle starts on, which matches the unchanged working mask.
        toggleShowOther.isOn = true;
        toggleShowInfo.isOn = true;
        toggleShowMonster.isOn = true;
        toggleShowHeadInfo.isOn = true;
    }
    private void RefreshBaseInfo()
    {
        textName.text = ObjectManager.mRole.Name;
        UIHelp.ShowLevel(textLevel, false);
        int curPower = 0;
        ObjectManager.mRole.mDataObject.QueryPropInt("BattleAbility",ref curPower);
        UIHelp.ShowSelfPower(textPower);

        textServer.text = Config.mCurServerInfo.Name; 
        // Exactly one career icon is shown for jobs 1 to 3; any other value shows none.
        job1.SetActive(ObjectManager.mRole.job == 1);
        job2.SetActive(ObjectManager.mRole.job == 2);
        job3.SetActive(ObjectManager.mRole.job == 3);
    }


    #endregion

    #region 操作按钮事件
    /// <summary>
    /// 拍摄按钮
    /// </summary>
    private void OnClickTakePhotoBtn()
    {
        // The controls and joystick are hidden so they stay out of the capture. The info part is
        // shown so it is captured.
        operatePart.SetActive(false);
        photoPart.SetActive(true);
        attachInfoPart.SetActive(true);
        tmpImage.gameObject.SetActive(false);
        tmpImageBG.SetActive(false);
        joy.SetActive(false);

        // The capture covers the full width and height reported by ResolutionConstrain.
        StartCoroutine(CaptureByCamera(new Rect(0, 0, ResolutionConstrain.Instance.width, ResolutionConstrain.Instance.height)));
    }

    /// <summary>
    /// 上坐骑按钮
    /// </summary>
    private void OnClickMountClick()
    {
        if (ObjectManager.mRole == null)
            return;

        ObjectManager.mRole.OnRideBtnClick();
    }

    private void OnClickSaveBtn()
    {
        if (!string.IsNullOrEmpty(fileName))
        {
            // The texture here is the one CaptureByCamera assigned.
            Texture2D texture = tmpImage.mainTexture as Texture2D;

            byte[] imgTexture = texture.EncodeToPNG();
            File.WriteAllBytes(destination + fileName, imgTexture);
            SystemText.ShowNoneSystemText(TextManager.GetUIString("TakePhotoSuccess"),true);
            PlatformUtils.FlushPhotoAlbum(destination + fileName);
            // Restarting also destroys the saved texture and gives the next shot a new name.
            StartTakePhoto();
        }

    }

    #endregion

    #region 其他界面元素显隐操作  显示显隐和其他显隐分开

    private int GetNoMosterMask(int curMask, bool bAdd)
    {
        if (bAdd)
        {
            // Both masks set or clear the Effect bit. Example: turning monsters off clears Effect
            // even while NPCs are on, and turning NPCs back on sets it again.
            return curMask | GameLayer.Mask_Monster | GameLayer.Mask_Effect;
        }
        else
        {
            return curMask & (~(GameLayer.Mask_Monster | GameLayer.Mask_Effect));
        }
    }
    private int GetNoNpcMask(int curMask, bool bAdd)
    {
        if (bAdd)
        {
            return curMask | GameLayer.Mask_NPC | GameLayer.Mask_Effect;
        }
        else
        {
            return curMask & (~(GameLayer.Mask_NPC | GameLayer.Mask_Effect));
        }
    }
    private void OnToggle1Changed(bool b)
    {
        if (b)
        {
            // The mask is written to tempMask and the camera together, so the next toggle works
            // from the current state.
            mainCamera.cullingMask = tempMask = GetNoNpcMask(tempMask, true);
        }
        else
        {
            mainCamera.cullingMask = tempMask = GetNoNpcMask(tempMask, false);
        }

        if (playerHeadPanel != null)
        {
            // Head info uses this toggle for other players and the head-info toggle for the rest.
            playerHeadPanel.SetRoleHIActive(true, toggleShowHeadInfo.isOn, b);         
        }
    }

    private void OnToggle3Changed(bool b)
    {
        if (b)
        {
            mainCamera.cullingMask = tempMask = GetNoMosterMask(tempMask, true);
        }
        else
        {
            mainCamera.cullingMask = tempMask = GetNoMosterMask(tempMask, false);
        }
    }
    private void OnToggle2Changed(bool b)
    {
        baseInfoPart.SetActive(b);
    }
    private void OnToggle4Changed(bool b)
    {
        if (playerHeadPanel != null)
        {
            playerHeadPanel.SetRoleHIActive(true, b, toggleShowOther.isOn);
        }
    }
    #endregion
    #region 截屏
    private IEnumerator CaptureByCamera(Rect mRect)
    {
        // ReadPixels must run after rendering, so the frame captured is the one with the controls
        // hidden.
        yield return new WaitForEndOfFrame();

        // RGB24 has no alpha channel, and the false argument gives no mipmaps.
        Texture2D mTexture = new Texture2D((int)mRect.width, (int)mRect.height, TextureFormat.RGB24, false);  
        mTexture.ReadPixels(mRect, 0, 0);
        mTexture.Apply();

        tmpImage.texture = mTexture;
        tmpImage.gameObject.SetActive(true);

        RectTransform rectTransform = tmpImage.GetComponent<RectTransform>();
        rectTransform.DOScale(new Vector3(0.6f, 0.6f, 0.6f), 0.5f);
        // The background is sized from the unscaled rect. Example: 1280x720 gives 788x452.
        tmpImageBG.GetComponent<RectTransform>().sizeDelta = new Vector2(rectTransform.rect.width * 0.6f + 20, rectTransform.rect.height * 0.6f + 20); 
        tmpImageBG.SetActive(true);

        // The info part is hidden again once it is in the image.
        attachInfoPart.SetActive(false);
        savePart.SetActive(true);
    }


    #endregion

    public void SetMountBtnState(bool value)
    {
        if (btnMount == null)
        {
            return;
        }
        if (value)
        {
            // Riding shows the highlighted sprite; otherwise the disabled sprite is shown.
            btnMount.image.overrideSprite = btnMount.spriteState.highlightedSprite;
        }
        else
        {
            btnMount.image.overrideSprite = btnMount.spriteState.disabledSprite;
        }
    }

    public bool CheckIsQingGongBtn(GameObject go)
    {
        // True only for the qinggong button's own object.
        return btnQingGong != null && go == btnQingGong.gameObject;
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        // Pointer events are forwarded to the main panel's skill handling so the qinggong button
        // works here.
        if (playerMainPanel != null)
            playerMainPanel.OnSkillPointDown(eventData);
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        if (playerMainPanel != null)
            playerMainPanel.OnSkillPointerUp(eventData);
    }
}
