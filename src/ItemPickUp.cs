/*
 * Spawns, tracks and collects item drops on the client. GetItemData turns a drop message into
 * PickUpData records, and AddItemInfo sends them either to a grid layout (box or boss drops) or to
 * a random scatter. Each record spawns on a staggered timer: its model is loaded, then either
 * placed directly (money piles) or flown along a Parabola and enabled on landing. Live pickups sit
 * in the static StaticList with a name over their head, and each one's Update counts down a
 * lifetime and a pickup delay before checking the local role's distance every frame. Removal goes
 * through DestroyObj so the list and the head name stay in step.
 */
using Galletro.Client.Core.Util;
using System;
using System.Collections.Generic;
using UnityEngine;

public class ItemPickUp : MonoBehaviour
{
    /// <summary>
    /// Key of the five-second timer that limits how often the bag-full tip appears; see TryPickUp.
    /// </summary>
    private static string Name = "ItemPickUp";
    /// <summary>
    /// Global counter appended to every pickup identifier, so drops from the same source and slot
    /// stay distinct. The identifier is also the key for the delay timer and the head name.
    /// </summary>
    public static int uniqueness = 1;
    /// <summary>
    /// Set at the end of Start, so Reset can rerun Start when a component is reused with new data.
    /// </summary>
    private bool inited = false;
    /// <summary>
    /// Pickup radius on the ground plane, filled by SetPickupDistance; while it is 0 or less
    /// nothing can be picked up.
    /// </summary>
    public static int iItemPickupDistance;
    /// <summary>
    /// Pickups registered through AddObj; DestroyObj removes entries from it.
    /// </summary>
    public static List<ItemPickUp> StaticList = new List<ItemPickUp>();
    /// <summary>
    /// Static, so all pickups share one bag-full tip: it is cleared when the tip is shown and set
    /// again by OnItemPickUpTimer after five seconds.
    /// </summary>
    private static bool BDalayTip = true;
    public PickUpData mPickUpData;
    public Action PickUp;
    private string mstrItemPickupEffect;
    /// <summary>
    /// Remaining lifetime in seconds, loaded in Start from the itemDestroyTime config entry and
    /// counted down in Update.
    /// </summary>
    private float itemDestroyTime = 0;
    /// <summary>
    /// Cached local role, fetched again in Update whenever it or its visual transform is lost.
    /// </summary>
    private CRoleObject mRole;
    private Transform mTrans;
    private static ModelCallBackArgs dog = null;

    public static void DestroyAll()
    {
        // Walks backwards because DestroyObj removes entries from the list being walked. The Clear
        // afterwards drops any entries DestroyObj refused, such as ones without PickUpData.
        for (int i = StaticList.Count - 1; i >= 0; --i)
        {
            if (StaticList[i] != null && StaticList[i].gameObject != null)
            {
                DestroyObj(StaticList[i]);
            }
        }
        StaticList.Clear();
    }
    public static void SetPickupDistance(int iSceneId)
    {
        // The radius comes from one config entry whatever scene id is passed; an entry that does
        // not parse gives 0, which disables pickup.
        iItemPickupDistance = UtilTools.IntParse(GameConfigManager.GetConfigDataById("ItemPickupDistance"), 0);
    }
    /// <summary>
    /// Only registered pickups lose their head name and are destroyed with the true flag; anything
    /// else is destroyed with false and reports false. A null object, or one without PickUpData or
    /// a game object, is left untouched.
    /// </summary>
    public static bool DestroyObj(ItemPickUp obj)
    {
        if (obj == null || obj.mPickUpData == null || obj.gameObject == null)
        {
            return false;
        }

        if (StaticList.Contains(obj))
        {
            ObjectManager.mRole.mPlayerHeadPanel.RemoveItemName(obj.mPickUpData.strPickupIdent);
            StaticList.Remove(obj);
            if (obj.gameObject != null)
            {
                DestroyUtils.GameDestory(obj.gameObject, true);
            }
            return true;
        }
        else
        {
            DestroyUtils.GameDestory(obj.gameObject, false);
            return false;
        }
    }
    /// <summary>
    /// Registers a pickup so DestroyAll and DestroyObj can find it; duplicates are not checked.
    /// </summary>
    public static bool AddObj(ItemPickUp obj)
    {
        if (obj == null)
        {
            return false;
        }

        StaticList.Add(obj);
        return true;
    }
    /// <summary>
    /// 掉落,传入怪物ID,物品类型，唯一ID
    /// </summary>
    public static void AddItemInfo(VarList args)
    {
        // Box drops and boss drops both pass through UtilTools.GetRandomList and go to the grid
        // layout; every other drop is scattered at random spots. Nothing spawns when the source
        // object cannot be found.
        bool box_drop = false;
        bool isBossDrop = false;

        List<PickUpData> data;
        if (GetItemData(args, out data, out box_drop, ref isBossDrop) && data != null)
        {
            if (box_drop)
            {
                data = UtilTools.GetRandomList(data);
                AddItemBoxPickUP(data);
            }
            else if (isBossDrop)
            {
                data = UtilTools.GetRandomList(data);
                AddItemBoxPickUP(data);
            }
            else
            {
                AdditemPickUP(data);
            }
        }
    }


