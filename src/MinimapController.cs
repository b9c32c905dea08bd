/*
 * Draws a rotating minimap in a UGUI panel that is centred on the local role. It loads a region
 * map material, then scrolls and rotates that texture so the role stays at the player icon. It
 * places small sprite icons for nearby players, pick-up boxes, configured special points and
 * short-lived timed marks. Setup runs InitController, then InitComponent, then an asynchronous
 * material load whose callback runs OnStart and only afterwards sets inited and the static
 * instance. Update must then be called each frame; it redraws when the role's integer position
 * changes and on 20-call timers, and unit sprites are recycled through a queue that OnDispose
 * finally destroys.
 */
using System;
using System.Collections.Generic;
using Galletro.Client.Core;
using UnityEngine.UI;
using UnityEngine;

public class MinimapController
{
    public delegate void OnActive(bool flag);

    /// <summary>
    /// These are Update calls between rescans of the scene's units (unitsRefreshFrame) and between
    /// forced icon repositions while the role stands still (unitsPosUpdateFrame). Both count calls,
    /// not seconds.
    /// </summary>
    const int unitsPosUpdateFrame = 20;
    const int unitsRefreshFrame = 20;
    /// <summary>
    /// Set only once the async load succeeds and cleared by OnDispose; the static AddTimeDelayMark
    /// and GetDelayMarkData go through it and do nothing while it is null.
    /// </summary>
    private static MinimapController _instance;

    private Transform m_mapObj;
    private RawImage testMap;
    private Transform m_mapTrans;
    private RectTransform m_playerIcon;
    private UIText nationName;
    private Text m_mapCoordinateLabel;
    private GameObject unitSpritePrefab;
    private SceneIdComparision m_regionData;
    private FirstPersonCameraControl firstCameraControl;

    /// <summary>
    /// World units per map unit; world offsets are divided by it. It stays 1 when the region has no
    /// MapProperty.
    /// </summary>
    float mapToRealScale = 1f;
    Vector2 sceneOffset = Vector2.zero;
    public bool inited = false;
    /// <summary>
    /// Role position in world X/Z, each truncated to int; every icon offset and the map scroll are
    /// measured from it.
    /// </summary>
    private Vector2 rolePreviousPos;
    /// <summary>
    /// Unit icons keyed by the unit's mstrIdent, kept in sync by GenerateUnits.
    /// </summary>
    DictionaryEx<string, UnitInfo> unitsForDisplay;
    /// <summary>
    /// Special-point markers with their map-space position; kept so OnDispose can destroy them.
    /// </summary>
    DictionaryEx<GameObject, Vector2> unitsForMark;
    public Dictionary<int, GameObject> bossSceneMonsterDic;
    List<TimeDelayMark> unitsOfTimeDelay;
    /// <summary>
    /// Deactivated unit and timed-mark sprites waiting to be reused by CreativeUnitSprite; whatever
    /// is left is destroyed in OnDispose.
    /// </summary>
    Queue<GameObject> mqueueDiscardedSprites;

    private bool isActive = false;
    public OnActive onActiveHandle;
    /// <summary>
    /// Reused by SceneActiveUnits on every read instead of allocating, so its contents are replaced
    /// on the next read.
    /// </summary>
    private DictionaryEx<string, CGameObject> activeUnits = new DictionaryEx<string,CGameObject>();
    /// <summary>
    /// Scratch lists for GenerateUnits, cleared at the start of each call.
    /// </summary>
    private List<string> removeList = new List<string>();
    private List<string> addList = new List<string>();
    SceneConfig info;
    private int unitsPosUpdateCounter;
    private int unitsRefreshCounter;
    Vector2 mvecPos = Vector2.zero;
    Vector2 vec2unitPos = Vector3.zero;
    CRoleObject mRole;

    /// <summary>
    /// Cached cos/sin pairs of the scene rotation, the camera yaw and (180 - scene rotation),
    /// filled by OnStart; the camera pair is refreshed by RotateCameraCallBack.
    /// </summary>
    float cosSceneRotateValue;
    float sinSceneRotateValue;
    float cosCameraRotate;
    float sinCameraRotate;
    float cosMapOffset;
    float sinMapOffset;
    Vector3 mapRotVec = Vector3.zero;
    Vector3 playerRotVec = Vector3.zero;
    Transform playerIconChild;
    public MinimapController()
    {

    }



