/*
 * Drives the DLC download panel, which has two forms: a small floating progress button and an
 * expanded window. The expanded window has three stages: a no-Wi-Fi prompt, live download progress
 * with pause and continue, and claiming the DLC award. Init runs on every open and sets up the
 * floating button. While the DLC is incomplete it also subscribes to DLCManager and network events
 * until close or finish. InitPanel runs once, on first expansion, to pick the starting stage and
 * build the award list. The role's "DlcAward" value decides whether the award can still be claimed
 * or the panel hides itself.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Logic;
using Galletro.Client.Core;

public class DownloadPanel : PanelLogic
{
    /// <summary>
    /// ChangeStage sends GetAward and None alike to the award view through its default branch.
    /// </summary>
    public enum ShowStage
    {
        NoWifiTip,
        DownLoad,
        GetAward,
        None,
    }

    GameObject panelGo;

    Text textTitle;

    Text textTipContent;

    Text textCurProgress;

    Slider sliderProgress;

    Transform awartItemsParent;

    Button btnFunc1;

    Button btnFunc2;

    GameObject progressPart;

    Button btnDownLoadProgress;

    GameObject itemGo;

    GameObject getGo;

    Button bgBtn;

    /// <summary>
    /// Starts as None, and ChangeStage sets it. OnNetworkChanged and ShowDownLoadByNetChange read
    /// it so that only the download stage reacts to network changes.
    /// </summary>
    ShowStage curStage = ShowStage.None;

    /// <summary>
    /// Fraction from 0 to 1, set in OnDownLoadProgress, for example 30 finished of 120 total gives
    /// 0.25.
    /// </summary>
    float curProgress;

    bool bBindRoleProp = false;

    /// <summary>
    /// Set once InitPanel has run, so later expansions skip rebuilding the stage and award items.
    /// </summary>
    bool bInit = false;

    public DownloadPanel() : base("DownloadPanel")
    {
    }

    /// <summary>
    /// If the panel already exists, this only toggles it between floating button and expanded
    /// window. Otherwise it creates the panel, passing the extra maxsize argument only when
    /// expanding; OnOpen treats an empty parameter list as a request to start minimized.
    /// </summary>
    public static void Show(bool maxsize)
    {
        DownloadPanel panel = UIManager.GetPanelScript<DownloadPanel>();
        if (panel != null)
        {
            panel.MinimizePanel(!maxsize);
            return;
        }
        if (maxsize)
        {
            UIManager.CreatePanel<DownloadPanel>(true, maxsize);
        }
        else
        {
            UIManager.CreatePanel<DownloadPanel>(true);
        }
    }

    /// <summary>
    /// Caches child widgets by hierarchy path. The close button and the background button both
    /// minimize, and the floating button expands to a stage.
    /// </summary>
    protected override void OnInit()
    {
        base.OnInit();
        panelGo = gameObject.FindChild("SelectModule");
        textTitle = gameObject.FindChild<Text>("SelectModule/Title/Text");
        textTipContent = gameObject.FindChild<Text>("SelectModule/BG/Up/Main/Desc");
        textCurProgress = gameObject.FindChild<Text>("SelectModule/BG/Mid/Progress/ProgressDesc/Value");
        sliderProgress = gameObject.FindChild<Slider>("SelectModule/BG/Mid/Progress/Image/Slider");
        awartItemsParent = gameObject.FindChild<Transform>("SelectModule/BG/Mid/Award/Scroll View/Viewport/AwardContainer");
        btnFunc1 = gameObject.FindChild<Button>("SelectModule/BG/Down/PauseBtn");
        btnFunc2 = gameObject.FindChild<Button>("SelectModule/BG/Down/ContinueBtn");
        progressPart = gameObject.FindChild("SelectModule/BG/Mid");
        btnDownLoadProgress = gameObject.FindChild<Button>("DownloadBtn");
        itemGo = gameObject.FindChild("AwardItem");
        getGo = gameObject.FindChild("SelectModule/BG/Mid/Award/Get");
        bgBtn = gameObject.FindChild<Button>("SelectModule/BGBtn");

        BindButton(btnDownLoadProgress, OnClickDownLoadBtn, UIBase.ButtonAniType.shake);
        BindButton(gameObject.FindChild<Button>("SelectModule/CloseBtn"), OnClickCloseBtn, UIBase.ButtonAniType.shake);
        BindButton(bgBtn, OnClickCloseBtn, UIBase.ButtonAniType.shake);


        // The role's award property is bound only if a role exists now; OnClose unbinds under the
        // same check.
        if (ObjectManager.mRole != null)
        {
            BindPropManager.BindProp(ObjectManager.mRole, "DlcAward", OnDLCAwardStateChange);
        }
    }

    protected override void OnOpen(params object[] showParams)
    {
        base.OnOpen(showParams);

        Init();
        // MinimizePanel(false) also triggers the one-time InitPanel, so Init must run first to
        // register callbacks.
        MinimizePanel(showParams.Length == 0);

        // Runs as a coroutine because the anchor positions are read only after the end of the
        // frame.
        StartCoroutine(SetBtnPosition());
    }

    protected override void OnClose(bool b)
    {
        base.OnClose(b);
        // Unsubscribes from the DLC and network events, which OnDLCDownLoadFinish may already have
        // done; removing a delegate that is not subscribed has no effect.
        UnRegistCallBack();
        ClearAwartItems();
        if (ObjectManager.mRole != null)
        {
            BindPropManager.UnBindProp(ObjectManager.mRole, "DlcAward", OnDLCAwardStateChange);
        }
    }

    /// <summary>
    /// Shows the "Get" marker when the role's DlcAward value is nonzero. It then reads the
    /// "DLCAward" config value as comma-separated "itemId:count" pairs, for example "1001:5,1002:1"
    /// gives two items with counts 5 and 1. With a role it fills the list with pooled NormalItem
    /// widgets; without one it clones the itemGo template.
    /// </summary>
    void GenerateAwardItems()
    {
        if (getGo != null)
        {
            if (ObjectManager.mRole == null)
            {
                getGo.SetActive(false);
            }
            else
            {
                int awardState = 0;
                ObjectManager.mRole.mDataObject.QueryPropInt("DlcAward", ref awardState);
                if (awardState == 0)
                {
                    getGo.SetActive(false);
                }
                else
                {
                    getGo.SetActive(true);
                }
            }
        }

        if (!TemplateManager.GetTemplateData<GameConfigData>().HasTemplate("DLCAward"))
        {
            return;
        }
        string strItem = TemplateManager.GetTemplateData<GameConfigData>().GetTemplate("DLCAward").Value;

        string[] strArr = strItem.Split(',');

        ItemInfo iteminfo = null;
        NormalItem normal = null;
        for (int i = 0; i < strArr.Length; i++)
        {
            string[] itemInfoStrs = strArr[i].Split(':');
            iteminfo = UtilsProp.GetItemInfo(itemInfoStrs[0], 0);
            if (ObjectManager.mRole != null)
            {
                // A pooled item is attached before the item info is checked, so an id that does
                // not resolve still puts a child under the container.
                normal = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
                normal.transform.AttachTo(awartItemsParent);
                if (iteminfo == null)
                {
                    continue;
                }
                NormalItem.NormalItemParam normalParam = new NormalItem.NormalItemParam()
                {
                    itemInfo = iteminfo,
                    num = UtilTools.IntParse(itemInfoStrs[1], 0),
                    showTip = true,
                };
                normal.Open(normalParam);
            }
            else
            {
                if (iteminfo == null)
                {
                    continue;
                }
                GameObject item = UnityEngine.Object.Instantiate(itemGo);
                BindImage(item.FindChild<Image>("ItemPic"), ResourceDefine.IconItemPath + iteminfo.strPhoto);
                // The frame sprite name is the color level, and levels outside 0 to 4 fall back to
                // 0; for example 3 gives "3" and 7 gives "0".
                string strLevel = (iteminfo.iColorLevel < 0 || iteminfo.iColorLevel > 4 ? 0 : iteminfo.iColorLevel).ToString();
                item.FindChild<UGUISprite>("ItemFrame").spriteName = strLevel;
                item.FindChild<Text>("ItemCount").text = itemInfoStrs[1];
                item.SetActive(true);
                item.transform.AttachTo(awartItemsParent);
            }
        }
    }

    /// <summary>
    /// Returns children to the NormalItem pool only when a role exists, which is the same case in
    /// which GenerateAwardItems took them from the pool.
    /// </summary>
    void ClearAwartItems()
    {
        if (awartItemsParent != null && awartItemsParent.childCount > 0 && ObjectManager.mRole != null)
        {
            for (int i = 0; i < awartItemsParent.childCount; i++)
            {
                UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, awartItemsParent.GetChild(i).gameObject);
            }
        }
    }

    /// <summary>
    /// Remaining amount, total minus finished, in the units DLCManager reports; the stages print it
    /// with one decimal.
    /// </summary>
    float GetDLCLeftSize()
    {
        int level;
        float finish, total;
        DLCManager.GetCurrentDLCProcess(out level, out finish, out total);
        return (total - finish);
    }

    /// <summary>
    /// Hides the progress area and offers "delay", which minimizes, and "start", which begins a
    /// cellular download.
    /// </summary>
    void ShowTipsStage()
    {
        ResetProgressBtnState(true);
        BindText(textTipContent, string.Format(TextManager.GetUIString("DownLoadPanelNoWifi"), GetDLCLeftSize().ToString("0.0")));
        BindText(textTitle, TextManager.GetUIString("DownloadPanel_Desc02"));
        progressPart.SetActive(false);
        btnFunc1.gameObject.SetActive(true);
        btnFunc2.gameObject.SetActive(true);

        btnFunc1.gameObject.FindChild<Text>("Text").text = TextManager.GetUIString("DownLoadPanelDealyDownLoad");
        btnFunc2.gameObject.FindChild<Text>("Text").text = TextManager.GetUIString("DownLoadPanelStartDownLoad");

        BindButton(btnFunc1, OnClickDelayDownLoadBtn, UIBase.ButtonAniType.shake);
        BindButton(btnFunc2, OnClickStartDownLoadBtn, UIBase.ButtonAniType.shake);
    }

    /// <summary>
    /// Calls ShowDownLoadByNetChange for the pause and continue buttons, then pushes the current
    /// progress straight away instead of waiting for the next callback.
    /// </summary>
    void ShowDownStage()
    {
        ResetProgressBtnState(true);
        BindText(textTipContent, string.Format(TextManager.GetUIString("DownLoadPanelNormal"), GetDLCLeftSize().ToString("0.0")));
        BindText(textTitle, TextManager.GetUIString("DownloadPanel_Desc01"));
        progressPart.SetActive(true);

        ShowDownLoadByNetChange();

        int level;
        float finish, total;
        DLCManager.GetCurrentDLCProcess(out level, out finish, out total);
        OnDownLoadProgress(level, finish, total);
    }

    /// <summary>
    /// With a role, the single button claims the award through the server message; without one, the
    /// button just confirms and hides the panel. The floating button switches to award mode at the
    /// end.
    /// </summary>
    void ShowAwardPart()
    {
        BindText(textTitle, TextManager.GetUIString("DownLoadPanelGetAward"));

        int level;
        float finish, total;
        DLCManager.GetCurrentDLCProcess(out level, out finish, out total);
        OnDownLoadProgress(level, finish, total);

        Debug.Log("Show Award Part:" + finish + "\t total:" + total);
        progressPart.SetActive(true);
        btnFunc2.gameObject.SetActive(false);
        btnFunc1.gameObject.SetActive(true);
        if (ObjectManager.mRole != null)
        {
            BindText(textTipContent, TextManager.GetUIString("DownLoadPanelGetAwardTip"));
            BindButton(btnFunc1, OnClickGetAwardBtn, UIBase.ButtonAniType.shake);
            btnFunc1.gameObject.FindChild<Text>("Text").text = TextManager.GetUIString("DownLoadPanelGetAward");
        }
        else
        {
            BindText(textTipContent, TextManager.GetUIString("DownLoadPanelGetAwardTip1"));
            BindButton(btnFunc1, OnClickComfirmBtn, UIBase.ButtonAniType.shake);
            btnFunc1.gameObject.FindChild<Text>("Text").text = TextManager.GetUIString("DownLoadPanelComfirm");
        }

        ResetProgressBtnState(false);
    }

    void ShowDownLoadByNetChange()
    {
        if (curStage == ShowStage.DownLoad)
        {
            // Pause and continue are shown only on a carrier data network; on any other
            // reachability both are hidden.
            btnFunc1.gameObject.SetActive(PlatformUtils.networkReachability == NetworkReachability.ReachableViaCarrierDataNetwork);
            btnFunc2.gameObject.SetActive(PlatformUtils.networkReachability == NetworkReachability.ReachableViaCarrierDataNetwork);
            btnFunc1.gameObject.FindChild<Text>("Text").text = TextManager.GetUIString("DownLoadPanelPauseDownLoad");
            btnFunc2.gameObject.FindChild<Text>("Text").text = TextManager.GetUIString("DownLoadPanelContinueDownLoad");
            BindButton(btnFunc1, OnClickPauseDownLoadBtn, UIBase.ButtonAniType.shake);
            BindButton(btnFunc2, OnClickContinueDownLoadBtn, UIBase.ButtonAniType.shake);
        }
    }

    void UpdateProgress(float curProgress)
    {
        sliderProgress.value = curProgress;

        // Shown as a percentage with one decimal, for example 0.456 gives "45.6".
        btnDownLoadProgress.gameObject.FindChild<Text>("Num").text = string.Format("{0:F1}", curProgress * 100);
        btnDownLoadProgress.gameObject.FindChild<Slider>("Slider").value = curProgress;
    }

    void ChangeStage(ShowStage stage)
    {
        curStage = stage;
        switch (stage)
        {
            case ShowStage.NoWifiTip:
                ShowTipsStage();
                break;
            case ShowStage.DownLoad:
                ShowDownStage();
                break;
            default:
                ShowAwardPart();
                break;
        }
    }

    /// <summary>
    /// Pass true to show only the floating button, false to show the window. The first expansion
    /// runs InitPanel before the window becomes visible.
    /// </summary>
    void MinimizePanel(bool b)
    {
        if (!b && !bInit)
        {
            InitPanel();
        }

        panelGo.SetActive(!b);
        btnDownLoadProgress.gameObject.SetActive(b);
    }

    /// <summary>
    /// If the DLC is incomplete, the stage comes from the current DLC state; only DOWNLOADING and
    /// PAUSE pick a stage there. If the DLC is complete and DlcAward is 0, the award stage opens.
    /// Award items are built in every case.
    /// </summary>
    void InitPanel()
    {
        if (!DLCManager.IsClientDLCCompleted())
        {
            OnDLCStateChange();
            int level;
            float finish, total;
            DLCManager.GetCurrentDLCProcess(out level, out finish, out total);
            OnDownLoadProgress(level, finish, total);
        }
        else
        {
            if (ObjectManager.mRole != null)
            {
                int awardState = 0;
                ObjectManager.mRole.mDataObject.QueryPropInt("DlcAward", ref awardState);
                if (awardState == 0)
                {
                    ChangeStage(ShowStage.GetAward);
                }
            }
        }
        GenerateAwardItems();
        bInit = true;
    }

    /// <summary>
    /// Sets the floating button to progress mode and subscribes to events while the DLC is
    /// incomplete. Once it is complete, the button switches to award mode only when a role has
    /// DlcAward 0; otherwise the panel hides.
    /// </summary>
    void Init()
    {
        if (!DLCManager.IsClientDLCCompleted())
        {
            RegistCallBack();
            ResetProgressBtnState(true);
            int level;
            float finish, total;
            DLCManager.GetCurrentDLCProcess(out level, out finish, out total);
            OnDownLoadProgress(level, finish, total);
        }
        else
        {
            if (ObjectManager.mRole != null)
            {
                int awardState = 0;
                ObjectManager.mRole.mDataObject.QueryPropInt("DlcAward", ref awardState);
                if (awardState == 0)
                {
                    ResetProgressBtnState(false);
                }
                else
                {
                    HideSelf();
                }
            }
            else
            {
                HideSelf();
            }
        }
    }

    /// <summary>
    /// When both anchors exist, the role's main panel position is applied last and wins over the
    /// character-select position.
    /// </summary>
    IEnumerator SetBtnPosition()
    {
        yield return Yielders.EndOfFrame;
        {
            if (UIManager.GetPanelScript<ChooseRolePanel>() != null)
            {
                btnDownLoadProgress.transform.position = UIManager.GetPanelScript<ChooseRolePanel>().GetDownLoadPos();
            }

            if (ObjectManager.mRole != null && ObjectManager.mRole.mPlayerMainPanel != null)
            {
                btnDownLoadProgress.transform.position = ObjectManager.mRole.mPlayerMainPanel.GetDownLoadPos();
            }
        }
    }

    /// <summary>
    /// True shows the number and slider on the floating button; false shows the award button in
    /// their place.
    /// </summary>
    void ResetProgressBtnState(bool bDownLoad)
    {
        btnDownLoadProgress.gameObject.FindChild("Num").SetActive(bDownLoad);
        btnDownLoadProgress.gameObject.FindChild("Slider").SetActive(bDownLoad);
        btnDownLoadProgress.gameObject.FindChild("DownloadAwardBtn").SetActive(!bDownLoad);
    }

    #region button  Action

    /// <summary>
    /// Hides the panel entirely only when the DLC is complete and no role is present, since nothing
    /// remains to do; in every other case it just minimizes.
    /// </summary>
    void OnClickCloseBtn()
    {
        if (DLCManager.IsClientDLCCompleted() && ObjectManager.mRole == null)
        {
            HideSelf();
            return;
        }
        MinimizePanel(true);
    }

    //not wifi stage
    void OnClickDelayDownLoadBtn()
    {
        MinimizePanel(true);
    }

    /// <summary>
    /// Does nothing while a download is already running. The level comes from the role, or from the
    /// chosen character when no role exists; with neither, it returns. It then resets the DLC state
    /// with cellular authorization and starts the update check.
    /// </summary>
    void OnClickStartDownLoadBtn()
    {
        if (DLCManager.dlcState == DLCManager.DLC_STATE.DOWNLOADING)
        {
            return;
        }
        int playerLevel = 0;
        if (ObjectManager.mRole != null)
        {
            playerLevel = ObjectManager.mRole.mLevel;
        }
        else
        {
            ChooseRolePanel.ChooseRoleInfo info = ChooseRolePanel.GetCurrentChooseRole();
            if (info == null)
            {
                return;
            }
            playerLevel = info.iRoleLevel;
        }
        DLCManager.CleanDLCState(AssetDownloader.UserNetworkAuthorization.Cellular);
        DLCManager.CheckAndUpdate(playerLevel);
    }

    //download stage
    void OnClickPauseDownLoadBtn()
    {
        if (DLCManager.dlcState != DLCManager.DLC_STATE.DOWNLOADING)
        {
            return;
        }
        DLCManager.CancelUpdate();
    }

    /// <summary>
    /// Continue uses the same path as start, including the cellular authorization reset.
    /// </summary>
    void OnClickContinueDownLoadBtn()
    {
        OnClickStartDownLoadBtn();
    }

    void OnClickComfirmBtn()
    {
        HideSelf();
    }

    void OnClickGetAwardBtn()
    {
        MessageHandler.OnLogicGetDLCAward();
    }

    /// <summary>
    /// The floating button picks its stage first: download while DOWNLOADING, the prompt otherwise,
    /// or the award stage once the DLC is complete. Then it expands the window.
    /// </summary>
    void OnClickDownLoadBtn()
    {
        if (!DLCManager.IsClientDLCCompleted())
        {
            if (DLCManager.dlcState == DLCManager.DLC_STATE.DOWNLOADING)
            {
                ChangeStage(ShowStage.DownLoad);
            }
            else
            {
                ChangeStage(ShowStage.NoWifiTip);
            }
        }
        else
        {
            ChangeStage(ShowStage.GetAward);
        }
        MinimizePanel(false);
    }

    #endregion

    #region CallBacks
    void RegistCallBack()
    {
        DLCManager.onDLCProcess += OnDownLoadProgress;
        DLCManager.onDLCFinish += OnDLCDownLoadFinish;
        DLCManager.onDLCStateChange += OnDLCStateChange;
        PlatformUtils.onNetworkReachabilityChange += OnNetworkChanged;
    }

    void UnRegistCallBack()
    {
        DLCManager.onDLCProcess -= OnDownLoadProgress;
        DLCManager.onDLCFinish -= OnDLCDownLoadFinish;
        DLCManager.onDLCStateChange -= OnDLCStateChange;
        PlatformUtils.onNetworkReachabilityChange -= OnNetworkChanged;
    }

    void RegistRoleProp()
    {
        if (!bBindRoleProp)
        {
            bBindRoleProp = true;
        }
    }

    #endregion

    #region action dlccallbacks
    void OnDLCStateChange()
    {
        DLCManager.DLC_STATE state = DLCManager.dlcState;
        switch (state)
        {
            case DLCManager.DLC_STATE.DOWNLOADING:
                ChangeStage(ShowStage.DownLoad);
                break;
            case DLCManager.DLC_STATE.PAUSE:
                ChangeStage(ShowStage.NoWifiTip);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Updates are dropped when finished exceeds total, so the fraction passed to UpdateProgress
    /// stays at or below 1.
    /// </summary>
    void OnDownLoadProgress(int level, float finish, float totle)
    {
        if (finish <= totle)
        {
            curProgress = finish / totle;
            textCurProgress.text = string.Format("{0:N}/{1:N}", finish, totle);
            UpdateProgress(curProgress);
        }
    }

    /// <summary>
    /// Unsubscribes first, because no more progress events matter. The award stage is shown, but
    /// the panel hides at once if the role's DlcAward is already 1.
    /// </summary>
    void OnDLCDownLoadFinish(int level)
    {
        UnRegistCallBack();
        ChangeStage(ShowStage.GetAward);
        if (ObjectManager.mRole != null)
        {
            int awardState = 0;
            ObjectManager.mRole.mDataObject.QueryPropInt("DlcAward", ref awardState);
            if (awardState == 1)
            {
                HideSelf();
            }
        }
    }

    void OnNetworkChanged()
    {
        if (curStage == ShowStage.DownLoad)
        {
            ShowDownLoadByNetChange();
        }
    }

    /// <summary>
    /// Hides the panel once DlcAward becomes 1 and the download is complete; any other value leaves
    /// it open.
    /// </summary>
    void OnDLCAwardStateChange(IGameSceneObject obj)
    {
        if (ObjectManager.mRole == null)
        {
            return;
        }
        int awardState = 0;
        ObjectManager.mRole.mDataObject.QueryPropInt("DlcAward", ref awardState);
        if (awardState == 1)
        {
            if (DLCManager.IsClientDLCCompleted())
            {
                HideSelf();
            }
        }
    }
    #endregion
}