    /// <summary>
    /// Builds local-only pickups around the player from bag view items. isTrueDrop is false, so
    /// picking them up sends nothing to the server, and type 2 makes each one fly on an arc.
    /// Identifiers are the item's unique id plus the global counter.
    /// </summary>
    public static void AddItemInfo(List<PackDataViewBaseItem> list)
    {
        List<PickUpData> nList = new List<PickUpData>();
        for (int i = 0; i < list.Count; ++i)
        {
            PickUpData tData = new PickUpData();
            tData.strPickupIdent = UtilTools.StringBuilder(list[i].itemInfo.uniqueId, "_", uniqueness++);
            tData.amount = list[i].StackNumber;
            tData.cNpc = ObjectManager.mRole;
            tData.npcPos = ObjectManager.mRole.Position;
            tData.type = 2;
            tData.bMoney = false;
            tData.isTrueDrop = false;
            tData.iInfo = (list[i].itemInfo);
            tData.ColorLevel = (list[i].itemInfo.iColorLevel);
            nList.Add(tData);
        }
        AdditemPickUP(nList);
    }

    /// <summary>
    /// Reads a drop message laid out as source object id, drop kind string, then pairs of item id
    /// and amount up to the end. Returns false with data null when the source id is null or the
    /// object is not found; otherwise data holds one record per pile and bBoss tells whether the
    /// source is a boss. The ids COPPER, FrontierScore and CapitalGuild become money records of
    /// type 1.
    /// </summary>
    public static bool GetItemData(VarList args, out List<PickUpData> data, out bool bBoxDrop, ref bool bBoss)
    {
        int index = 0;
        ObjectID objId = args.GetObject(index++);
        data = null;
        bBoxDrop = false;
        if (objId.IsNull())
        {
            LogSystem.LogError("objID.IsNull");
            return false;
        }

        string strObjId = objId.ToString();
        CGameObject obj = ObjectManager.FindObject(strObjId);
        if (obj == null)
        {
            return false;
        }

        string strType = args.GetString(index++, string.Empty);

        bBoxDrop = strType.Equals("box_drop");
        bBoss = CNpcObject.bCheckBoss(obj);
        data = new List<PickUpData>();

        int count = args.GetCount();
        int i = 0;
        // index moves two slots per pass: one for the id and one for the amount.
        for (; index < count; ++i)
        {
            string strItemId = args.GetString(index++, string.Empty);

            if (strItemId == "COPPER")
            {
                int iLoopCount = 1;
                if (bBoxDrop)
                {
                    // Box drops split copper into 18 to 22 piles, since the integer Range excludes
                    // its upper bound; all other drops keep a single pile.
                    iLoopCount = UnityEngine.Random.Range(18, 23);
                }

                ItemInfo itemInfo = UtilsProp.GetItemInfo("CapitalCopper");
                int copperCount = args.GetInt32(index++, 0);

                // A zero amount skips the entry. Its amount slot has already been consumed, so the
                // following pairs stay aligned.
                if (copperCount == 0)
                {
                    continue;
                }

                for (int j = 0; j < iLoopCount; j++)
                {
                    PickUpData pud = new PickUpData();
                    pud.strPickupIdent = UtilTools.StringBuilder(obj.mstrIdent, "_", index, "_" + j, "_", uniqueness++);
                    pud.cNpc = obj;
                    pud.npcPos = obj.Position;
                    pud.strConfig_ColorLevel = strItemId;
                    pud.iInfo = itemInfo;
                    pud.type = 1;
                    pud.bMoney = true;

                    // Each pile gets an equal share and the last one also takes the remainder: 100
                    // copper over 18 piles gives 17 piles of 5 and a last pile of 15.
                    pud.amount = copperCount / iLoopCount;
                    if (j == iLoopCount - 1)
                    {
                        pud.amount = pud.amount + copperCount % iLoopCount;
                    }

                    data.Add(pud);
                }
            }
            else if (strItemId == "FrontierScore")
            {
                ItemInfo itemInfo = UtilsProp.GetItemInfo("FrontierScore");
                int copperCount = args.GetInt32(index++, 0);
                PickUpData pud = new PickUpData();
                pud.strPickupIdent = UtilTools.StringBuilder(obj.mstrIdent, "_", index, "_" + 1, "_", uniqueness++);
                pud.cNpc = obj;
                pud.npcPos = obj.Position;
                pud.strConfig_ColorLevel = strItemId;
                pud.iInfo = itemInfo;
                pud.type = 1;
                pud.bMoney = true;
                pud.amount = copperCount;
                data.Add(pud);
            }
            else if (strItemId == "CapitalGuild")
            {
                ItemInfo itemInfo = UtilsProp.GetItemInfo("CapitalGuild");
                int copperCount = args.GetInt32(index++, 0);
                PickUpData pud = new PickUpData();
                pud.strPickupIdent = UtilTools.StringBuilder(obj.mstrIdent, "_", index, "_" + 1, "_", uniqueness++);
                pud.cNpc = obj;
                pud.npcPos = obj.Position;
                pud.strConfig_ColorLevel = strItemId;
                pud.iInfo = itemInfo;
                pud.type = 1;
                pud.bMoney = true;
                pud.amount = copperCount;
                data.Add(pud);
            }
            else
            {
                // Regular items become single flying drops of type 2. The initializer builds the
                // identifier before it reads the amount, so the identifier embeds the index of the
                // amount slot.
                PickUpData pud = new PickUpData
                {
                    strPickupIdent = UtilTools.StringBuilder(obj.mstrIdent, "_", index, "_", uniqueness++),
                    amount = args.GetInt32(index++, 0),
                    cNpc = obj,
                    npcPos = obj.Position,
                    type = 2,
                    bMoney = false,
                    strConfig_ColorLevel = strItemId
                };

                // Ids of the form item-level carry a color level after the dash, which only
                // equipment and BianStone use; other types take their configured level. An unknown
                // item with a suffix is logged and dropped. One without a suffix is kept with a
                // null item info, and AddItemPickUP skips it later.
                string[] arrSplit = strItemId.Split('-');
                if (arrSplit.Length > 1)
                {
                    pud.iInfo = UtilsProp.GetItemInfo(arrSplit[0]);
                    if (pud.iInfo == null)
                    {
                        LogSystem.LogWarning(strItemId);
                        continue;
                    }
                    if (pud.iInfo.itemType == ItemInfoType.Equip || pud.iInfo.itemType == ItemInfoType.BianStone)
                    {
                        pud.ColorLevel = UtilTools.IntParse(arrSplit[1], 0);
                    }
                    else
                    {
                        pud.ColorLevel = pud.iInfo.iColorLevel;
                    }

                    data.Add(pud);
                }
                else
                {
                    pud.iInfo = UtilsProp.GetItemInfo(arrSplit[0]);
                    data.Add(pud);
                }
            }


        }

        return true;
    }