    /// <summary>
    /// Leaves inited false and stops if the map root, region data or local role is missing;
    /// otherwise resolves the UI nodes and starts the async texture load only if that succeeds.
    /// </summary>
    public void InitController(Transform mapObj, SceneIdComparision regionData)
    {
        inited = false;
        m_mapObj = mapObj;
        m_regionData = regionData;
        mRole = ObjectManager.mRole;
        if (m_mapObj == null || m_regionData == null ||mRole==null)
        {
            return;
        }
        if (InitComponent())
        {
            InitSecondStage();
        }
    }

    private void InitSecondStage()
    {
        if (m_regionData == null)
        {
            LogSystem.Log("mapinfo is not find: ", GameSceneManager.sceneID);
            return;
        }
        nationName.text = MapConfigManager.GetNationNameAndSceneNameBySceneId(GameSceneManager.sceneID);
        // The rest of setup runs in this load callback, so inited stays false until the material
        // arrives; a null result or a material without a texture ends setup there.
        ResourceManagerEx.LoadRes(ResourceDefine.MapTexPath + "Regionmap/" + m_regionData.RegionId, args =>
        {
            if (args[0] == null) return;
            // Offset and scale are applied before the material is checked, so they change even
            // when setup is abandoned below.
            MapProperty mp = MapConfigManager.GetMapProperty(m_regionData.RegionId, 0);
            if (mp != null)
            {
                Vector2 offset = Vector2.zero;
                offset.x = mp.offsetX;
                offset.y = mp.offsetY;
                sceneOffset = offset;
                mapToRealScale = mp.scaleToReal;
            }
            Material mat = args[0] as Material;
            if (mat == null || mat.mainTexture == null) return;
            testMap.material = mat;
            info = SceneConfigManager.GetCameraInfo(m_regionData.RegionId);

            if (info != null)
            {
                // Initial rotation is the camera's yaw offset minus the scene rotation, the same
                // angle RotateCameraCallBack applies after a drag.
                UpdateMapRotate(info.OffsetRot.y - info.rotate);
            }
            OnStart();
            // OnStart replaces info with the camera config of the current scene ID, so this check
            // decides on that config, not on the region config fetched above.
            if (info == null) return;
            isActive = true;
            inited = true;
            _instance = this;
        }, LoadedWeight.Low, TYPERES.ETE_MAT);
        
    }

    void OnStart()
    {
        // Fresh collections on each start; Update, GenerateUnits and OnDispose use them without
        // null checks.
        unitsForDisplay = new DictionaryEx<string, UnitInfo>(); unitsForDisplay.Clear();
        unitsForMark = new DictionaryEx<GameObject, Vector2>(); unitsForMark.Clear();
        unitsOfTimeDelay = new List<TimeDelayMark>(); unitsOfTimeDelay.Clear();
        bossSceneMonsterDic = new Dictionary<int, GameObject>();
        mqueueDiscardedSprites = new Queue<GameObject>(); mqueueDiscardedSprites.Clear();
        if (ObjectManager.mRole != null && ObjectManager.mRole.mVisualTrans != null)
        {
            Vector3 rolePos = ObjectManager.mRole.mVisualTrans.position;
            Vector2 targetPos = Vector2.zero;
            // The cast truncates toward zero, e.g. 12.7 becomes 12 and -3.4 becomes -3, matching
            // the comparison in Update.
            targetPos.x = (int)rolePos.x;
            targetPos.y = (int)rolePos.z;
            rolePreviousPos = targetPos;
        }
        else rolePreviousPos = Vector2.zero;
        info = SceneConfigManager.GetCameraInfo(GameSceneManager.mstrSceneID);
        if (info == null)
        {
            return;
        }
        // Without camera config the trig caches stay zero and the label, map scroll, special
        // points and camera hook are all skipped.
        cosSceneRotateValue = Mathf.Cos(info.rotate * Mathf.Deg2Rad);
        sinSceneRotateValue = Mathf.Sin(info.rotate * Mathf.Deg2Rad);
        cosCameraRotate = Mathf.Cos(info.OffsetRot.y * Mathf.Deg2Rad);
        sinCameraRotate = Mathf.Sin(info.OffsetRot.y * Mathf.Deg2Rad);
        cosMapOffset = Mathf.Cos((180 - info.rotate) * Mathf.Deg2Rad);
        sinMapOffset = Mathf.Sin((180 - info.rotate) * Mathf.Deg2Rad);

        m_mapCoordinateLabel.text = rolePreviousPos.x + "," + rolePreviousPos.y;
        SetMapOffset(rolePreviousPos);
        GenerateSpecialPoints();
        // Lets camera drags re-rotate the map; OnDispose removes this hook.
        firstCameraControl = Instance.Get<FirstPersonCameraControl>();
        firstCameraControl.drugRotateAction = RotateCameraCallBack;
    }

