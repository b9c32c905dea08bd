/*
 * Drives an in-game map panel with a region map, a nation map and a world-map level, and places
 * markers on them for NPCs, world-boss monsters, nearby players, escort scans and a wanted target.
 * OnInit looks up the child widgets, builds the static markers and the category tags from the
 * current scene's config, and starts a repeating timer that moves the role sprite and refreshes
 * player markers. Most world positions become map positions through the same steps: camera-rotate
 * the (x, z) pair, divide by rate, then add sceneOffset. OnClose reparents shared widgets back
 * under the panel, destroys the generated objects and stops every timer the panel started. Scene
 * changes go through the static Transfer, either as a confirmed server message or as a
 * path-finding walk.
 */
using DG.Tweening;
using GameLogic;
using Module.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MapPanel : PanelLogic
{
    /// <summary>
    /// Outgoing message kinds; Transfer sends the literal 1, which equals
    /// CS_REQUEST_MAP_SWITCH_SCENE.
    /// </summary>
    public enum MsgReqType
    {
        CS_REQUEST_MAP_VISIT_INFO = 0,
        CS_REQUEST_MAP_SWITCH_SCENE = 1
    }

    /// <summary>
    /// Incoming message kind; nothing in this class reads it.
    /// </summary>
    public enum MsgRecvType
    {
        SC_RESPOND_MAP_VISIT_INFO = 0
    }

    public Button backBtn;

    /// <summary>
    /// Switches to the nation map; it is also entry 2 of btnList, which scene config indexes from
    /// 1.
    /// </summary>
    private Button nationBtn;

    private Button backRegionBtn;

    private GameObject hillBtn;

    public GameObject regionMap;

    private GameObject nationMap;

    private GameObject markPos;

    private GameObject rightTags;

    private Text mapName;

    private Image map;

    private GameObject route;

    private GameObject clickRegion;

    /// <summary>
    /// World-to-map divisor from the region's MapProperty. It stays 1 when no property is found, so
    /// positions then map one to one.
    /// </summary>
    private float rate = 1f;

    /// <summary>
    /// Added after the division by rate; for example, a rotated position (100, 40) with rate 2 and
    /// offset (10, -5) lands at (60, 15).
    /// </summary>
    private Vector2 sceneOffset = Vector2.zero;

    public BigmapController mBigmapController;

    private GameObject TypeTagPrefab;

    private GameObject TypeTagParent;

    /// <summary>
    /// Category tags keyed by tag type; SetViewPointPos parents the point list under the entry for
    /// the chosen type.
    /// </summary>
    private Dictionary<int, TypeTagInfo> typeTagList;

    /// <summary>
    /// Player markers keyed by the player's mstrIdent, so each player keeps one marker across
    /// refreshes.
    /// </summary>
    private Dictionary<string, GameObject> CPlayerObj;

    /// <summary>
    /// Scratch list for CreateActivePlayer, reused on every pass so no new list is allocated.
    /// </summary>
    private List<string> removeList;

    private GameObject wantedUI;

    private GameObject escortUI;

    private SceneIdComparision sceneIdData;

    /// <summary>
    /// Left-side buttons in the 1-based order that sceneIdData.btnList refers to: 1 is
    /// backRegionBtn and 2 is nationBtn.
    /// </summary>
    private List<GameObject> btnList;

    /// <summary>
    /// Three selection highlights, hidden when SetBtnState gets level 3.
    /// </summary>
    private GameObject[] select = null;

    private Transform markContainer;

    private GameObject viewPoint;

    private Transform cloneContainer;

    public List<SpecialPoint> specialInfoList;

    /// <summary>
    /// Special-point list entries keyed by REM2; FitCallBack uses it to skip duplicate ids, and the
    /// mark click handler uses it to clear the Select highlight.
    /// </summary>
    private Dictionary<string, GameObject> objList;

    private GameObject SpecialPointPrefab;

    /// <summary>
    /// Boss-scene monster markers keyed by NpcIndex; the dictionary is only created in WorldBoss
    /// scenes.
    /// </summary>
    private Dictionary<int, GameObject> monsterStateDic;

    /// <summary>
    /// Static map marks keyed by their REM2 name, which ShowNpcPointName uses to find the mark to
    /// highlight.
    /// </summary>
    private Dictionary<string, GameObject> npcPointDic;

    private Text npcPointName;

    private UGUISprite taskSprite;

    private Text taskPointName;

    private GameObject EscortPath;

    private Button escortScan;

    private Text escortScanCD;

    private Image singleEscortIconFrame;

    private UGUISprite singleEscortIcon;

    /// <summary>
    /// Invoked after the back button hides the panel.
    /// </summary>
    public Action hideCallBack;

    private RectTransform left01;

    private RectTransform left02;

    private RectTransform left03;

    /// <summary>
    /// Mark currently enlarged by ShowNpcPointName; its scale goes back to one when another mark is
    /// chosen.
    /// </summary>
    private GameObject lastSelect;

    /// <summary>
    /// Mark clicked most recently; a second click on the same mark plots a route instead of only
    /// showing its name.
    /// </summary>
    private GameObject lastSelectPoint;

    public MapPanel() : base("MapPanel")
    {
    }

    /// <summary>
    /// The order matters here: btnList is filled before ShowLeftBtnState, and SelectTagCallBack is
    /// set before ShowMapBaseInfo creates the tags. If sceneIdData is null, initialisation stops
    /// early: no map image, markers, route pool, controller, update timer or screen fit.
    /// </summary>
    protected override void OnInit()
    {
        escortobjs = new List<GameObject>();
        npcPointDic = new Dictionary<string, GameObject>();
        specialInfoList = new List<SpecialPoint>();
        objList = new Dictionary<string, GameObject>();
        escortScan = base.gameObject.FindChild<Button>("EscortScanBtn", null);
        escortScanCD = base.gameObject.FindChild<Text>("EscortScanCD", null);
        escortUI = base.gameObject.FindChild("escortUI", null);
        singleEscortIconFrame = base.gameObject.FindChild<Image>("singleEscortIcon/Icon", null);
        singleEscortIcon = base.gameObject.FindChild<UGUISprite>("singleEscortIcon", null);
        BindButton(escortScan, delegate ()
        {
            ObjectManager.mRole.RequesrScan();
        }, UIBase.ButtonAniType.shake, true, 0f, 118);
        // Asks for the scan cooldown up front so the button state can be set through
        // SetEscortScanCDBtnCD.
        ObjectManager.mRole.RequesrScanCD();
        taskPointName = base.gameObject.FindChild<Text>("taskPointName", null);
        npcPointName = base.gameObject.FindChild<Text>("npcPointName", null);
        TypeTagPrefab = base.gameObject.FindChild("TypeTag", null);
        rightTags = base.gameObject.FindChild("Right", null);
        wantedUI = base.gameObject.FindChild("wantedUI", null);
        wantedUI.SetActive(false);
        taskSprite = base.gameObject.FindChild<UGUISprite>("taskSprite", null);
        btnList = new List<GameObject>();
        select = new GameObject[]

        {
    base.gameObject.FindChild("sjditu01_01", null),
    base.gameObject.FindChild("sjditu01_02", null),
    base.gameObject.FindChild("sjditu01_03", null)
        };
        SpecialPointPrefab = base.gameObject.FindChild("ViewPoint/Clones/SpecialPoint", null);
        markContainer = base.gameObject.FindChild<Transform>("markContainer", null);
        viewPoint = base.gameObject.FindChild("ViewPoint", null);
        cloneContainer = viewPoint.FindChild<Transform>("Clones", null);
        backBtn = base.gameObject.FindChild<Button>("backBtn", null);
        nationBtn = base.gameObject.FindChild<Button>("nationMapBtn", null);
        backRegionBtn = base.gameObject.FindChild<Button>("backRegionBtn", null);
        btnList.Add(backRegionBtn.gameObject);
        btnList.Add(nationBtn.gameObject);
        hillBtn = base.gameObject.FindChild("hillBtn", null);
        mapName = base.gameObject.FindChild<Text>("mapName", null);
        regionMap = base.gameObject.FindChild("regionMapImage", null);
        nationMap = base.gameObject.FindChild("nationMapImage", null);
        EscortPath = base.gameObject.FindChild("EscortPath", null);
        TypeTagParent = base.gameObject.FindChild("TypeTagParent", null);
        markPos = base.gameObject.FindChild("markPos", null);
        map = base.gameObject.FindChild<Image>("regionImage", null);
        route = base.gameObject.FindChild("route", null);

        left01 = base.gameObject.FindChild<RectTransform>("Image/FramePanel/backRegionBtn", null);
        left02 = base.gameObject.FindChild<RectTransform>("Image/FramePanel/nationMapBtn", null);
        left03 = base.gameObject.FindChild<RectTransform>("Image/FramePanel/worldMapBtn", null);
        typeTagList = new Dictionary<int, TypeTagInfo>();
        removeList = new List<string>();
        CPlayerObj = new Dictionary<string, GameObject>();
        BindButton(backBtn, delegate ()
        {
            HideSelf();
            if (hideCallBack != null)
            {
                hideCallBack();
            }
        }, UIBase.ButtonAniType.shake, true, 0f, 118);
        // The scene's comparison data decides which buttons, tags and marks exist; every later
        // step checks it for null or depends on it.
        sceneIdData = MapConfigManager.GetSceneIDComparisionData(GameSceneManager.sceneID);
        ShowLeftBtnState();
        TypeTagInfo.SelectTagCallBack = new Action<int>(GenerateSpecialPoints);
        ShowMapBaseInfo();
        BindButton(nationBtn, delegate ()
        {
            nationMap.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            SetBtnState(2);
        }, UIBase.ButtonAniType.shake, true, 0.3f, 120);

        BindButton(backRegionBtn, delegate ()
        {
            SetBtnState(1);
        }, UIBase.ButtonAniType.shake, true, 0.3f, 120);
        // Opens on the region level by default.
        SetBtnState(1);
        if (sceneIdData == null)
        {
            return;
        }
        BindImage(map, UtilTools.StringBuilder(new object[]
        {
            ResourceDefine.MapTexPath,
            "Regionmap/",
            sceneIdData.RegionId
        }), null);
        GenerateMapProperty();
        GenerateMarkPos();
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_MapRoute, route, true);
        // Created after the marks are generated, so every method that touches mBigmapController
        // checks it for null or runs only after this line.
        mBigmapController = new BigmapController(regionMap, 0);
        // With a zero interval this handler runs on every timer tick; MapPanelUpdate throttles its
        // heavier work itself.
        TimerManager.AddTimerRepeat("MapPanelUpdate", 0f, new TimerManager.TimerManagerHandler(MapPanelUpdate), new object[0]);
        StartSpecialScreenFit();
    }

    protected override void OnOpen(params object[] showParams)
    {
        // Hides the HUD root while the map covers the screen; OnHide and OnClose show it again.
        UIManager.GetPanelScript<PlayerMainPanel>().SetRootState(false);
        UpdatePlayerPos();
        // The escort path overlay only shows in Border scene mode.
        EscortPath.SetActive((GameSceneManager.GetSceneMode() == SceneMode.Border));
    }

    // The back button and a chosen teleport only hide the panel, so the HUD's root comes back here too.
    protected override void OnHide()
    {
        UIManager.GetPanelScript<PlayerMainPanel>().SetRootState(true);
    }

    /// <summary>
    /// Shared widgets are moved back under the panel before their current parents are destroyed;
    /// viewPoint may sit under a type tag and npcPointName under a mark, and destroying those
    /// parents would take the widgets with them.
    /// </summary>
    protected override void OnClose(bool pushSelf)
    {
        lastSelect = null;
        UIManager.GetPanelScript<PlayerMainPanel>().SetRootState(true);
        UIManager.GetPanelScript<PlayerMainPanel>().BossSceneMonsterCallBack -= FreshSingleMonsterState;
        viewPoint.transform.AttachTo(base.transform);
        UIManager.SetJoyStickState(true);
        TypeTagInfo.curSelectTag = null;
        SpecialPointInfo.curSelectPoint = null;
        int i = 0;
        // Each pass builds a fresh list from the dictionary values, so the count and the index
        // always refer to the same snapshot.
        while (i < typeTagList.Values.ToList<TypeTagInfo>().Count)
        {
            UnityEngine.Object.Destroy(typeTagList.Values.ToList<TypeTagInfo>()[i].gameObject);
            i++;
        }

        for (int i2 = 0; i2 < escortobjs.Count; i2++)
        {
            UnityEngine.Object.Destroy(escortobjs[i2]);
        }
        // Cleared only after the loop, because the loop reads the dictionary values on every pass.
        typeTagList.Clear();
        TimerManager.Destroy("MapPanelUpdate");
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_MapRoute);
        npcPointName.transform.AttachTo(base.transform);
        if (mBigmapController != null)
        {
            mBigmapController.ClearRoutePoint(false);
        }
        mBigmapController = null;
        TimerManager.Destroy("singleEscortIcon");
        TimerManager.Destroy("EscortTimeKey");
        EndSpecialScreenFit();
    }

    /// <summary>
    /// Called back when a category tag is picked. Type 4 lists the players in view; any other type
    /// lists config points for the scene. The objects are built after a 0.1 s delay timer, and the
    /// list is then laid out under the chosen tag.
    /// </summary>
    private void GenerateSpecialPoints(int type)
    {
        RecycleSpecialObj();
        specialInfoList.Clear();
        if (type != 4)
        {
            specialInfoList = MapConfigManager.GetSpecialPointListByType(GameSceneManager.sceneID, type);
        }
        else
        {
            specialInfoList = GetPlayerPoints();
            if (specialInfoList.Count == 0)
            {
                // With no players in view, the current point selection is dropped so it no longer
                // points at a recycled entry.
                SpecialPointInfo.curSelectPoint = null;
            }
        }
        TimerManager.AddDelayTimer("MapKey", 0.1f, delegate (object[] param)
        {
            FitCallBack();
            SetViewPointPos(specialInfoList, type);
        }, new object[0]);
    }

    /// <summary>
    /// Creates one list entry per point from SpecialPointPrefab and records it in objList. A second
    /// point with the same REM2 is logged and skipped, so each id gets at most one entry.
    /// </summary>
    private void FitCallBack()
    {
        for (int i = 0; i < specialInfoList.Count; i++)
        {
            if (objList.ContainsKey(specialInfoList[i].REM2))
            {
                LogSystem.LogError("重复NPC ID" + specialInfoList[i].REM2);
                continue;
            }

            GameObject pointObj = UnityEngine.Object.Instantiate<GameObject>(SpecialPointPrefab);
            pointObj.SetActive(true);
            pointObj.FindRecursively("Select", false).SetActive(false);
            pointObj.transform.AttachTo(cloneContainer);
            SpecialPointInfo specialPointInfo = pointObj.AddComponent<SpecialPointInfo>();
            specialPointInfo.OnInit();
            specialPointInfo.OnOpen(new object[]
            {
                specialInfoList[i]
            });
            objList[specialInfoList[i].REM2] = pointObj;
        }
    }

    /// <summary>
    /// The list panel is 50 px per row, clamped to 0–350, so 3 rows give 150 and 10 rows give 350.
    /// The vertical offset is (count−1)×25, clamped to −25..150, so 0 rows give −25, 3 rows give
    /// 50, and 10 rows give 150 instead of 225.
    /// </summary>
    private void SetViewPointPos(List<SpecialPoint> list, int type)
    {
        int listHeight = list.Count * 50;
        viewPoint.GetComponent<RectTransform>().sizeDelta = new Vector2(232f, Mathf.Clamp(listHeight, 0, 350));
        // typeTagList must hold this type; tags exist only for the types listed in the scene
        // config.
        viewPoint.transform.AttachTo(typeTagList[type].gameObject.transform);
        viewPoint.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, Mathf.Clamp((list.Count - 1) * 25, -25, 150));
    }

    private List<SpecialPoint> GetPlayerPoints()
    {
        List<SpecialPoint> list = new List<SpecialPoint>();
        for (int i = 0; i < ObjectManager.mRole.playerViewObjDic.Count; i++)
        {
            CGameObject viewObj = ObjectManager.mRole.playerViewObjDic.Values.ToList<CGameObject>()[i];
            if (viewObj is CPlayerObject)
            {
                SpecialPoint specialPoint = new SpecialPoint();
                specialPoint.REM2 = viewObj.Name;
                list.Add(specialPoint);
            }
        }
        return list;
    }

    /// <summary>
    /// Destroys every list entry object and empties objList, so FitCallBack can rebuild it without
    /// hitting false duplicate ids.
    /// </summary>
    private void RecycleSpecialObj()
    {
        int i = 0;
        while (i < objList.Values.ToList<GameObject>().Count)
        {
            UnityEngine.Object.Destroy(objList.Values.ToList<GameObject>()[i]);
            i++;
        }
        objList.Clear();
    }

    /// <summary>
    /// The config lists 1-based button ids; for example, [2] turns on nationBtn only. Without
    /// config or ids, every left button is hidden. The true branch only turns buttons on and never
    /// turns any off.
    /// </summary>
    private void ShowLeftBtnState()
    {
        if (sceneIdData != null && sceneIdData.btnList.Count > 0)
        {
            for (int i = 0; i < sceneIdData.btnList.Count; i++)
            {
                // An id outside 1..btnList.Count would throw, because only two buttons are
                // registered.
                btnList[sceneIdData.btnList[i] - 1].SetActive(true);
            }
        }
        else
        {
            for (int j = 0; j < btnList.Count; j++)
            {
                btnList[j].SetActive(false);
            }
        }
    }

    /// <summary>
    /// The nation map regions and the category tags are built only when the scene lists at least
    /// one point type.
    /// </summary>
    private void ShowMapBaseInfo()
    {
        if (sceneIdData != null && sceneIdData.types.Count >= 1)
        {
            TypeTagParent.SetActive(true);
            GenerateNationPart();
            GenerateTags();
        }
        else
        {
            TypeTagParent.SetActive(false);
        }
    }
    private int _frameCnt = 0;
    /// <summary>
    /// The role sprite moves on every call. Player markers refresh on every 20th call: the counter
    /// reaches 20, the refresh runs, and the counter resets to 0.
    /// </summary>
    private void MapPanelUpdate(params object[] args)
    {
        if (mBigmapController != null)
        {
            mBigmapController.UpdateRoleSpritePos();
        }
        _frameCnt++;
        if (_frameCnt < 20)
        {
            return;
        }
        CreateActivePlayer();
        UpdatePlayerPos();
        _frameCnt = 0;
    }



    /// <summary>
    /// Level 2 fades the nation map in from alpha 0 to 1 over 0.5 s. Level 1 shows the region map.
    /// Any other level hides both maps. The right-side tags only show on the region level.
    /// </summary>
    private void SetBtnState(int mapLevel)
    {//1区域 2国家 3大世界
        if (mapLevel == 2)
        {
            nationMap.SetActive(true);
            nationMap.GetComponent<CanvasGroup>().alpha = 0f;
            nationMap.GetComponent<CanvasGroup>().DOFade(1, 0.5f);
            regionMap.SetActive(false);
        }
        else if (mapLevel == 1)
        {
            regionMap.SetActive(true);
            nationMap.SetActive(false);
        }
        else
        {
            nationMap.SetActive(false);
            regionMap.SetActive(false);
        }
        backRegionBtn.gameObject.FindRecursively("Select", false).SetActive(mapLevel == 1);
        nationBtn.gameObject.FindRecursively("Select", false).SetActive(mapLevel == 2);
        rightTags.SetActive(mapLevel == 1);
        if (mapLevel == 1)
        {
            mapName.text = MapConfigManager.GetNationNameAndSceneNameBySceneId(GameSceneManager.sceneID);
        }
        else
        {
            mapName.text = TextManager.GetUIString("MapPanel_mapName");
        }

        if (mapLevel == 3)
        {
            for (int i = 0; i < select.Length; i++)
            {
                select[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Creates one tag per configured type. A repeated type overwrites its earlier dictionary
    /// entry, but the earlier tag object stays under TypeTagParent.
    /// </summary>
    private void GenerateTags()
    {
        List<int> types = MapConfigManager.GetSceneIDComparisionData(GameSceneManager.sceneID).types;
        for (int i = 0; i < types.Count; i++)
        {
            GameObject tagObj = UnityEngine.Object.Instantiate<GameObject>(TypeTagPrefab);
            tagObj.SetActive(true);
            tagObj.transform.AttachTo(TypeTagParent.transform);
            TypeTagInfo typeTagInfo = tagObj.AddComponent<TypeTagInfo>();
            typeTagInfo.OnInit();
            typeTagInfo.OnOpen(new object[]
            {
                types[i]
            });
            typeTagList[types[i]] = typeTagInfo;
        }
    }

    /// <summary>
    /// If the region has no MapProperty, rate and sceneOffset keep their current values, which
    /// start as 1 and zero.
    /// </summary>
    private void GenerateMapProperty()
    {
        MapProperty mapProperty = MapConfigManager.GetMapProperty(sceneIdData.RegionId, 0);
        if (mapProperty == null)
        {
            return;
        }
        rate = mapProperty.scaleToReal;
        sceneOffset = Vector2.zero;
        sceneOffset.x = mapProperty.offsetX;
        sceneOffset.y = mapProperty.offsetY;
    }

    /// <summary>
    /// Called through PlayerMainPanel.BossSceneMonsterCallBack; index must be a NpcIndex that
    /// GenerateMarkPos registered.
    /// </summary>
    private void FreshSingleMonsterState(int index)
    {
        UGUISprite stateSprite = monsterStateDic[index].GetComponent<UGUISprite>();
        stateSprite.spriteName = "deathmark";
    }

    /// <summary>
    /// Gives the death sprite to each monster index found in the main panel's monsterState; every
    /// such key must also have a marker.
    /// </summary>
    private void FreshAllMonsterState()
    {
        Dictionary<int, bool> monsterState = UIManager.GetPanelScript<PlayerMainPanel>().monsterState;
        foreach (KeyValuePair<int, bool> state in monsterState)
        {
            monsterStateDic[state.Key].GetComponent<UGUISprite>().spriteName = "deathmark";
        }
    }

    /// <summary>
    /// Takes the sprite from the first main quest's status; returns null when there is no main
    /// quest.
    /// </summary>
    private string GetTaskSprite()
    {
        List<TaskRecordItem> taskList = ObjectManager.mRole.taskRecordData.GetTaskList(TaskType.Type.QUEST_TYPE_MAIN);
        if (taskList.Count > 0)
        {
            return UtilTools.GetTaskSpriteName(taskList[0].status);
        }
        return null;
    }

    /// <summary>
    /// Returns the first comma-separated field of the first main quest's task URL, so "npc12,3"
    /// gives "npc12". Returns null when there is no main quest or the URL is null or empty.
    /// </summary>
    private string GetMainTaskNpcID()
    {
        List<TaskRecordItem> taskList = ObjectManager.mRole.taskRecordData.GetTaskList(TaskType.Type.QUEST_TYPE_MAIN);
        if (taskList.Count > 0)
        {
            string taskUrl = ObjectManager.mRole.GetTaskUrl(taskList[0].taskNo);
            if (!String.IsNullOrEmpty(taskUrl))
            {
                return taskUrl.Split(new char[]
                {
                ','
                })[0];
            }
        }
        return null;
    }

    /// <summary>
    /// Highlights the mark registered under info.REM2: the previous mark goes back to scale one,
    /// the cursor marker and the name label move under the new mark, and the mark grows to 1.6×.
    /// Nothing happens if the id has no mark.
    /// </summary>
    public void ShowNpcPointName(SpecialPoint info)
    {
        GameObject pointObj;
        if (npcPointDic.TryGetValue(info.REM2, out pointObj))
        {
            if (lastSelect != null)
            {
                lastSelect.transform.localScale = Vector3.one;
            }
            mBigmapController.mousePos.SetActive(true);
            mBigmapController.mousePos.transform.AttachTo(pointObj.transform);
            npcPointName.gameObject.SetActive(true);
            npcPointName.transform.AttachTo(pointObj.transform);
            npcPointName.text = LabelTool.GetStringColorByType(TextManager.GetNameString(info.REM2), info.Type);
            npcPointName.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 20f);
            lastSelect = pointObj;
            pointObj.transform.localScale = Vector3.one * 1.6f;
            // 0.625 is the inverse of 1.6 (1.6 × 0.625 = 1), which offsets the parent mark's
            // enlargement for the label.
            npcPointName.transform.localScale *= 0.625f;
        }
    }

    /// <summary>
    /// In WorldBoss scenes it places monster markers from the boss template and stops there.
    /// Otherwise it places each config special point that has a sprite, provided the region has
    /// camera info. Each point becomes a clickable mark positioned as rotate, then divide by rate,
    /// then add sceneOffset.
    /// </summary>
    private void GenerateMarkPos()
    {
        if (GameSceneManager.GetSceneMode() == SceneMode.WorldBoss)
        {
            monsterStateDic = new Dictionary<int, GameObject>();
            // Unsubscribed in OnClose.
            UIManager.GetPanelScript<PlayerMainPanel>().BossSceneMonsterCallBack += new Action<int>(FreshSingleMonsterState);
            List<TplBossSceneMonster> monsterListByScene = TemplateManager.GetTemplateData<BossSceneMonsterData>().GetMonsterListByScene(GameSceneManager.sceneID);
            for (int i = 0; i < monsterListByScene.Count; i++)
            {
                GameObject markObj = CacheObjects.Instantiate(markPos, default(Vector3), default(Quaternion)) as GameObject;
                markObj.SetActive(true);
                markObj.transform.AttachTo(markContainer);
                markObj.name = UtilTools.StringBuilder(new object[]
                {
                "SpecialPoint",
                i.ToString()
                });
                markObj.GetComponent<Image>().SetNativeSize();
                UGUISprite markSprite = markObj.GetComponent<UGUISprite>();
                markSprite.spriteName = monsterListByScene[i].SpritName;
                Vector2 posAfterCameraRotate = MapConfigManager.GetPosAfterCameraRotate(new Vector2(monsterListByScene[i].PosX, monsterListByScene[i].PosZ));
                // Uses the rate and offset set by GenerateMapProperty, which OnInit runs first.
                Vector2 anchoredPos = posAfterCameraRotate / rate + sceneOffset;
                markObj.GetComponent<RectTransform>().anchoredPosition = anchoredPos;
                monsterStateDic[monsterListByScene[i].NpcIndex] = markObj;
            }
            FreshAllMonsterState();
            return;
        }
        if (SceneConfigManager.GetCameraInfo(sceneIdData.RegionId) == null)
        {
            return;
        }
        // GetMainTaskNpcID runs for every point; with no main quest it returns null, and
        // REM2.Equals(null) is false, so no task label appears.
        for (int j = 0; j < sceneIdData.SpecialPoints.Count; j++)
        {
            SpecialPoint point = sceneIdData.SpecialPoints[j];
            if (!string.IsNullOrEmpty(point.Sprite))
            {
                GameObject mark = CacheObjects.Instantiate(markPos, default(Vector3), default(Quaternion)) as GameObject;
                if (mark != null)
                {
                    string mainTaskNpcId = GetMainTaskNpcID();
                    if (point.REM2.Equals(mainTaskNpcId))
                    {
                        TargetPosition template = TemplateManager.GetTemplateData<TargetPositionData>().GetTemplate(mainTaskNpcId);
                        if (template != null)
                        {
                            // The template's SceneID is an expression. Its value is formatted with
                            // "F0" to a whole-number string, so 12.0 becomes "12", before it is
                            // compared with the current scene id.
                            string targetSceneId = Expression.Express(template.SceneID).ToString("F0");
                            if (targetSceneId.Equals(GameSceneManager.sceneID.ToString()))
                            {
                                taskPointName.gameObject.SetActive(true);
                                taskPointName.transform.AttachTo(mark.transform);
                                taskPointName.text = TextManager.GetNameString(point.REM2);
                                taskPointName.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 20f);
                                taskSprite.gameObject.SetActive(true);
                                taskSprite.spriteName = GetTaskSprite();
                                taskSprite.transform.AttachTo(mark.transform);
                                taskSprite.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 50f);
                            }
                        }
                    }
                    Button btn = mark.GetComponent<Button>();
                    mark.name = point.REM2;
                    SetSprite(point, mark);
                    mark.SetActive(true);
                    mark.transform.AttachTo(markContainer);
                    Vector2 posAfterCameraRotate2 = MapConfigManager.GetPosAfterCameraRotate(new Vector2(point.PosX, point.PosZ));
                    Vector2 anchoredPos = posAfterCameraRotate2 / rate + sceneOffset;
                    BindButton(btn, delegate ()
                    {
                        // First click on a mark shows its name. A second click on the same mark
                        // plots a route to the point's world position and keeps the cursor on the
                        // mark. A click on a different mark switches the selection.
                        if (lastSelectPoint == null)
                        {
                            lastSelectPoint = mark;
                            ShowNpcPointName(point);
                        }
                        else if (lastSelectPoint == mark)
                        {
                            mBigmapController.CreateRoute(new Vector3(point.PosX, point.PosY, point.PosZ), true);
                            mBigmapController.mousePos.transform.AttachTo(mark.transform);
                        }
                        else if (lastSelectPoint != mark)
                        {
                            lastSelectPoint = mark;
                            ShowNpcPointName(point);
                        }
                        GameObject selectedObj;
                        // Clears the list entry's Select highlight so the list and map selections
                        // do not both look active.
                        if (SpecialPointInfo.curSelectPoint != null && objList.TryGetValue(SpecialPointInfo.curSelectPoint.specialPoint.REM2, out selectedObj))
                        {
                            selectedObj.FindChild("Select", null).SetActive(false);
                        }
                    }, UIBase.ButtonAniType.none, true, 0f, 118);
                    RectTransform markRect = mark.GetComponent<RectTransform>();
                    markRect.anchoredPosition = anchoredPos;
                    // Registered by name so ShowNpcPointName can find the mark from a point's
                    // REM2.
                    npcPointDic[mark.name] = mark;
                }
            }
        }
    }

    /// <summary>
    /// Shows the wanted marker at the world position and starts a route to it. This needs
    /// mBigmapController, which exists only when sceneIdData was found.
    /// </summary>
    public void SetWantedUI(Vector3 v)
    {
        wantedUI.SetActive(true);
        Vector2 posAfterCameraRotate = MapConfigManager.GetPosAfterCameraRotate(new Vector2(v.x, v.z));
        Vector2 anchoredPos = posAfterCameraRotate / rate + sceneOffset;
        wantedUI.GetComponent<RectTransform>().anchoredPosition = anchoredPos;
        mBigmapController.CreateRoute(v, true);
    }

    /// <summary>
    /// Reuses or creates one marker per player in view, keyed by mstrIdent. Positions come from the
    /// controller's TranslateVecter instead of the rate and offset used for static marks.
    /// </summary>
    private void UpdatePlayerPos()
    {
        if (mBigmapController == null)
        {
            return;
        }
        for (int i = 0; i < ObjectManager.mRole.playerViewObjDic.Values.Count; i++)
        {
            CGameObject viewObj = ObjectManager.mRole.playerViewObjDic.Values.ToList<CGameObject>()[i];
            if (viewObj is CPlayerObject)
            {
                GameObject playerMark = null;
                if (CPlayerObj.TryGetValue(viewObj.mstrIdent, out playerMark))
                {
                }
                else
                {
                    playerMark = (CacheObjects.Instantiate(markPos, default(Vector3), default(Quaternion)) as GameObject);
                    // The key is stored even when the instantiation result is null, so a failed
                    // cast is not retried on later refreshes.
                    CPlayerObj[viewObj.mstrIdent] = playerMark;
                    if (playerMark != null)
                    {
                        playerMark.GetComponent<UGUISprite>().spriteName = "friendrole";
                    }
                }
                if (playerMark != null)
                {
                    playerMark.SetActive(true);
                    playerMark.transform.AttachTo(regionMap.transform);
                    Vector3 position = viewObj.Position;
                    Vector3 mapPos = mBigmapController.TranslateVecter(position);
                    playerMark.GetComponent<RectTransform>().anchoredPosition = mapPos;
                }
            }
        }
    }

    /// <summary>
    /// Destroys the markers of players who have left the view dictionary. The keys are collected
    /// first and removed in a second loop because the first loop indexes into a key snapshot taken
    /// from CPlayerObj itself.
    /// </summary>
    private void CreateActivePlayer()
    {
        removeList.Clear();
        for (int i = 0; i < CPlayerObj.Count; i++)
        {
            string key = CPlayerObj.Keys.ToList<string>()[i];
            if (!ObjectManager.mRole.playerViewObjDic.ContainsKey(key))
            {
                removeList.Add(key);
            }
        }
        for (int j = 0; j < removeList.Count; j++)
        {
            string staleKey = removeList[j];
            if (CPlayerObj.ContainsKey(staleKey))
            {
                DestroyUtils.GameDestory(CPlayerObj[staleKey], false, null);
                CPlayerObj.Remove(staleKey);
            }
        }
    }

    private void SetSprite(SpecialPoint sp, GameObject go)
    {
        UGUISprite sprite = go.GetComponent<UGUISprite>();
        sprite.spriteName = sp.Sprite;
    }

    /// <summary>
    /// Builds one nation-map button per region bound that belongs to the role's nation or has
    /// nation 0. The current scene gets the pressed sprite, the PVP flag picks the icon, and
    /// regions below the scene's LowLevel show a lock with the level range.
    /// </summary>
    private void GenerateNationPart()
    {
        for (int i = 0; i < TemplateManager.GetTemplateData<RegionBoundData>().GetAll().Length; i++)
        {
            RegionBound regionBound = TemplateManager.GetTemplateData<RegionBoundData>().GetAll()[i];
            if (ObjectManager.mRole.Nation == regionBound.Nation || regionBound.Nation == 0)
            {
                SceneClient sc = TemplateManager.GetTemplateData<SceneClientData>().GetTemplate(regionBound.SceneID);
                GameObject regionObj = UnityEngine.Object.Instantiate<GameObject>(hillBtn.gameObject);
                regionObj.SetActive(true);
                UGUISprite ugui = regionObj.GetComponent<UGUISprite>();
                ugui.spriteName = ((GameSceneManager.sceneID == regionBound.SceneID) ? regionBound.SpritePress : regionBound.spriteNormal);
                UGUISprite pvpIcon = regionObj.FindChild<UGUISprite>("Icon", null);
                pvpIcon.spriteName = ((regionBound.PVP == 0f) ? "biaoji02" : "biaoji01");
                GameObject lockSp = regionObj.FindChild("lockSp", null);
                Text lockLv = regionObj.FindChild<Text>("lockLv", null);
                if (ObjectManager.mRole.mLevel >= sc.LowLevel)
                {
                    lockSp.SetActive(false);
                }
                else
                {
                    lockSp.SetActive(true);
                    // The level range is multiplied by UIHelp.UIShowLevelTimes before display.
                    lockLv.text = string.Format(TextManager.GetUIString("MapPanel_LimitLv"), sc.LowLevel * UIHelp.UIShowLevelTimes, sc.HighLevel * UIHelp.UIShowLevelTimes);
                }
                Text nameText = regionObj.GetComponentInChildren<Text>();
                nameText.text = TextManager.GetString(regionBound.Name);
                regionObj.transform.AttachTo(nationMap.transform);
                regionObj.transform.localScale = Vector3.one;
                regionObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(regionBound.posX, regionBound.posY);
                Button btn = regionObj.GetComponent<Button>();
                BindButton(btn, delegate ()
                {
                    // The level is checked again when clicked, because the role's level may have
                    // changed since the button was built.
                    if (ObjectManager.mRole.mLevel < sc.LowLevel)
                    {
                        SystemText.ShowNoneSystemText(TextManager.GetUIString("MapPanel_Transfer"), true);
                        return;
                    }
                    OnRegionUp(regionBound.SceneID);
                }, UIBase.ButtonAniType.shake, true, 0f, 118);
            }
        }
    }

    public void OnRegionUp(int sceneSeverId)
    {
        Transfer(sceneSeverId);
    }

    /// <summary>
    /// Map taps are ignored in scenes with id above 500 unless the mode is GuildStation. Otherwise
    /// they go to the controller, but only while CheckQingGonging is false.
    /// </summary>
    public override void OnPointerDown(PointerEventData evtData)
    {
        if ((GameSceneManager.sceneID > 500)
            && (GameSceneManager.GetSceneMode() != SceneMode.GuildStation))
        {
            return;
        }
        if (mBigmapController != null && (!ObjectManager.mRole.mDynamicUnit.yMoveControl.CheckQingGonging()))
        {
            mBigmapController.PointerDown(evtData);
        }
    }

    public static void CrossSceneTip(int sceneId)
    {
        Transfer(sceneId);
    }

    /// <summary>
    /// A transfer to the current scene only shows a message. Scene 401 asks for confirmation, hides
    /// the map, runs a 2 s transfer slider, and then sends the map custom message with 1 and the
    /// target id. Any other scene path-finds to that scene's bornPos.
    /// </summary>
    private static void Transfer(int sceneServerId)
    {
        if (sceneServerId == GameSceneManager.sceneID)
        {
            //您已经处在当前场景！
            SystemText.ShowNoneSystemText(TextManager.GetUIString("SameScene_CantTransfer"), true);
            return;
        }
        if (sceneServerId == 401)
        {
            string text = string.Format(TextManager.GetUIString("confirmTransfer"), MapConfigManager.GetNationNameAndSceneNameBySceneId(sceneServerId));
            //Tips,确定要前往{0}？
            SystemPrompt.ShowMsgBox("UI_Tips", text, PromptType.Style.CANCEL_OK, delegate (PromptType data)
            {
                if (UIManager.HasPanel<MapPanel>())
                {
                    UIManager.HidePanel(UIManager.GetPanelScript<MapPanel>(), true);
                }
                ObjectManager.mRole.mPlayerMainPanel.ShowTransferSlider(delegate ()
                {
                    GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_MAP, new object[]
                    {
                    1,
                    sceneServerId
                    });
                }, true, 2.0f);
            }, null, null, null, "", "", true, 0, null, PromptType.LimitTimeType.Sure);
        }
        else
        {
            SceneClient template = TemplateManager.GetTemplateData<SceneClientData>().GetTemplate(sceneServerId);
            FindRoadTool.FindPath(sceneServerId.ToString(), template.bornPos, 2f, null, null, 0f, true);
        }
    }

    /// <summary>
    /// A positive cooldown disables the scan button and shows the seconds left; zero or less
    /// re-enables it and hides the counter.
    /// </summary>
    public void SetEscortScanCDBtnCD(int cdtime)
    {
        if (cdtime > 0)
        {
            escortScan.interactable = false;
            escortScanCD.gameObject.SetActive(true);
            escortScanCD.text = cdtime.ToString();
            return;
        }
        else
        {
            escortScanCD.gameObject.SetActive(false);
            escortScan.interactable = true;
            return;
        }
    }
    private List<GameObject> escortobjs;

    /// <summary>
    /// Destroys the previous escort markers, creates one per scan result, and destroys that batch 5
    /// s later through the "EscortTimeKey" timer, which OnClose also stops.
    /// </summary>
    public void ShowEscortPoss(List<CRoleObject.EscortScanInfo> infos)
    {
        for (int i = 0; i < escortobjs.Count; i++)
        {
            UnityEngine.Object.Destroy(escortobjs[i]);
        }
        foreach (CRoleObject.EscortScanInfo neInfo in infos)
        {
            ShowEscortPos(neInfo);
        }
        TimerManager.AddDelayTimer("EscortTimeKey", 5f, delegate (object[] data)
        {
            for (int i = 0; i < escortobjs.Count; i++)
            {
                UnityEngine.Object.Destroy(escortobjs[i]);
            }
        }, new object[0]);
    }

    /// <summary>
    /// Clones escortUI onto the region map at the converted position and records the clone for
    /// later destruction.
    /// </summary>
    public void ShowEscortPos(CRoleObject.EscortScanInfo info)
    {
        GameObject escortObj = UnityEngine.Object.Instantiate<GameObject>(escortUI);
        escortObj.SetActive(true);
        Vector2 posAfterCameraRotate = MapConfigManager.GetPosAfterCameraRotate(new Vector2(info.x, info.z));
        Vector2 anchoredPos = posAfterCameraRotate / rate + sceneOffset;
        if (info.nation == ObjectManager.mRole.Nation)
        {
            singleEscortIcon.spriteName = "qiuche_02";
        }
        else
        {
            singleEscortIcon.spriteName = "qiuche_01";
        }
        escortObj.transform.AttachTo(regionMap.transform);
        escortObj.GetComponent<RectTransform>().anchoredPosition = anchoredPos;
        escortobjs.Add(escortObj);
    }

    /// <summary>
    /// Pulses the icon frame up to 1.2× and back once a second, looping without end, and places the
    /// icon at (x, y), treated as a world (x, z) pair. The "singleEscortIcon" count timer hides the
    /// icon once its count reaches zero.
    /// </summary>
    public void ShowSingleEscortPos(int nation, float x, float y)
    {
        singleEscortIcon.gameObject.SetActive(true);
        singleEscortIconFrame.GetComponent<RectTransform>().DOScale(1.2f, 1f).SetLoops(-1, LoopType.Yoyo);
        if (nation == ObjectManager.mRole.Nation)
        {
            singleEscortIcon.spriteName = "qiuche_02";
        }
        else
        {
            singleEscortIcon.spriteName = "qiuche_01";
        }
        Vector2 posAfterCameraRotate = MapConfigManager.GetPosAfterCameraRotate(new Vector2(x, y));
        Vector2 anchoredPos = posAfterCameraRotate / rate + sceneOffset;
        singleEscortIcon.transform.AttachTo(regionMap.transform);
        singleEscortIcon.GetComponent<RectTransform>().anchoredPosition = anchoredPos;
        TimerManager.AddTimerCount("singleEscortIcon", 5f, delegate (int count, object[] args)
        {
            if (count <= 0)
            {
                singleEscortIcon.gameObject.SetActive(false);
            }
        }, new object[0]);
    }

    /// <summary>
    /// Only on IPHONE_X devices: the three left buttons are registered under the "MapPanel" key and
    /// OnScreenRotate is called so the fit applies at once; EndSpecialScreenFit removes the same
    /// key.
    /// </summary>
    void StartSpecialScreenFit()
    {
        MDeviceType deviceType = ResolutionConstrain.Instance.CheckMDeviceType();
        if (deviceType == MDeviceType.IPHONE_X)
        {
            RectTransform[] adaptationList = new RectTransform[]
                {
                        left01,
                        left02,
                        left03
                };
            RectTransform[] pebList = new RectTransform[] { };
            Instance.Get<SpecialScreen>().AddToScreenFitDic("MapPanel", adaptationList, pebList);
            Instance.Get<SpecialScreen>().OnScreenRotate();
        }
    }

    void EndSpecialScreenFit()
    {
        MDeviceType deviceType = ResolutionConstrain.Instance.CheckMDeviceType();
        if (deviceType == MDeviceType.IPHONE_X)
        {
            Instance.Get<SpecialScreen>().ClearScreenFitDic("MapPanel");
        }
    }
}