    //掉落盆，箱子
    public static void AddItemBoxPickUP(List<PickUpData> list)
    {
        if (list == null || list.Count == 0)
        {
            return;
        }

        // Lays drops on a grid four columns wide in front of the source: row = i / 4, col = i % 4,
        // front = row * 2 + 3, left = 4 - col * 2. Item 5 sits at row 1, column 1, so front 5 and
        // left 2; the first row spans left 4, 2, 0 and -2.
        int xCount = 4;
        int yCount = 3;
        int dif = 2;

        for (int i = 0; i < list.Count; ++i)
        {
            PickUpData data = list[i];
            // A skipped entry still uses up its grid slot and time step, because both come from i.
            if (data == null || data.cNpc == null)
            {
                continue;
            }
            int raw = i / xCount;
            int col = i % xCount;
            int front = raw * dif + yCount;
            int left = 4 - col * dif;

            data.dropItemEndPos = UtilTools.GetBoxObjectPos(data.npcPos, data.cNpc.Rotation, front, left);

            // Spawns are staggered by 0.2 s per index, each timer keyed by the pickup identifier.
            float time = i * 0.2f;
            TimerManager.AddDelayTimer(data.strPickupIdent, time, OnAddItemPickUPTimer, data);
        }
    }

    private static void OnAddItemPickUPTimer(params object[] args)
    {
        PickUpData data = args[0] as PickUpData;
        if (data == null)
        {
            return;
        }
        // Single items spawn at once. Money piles first play the configured drop effect at the
        // source's current position and spawn from its completion callback. Both paths pass a
        // start height of 0.5 instead of the default 1.8.
        if (data.type != 1)
        {
            ItemPickUp.AddItemPickUP(data, data.dropItemEndPos, 1, 4f, 0.6f, 0.5f, iTween.EaseType.easeOutSine);
        }
        else
        {
            string strItemDropEffect = GameConfigManager.GetConfigDataById("ItemDropEffect");

            Instance.Get<EffectControl>().PlayPosEffect(strItemDropEffect, data.cNpc.Position, -1, (obj) =>
            {
                ItemPickUp.AddItemPickUP(data, data.dropItemEndPos, 1, 4f, 0.6f, 0.5f, iTween.EaseType.easeOutSine);
            }, null, 0.8f);
        }
    }

