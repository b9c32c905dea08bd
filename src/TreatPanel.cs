/*
 * Runs a prisoner panel that opens at an NPC. OnOpen looks the NPC up by the id in a CheckPos
 * argument and attaches the background camera to it. It then picks a mode by comparing the NPC's
 * Nation with the player's. In plead mode it requests a prisoner list; OnPrisonersDataReceive
 * sorts it and feeds a looping scroll list whose visible rows register their time labels in
 * timers. In insult mode it requests the NPC's own data. Either path fills baseInfo through
 * UpdatePlayerInfo, whose callback renders a model into a RawImage, and OnClose undoes the
 * bindings, timers, pool and model that OnOpen set up.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Galletro.Client.Core.Util;
using Galletro.Client.Network;
using Galletro.Client.Core;

using DG.Tweening;

public class TreatPanel : PanelLogic
{
    /// <summary>
    /// One prisoner entry as read by OnPrisonersDataReceive; officialPosition and killCount set the
    /// sort order, and leftTime is turned from seconds into a date that is compared with local
    /// time.
    /// </summary>
    class PrisonerData
    {
        public string Name;

        public int job;

        public int sex;

        public int level;

        public int officialPosition;

        public int killCount;

        public long leftTime;
    }

    private bool isPlead;

    private Camera BGCamera;

    private Camera NPCCamera;

    private Vector3 cameraPos;

    private Vector3 cameraRot;

    private GameObject enermyPrefab;

    private List<PrisonerData> prisonerDatas;

    LoopScrollRect m_scrollRect;

    /// <summary>
    /// Maps a list index to the Time label of the row now shown for it; rows add themselves when
    /// filled and remove themselves when recycled, so it holds only visible rows.
    /// </summary>
    private DictionaryEx<int, Text> timers;

    private PrisonerData selectedData;

    private Text countDown;

    private Button insultBtn;

    private Button pleadBtn;

    private GameObject ememyListPopup;

    private CGameObject target;

    private int pleadNumMax;

    private int insultNumMax;

    private Text chance;

    private RawImage renderTex;

    private ModelUIFactory.UIModelsInfo modelLoader;

    private Image CDImage;

    private GameObject selectedKuang;

    /// <summary>
    /// Index of selectedData in prisonerDatas, or -1 when GetPrisonerIndex finds no match; row
    /// indices are compared with it to place selectedKuang.
    /// </summary>
    private int selectedIndex;

    private ThirdRoleBaseInfo baseInfo;

    /// <summary>
    /// Last copper amount seen; zero means nothing has been seen yet, so the first callback only
    /// records the value.
    /// </summary>
    private long coin;

    private Animator targetAni;

    private int pleadNum;

    private int insultNum;

    private RoleModel[] modelInfos;

    public TreatPanel(string name) : base("TreatPanel")
    {}

    protected override void OnOpen(object[] showParams)
    {
        // Any scene change closes the panel.
        GameSceneManager.mSceneChanged.AppendCalls(delegate (object[] args) {
            HideSelf();
        });

        coin = 0L;

        BGCamera = gameObject.FindChild<Camera>("BGCamera");
        enermyPrefab = gameObject.FindChild("EnermyPrefab");
        countDown = gameObject.FindChild<Text>("CountDown");
        ememyListPopup = gameObject.FindChild("EmemyListPopup");
        insultBtn = gameObject.FindChild<Button>("InsultBtn");
        pleadBtn = gameObject.FindChild<Button>("PleadBtn");
        renderTex = gameObject.FindChild<RawImage>("RenderTex");
        CDImage = gameObject.FindChild<Image>("CDImage");

        baseInfo = new ThirdRoleBaseInfo();

        modelInfos = new RoleModel[1];

        // Pool of row objects built from EnermyPrefab, which the scroll list pops and pushes;
        // OnClose destroys it.
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_Prisoner_Info, enermyPrefab, false);

        pleadNumMax = UtilTools.IntParse(GameConfigManager.GetConfigDataById("PleadNumMax"));
        insultNumMax = UtilTools.IntParse(GameConfigManager.GetConfigDataById("PleadInsultNumMax"));

        m_scrollRect = gameObject.FindChild<LoopVerticalScrollRect>("ScrollView");
        selectedKuang = gameObject.FindChild("Selected");

        chance = gameObject.FindChild<Text>("Chance");

        prisonerDatas = new List<PrisonerData>();
        timers = new DictionaryEx<int, Text>();

        UIManager.VisibleCG(true, true, false);

        // Without a parameter no target is looked up, and neither mode is set up.
        if (showParams.Length > 0)
        {
            CheckPos param = showParams[0] as CheckPos;
            string NPCStrId = param.NPCstrID;

            cameraPos = new Vector3(0, 3.5f, 2.5f);
            cameraRot = new Vector3(330f, 180.0f, 0f);

            // If the id is unknown or the object has no visual transform, the panel hides itself,
            // but the rest of OnOpen still runs afterwards.
            if (ObjectManager.mObjects.TryGetValue(NPCStrId, out target))
            {
                if (target.mVisualTrans != null)
                {
                    BGCamera.transform.AttachTo(target.mVisualTrans);

                    // A target of the player's own nation selects plead mode (prisoner list, plead
                    // button); any other nation selects insult mode against the NPC itself.
                    if (target.Nation == ObjectManager.mRole.Nation)
                    {
                        //发送要求请求俘虏列表
                        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_PRISONER, 0);

                        insultBtn.gameObject.SetActive(false);
                        pleadBtn.gameObject.SetActive(true);
                        ememyListPopup.SetActive(true);
                        countDown.gameObject.SetActive(true);

                        isPlead = true;

                        BindPropManager.BindProp(ObjectManager.mRole, "PleadNum", PleadNumChanged, true);
                    }
                    else
                    {
                        //发送请求目标数值指令
                        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SNS_DATA, (int)MessageDefine.SNS_DATA_Em.SNS_DATA_REQUEST_FORM_RANK_LIST_PLAYER, WideStr.Make(target.Name));

                        insultBtn.gameObject.SetActive(true);
                        pleadBtn.gameObject.SetActive(false);
                        ememyListPopup.SetActive(false);
                        countDown.gameObject.SetActive(false);

                        isPlead = false;

                        BindPropManager.BindProp(ObjectManager.mRole, "InsultNum", InsultNumChanged, true);
                    }

                    // SetCamera sets a local pose relative to the NPC visual and then detaches the
                    // camera, so it keeps that world pose without following the NPC.
                    if (BGCamera != null)
                    {
                        SetCamera(BGCamera.transform);
                    }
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

        base.OnOpen(showParams);

        BindButton(insultBtn, Insult, ButtonAniType.shake);
        BindButton(pleadBtn, Plead, ButtonAniType.shake);

        BindButton("QuitActivity", HideSelf);

        // Ticks once a second to refresh the row and selection countdowns; OnClose destroys it by
        // this name.
        TimerManager.AddTimerRepeat("TreatPanelCountDown", 1, OnTimerRepeat);

        ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_COPPER, OnUpdateCopper, true);
    }

    void OnUpdateCopper(long value)
    {
        // Example: a coin value of 1000 followed by 1250 schedules a +250 display one second
        // later; a drop gives a negative amount.
        if (coin != 0L)
        {
            TimerManager.AddDelayTimer("TreatPanelShowCoin", 1, DelayShowCoin, (int)(value - coin));
        }

        coin = value;
    }

    void DelayShowCoin(object[] args)
    {
        ItemPickPanel panel = ObjectManager.mRole.mItemPickPanel;
        if (panel != null)
        {
            panel.AddExpOrCopper((int)args[0]);
        }
    }

    public void UpdatePlayerInfo(VarList args)
    {
        // SelectPrisoner replaces baseInfo before each data request, so a reply fills the fresh
        // instance.
        baseInfo.UpdataInfo(args, OnInfoCallBack);
    }

    public void OnInfoCallBack()
    {
        // The single slot is the only model handed to CreateUIModels; markId is cleared and path
        // set before rendering.
        modelInfos[0] = baseInfo.mRoleModel;
        modelInfos[0].markId = null;
        modelInfos[0].path = ResourceDefine.ObjectPath;

        ShowRole();
    }

    void ShowRole()
    {
        // The previous modelLoader is passed in, and the callback stores the one the factory
        // returns.
        ModelUIFactory.CreateUIModels("TreatPanelModel",
            renderTex.gameObject,
            null,
            modelInfos, false, modelLoader,
            (ModelUIFactory.UIModelsInfo uInfo) =>
            {
                modelLoader = uInfo;

                NPCCamera = modelLoader.camera;

                NPCCamera.cullingMask |= 1 << GameLayer.Layer_Effect;//show effect

                targetAni = modelLoader.oModels[0].GetComponentInChildren<Animator>();
                targetAni.SetTrigger(ActionName.Showstreets);

                // The model camera stays off for 0.2 s; OnTimerDelay then turns it and the
                // RawImage back on.
                modelLoader.camera.gameObject.SetActive(false);
                TimerManager.AddDelayTimer("TreatPanelModel", 0.2f, OnTimerDelay, modelLoader.camera.gameObject);

                UIManager.HideUILoadingPanel();

            }, ModelRenderType.RenderTexture);
    }

    void OnTimerDelay(object[] args)
    {
        GameObject dObj = args[0] as GameObject;
        if (dObj != null)
        {
            dObj.SetActive(true);
        }

        renderTex.gameObject.SetActive(true);
    }

    void PleadNumChanged(IGameSceneObject sceneObj)
    {
        sceneObj.QueryPropInt("PleadNum", ref pleadNum);
        // Shows remaining uses against the maximum; for example, a max of 5 with 2 used passes 3
        // and 5 to BuildConsumeString.
        chance.text = string.Format(TextManager.GetString("TreatPanel_PleadNum"), UtilTools.BuildConsumeString((pleadNumMax - pleadNum), pleadNumMax));

        if (isPlead)
        {
            // Hides the plead button's parent once the used count reaches the maximum.
            pleadBtn.transform.parent.gameObject.SetActive(pleadNumMax > pleadNum);
        }
    }

    void InsultNumChanged(IGameSceneObject sceneObj)
    {
        sceneObj.QueryPropInt("InsultNum", ref insultNum);
        chance.text = string.Format(TextManager.GetString("TreatPanel_InsultNum"), UtilTools.BuildConsumeString((insultNumMax - insultNum), insultNumMax));

        if (!isPlead)
        {
            insultBtn.transform.parent.gameObject.SetActive(insultNumMax > insultNum);
        }
    }

    void InitScroll(int maxcount)
    {
        // Rebuilds the list with maxcount rows. Rows are filled by FreshEnemyItemsCallBack and
        // popped from the pool. On recycling, a row loses its timer entry and goes back to the
        // pool, and the selection frame is hidden if it was on that row.
        LoopScrollManager.Start(
            m_scrollRect,
            maxcount,
            FreshEnemyItemsCallBack,
            delegate (Transform item, int index) {
            timers.Remove(index);

            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_Prisoner_Info, item.gameObject);

            if (index == selectedIndex)
            {
                HideSelected();
            }
        }, delegate () {
            return PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_Prisoner_Info);
        });
    }

    void FreshEnemyItemsCallBack(GameObject rankItem, int index, bool bRefresh)
    {
        PrisonerData data = prisonerDatas[index];

        rankItem.SetActive(true);

        rankItem.FindChild<Text>("EnemyName").text = data.Name;
        rankItem.FindChild<Text>("Num").text = data.killCount.ToString();
        rankItem.FindChild<Text>("Lv").text = data.level.ToString();

        Text timeText = rankItem.FindChild<Text>("Time");

        timeText.text = GetPrisonerTimer(data);
        // Registers the label under its list index so OnTimerRepeat updates it until the row is
        // recycled.
        timers.Add(index, rankItem.FindChild<Text>("Time"));

        BindButton(rankItem.GetComponent<Button>(), delegate () {
            SelectPrisoner(data);
        });

        // Moves the single shared selection frame onto this row when it shows the selected
        // prisoner.
        if (index == selectedIndex)
        {
            selectedKuang.SetActive(true);
            selectedKuang.transform.AttachTo(rankItem.transform);
        }


        string photoSprite = UtilTools.GetSpriteName(data.job, data.sex);
        if (!string.IsNullOrEmpty(photoSprite))
        {
            rankItem.FindChild<UGUISprite>("TouXiang").spriteName = photoSprite;
        }
    }

    void SelectPrisoner(PrisonerData data)
    {
        // Ignores null and a prisoner of the same name as the current selection, so no repeat data
        // request is sent.
        if (data == null || (selectedData != null && data.Name.Equals(selectedData.Name)))
        {
            return;
        }


        // The loading panel stays up until ShowRole's callback hides it after the model loads.
        UIManager.OpenUILoadingPanel(string.Empty);

        selectedData = data;
        selectedIndex = GetPrisonerIndex(data.Name);

        Text timeTxt;
        // The frame can only attach to a visible row; if the selected row is scrolled out, the
        // frame is hidden and reattached when that row is filled.
        if (timers.TryGetValue(selectedIndex, out timeTxt))
        {
            selectedKuang.SetActive(true);
            selectedKuang.transform.AttachTo(timeTxt.transform.parent);
        }
        else 
        {
            HideSelected();
        }


        baseInfo = new ThirdRoleBaseInfo();
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SNS_DATA, (int)MessageDefine.SNS_DATA_Em.SNS_DATA_REQUEST_FORM_RANK_LIST_PLAYER, WideStr.Make(selectedData.Name));

        countDown.text = string.Format(TextManager.GetString("TreatPanel_CountDown"), GetPrisonerTimer(data));
    }

    void HideSelected()
    {
        selectedKuang.SetActive(false);
        selectedKuang.transform.AttachTo(transform);
    }

    void OnTimerRepeat(object[] args)
    {
        // Walks the visible rows by index; on the first expired prisoner it removes that entry and
        // returns at once, because RemoveAt clears timers and rebuilds the list.
        for (int i = 0; i < timers.Count; i++)
        {
            int index = timers.mList[i];
            string timerTxt = GetPrisonerTimer(prisonerDatas[index]);

            if (string.IsNullOrEmpty(timerTxt))
            {
                RemoveAt(index);
                return;
            }

            timers[index].text = GetPrisonerTimer(prisonerDatas[index]);
        }

        // Also refreshes the selected prisoner's countdown, which can be off screen in the list.
        if (selectedData != null)
        {
            countDown.text = string.Format(TextManager.GetString("TreatPanel_CountDown"), GetPrisonerTimer(selectedData));
        }
    }

    /// <summary>
    /// Returns the remaining time as hours, minutes and seconds, or null once leftTime has passed;
    /// OnTimerRepeat treats null as expiry.
    /// </summary>
    string GetPrisonerTimer(PrisonerData data)
    {
        System.DateTime now = UtilTools.GetLocalDataTime();
        System.DateTime tempDate = UtilTools.ConvertSecsToDateTime(data.leftTime);

        System.TimeSpan ts = tempDate - now;

        if (ts.TotalSeconds <= 0)
        {
            return null;
        }

        // Hours are shown as whole TotalHours, so 2.5 h remaining shows "02:30:00". The value is
        // truncated, not rounded.
        return UtilTools.StringBuilder(((int)ts.TotalHours).ToString("00"), ":", ts.Minutes.ToString("00"), ":", ts.Seconds.ToString("00"));
    }

    /// <summary>
    /// Starts the five-second cooldown fill and sends command 2 naming the NPC target, not a listed
    /// prisoner.
    /// </summary>
    void Insult()
    {
        ShowCDTime();//show cd

        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_PRISONER, 2, WideStr.Make(target.Name));
    }

    void Plead()
    {
        if (selectedData == null)
        {
            return;
        }

        // Pleading for oneself is refused locally with a system message, and no command is sent.
        if (selectedData.Name.Equals(ObjectManager.mRole.Name))
        {
            SystemText.ShowNoneSystemText("sys_info_plead_failed_1");

            return;
        }

        ShowCDTime();

        // Command 1 carries the selected prisoner's name.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_PRISONER, 1, WideStr.Make(selectedData.Name));
    }

    private void SetCamera(Transform t)
    {
        t.transform.localPosition = cameraPos;
        t.transform.localEulerAngles = cameraRot;
        t.transform.SetParent(null);

        t.gameObject.SetActive(true);
    }

    private void ShowCDTime()
    {
        CDImage.gameObject.SetActive(true);
        CDImage.fillAmount = 1f;

        float _Amount = 1f;
        // The tween drives a local value from 0 up to 1 over five seconds and copies it into
        // fillAmount on each update; on completion the image is hidden.
        DOTween.To(() => 0f, x => { _Amount = x; }, _Amount, 5f).OnUpdate(() => { CDImage.fillAmount = _Amount; }).OnComplete(() => { CDImage.gameObject.SetActive(false); }); ;
    }

    protected override void OnClose(bool pushSelf)
    {
        TimerManager.Destroy("TreatPanelCountDown");

        BindPropManager.UnBindProp(ObjectManager.mRole, "PleadNum", PleadNumChanged);
        BindPropManager.UnBindProp(ObjectManager.mRole, "InsultNum", InsultNumChanged);

        // Reparents the background camera back under the panel, undoing the detachment done by
        // SetCamera.
        if (BGCamera != null)
        {
            BGCamera.transform.SetParent(transform);
        }

        UIManager.VisibleCG(false, false, false);

        LoopScrollManager.Clear(m_scrollRect);

        base.OnClose(pushSelf);

        // The model built by ShowRole is destroyed after the base close, and the references to it
        // are dropped.
        ModelUIFactory.DestroryUIModel(modelLoader);

        modelLoader = null;

        target = null;
        baseInfo = null;
        modelInfos = null;
        NPCCamera = null;

        ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_COPPER, OnUpdateCopper);

        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_Prisoner_Info);
    }

    public void OnPrisonersDataReceive(int index, VarList args)
    {
        // Reads a count at index, then seven fields per prisoner in fixed order (name, job, sex,
        // level, position, kills, time), advancing index after each read.
        prisonerDatas.Clear();

        int length = args.GetInt32(index++); 
        for (int i = 0; i < length; i++)
        {
            PrisonerData data = new PrisonerData();
            data.Name = args.GetWideStr(index++);
            data.job = args.GetInt32(index++);
            data.sex = args.GetInt32(index++);
            data.level = args.GetInt32(index++);
            data.officialPosition = args.GetInt32(index++);
            data.killCount = args.GetInt32(index++);
            data.leftTime = args.GetInt64(index++);

            prisonerDatas.Add(data);
        }

        // Sorted before the scroll list is built, so row indices match the list indices used by
        // timers and selectedIndex.
        prisonerDatas.Sort(Compare_Index);

        InitScroll(prisonerDatas.Count);

        // In plead mode the NPC's own entry is selected if it is in the list; otherwise
        // GetDataByName returns null and SelectPrisoner ignores it.
        if (isPlead && target != null)
        {
            SelectPrisoner(GetDataByName(target.Name));
        }
    }

    /// <summary>
    /// Orders by officialPosition, highest first, then by killCount, highest first. Example:
    /// positions 3 and 1 put 3 first; equal positions with kills 10 and 4 put 10 first.
    /// </summary>
    int Compare_Index(PrisonerData a, PrisonerData b)
    {
        if (a == null || b == null)
        {
            return 0;
        }

        if (a.officialPosition > b.officialPosition)
        {
            return -1;
        }
        else if (a.officialPosition < b.officialPosition)
        {
            return 1;
        }
        else
        {
            if (a.killCount > b.killCount)
            {
                return -1;
            }
            else if (a.killCount < b.killCount)
            {
                return 1;
            }
            return 0;
        }
    }

    PrisonerData GetDataByName(string name)
    {
        foreach (PrisonerData data in prisonerDatas)
        {
            if (data.Name.Equals(name))
            {
                return data;
            }
        }

        return null;
    }

    int GetPrisonerIndex(string name)
    {
        for (int i = 0; i < prisonerDatas.Count; i++)
        {
            if (prisonerDatas[i].Name.Equals(name))
            {
                return i;
            }
        }

        return -1;
    }

    public void PleadSuccess(string name, int reduceTime)
    {
        PrisonerData data = GetDataByName(name);

        // leftTime is in seconds, so the next one-second tick shows a countdown shorter by
        // reduceTime.
        data.leftTime -= reduceTime;
    }

    public void InsultSuccess(string name)
    {
        // The shame effect attaches to the model camera once it has loaded, while the model plays
        // its splashing trigger.
        Instance.Get<EffectControl>().LoadEffectAsset("EModel_Shame", OnEffectedLoaded);

        targetAni.SetTrigger(ActionName.Splashing);
    }

    void OnEffectedLoaded(object[] args)
    {
        GameObject effect = args[0] as GameObject;
        effect.transform.AttachTo(NPCCamera.transform);
    }

    public void CheckClose(string name)
    {
        // Closes the panel only when the named object is the current target.
        if (target.Name.Equals(name))
        {
            HideSelf();
        }
    }

    void RemoveAt(int index)
    {
        // Clears the list and all timers and removes the entry. If it was the selected one, the
        // first remaining prisoner is selected. The panel hides when none remain, and the list is
        // then rebuilt from the shorter data.
        LoopScrollManager.Clear(m_scrollRect);

        timers.Clear();

        if (index == selectedIndex)
        {
            prisonerDatas.RemoveAt(index);

            if (prisonerDatas.Count > 0)
            {
                SelectPrisoner(prisonerDatas[0]);
            }
            else
            {
                HideSelf();
            }
        }
        else
        {
            prisonerDatas.RemoveAt(index);

            if (prisonerDatas.Count == 0)
            {
                HideSelf();
            }
        }

        InitScroll(prisonerDatas.Count);
    }
}
