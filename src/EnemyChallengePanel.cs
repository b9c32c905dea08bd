/*
 * Shows the player and a chosen enemy side by side in a render texture, lists the recorded
 * enemies, and runs the sending and receiving sides of a revenge challenge. OnInit finds the
 * widgets, binds the buttons, creates the pool for enemy list entries, and subscribes to scene
 * changes and pack-data updates. OnOpen puts the player in slot 0 of modelInfos and, depending on
 * showParams, fills the list and asks the server for an enemy through SelecteEnemy. The reply
 * reaches UpdateEmenyInfo, whose callback OnEnemyInfoCallBack fills slot 1 and rebuilds the scene
 * with SetBG, which then lines up the background objects. ReveiveChallenge and OnChallenge start
 * countdowns that hide the panel at zero. OnClose pools the entries, destroys the models and both
 * timers, and sends a refusal if a received challenge is still open.
 */
using Galletro.Client.Core;
using Galletro.Client.Core.Util;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class EnemyChallengePanel : PanelLogic
{
    public enum EnemyChallengeType { FriendPanel = 1 }

    #region Initialized Attribute

    private ThirdRoleBaseInfo baseInfo;
    private Text myName;
    private Text myLevel;
    private Text myFightNum;
    private Text enemyName;
    private Text enemyLevel;
    private Text enemyFightNum;
    private Text responseTime;
    private Button confirmBtn;
    private Button ememyListBtn;
    private Button acceptBtn;
    private Button refuseBtn;
    private Button closeBtn;
    private GameObject ememyListPopup;
    private RawImage renderTex;
    /// <summary>
    /// Slot 0 always holds the player and slot 1 the enemy, so the length is 1 or 2.
    /// </summary>
    private RoleModel[] modelInfos;
    private ModelUIFactory.UIModelsInfo modelLoader;
    private Camera uiCamera;
    /// <summary>用于定位场景物体的BG层</summary>
    private Vector3[] flagPos;
    /// <summary>
    /// Holds LBG at index 0 and RBG at index 1. Index i is moved onto flagPoint_(i+1) of model slot
    /// i.
    /// </summary>
    private GameObject[] otherObjs;
    private RevengeArenaConfigData config;
    /// <summary>
    /// Name of the player whose challenge was received. It stays set until the accept button clears
    /// it. While it is set, the layout keeps the list and confirm buttons hidden, and OnClose sends
    /// ReplyChallenge(0).
    /// </summary>
    private string challenger;
    /// <summary>
    /// Name of the enemy last shown. Confirm challenges this name, and list clicks on it are
    /// ignored so the same enemy is not requested again.
    /// </summary>
    private string currentName;
    private Text beChallenge;
    private GameObject challenge;
    private GameObject middlePic;
    private GameObject noEnemy;
    private Button closeEnemyChallengeHelp;
    private Text needMoney;
    private Text needItem;
    public GameObject enermyPrefab;
    public GameObject enemyGroup;
    /// <summary>
    /// Pooled list entries currently shown in enemyGroup.
    /// </summary>
    private List<GameObject> enemyGameobjs;
    private string killTime;

    #endregion

    public EnemyChallengePanel(string name) : base("EnemyChallengePanel")
    {
    }
    static UnityEngine.Events.UnityAction cachedAction;

    protected override void OnInit()
    {
        ememyListBtn = gameObject.FindChild<Button>("EmemyListBtn");
        responseTime = gameObject.FindChild<Text>("ResponseTime");
        beChallenge = gameObject.FindChild<Text>("BeChallenge");
        challenge = gameObject.FindChild("Challenge");
        refuseBtn = gameObject.FindChild<Button>("RefuseBtn");
        closeBtn = gameObject.FindChild<Button>("CloseBtn");
        middlePic = gameObject.FindChild("MiddlePic");
        noEnemy = gameObject.FindChild("NoEnemy");
        baseInfo = new ThirdRoleBaseInfo();
        config = TemplateManager.GetTemplateData<RevengeArenaConfigData>();
        needMoney = gameObject.FindChild<Text>("NeedMoney");
        needItem = gameObject.FindChild<Text>("NeedItem");
        // The cost text is formatted only when template 1 exists. It inserts that template's
        // MoneyNum.
        if (config != null && config.HasTemplate(1))
        {
            BindText(needMoney, string.Format(TextManager.GetString("EnemyChallengePanel_Challenge"), config.GetTemplate(1).MoneyNum));
        }

        // The UI camera turns model-scene positions into UI world positions in
        // SelfAdaptionChallengeObjsIntro.
        uiCamera = GameObject.FindWithTag("UICamera").GetComponent<Camera>();
        ememyListPopup = gameObject.FindChild("EmemyListPopup");
        otherObjs = new GameObject[2];
        if (enemyGameobjs == null)
        {
            enemyGameobjs = new List<GameObject>();
        }

        otherObjs[0] = gameObject.FindChild("LBG");
        otherObjs[1] = gameObject.FindChild("RBG");
        closeEnemyChallengeHelp = gameObject.FindChild<Button>("CloseEnemyChallengeHelp");
        // Enemy list entries are popped from this pool in GetEnemyPrefab and pushed back in
        // UpdateGrid and OnClose.
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_EnemyChallenge_Enemy,
            gameObject.FindChild("EnermyPrefab"), false);
        enemyGroup = gameObject.FindChild("EnemyGroup");
        renderTex = gameObject.FindChild<RawImage>("RenderTex");
        myName = gameObject.FindChild<Text>("MyName");
        myLevel = gameObject.FindChild<Text>("MyLevel");
        enemyName = gameObject.FindChild<Text>("EnemyMainName");
        enemyLevel = gameObject.FindChild<Text>("EnemyMainLevel");
        myFightNum = gameObject.FindChild<Text>("MyFightNum");
        enemyFightNum = gameObject.FindChild<Text>("EnemyMainFightNum");
        confirmBtn = gameObject.FindChild<Button>("ConfirmBtn");
        acceptBtn = gameObject.FindChild<Button>("AcceptBtn");
        // The help overlay is itself a button. Clicking it hides the overlay again.
        BindButton("Help", () =>
                {
                    closeEnemyChallengeHelp.gameObject.SetActive(true);
                }, ButtonAniType.shake, false, false);
        BindButton(closeEnemyChallengeHelp, () =>
                {
                    closeEnemyChallengeHelp.gameObject.SetActive(false);
                }, ButtonAniType.none);
        BindButton("CloseEnemyListGroup", () =>
                {
                    ememyListPopup.SetActive(false);
                }, ButtonAniType.shake, false, false);
        BindButton(closeBtn, () =>
                {
                    HideSelf();
                });
        BindButton(ememyListBtn, () =>
                {
                    ememyListPopup.SetActive(true);
                });
        BindButton(confirmBtn, () =>
                {
                    if (!string.IsNullOrEmpty(currentName))
                    {
                        OnConfirm(currentName);
                    }
                });
        // Accepting clears challenger, so a later OnClose does not also send ReplyChallenge(0).
        BindButton(acceptBtn, () =>
                {
                    ObjectManager.mRole.ReplyChallenge(1);
                    challenger = null;
                });
        BindButton(refuseBtn, () =>
                {
                    ObjectManager.mRole.ReplyChallenge(0);
                    HideSelf();
                });

        // OnSceneChange removes itself after the first completed scene change.
        GameSceneManager.mSceneChanged.AppendCalls(OnSceneChange);
        SetMyName();
        ObjectManager.mRole.AddPackDataUpdataCallBack(CheckChallengeType);
        
        // Runs once now so the correct cost line is visible before any pack update arrives.
        CheckChallengeType(UpdataType.CHANAGE);
    }

    private void CheckChallengeType(UpdataType updataType,string obj_index = null,string name = null)
    {
        // With 0 of template 1's NeedItem, the money cost text shows. With 1 or more, the item
        // text shows instead. This is the same split OnConfirm uses to decide whether silver is
        // checked.
        int itemCount = ObjectManager.mRole.GetItemCountByItemId(config.GetTemplate(1).NeedItem);
        needMoney.gameObject.SetActive(itemCount == 0);
        needItem.gameObject.SetActive(itemCount != 0);
    }

    protected override void OnOpen(object[] showParams)
    {

        // A single value of 2 sizes the array for two models but fills only the player. Slot 1
        // stays null until OnEnemyInfoCallBack, and no list or scene is built in this branch.
        if (showParams.Length == 1 && (int)showParams[0] == 2)
        {
            modelInfos = new RoleModel[2];
            RoleModel selfModelInfo = new RoleModel();
            Galletro.Client.Core.IGameSceneObject iGSceneObj = ObjectManager.mRole.mDataObject;
            selfModelInfo.gender = ObjectManager.mRole.sex;
            iGSceneObj.QueryPropString("Cloth", ref selfModelInfo.clothModel);
            iGSceneObj.QueryPropString("Resource", ref selfModelInfo.modelId);
            iGSceneObj.QueryPropString("Weapon", ref selfModelInfo.weapenModel);
            selfModelInfo.path = ResourceDefine.ObjectPath;
            selfModelInfo.markId = ObjectManager.mRole.activeMarkID;
            selfModelInfo.markerSkinId = ObjectManager.mRole.markSkinID;
            modelInfos[0] = selfModelInfo;
        }
        else
        {
            // Example: an empty enemy record gives length 1, and any record gives length 2, with
            // slot 1 left for the enemy reply.
            modelInfos = new RoleModel[ObjectManager.mRole.enemyRecord.GetAllData().Count == 0 ? 1 : 2];
            RoleModel selfModelInfo = new RoleModel();
            Galletro.Client.Core.IGameSceneObject iGSceneObj = ObjectManager.mRole.mDataObject;
            selfModelInfo.gender = ObjectManager.mRole.sex;
            iGSceneObj.QueryPropString("Cloth", ref selfModelInfo.clothModel);
            iGSceneObj.QueryPropString("Resource", ref selfModelInfo.modelId);
            iGSceneObj.QueryPropString("Weapon", ref selfModelInfo.weapenModel);
            selfModelInfo.path = ResourceDefine.ObjectPath;
            selfModelInfo.markId = ObjectManager.mRole.activeMarkID;
            selfModelInfo.markerSkinId = ObjectManager.mRole.markSkinID;
            modelInfos[0] = selfModelInfo;
            if (ObjectManager.mRole.enemyRecord.GetAllData().Count != 0)
            {
                UpdateGrid(ObjectManager.mRole.enemyRecord);
                if (showParams.Length == 0)
                {
                    // With no parameters, the first record in Values order is requested.
                    // UpdateGrid reverses that order, so this enemy appears last in the list.
                    FriendRecordItem data = ObjectManager.mRole.enemyRecord.GetAllData().Values.ToList()[0];
                    SelecteEnemy(data.name);
                }
            }
            else
            {
                // With no enemies, the player-only scene is built at once and the layout switches
                // to the noEnemy state.
                SetBG(true);
            }
        }

        // This check runs after either branch above. For example, {1, name} fills the list, or
        // builds the player-only scene, and then requests the named enemy.
        if (showParams.Length == 2 && (int)showParams[0] == 1)
        {
            SelecteEnemy((string)showParams[1]);
        }
    }


    /// <summary>
    /// 处理敌人信息
    /// </summary>
    /// <param name="args"></param>
    public void UpdateEmenyInfo(VarList args)
    {
        // baseInfo parses the reply and calls OnEnemyInfoCallBack. SelecteEnemy creates a new
        // baseInfo before each request, so the callback reads the data for that request.
        baseInfo.UpdataInfo(args, OnEnemyInfoCallBack);

    }

    /// <summary>
    /// onlySelf picks the one-model or the two-model render prefab. In both cases the callback
    /// stores the returned loader, positions the background objects, and hides the loading panel
    /// that SelecteEnemy opens.
    /// </summary>
    private void SetBG(bool onlySelf = false)
    {
        if (onlySelf)
        {
            ModelUIFactory.CreateUIModels("RenderTextureModelWithOne", renderTex.gameObject, null, modelInfos, false, modelLoader, (uInfo) =>
            {
                modelLoader = uInfo;
                if (modelLoader.camera != null)
                {
                    // 1 << layer sets that layer's bit, and the OR adds it without dropping layers
                    // the camera already renders, so effects appear in the texture.
                    modelLoader.camera.cullingMask |= 1 << (GameLayer.Layer_Effect);
                }

                SelfAdaptionChallengeObjsIntro(onlySelf);
                UIManager.HideUILoadingPanel(true);
            });
        }
        else
        {
            ModelUIFactory.CreateUIModels("RenderTextureModelWithTwo", renderTex.gameObject, null, modelInfos, false, modelLoader, (uInfo) =>
            {
                modelLoader = uInfo;
                if (modelLoader.camera != null)
                {
                    modelLoader.camera.cullingMask |= 1 << (GameLayer.Layer_Effect);
                }

                SelfAdaptionChallengeObjsIntro(onlySelf);
                UIManager.HideUILoadingPanel(true);
            });
        }
    }


    /// <summary>
    /// Each flag point in the model scene goes through the model camera's viewport and out of the
    /// UI camera as a world point. That point becomes the position of the matching background
    /// object.
    /// </summary>
    private void SelfAdaptionChallengeObjsIntro(bool onlySelf)
    {
        if (modelLoader == null)
        {
            return;
        }

        // Positions are worked out again only when the model count changes, so rebuilds with the
        // same count keep the layout.
        if (flagPos == null || flagPos.Length != modelInfos.Length)
        {
            // The button and picture toggles below also sit inside this block, so they change only
            // when the model count changes.
            flagPos = new Vector3[modelInfos.Length];
            if (onlySelf)
            {
                GameObject flagPoint1 = modelLoader.oRoot.FindChild(UtilTools.StringBuilder("flagPoint_", 1));
                Vector3 sPos = modelLoader.camera.WorldToViewportPoint(flagPoint1.transform.position);
                flagPos[0] = uiCamera.ViewportToWorldPoint(sPos);
                // Only x and y come from the mapped point. z keeps the background object's own
                // depth so its layering is unchanged.
                flagPos[0].z = otherObjs[0].transform.position.z;
                otherObjs[0].transform.position = flagPos[0];
                // Player-only layout: the right background, list button, confirm button and middle
                // picture are hidden, and the no-enemy notice is shown.
                otherObjs[1].gameObject.SetActive(false);
                ememyListBtn.gameObject.SetActive(false);
                confirmBtn.gameObject.SetActive(false);
                middlePic.gameObject.SetActive(false);
                noEnemy.gameObject.SetActive(true);
            }
            else
            {
                otherObjs[1].gameObject.SetActive(true);
                middlePic.gameObject.SetActive(true);
                noEnemy.gameObject.SetActive(false);
                // When a challenge has been received, these two buttons stay as ReveiveChallenge
                // left them, which is hidden.
                if (string.IsNullOrEmpty(challenger))
                {
                    ememyListBtn.gameObject.SetActive(true);
                    confirmBtn.gameObject.SetActive(true);
                }
                // With two models, i = 0 and 1 read flagPoint_1 and flagPoint_2 and move LBG and
                // RBG.
                for (int i = 0; i < flagPos.Length; i++)
                {
                    GameObject flagPoint1 = modelLoader.oRoot.FindChild(UtilTools.StringBuilder("flagPoint_", i + 1));
                    Vector3 sPos = modelLoader.camera.WorldToViewportPoint(flagPoint1.transform.position);
                    flagPos[i] = uiCamera.ViewportToWorldPoint(sPos);
                    flagPos[i].z = otherObjs[i].transform.position.z;
                    otherObjs[i].transform.position = flagPos[i];
                }
            }
        }
    }

    public void OnSceneChange(params object[] args)
    {
        // args[0] must be a bool. Only the call with true, marking the end of a change, closes the
        // panel and unsubscribes.
        bool isEnd = (bool)args[0];
        if (!isEnd)
        {
            return;
        }


        HideSelf();
        GameSceneManager.mSceneChanged.RemoveCalls(OnSceneChange);
    }


    private void SetMyName()
    {
        string name = string.Empty;
        ObjectManager.mRole.mDataObject.QueryPropWideStr("Name", ref name);
        myName.text = name;
        UIHelp.ShowLevel(myLevel, true, string.Empty);
        UIHelp.ShowSelfPower(myFightNum);
    }

    private void SetEnemyInfo(string _name, int _level, int _power)
    {
        enemyName.text = _name;
        UIHelp.ShowOtherLevel(enemyLevel, _level, true);
        UIHelp.ShowPower(enemyFightNum, _power);
    }


    /// <summary>
    /// 更新敌人列表
    /// </summary>
    private void UpdateGrid(FriendBaseRecordData baseRecord)
    {
        // The list is shown in reverse Values order. Old entries go back to the pool before new
        // ones are popped, so entries are reused rather than stacked.
        List<FriendRecordItem> data = baseRecord.GetAllData().Values.ToList();
        data.Reverse();
        foreach (var child in enemyGameobjs)
        {
            child.SetActive(false);
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_EnemyChallenge_Enemy,child);
        }
        enemyGameobjs.Clear();
        foreach (var item in data)
        {
            GetEnemyPrefab(item);
        }
    }

    private void GetEnemyPrefab(FriendRecordItem data)
    {
        // Each entry gets the name, power, and a portrait when job and sex map to a sprite name.
        // Otherwise the pooled entry keeps whatever sprite it already had.
        GameObject child = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_EnemyChallenge_Enemy);
        child.SetActive(true);
        child.FindRecursively("EnemyName", false).GetComponent<Text>().text = data.name;
        UIHelp.ShowPower(child.FindRecursively("FightNum", false).GetComponent<Text>(), data.power);
        string spriteName = UtilTools.GetSpriteName(data.job, data.sex);
        if (!string.IsNullOrEmpty(spriteName))
        {
            child.FindChild<UGUISprite>("TouXiang").spriteName = spriteName;
        }

        child.AttachTo(enemyGroup.transform);
        enemyGameobjs.Add(child);
        // A click closes the popup and requests the enemy unless it is already the one shown.
        BindButton(child.GetComponent<Button>(), () =>
        {
            ememyListPopup.SetActive(false);
            if (!string.IsNullOrEmpty(currentName) && currentName.Equals(data.name))
            {
                return;
            }

            SelecteEnemy(data.name);
        });
    }

	protected override void OnClose(bool pushSelf)
    {
        enemyGroup = null;
        foreach (var child in enemyGameobjs)
        {
            child.SetActive(false);
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_EnemyChallenge_Enemy, child);
        }
        ModelUIFactory.DestroryUIModel(modelLoader);
        renderTex = null;
        modelLoader = null;

        // A received challenge that is still open is refused when the panel closes. Both timer
        // names are destroyed whether or not they were started.
        if (!string.IsNullOrEmpty(challenger))
        {
            ObjectManager.mRole.ReplyChallenge(0);
        }
        TimerManager.Destroy("ChallengeCountDown");
        TimerManager.Destroy("ChallengeCountDown2");
        ObjectManager.mRole.RemovePackDataUpdataCallBack(CheckChallengeType);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_EnemyChallenge_Enemy);


    }

    /// <param name="name">角色的名字</param>
    public void SelecteEnemy(string name)
    {
        // The loading panel opened here is hidden by the SetBG callback once the enemy reply has
        // rebuilt the scene. With an empty name, no request is sent.
        UIManager.OpenUILoadingPanel(string.Empty, false);
        if (!string.IsNullOrEmpty(name))
        {
            baseInfo = new ThirdRoleBaseInfo();
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SNS_DATA, args: new object[] { 9, WideStr.Make(name) });
        }
    }

    public void OnEnemyInfoCallBack()
    {
        // Slot 1 is added when modelInfos was sized for the player alone.
        if (modelInfos.Length < 2)
        {
            System.Array.Resize(ref modelInfos, 2);
        }
        modelInfos[1] = baseInfo.mRoleModel;
        modelInfos[1].path = ResourceDefine.ObjectPath;
        SetEnemyInfo(baseInfo.mRoleInfo.name, baseInfo.mRoleInfo.level, baseInfo.mRoleInfo.power);
        currentName = baseInfo.mRoleInfo.name;
        SetBG();
    }

    /// <summary>
    /// Example: with none of NeedItem and enough silver for MoneyNum, the request is sent. With
    /// none and too little silver, nothing happens. With one or more items, it is sent without a
    /// money check.
    /// </summary>
    private void OnConfirm(string _enemyName)
    {
        
        int itemCount = ObjectManager.mRole.GetItemCountByItemId(config.GetTemplate(1).NeedItem);
        if (itemCount == 0)
        {
            if (ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER, config.GetTemplate(1).MoneyNum))
            {
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_DIG_TREASURE, args: new object[] { 0, WideStr.Make(_enemyName) });
            }
        }
        else
        {
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_DIG_TREASURE, args: new object[] { 0, WideStr.Make(_enemyName) });
        }

    }

    /// <summary>
    /// time is in milliseconds and is divided to whole seconds, so 15000 gives a 15-tick countdown.
    /// Integer division drops the remainder, so 1500 gives 1.
    /// </summary>
    public void ReveiveChallenge(int time, string name, long _killTime)
    {
        confirmBtn.gameObject.SetActive(false);
        ememyListBtn.gameObject.SetActive(false);
        acceptBtn.gameObject.SetActive(true);
        refuseBtn.gameObject.SetActive(true);
        ememyListPopup.SetActive(false);
        challenger = name;
        // Requests the challenger's data so the challenger is shown as the enemy model.
        SelecteEnemy(challenger);

        responseTime.gameObject.SetActive(true);
        beChallenge.gameObject.SetActive(true);
        killTime = UtilTools.ConvertSecsToSecend(_killTime);
        // The format string receives killTime followed by the challenger's name twice.
        beChallenge.text = string.Format(TextManager.GetString("EnemyChallengePanel_ReceiveChallenge_Text"), killTime,challenger,challenger);
        TimerManager.AddTimerCount("ChallengeCountDown", time / 1000, ChallengeCountDown);
    }

    /// <summary>
    /// A positive count updates the response text. When the count reaches 0, the panel is hidden.
    /// </summary>
    private void ChallengeCountDown(int count, params object[] args)
    {
        if (count > 0)
        {
            responseTime.text = string.Format(TextManager.GetString("EnemyChallengePanel_ResponseTime"), count);
        }
        else
        {
            HideSelf();
        }
    }

    /// <summary>
    /// Sending side: the list, confirm and close buttons are hidden. The countdown runs
    /// ChallengeAnswerTime from template 1 as given, with no division, unlike the millisecond value
    /// in ReveiveChallenge.
    /// </summary>
    public void OnChallenge()
    {
        challenge.SetActive(true);
        ememyListPopup.SetActive(false);
        ememyListBtn.gameObject.SetActive(false);
        responseTime.gameObject.SetActive(true);
        confirmBtn.gameObject.SetActive(false);
        closeBtn.gameObject.SetActive(false);
        TimerManager.AddTimerCount("ChallengeCountDown2", config.GetTemplate(1).ChallengeAnswerTime, SentChallengeCountDown);
    }

    /// <summary>
    /// Uses the same response text as ChallengeCountDown and also hides the panel when the count
    /// reaches 0.
    /// </summary>
    private void SentChallengeCountDown(int count, params object[] args)
    {
        if (count > 0)
        {
            responseTime.text = string.Format(TextManager.GetString("EnemyChallengePanel_ResponseTime"), count);
        }
        else
        {
            HideSelf();

        }
    }
}