    public static void AdditemPickUP(List<PickUpData> list)
    {
        if (list == null || list.Count == 0)
        {
            return;
        }

        for (int i = 0; i < list.Count; ++i)
        {
            PickUpData data = list[i];
            if (data != null)
            {
                // Scattered drops get a random standable spot near the source, using the range
                // arguments 2 and 3, with the same 0.2 s stagger per index.
                data.dropItemEndPos = UtilTools.GetRandomPosAndCanStand(data.npcPos, 2f, 3f);

                float time = i * 0.2f;
                TimerManager.AddDelayTimer(data.strPickupIdent, time, OnAddItemPickUPTimer, data);
            }
        }
    }

    /// <summary>
    /// Loads the item's model, or a default drop model when it has no resource, and sets it up in
    /// the load callback. The callback reads the trailing arguments back as args in the same order:
    /// args[0] is the data, args[1] the position, and args[2] to args[6] the state, arc height,
    /// flight time, start height and ease type. Changing one list means changing the other.
    /// </summary>
    public static void AddItemPickUP(PickUpData pickupData, Vector3 pos, int istate = 1, float offsetY = 4f, float time = 0.6f
        , float fNpcHeight = 1.8f, iTween.EaseType easetype = iTween.EaseType.easeOutSine)
    {
        if (pickupData == null || pickupData.iInfo == null)
        {
            return;
        }

        string resource = string.IsNullOrEmpty(pickupData.iInfo.resource) ? "Prefabs/Effect/Model/EModel_ItemDrops_04" : pickupData.iInfo.resource;
        ResourceManagerEx.LoadModel(resource, LoadedWeight.Low, true, null, new ModelCallBackArgs((go, args) =>
        {
            if (go != null && args != null)
            {
                ItemPickUp.PickUpData tPud = (ItemPickUp.PickUpData)args[0];
                int _istate = (int)args[2];
                float _offsetY = (float)args[3];
                float _time = (float)args[4];
                float _fNpcHeight = (float)args[5];
                iTween.EaseType _easetype = (iTween.EaseType)(int)args[6];

                if (go != null)
                {
                    if (!string.IsNullOrEmpty(tPud.strPickupIdent))
                    {
                        // The object is named item id, colon, identifier; a record without an
                        // identifier has its model destroyed instead.
                        go.name = UtilTools.StringBuilder(tPud.iInfo.strID, ":", tPud.strPickupIdent);

                        if (tPud.type == 1)
                        {
                            if (tPud.cNpc != null && tPud.cNpc.mVisualTrans != null)
                            {
                                Instance.Get<SoundControl>().PlayObjectAudio(tPud.cNpc.mVisualTrans.gameObject, "CopperDrop", false);
                            }
                        }
                        else
                        {
                            if (tPud.cNpc != null && tPud.cNpc.mVisualTrans != null)
                            {
                                Instance.Get<SoundControl>().PlayObjectAudio(tPud.cNpc.mVisualTrans.gameObject, "ItemDrop", false);
                            }
                        }

                        // Money piles in state 1 go straight to the end point with a random yaw
                        // and are registered at once.
                        if (tPud.type == 1 && _istate == 1)
                        {
                            go.transform.position = tPud.dropItemEndPos;
                            go.transform.rotation = Quaternion.Euler(0, UnityEngine.Random.Range(0, 360), 0);

                            ItemPickUp itemPickup = go.GetComponent<ItemPickUp>();
                            if (itemPickup == null)
                            {
                                itemPickup = go.AddComponent<ItemPickUp>();
                            }
                            itemPickup.mPickUpData = tPud;
                            itemPickup.Reset();
                            AddObj(itemPickup);
                        }
                        else if (tPud.type == 2)
                        {
                            // Single items fly from the source position, raised by the start
                            // height, to the end point.
                            Parabola parabola = go.GetComponent<Parabola>();
                            if (parabola == null)
                            {
                                parabola = go.AddComponent<Parabola>();
                            }
                            Vector3 vec3Start = Vector3.zero;
                            vec3Start.x = tPud.npcPos.x;
                            vec3Start.y = tPud.npcPos.y + _fNpcHeight;
                            vec3Start.z = tPud.npcPos.z;

                            parabola.sunrise = vec3Start;
                            parabola.sunset = tPud.dropItemEndPos;
                            parabola.mfOffsetY = _offsetY;
                            parabola.mfTime = _time;
                            parabola.mObj = tPud;
                            parabola.mEaseType = _easetype;



                            ItemPickUp itemPickup = go.GetComponent<ItemPickUp>();
                            if (itemPickup == null)
                            {
                                itemPickup = go.AddComponent<ItemPickUp>();
                            }
                            // The component stays disabled during the flight, so Update and pickup
                            // wait for landing. OnComplete enables it, registers it and plays a
                            // light effect for equipment.
                            itemPickup.enabled = false;
                            itemPickup.mPickUpData = tPud;
                            // Reset follows the data assignment: it restores the pickup delay and,
                            // on a reused component that already ran Start, reruns Start for the
                            // new data.
                            itemPickup.Reset();
                            parabola.OnComplete = (p) =>
                            {
                                itemPickup.enabled = true;
                                AddObj(itemPickup);
                                if (tPud.iInfo.IsEquip)
                                {
                                    Instance.Get<EffectControl>().PlayPosEffect(GameConfigManager.GetConfigDataById("ItemLight"), go.transform.position, -1, null, null, 2f);
                                }
                            };

                            parabola.Reset();
                        }
                    }
                    else
                    {
                        DestroyUtils.GameDestory(go);
                    }
                }
            }
        }), pickupData, pos, istate, offsetY, time, fNpcHeight, easetype);
    }