    /// <summary>
    /// Called by the camera control on drag: refreshes the camera-yaw cache, rescrolls the map with
    /// it and rotates the texture and player icon to the new yaw minus the scene rotation.
    /// </summary>
    void RotateCameraCallBack(Vector3 rotateOffSet)
    {
        cosCameraRotate = Mathf.Cos(rotateOffSet.y * Mathf.Deg2Rad);
        sinCameraRotate = Mathf.Sin(rotateOffSet.y * Mathf.Deg2Rad);
        SetMapOffset(rolePreviousPos);
        UpdateMapRotate(rotateOffSet.y - info.rotate);
    }
    /// <summary>
    /// The player icon, nation name and coordinate label are optional, but the map image and unit
    /// sprite template are dereferenced directly, so a missing one throws, is logged and makes this
    /// return false.
    /// </summary>
    bool InitComponent()
    {
        bool result = false;
        try
        {
            Transform trans = null;
            trans = FindChild("RootNode/Root/RightTopPanel/HideRightTop/map/playerIcon");
            if (trans != null) m_playerIcon = trans.GetComponent<RectTransform>();
            trans = FindChild("RootNode/Root/RightTopPanel/HideRightTop/map/nationName");
            if (trans != null) nationName = trans.GetComponent<UIText>();
            trans = FindChild("RootNode/Root/RightTopPanel/HideRightTop/map/coordinate");
            if (trans != null) m_mapCoordinateLabel = trans.GetComponent<Text>();
            m_mapTrans = FindChild("RootNode/Root/RightTopPanel/HideRightTop/map");
            testMap = FindChild("RootNode/Root/RightTopPanel/HideRightTop/map/Image/testMap").GetComponent<RawImage>();
            trans = FindChild("RootNode/Root/RightTopPanel/HideRightTop/map/unitSprite");
            unitSpritePrefab = trans.gameObject;
            result = true;
        }
        catch (Exception ex)
        {
            result = false;
            LogSystem.LogError(ex.ToString());
        }
        return result;
    }

    /// <summary>
    /// Does nothing until initialization has finished or while the minimap is inactive.
    /// </summary>
    public void Update()
    {
        if (!inited || !isActive)
            return;
        if (ObjectManager.mRole != null && ObjectManager.mRole.mVisualTrans != null)
        {
            unitsPosUpdateCounter++;
            unitsRefreshCounter++;
            Vector3 rolePos = ObjectManager.mRole.mVisualTrans.position;
            // The arrow child turns against the role's yaw measured relative to the scene
            // rotation.
            UpdatePlayerRotate(ObjectManager.mRole.mVisualTrans.localEulerAngles.y - info.rotate);
            // Only whole-unit moves trigger a redraw: going from x 12.2 to 12.9 keeps the
            // truncated 12 and skips this block.
            if ((int)rolePos.x != rolePreviousPos.x || (int)rolePos.z != rolePreviousPos.y)
            {
                mvecPos.x = (int)rolePos.x;
                mvecPos.y = (int)rolePos.z;
                rolePreviousPos = mvecPos;

                SetMapOffset(rolePreviousPos);
                m_mapCoordinateLabel.text = (int)(rolePreviousPos.x) + "," + (int)(rolePreviousPos.y);
                // A move already repositions the icons, so the idle reposition timer restarts.
                unitsPosUpdateCounter = 0;

                UpdateDisPlayUnitsPosition();
            }
            if (unitsRefreshCounter >= unitsRefreshFrame)
            {
                unitsRefreshCounter = 0;
                GenerateUnits(SceneActiveUnits);
            }
            if (unitsPosUpdateCounter >= unitsPosUpdateFrame)
            {
                unitsPosUpdateCounter = 0;
                UpdateDisPlayUnitsPosition();
            }
        }

        // Timed marks age even when the role is missing, as long as the minimap is inited and
        // active.
        if (unitsOfTimeDelay != null && unitsOfTimeDelay.Count > 0)
        {
            for (int i = 0; i < unitsOfTimeDelay.Count; i++)
            {
                TimeDelayMark  data = unitsOfTimeDelay[i];
                // Ages by fixedDeltaTime once per Update call, whatever the real frame time.
                // Because markData is a class, the change made through this struct copy reaches
                // the shared mark.
                data.markData.lifeTime -= Time.fixedDeltaTime;
                if (data.markData.lifeTime <= 0)
                {
                    // Stepping i back keeps the element that slid into this index from being
                    // skipped. The expired sprite goes to the reuse queue before the mark's
                    // onDestroy runs.
                    unitsOfTimeDelay.RemoveAt(i); i--;
                    GameObject go = data.go;
                    go.SetActive(false);
                    mqueueDiscardedSprites.Enqueue(go);
                    if (data.markData.onDestroy != null)
                        data.markData.onDestroy();
                }
            }
        }
    }