    void Start()
    {
        // Without data, item info or a local role, the pickup is discarded at once.
        if (mPickUpData == null || mPickUpData.iInfo == null || ObjectManager.mRole == null)
        {
            DestroyObj(this);
            return;
        }

        // Lifetime, pickup delay and pickup effect come from config; the delay read here replaces
        // the 1.5 s that Reset set before the first Start.
        itemDestroyTime = UtilTools.FloatParse(GameConfigManager.GetConfigDataById("itemDestroyTime"), 0f);
        mfDelayPickup = UtilTools.FloatParse(GameConfigManager.GetConfigDataById("ItemPickupTime"), 0f);
        mstrItemPickupEffect = GameConfigManager.GetConfigDataById("ItemPickupEffect");
        mRole = ObjectManager.mRole;
        mTrans = this.transform;
        string showName = GetSceneItemName(mPickUpData.iInfo.strID);

        // The head name is keyed by the pickup identifier and anchored at the HeadPoint child;
        // DestroyObj, ItemPickup and OnDestroy remove it by the same key.
        ObjectManager.mRole.mPlayerHeadPanel.AddItemName(mPickUpData.strPickupIdent, mTrans.FindChild("HeadPoint"), showName);
        inited = true;
    }
    /// <summary>
    /// Builds the name directly followed by x and the amount, so an amount of 3 ends in x3. Capital
    /// items stay uncolored; all others are wrapped in the quality color for ColorLevel.
    /// </summary>
    private string GetSceneItemName(string itemID)
    {
        ItemInfoType itemType = UtilsProp.GetTypeByItemId(itemID);

        if (itemType == ItemInfoType.Capital)
        {
            return UtilTools.StringBuilder(TextManager.GetNameString(itemID), 'x', this.mPickUpData.amount);
        }
        else
        {
            return LabelTool.Quality(UtilTools.StringBuilder(TextManager.GetNameString(itemID), 'x', this.mPickUpData.amount), mPickUpData.ColorLevel);
        }
    }

    void Update()
    {
        // The lifetime keeps running during the pickup delay and while the role is missing;
        // reaching zero destroys the pickup.
        itemDestroyTime -= Time.deltaTime;
        if (itemDestroyTime <= 0)
        {
            DestroyObj(this);
            return;
        }
        if (mRole == null || mRole.mVisualTrans == null)
        {
            mRole = ObjectManager.mRole;
        }

        if (mRole == null || mTrans == null)
        {
            return;
        }
        if (mPickUpData == null)
        {
            ItemPickUp.DestroyObj(this);
            LogSystem.Log("信息丢失");
            return;
        }
        // The pickup delay must run out before any distance check; after that, TryPickUp runs
        // every frame.
        if (mfDelayPickup >= 0)
        {
            mfDelayPickup -= Time.deltaTime;
            return;
        }
        TryPickUp(mRole);
    }
    /// <summary>
    /// Shows the bag-full tip through a pooled prompt with the text key ui_form_guild_17.
    /// </summary>
    private void OnCallSystemText(PanelLogic view, params object[] args)
    {
        SystemText systemText = view as SystemText;
        if (systemText != null)
        {
            PromptType promptType = PoolManagerUtils.PopObject<PromptType>(PoolManagerUtils.PoolKey.Object_PromptType);
            promptType.top = false;
            promptType.content = TextManager.GetString("ui_form_guild_17");
            promptType.style = PromptType.Style.NONE;
            systemText.AddSystemText(promptType, true);
        }
    }
    /// <summary>
    /// Collects the pickup. It removes the head name and reports real drops to the server with the
    /// raw item id string and the amount. It then plays the pickup effect toward the role and
    /// destroys this pickup right after starting the effect. When the effect completes, it plays
    /// the sound and the get effect and, for non-capital items, adds an entry to the pick panel.
    /// </summary>
    void ItemPickup(CGameObject pickRole)
    {
        if (pickRole == null || pickRole.mVisualTrans == null)
        {
            return;
        }

        ObjectManager.mRole.mPlayerHeadPanel.RemoveItemName(mPickUpData.strPickupIdent);

        if (mPickUpData.isTrueDrop)
        {
            // 向服务器发送拾取消息
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_PICK_UP_DROP_ITEM, mPickUpData.strConfig_ColorLevel, mPickUpData.amount);
        }


        Instance.Get<EffectControl>().PlayEffect(mstrItemPickupEffect, mTrans.position, pickRole, () =>
        {
            Instance.Get<SoundControl>().PlayObjectAudio(pickRole.mVisualTrans.gameObject, "ItemGet", false);


            string strItemGetEffect = GameConfigManager.GetConfigDataById("ItemGet");
            Instance.Get<EffectControl>().PlayPosEffect(strItemGetEffect, pickRole.Position, -1, null, null, 0.8f);

            if (mPickUpData != null)
            {
                if (mPickUpData.iInfo.itemType == ItemInfoType.Capital || ObjectManager.mRole.mItemPickPanel == null)
                {
                    return;
                }
                else
                {
                    ObjectManager.mRole.mItemPickPanel.AddItem(mPickUpData.iInfo.strID, (long)mPickUpData.amount, mPickUpData.ColorLevel);
                }
            }
        });