    Vector3 RolePosition
    {
        get
        {
            if (ObjectManager.mRole != null && ObjectManager.mRole.mVisualTrans != null)
            {
                return ObjectManager.mRole.mVisualTrans.position;
            }
            else
            {
                return Vector3.zero;
            }
        }
    }

    /// <summary>
    /// Each icon lands at the player icon plus the unit's world offset from the role, rotated by
    /// camera yaw and divided by mapToRealScale. With scale 2 and no rotation, a unit 30 east and
    /// 40 north lands at 15,20 from the icon, 25 away, so it is shown; anything 40 or more away is
    /// hidden.
    /// </summary>
    void UpdateDisPlayUnitsPosition()
    {
        for (int i = 0; i < unitsForDisplay.mList.Count; i++)
        {
            string id = unitsForDisplay.mList[i];
            UnitInfo data = unitsForDisplay[id];
            // Units whose visual is gone are hidden but kept until the next GenerateUnits pass.
            if (data.cgo.mVisualTrans == null)
            {
                data.go.SetActive(false);
                continue;
            }
            Vector3 ogPos = data.cgo.mVisualTrans.position;
            vec2unitPos.x = ogPos.x;
            vec2unitPos.y = ogPos.z;
            Vector2 vecOffset = vec2unitPos - rolePreviousPos;
            vecOffset = getCameraRotatePos(vecOffset);

            Transform tran = data.go.transform;
            Vector2 vecSelf = m_playerIcon.anchoredPosition;
            Vector2 posToPlayer = vecSelf + vecOffset / mapToRealScale;
            if (CheckInDistance(posToPlayer, vecSelf))
            {
                tran.gameObject.SetActive(true);
                tran.GetComponent<RectTransform>().anchoredPosition = posToPlayer;
            }
            else
            {
                tran.gameObject.SetActive(false);
            }
        }
        // Timed marks are placed the same way from their fixed world position.
        for (int i = 0; i < unitsOfTimeDelay.Count; i++)
        {
            Vector3 ogPos = unitsOfTimeDelay[i].markData.position;
            GameObject go = unitsOfTimeDelay[i].go;
            vec2unitPos.x = ogPos.x;
            vec2unitPos.y = ogPos.z;
            Vector3 vecOffset = vec2unitPos - rolePreviousPos;
            vecOffset = getCameraRotatePos(vecOffset);
            Vector2 vecSelf = m_playerIcon.anchoredPosition;
            // Timed marks use the rotated world offset scaled to map units, like the unit icons
            // above.
            Vector2 posToPlayer = vecSelf + new Vector2(vecOffset.x, vecOffset.y) / mapToRealScale;
            if (CheckInDistance(posToPlayer, vecSelf))
            {
                go.SetActive(true);
                go.transform.GetComponent<RectTransform>().anchoredPosition = posToPlayer;
            }
            else
            {
                go.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Rotates the map texture and the player icon together around Z by the given angle.
    /// </summary>
    void UpdateMapRotate(float eulerAngleY)
    {
        mapRotVec.x = mapRotVec.y = 0;
        mapRotVec.z = eulerAngleY;
        testMap.transform.localEulerAngles = mapRotVec;
        if (m_playerIcon != null)
        {
            m_playerIcon.transform.localEulerAngles = mapRotVec;
        }
    }

    /// <summary>
    /// Looks up the arrow child once and caches it; while it is absent the lookup repeats on every
    /// call.
    /// </summary>
    void UpdatePlayerRotate(float eulerAngleY)
    {
        if (m_playerIcon == null)
        {
            return;
        }
        if(playerIconChild==null)
        {
            playerIconChild = m_playerIcon.transform.FindChild<Transform>("playerIconChild");
        }
        playerRotVec.x = playerRotVec.y = 0;
        playerRotVec.z = -eulerAngleY;
        if (playerIconChild!=null)
        {
            playerIconChild.localEulerAngles = playerRotVec;
        }
    }

    /// <summary>
    /// Returns null when the map root is not set.
    /// </summary>
    Transform FindChild(string childPath)
    {
        Transform childTrans = null;
        if (m_mapObj != null)
        {
            childTrans = m_mapObj.FindChild(childPath);
        }
        return childTrans;
    }

    /// <summary>
    /// Rotates the role position by the scene angle, scales it to map units, adds the region
    /// offset, then rotates by camera yaw and by 180 minus the scene angle. With scene and camera
    /// angles zero, scale 1 and no offset, a role at (100,50) puts the texture at (-100,-50), so
    /// the map slides opposite the role.
    /// </summary>
    void SetMapOffset(Vector2 offset)
    {

        Vector2 pos = getCameraRotatePos(getRotate(offset) / mapToRealScale + sceneOffset);
        testMap.rectTransform.anchoredPosition = MapOffset(pos);
    }
    Vector2 MapOffset(Vector2 offset)
    {
        return new Vector2
        {
            x = offset.x * cosMapOffset - offset.y * sinMapOffset,
            y = offset.x * sinMapOffset + offset.y * cosMapOffset,
        };
    }
    Vector2 getRotate(Vector2 pos)
    {
        return new Vector2
        {
            x = pos.x * cosSceneRotateValue - pos.y * sinSceneRotateValue,
            y = pos.x * sinSceneRotateValue + pos.y * cosSceneRotateValue,
        };
    }
    /// <summary>
    /// Rotates by the cached camera yaw only while the current scene has camera config, looked up
    /// on every call; otherwise the input comes back unchanged.
    /// </summary>
    Vector2 getCameraRotatePos(Vector2 pos)
    {
        Vector2 rotatedPos = new Vector2();
        SceneConfig info = SceneConfigManager.GetCameraInfo(GameSceneManager.mstrSceneID);
        if (info != null)
        {
            rotatedPos.x = pos.x * cosCameraRotate - pos.y * sinCameraRotate;
            rotatedPos.y = pos.x * sinCameraRotate + pos.y * cosCameraRotate;
            return rotatedPos;
        }
        return pos;
    }
    /// <summary>
    /// Strict radius of 40 map units; exactly 40 counts as outside.
    /// </summary>
    static bool CheckInDistance(Vector2 unitPos, Vector2 targetPos)
    {
        if (Vector2.Distance(unitPos, targetPos) < 40)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// Collects non-null players and pick-up boxes that have a visual and whose mDead is not 1,
    /// skipping the local role and NPCs with the pet script. Returns the shared activeUnits
    /// dictionary; a duplicate ident keeps the later object and is logged.
    /// </summary>
    DictionaryEx<string, CGameObject> SceneActiveUnits
    {
        get
        {
            activeUnits.Clear();
            if (ObjectManager.mRole != null)
            {
                for (int i = 0; i < ObjectManager.mUnitObjects.Count; i++)
                {
                    int key = ObjectManager.mUnitObjects.mList[i];
                    CGameObject cgo = ObjectManager.mUnitObjects[key];
                    if (cgo == null)
                    {
                        continue;
                    }
                    if (ObjectManager.mRole.mstrIdent.Equals(cgo.mstrIdent))
                    {
                        continue;
                    }
                    if (cgo is CNpcObject)
                    {
                        CNpcObject npcObj = cgo as CNpcObject;
                        if (npcObj.mstrScript.Equals(ObjPropDefine.ScriptPetNpc))
                        {
                            continue;
                        }
                    }
                    if (cgo.miType == CGameObject.OBJECT_TYPES_ENUM.TYPE_PLAYER || CNpcObject.bObjIsPickUpBox(cgo))
                    {
                        if (cgo.mDead == 1 || cgo.mVisualTrans == null)
                            continue;
                        if (!activeUnits.ContainsKey(cgo.mstrIdent))
                        {
                            activeUnits.Add(cgo.mstrIdent, cgo);
                        }
                        else
                        {
                            activeUnits[cgo.mstrIdent] = cgo;
                            LogSystem.Log("same cgameObject exists:", key);
                        }
                    }
                }
            }
            return activeUnits;
        }
    }

    void SetSprite(UGUISprite image, String name)
    {
        image.spriteName = name;
    }

    /// <summary>
    /// Makes one marker per special point that has a sprite name, parented to the map texture so it
    /// scrolls and rotates with it. Sprite names come from m_regionData, while positions and camera
    /// config come from the current scene's comparison data. Positions are set once in map space:
    /// the camera-rotated point divided by the scale plus the region offset.
    /// </summary>
    void GenerateSpecialPoints()
    {
        if (unitsForMark == null)
        {
            unitsForMark = new DictionaryEx<GameObject, Vector2>();
        }
        unitsForMark.Clear();
        SceneIdComparision data = MapConfigManager.GetSceneIDComparisionData(GameSceneManager.sceneID);
        SceneConfig info = SceneConfigManager.GetCameraInfo(data.RegionId);
        if (info == null)
        {
            return;
        }
        for (int i = 0; i < m_regionData.SpecialPoints.Count; i++)
        {
            if (string.IsNullOrEmpty(m_regionData.SpecialPoints[i].Sprite))
                continue;
            GameObject markGo = CacheObjects.Instantiate(unitSpritePrefab, new Vector3(), new Quaternion()) as GameObject;
            markGo.transform.AttachTo(testMap.transform, true);
            markGo.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
            markGo.name = "SpecialPoint" + i;
            UGUISprite image = markGo.GetComponent<UGUISprite>();
            SetSprite(image, m_regionData.SpecialPoints[i].Sprite);
            Vector2 markPos = MapConfigManager.GetPosAfterCameraRotate(new Vector2(data.SpecialPoints[i].PosX, data.SpecialPoints[i].PosZ)) / mapToRealScale + sceneOffset;
            markGo.GetComponent<RectTransform>().anchoredPosition = markPos;
            markGo.SetActive(true);
            unitsForMark.Add(markGo, markPos);
        }
    }

    /// <summary>
    /// Icons of units that left are hidden and queued for reuse, then an icon is made for each new
    /// id; units already shown keep theirs. Removal ids are collected first so unitsForDisplay is
    /// not changed while its key list is walked.
    /// </summary>
    void GenerateUnits(DictionaryEx<string, CGameObject> activeUnits)
    {
        removeList.Clear();
        addList.Clear();
        int count = unitsForDisplay.mList.Count;
        for (int i = 0; i < count; i++)
        {
            string unitId = unitsForDisplay.mList[i];
            if (!activeUnits.ContainsKey(unitId))
            {
                removeList.Add(unitId);
            }
        }
        for (int i = 0; i < removeList.Count; i++)
        {
            GameObject destroyObj = unitsForDisplay[removeList[i]].go;
            destroyObj.SetActive(false);
            mqueueDiscardedSprites.Enqueue(destroyObj);
            unitsForDisplay.Remove(removeList[i]);
        }


        count = activeUnits.mList.Count;
        for (int i = 0; i < count; i++)
        {
            string unitId = activeUnits.mList[i];
            if (!unitsForDisplay.ContainsKey(unitId))
            {
                addList.Add(unitId);
            }
        }
        for (int i = 0; i < addList.Count; i++)
        {
            string unitId = addList[i];
            GameObject go = CreativeUnitSprite(activeUnits[unitId]);
            CGameObject cgo = activeUnits[unitId];
            UnitInfo info = new UnitInfo
            {
                go = go,
                cgo = cgo
            };
            unitsForDisplay.Add(unitId, info);
        }
    }

    /// <summary>
    /// markData is a reference, so every copy of this struct ages the same mark.
    /// </summary>
    struct TimeDelayMark
    {
        public GameObject go;
        public LifeTimeMapMark markData; 
    }

    struct UnitInfo
    {
        public GameObject go;
        public CGameObject cgo;
    }

    /// <summary>
    /// Always instantiates a new sprite instead of taking one from the reuse queue, and parents it
    /// to the map panel rather than the texture, so it does not rotate with the map. Its position
    /// is set by the next UpdateDisPlayUnitsPosition; a null mark is ignored.
    /// </summary>
    public void GenerateTimeDelayMark(LifeTimeMapMark mark)
    {
        if (mark == null)
            return;

        if (unitsOfTimeDelay == null)
        {
            unitsOfTimeDelay = new List<TimeDelayMark>();
        }
        
        GameObject go = CacheObjects.Instantiate(unitSpritePrefab, new Vector3(), new Quaternion()) as GameObject;
        go.transform.AttachTo(m_mapTrans.transform, true);
        go.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
        go.name = "delayMark";
        UGUISprite image = go.GetComponent<UGUISprite>();
        SetSprite(image, mark.spriteName);
        TimeDelayMark dMark = new TimeDelayMark();
        dMark.go = go;
        dMark.markData = mark;
        unitsOfTimeDelay.Add(dMark);
    }

    /// <summary>
    /// Marks sent before initialization completes, while inactive or after disposal are dropped.
    /// </summary>
    public static void AddTimeDelayMark(LifeTimeMapMark mark)
    {
        if (_instance == null || !_instance.inited || !_instance.Active)
            return;
        _instance.GenerateTimeDelayMark(mark);

    }

    /// <summary>
    /// Returns a new list holding the live mark objects, so their lifeTime shows the time left;
    /// empty when the minimap is not ready.
    /// </summary>
    public static List<LifeTimeMapMark> GetDelayMarkData()
    {
        List<LifeTimeMapMark>  outList = new List<LifeTimeMapMark>();
        if (_instance == null || !_instance.inited || !_instance.Active)
            return outList;
        if (_instance.unitsOfTimeDelay != null && _instance.unitsOfTimeDelay.Count>0 )
        {
            for (int i = 0; i < _instance.unitsOfTimeDelay.Count; i++)
            {
                outList.Add(_instance.unitsOfTimeDelay[i].markData);
            }
        }
        return outList;
    }

    /// <summary>
    /// Runs only after a completed init. Destroys special-point markers, timed marks without
    /// calling their onDestroy, unit icons and pooled sprites, then clears the static instance and
    /// the active handler.
    /// </summary>
    public void OnDispose()
    {
        if (!inited)
            return;
        firstCameraControl.drugRotateAction = null;
        foreach (GameObject tempGo in unitsForMark.Keys)
        {
            GameObject.Destroy(tempGo);
        }
        unitsForMark.Clear();
        for (int i = 0; i < unitsOfTimeDelay.Count; i++)
        {
            GameObject.Destroy(unitsOfTimeDelay[i].go);
        }
        unitsOfTimeDelay.Clear();

        foreach (UnitInfo n in unitsForDisplay.Values)
        {
            GameObject.Destroy(n.go);
        }
        unitsForDisplay.Clear();

        while (mqueueDiscardedSprites.Count > 0)
        {
            GameObject.Destroy(mqueueDiscardedSprites.Dequeue());
        }
        mqueueDiscardedSprites.Clear();

        _instance = null;

        onActiveHandle = null;
    }

    /// <summary>
    /// Takes a pooled sprite when one exists, names it after the unit and picks its sprite from the
    /// camp relation. It binds the unit's Nation, and in station scenes for players the local
    /// role's camp, so the sprite refreshes on change. The anchored position set here is replaced
    /// the next time UpdateDisPlayUnitsPosition runs.
    /// </summary>
    GameObject CreativeUnitSprite(CGameObject cgo)
    {
        GameObject go = null;
        if (mqueueDiscardedSprites.Count > 0)
        {
            go = mqueueDiscardedSprites.Dequeue();
        }
        else
        {
            go = CacheObjects.Instantiate(unitSpritePrefab, new Vector3(), new Quaternion()) as GameObject;
        }
        go.transform.AttachTo(m_mapTrans.transform, true);
        go.name = cgo.mstrIdent;
        if (cgo is CNpcObject && (cgo as CNpcObject).mNpcInfo.Script.Equals(ObjPropDefine.ScriptEliteNpc))
        {
            Rect rt = go.GetComponent<RectTransform>().rect;
            go.GetComponent<RectTransform>().rect.Set(rt.x, rt.y, 34f, 34f);
        }
        UGUISprite image = go.GetComponent<UGUISprite>();
        SetUnitSprite(cgo, image);
        BindPropManager.BindProp(cgo, "Nation", delegate(IGameSceneObject gso)
        {
            OnUnitCampChange(cgo);
        });
        if (cgo is CPlayerObject && GameSceneManager.bStationScene && ObjectManager.mRole != null)
        {
            BindPropManager.BindProp(ObjectManager.mRole, PropertyDefine.CAMP, delegate(IGameSceneObject gso)
            {
                OnUnitCampChange(cgo);
            });
        }

        Vector3 ogPos = cgo.mVisualTrans.position;
        Vector2 unitPos = Vector2.zero;
        unitPos.x = ogPos.x;
        unitPos.y = ogPos.z;
        Vector2 vecOffset = unitPos - rolePreviousPos;

        go.GetComponent<RectTransform>().anchoredPosition = m_playerIcon.anchoredPosition +new Vector2((vecOffset * mapToRealScale).x, (vecOffset * mapToRealScale).y)+ new Vector2(85f, 85f);
        return go;
    }

    /// <summary>
    /// Refreshes the sprite of a unit that is still displayed; others are ignored.
    /// </summary>
    void OnUnitCampChange(CGameObject cgo)
    {
        if (cgo == null)
            return;
        if (unitsForDisplay.ContainsKey(cgo.mstrIdent))
        {
            UnitInfo info = unitsForDisplay[cgo.mstrIdent];
            if (info.go == null)
                return;

            UGUISprite image = info.go.GetComponent<UGUISprite>();
            if (image != null)
            {
                SetUnitSprite(cgo, image);
            }
        }
    }
    
    /// <summary>
    /// Setting it also shows or hides the map root and notifies onActiveHandle; Update and the
    /// static entry points check it.
    /// </summary>
    public bool Active
    {
        get
        {
            return isActive;
        }
        set
        {
            isActive = value;
            if (m_mapObj != null)
            {
                m_mapObj.gameObject.SetActive(value);
            }
            if (onActiveHandle != null)
            {
                onActiveHandle(value);
            }
        }
    }

    /// <summary>
    /// Enemies get enemyrole if players, else unit_red. Friendly players get teampoint when their
    /// name is in the role's team record, else friendrole; friendly non-players get unit_blue.
    /// Under any other relation a pick-up box NPC gets Map_Chest and the rest keep unit_blue.
    /// Without a role the relation defaults to friend.
    /// </summary>
    void SetUnitSprite(CGameObject cgo, UGUISprite sp)
    {
        if (cgo == null || sp == null)
            return;

        String spriteName = "unit_blue";
        MessageDefine.CampRela relation = MessageDefine.CampRela.NATION_BATTLE_FRIEND;
        if (mRole != null)
        {
            relation = mRole.GetRelationShip(cgo);
        }
        if (relation == MessageDefine.CampRela.NATION_BATTLE_ENEMY)
        {
            if (cgo is CPlayerObject)
            {
                spriteName = "enemyrole";
            }
            else if (cgo is CNpcObject && (cgo as CNpcObject).mNpcInfo.Script.Equals(ObjPropDefine.ScriptEliteNpc))
            {
                spriteName = "unit_red";
            }
            else
            {
                spriteName = "unit_red";
            }
        }
        else if (relation == MessageDefine.CampRela.NATION_BATTLE_FRIEND)
        {
            if (cgo is CPlayerObject && cgo.mDataObject != null)
            {
                string value = String.Empty;
                cgo.mDataObject.QueryPropWideStr(PropertyDefine.NAME, ref value);
                if (ObjectManager.mRole.teamMemberRecordData.QueryMemByName(value) != null)
                    spriteName = "teampoint"; 
                else
                    spriteName = "friendrole";
            }
            else
            {
                spriteName = "unit_blue";
            }
        }
        else if (cgo is CNpcObject && (cgo as CNpcObject).mNpcInfo.Script == ObjPropDefine.ScriptPickUpBoxNpc)
        {
            spriteName = "Map_Chest";
        }
        sp.spriteName = spriteName;
    }
}

/// <summary>
/// A world position, a lifetime that Update counts down, a sprite name and a callback run when the
/// lifetime runs out.
/// </summary>
public class LifeTimeMapMark
{
    public Vector3 position;
    public float lifeTime;
    public string spriteName;
    public Action onDestroy;
}