        DestroyObj(this);
    }

    /// <summary>
    /// Checks the 2D distance against iItemPickupDistance. Money is always collected; other items
    /// need a free bag slot. With a full bag the tip shows at most once per five seconds, guarded
    /// by BDalayTip and the named timer.
    /// </summary>
    PickUpCode TryPickUp(CGameObject pickRole)
    {
        if (iItemPickupDistance <= 0)
        {
            LogSystem.Log("拾取距离不对");
            return PickUpCode.PickDistanceOut;
        }
        if (MathUtils.Distance2DLessEqual(mTrans.position, pickRole.Position, iItemPickupDistance))
        {
            if (mPickUpData != null && mPickUpData.iInfo != null)
            {
                if (mPickUpData.bMoney)
                {
                    ItemPickup(pickRole);
                    return PickUpCode.PickSuccess;
                }
                PackageDataView pdm = ObjectManager.mRole.GetPackageItemData();
                if (pdm != null)
                {
                    if (pdm.packageViewProp.FreePackBoxCount > 0)
                    {
                        ItemPickup(pickRole);
                        return PickUpCode.PickSuccess;
                    }
                    else if (BDalayTip && !TimerManager.IsHaveTimer(Name))
                    {
                        BDalayTip = false;
                        TimerManager.AddTimer(Name, 5.0f, OnItemPickUpTimer);
                        if (!UIManager.HasPanel<SystemText>())
                        {
                            UIManager.CreatePanel<SystemText>();
                        }
                        UIManager.CallPanelFunc<SystemText>(OnCallSystemText);
                        return PickUpCode.PickBagFull;
                    }
                }
                else
                {
                    LogSystem.LogWarning("PackageDataManager GetPackageItemDataByType failed,script:" + mPickUpData.iInfo.strScript);
                    return PickUpCode.PickDistanceOut;
                }
            }
            else
            {
                LogSystem.LogWarning("TryPickUp get FreePackBoxCount error!!!");
            }
        }
        return PickUpCode.PickDistanceOut;
    }

    /// <summary>
    /// Re-arms the bag-full tip when the five-second timer fires.
    /// </summary>
    void OnItemPickUpTimer(params object[] args)
    {
        BDalayTip = true;
    }

    /// <summary>
    /// Removes the head name when the object is destroyed by a path that skips DestroyObj.
    /// </summary>
    void OnDestroy()
    {
        if (ObjectManager.mRole != null && mPickUpData != null && ObjectManager.mRole.mPlayerHeadPanel != null)
        {
            ObjectManager.mRole.mPlayerHeadPanel.RemoveItemName(mPickUpData.strPickupIdent);
        }
    }
    enum PickUpCode
    {
        PickSuccess = 0,
        PickBagFull = 1,
        PickDistanceOut = 2,
    }

    /// <summary>
    /// Record carried from message parsing to the spawned component. Type 1 is a money pile placed
    /// directly; type 2 is a single item flown on an arc. bMoney skips the bag check on pickup, and
    /// isTrueDrop decides whether pickup is reported to the server. strConfig_ColorLevel keeps the
    /// raw id from the drop message, which is the value reported.
    /// </summary>
    public class PickUpData
    {
        public Vector3 npcPos = Vector3.one;        // 怪物位置
        public Vector3 dropItemEndPos = Vector3.one;// 掉落物品停顿位置
        public string strPickupIdent;
        public CGameObject cNpc;
        public int type;        // 1是盆，2是单个掉落
        public ItemInfo iInfo;
        public string strConfig_ColorLevel;
        public int amount;
        public bool isTrueDrop = true;
        public int ColorLevel;
        internal bool bMoney;
    }

    /// <summary>
    /// Seconds before the pickup can be collected; Reset restores it and Start overwrites it from
    /// config.
    /// </summary>
    public float mfDelayPickup = 1.5f;

    /// <summary>
    /// Called after new data is assigned. Before the first Start it only restores the delay, since
    /// Start runs later on its own.
    /// </summary>
    public void Reset()
    {
        mfDelayPickup = 1.5f;

        if (inited)
        {
            Start();
        }
    }
}
