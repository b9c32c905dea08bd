/*
 * Shows a row of fixed left-hand slots for the partners in the array and a right-hand pool of
 * partners that could join, and sends add or exchange requests when a pool entry is clicked.
 * OnOpen fills both lists and registers four role callbacks, which OnClose removes. A coroutine
 * then moves the slot container to a stored position one frame later and replays any running state
 * cooldown. Array and property changes rebuild both lists, while cooldown and fight-time callbacks
 * only touch the left slots. A slot click stores curSelectPartnerID, which a later pool click
 * reads to choose between add and exchange.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Logic;
using System.Text;
using DG.Tweening;

public class PartnerFightPanel : PanelLogic
{
    protected PartnerFightPanel() : base("RoleFightPanel") { }

    private Transform partnerItemList2;//右侧列表
  
    private GameObject partnerListItemLeft;//左侧腾出来的位置
    /// <summary>
    /// Template registered below as the pool prefab for right-hand entries; partnerListItemLeft is
    /// instead instantiated once per slot.
    /// </summary>
    private GameObject partnerListItemRight;

    private Transform partnerItem1Parent;

    /// <summary>
    /// One mask per slot, built once. For filled slots the index matches the same index in
    /// listPartnerID.
    /// </summary>
    private PartnerItemMask[] leftGos;
    /// <summary>
    /// Ids of filled slots in slot order, rebuilt on every left refresh. It maps a fight-time id to
    /// its slot and limits cooldowns to filled slots.
    /// </summary>
    private List<string> listPartnerID;

    /// <summary>
    /// Slots are never destroyed on close, so this flag keeps reopening from instantiating a second
    /// set.
    /// </summary>
    private bool bInit = false;

    /// <summary>
    /// Set by a slot click: empty for a blank slot, otherwise that slot's partner id.
    /// RefreshRightItem's click handler reads it.
    /// </summary>
    string curSelectPartnerID = string.Empty;

    protected override void OnInit()
    {
        base.OnInit();
        listPartnerID = new List<string>();
        partnerListItemLeft = FindChild(gameObject, "RoleLeftItem");
        partnerListItemRight = FindChild(gameObject, "RoleRightItem");
        // RefreshRightRoleItems pops entries from this pool and ClearRightPartnerItems pushes them
        // back; OnClose destroys it.
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_PartnerFightItem, partnerListItemRight, false);

        partnerItem1Parent = FindChild<Transform>(gameObject, "MaskBG/RoleList1");
        partnerItemList2 = FindChild<Transform>(gameObject, "RoleList2", partnerItem1Parent.gameObject);
        // Hooks the first configured entry of the parent's EventTrigger, so a click on the mask
        // background closes the panel through OnClickMaskBG.
        var trigger = partnerItem1Parent.transform.parent.GetComponent<EventTrigger>();
        trigger.triggers[0].callback.AddListener(this.OnClickMaskBG);
    }

    /// <summary>
    /// Static, so the last position passed in survives across opens and instances; opening with no
    /// parameter reuses it, or zero the first time.
    /// </summary>
    static Vector3 pos = Vector3.zero;

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        RefreshLeftRoleItems();
        RefreshRightRoleItems();

        ObjectManager.mRole.partnerArrayRecordData.RegistCallback(OnArrayChanged);
        ObjectManager.mRole.RegistOnPartnerPropChangeCallBack(OnPropertyChanged);
        ObjectManager.mRole.RegistFightTimeCallBack(UpdatePartnerItemTime);
        ObjectManager.mRole.RegistPartnerStateCD(OnPartnerStateCDChange);

        // Kept hidden until SetPosition has moved it, so it never shows at its previous place.
        partnerItem1Parent.gameObject.SetActive(false);
        // Only a single parameter is taken, and it is cast to Vector3. For example, opening with
        // (10,0,0) stores it, and a later open with no parameter still places the slots at
        // (10,0,0).
        if (showParams.Length == 1 && pos != (Vector3)showParams[0]) {
            pos = (Vector3)showParams[0];
        }
        StartCoroutine(SetPosition(pos));
    }

    IEnumerator SetPosition(Vector3 postion) {
        // Yielding a plain object waits one frame before the container is moved and shown.
        yield return 1;
        partnerItem1Parent.position = postion;
        partnerItem1Parent.gameObject.SetActive(true);
        // The slots were built before this point, so a cooldown that is already running is pushed
        // to them here rather than waiting for the next change callback.
        if (ObjectManager.mRole.PartnerStateCDValue > 0) {
            OnPartnerStateCDChange(new object[] { ObjectManager.mRole.PartnerStateCDValue });
        }
    }
    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        ObjectManager.mRole.partnerArrayRecordData.UnRegistCallback(OnArrayChanged);
        ObjectManager.mRole.UnRegistOnPartnerPropChangeCallBack(OnPropertyChanged);
        ObjectManager.mRole.UnRegistFightTimeCallBack(UpdatePartnerItemTime);
        ObjectManager.mRole.UnRegistPartnerStateCD(OnPartnerStateCDChange);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_PartnerFightItem);
    }

    void RefreshLeftRoleItems()
    {
        listPartnerID.Clear();
        // Only the first arrayCount records are shown; extra records are just logged.
        int arrayCount = GameConfigManager.GetIntVal("PartnerArrayMaxCount");
        List<PartnerBaseRecordItem> listArrayData = ObjectManager.mRole.partnerArrayRecordData.GetAllData().Values.ToList();
        if (listArrayData.Count > arrayCount)
        {
            LogSystem.Log("Record ParnterArray Or GameConfig.xml Error");
        }

        if (arrayCount > 0)
        {
            if (!bInit)
            {
                // The array size is fixed by the config value read on the first refresh.
                leftGos = new PartnerItemMask[arrayCount];
                GameObject tmpGo = null;
                for (int i = 0; i < arrayCount; i++)
                {
                    tmpGo = GameObject.Instantiate(partnerListItemLeft) as GameObject;
                    PartnerItemMask mask = tmpGo.AddComponent<PartnerItemMask>();
                    mask.MaskInit(FindChild(tmpGo, "mask"), uiFlag, ObjectManager.mRole.GetCurPartnerStateCD());
                    Extensions.AttachTo(tmpGo.transform, partnerItem1Parent, true);
                    tmpGo.SetActive(true);
                    leftGos[i] = mask;
                }
                bInit = true;
            }

            // Records fill slots from index 0, and the remaining slots get a blank record. For
            // example, with 3 slots and 2 records, slots 0–1 are filled, listPartnerID holds 2 ids
            // and slot 2 is blank.
            for (int i = 0; i < arrayCount; i++)
            {
                if (i < listArrayData.Count)
                {
                    RefreshLeftItem(listArrayData[i], leftGos[i], i);
                    listPartnerID.Add(listArrayData[i].id);
                }
                else
                {
                    RefreshLeftItem(new PartnerBaseRecordItem(), leftGos[i], i);
                }

            }
        }

        // Disabling and re-enabling the GridLayoutGroup marks it for rebuild, so the children are
        // laid out again after the refresh.
        partnerItem1Parent.GetComponent<GridLayoutGroup>().enabled = false;
        partnerItem1Parent.GetComponent<GridLayoutGroup>().enabled = true;
    }

    /// <summary>
    /// 伙伴侧边栏
    /// </summary>
    void RefreshRightRoleItems()
    {
        // Returns every current entry to the pool before the list is rebuilt from scratch.
        ClearRightPartnerItems();//清除原先的Item
        GameObject item = null;

        //刷新右侧列表
        foreach (var itemData in Instance.Get<PartnerDataView>().dicPartnerDataViewObject)
        {
            //如果这里不需要显示 则隐藏 
            if (itemData.Value.cdRemainSeconds > 0)
            {
                continue;
            }
            // Entries are skipped when they have cooldown time left, are already in the array, or
            // are helping; only the rest can be picked.
            if (ObjectManager.mRole.partnerArrayRecordData.CheckPartnerInArray(itemData.Value.partnerID))
            {
                continue;
            }
            //如果已经被助战
            if (ObjectManager.mRole.partnerHelpRecordData.CheckPartnerIsHelping(itemData.Value.partnerID))
            {
                continue;
            }
            item = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_PartnerFightItem);
            RefreshRightItem(itemData.Value, item);
            Extensions.AttachTo(item.transform, partnerItemList2, true);
            item.SetActive(true);
        }
        // The list is hidden when empty and shown again once it has items. The slot click also uses
        // childCount to decide whether the picker can open.
        if (partnerItemList2.childCount == 0)
        {
            partnerItemList2.gameObject.SetActive(false);
        }
        else
        {
            partnerItemList2.gameObject.SetActive(true);
        }

        partnerItemList2.GetComponent<GridLayoutGroup>().enabled = false;
        partnerItemList2.GetComponent<GridLayoutGroup>().enabled = true;
    }


    /// <summary>
    /// Walks from the last child down, so indices stay valid if returning an item to the pool
    /// detaches it from this parent.
    /// </summary>
    void ClearRightPartnerItems()
    {
        if (this.partnerItemList2.transform != null)
        {
            int childCount = this.partnerItemList2.transform.childCount;
            for (int i = childCount - 1; i >= 0; i--)
            {
                PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_PartnerFightItem, this.partnerItemList2.GetChild(i).gameObject);
            }
        }
    }
    /// <summary>
    /// 刷新候选栏
    /// </summary>
    /// <param name="data"></param>
    /// <param name="maskItem"></param>
    /// <param name="index"></param>
    void RefreshLeftItem(PartnerBaseRecordItem data, PartnerItemMask maskItem, int index)
    {
        // Treats a record with a null or empty id as an empty slot, hiding the portrait and the
        // function button.
        GameObject item = maskItem.gameObject;
        if (string.IsNullOrEmpty(data.id))//候选栏中没有宠物            
        {
            FindChild(item, "Image").SetActive(false);
            FindChild(item, "FuncBtn").SetActive(false);
        }
        else
        {
            FindChild(item, "Image").SetActive(true);
            if (data.GetTpl() != null)
            {
                // The sprite name is the partner id, and the frame is chosen by the colour level
                // of the template's activeItemID.
                FindChild<UGUISprite>(item, "Image").spriteName = data.id;
                BindImage(FindChild<Image>(item, "BG"), UtilTools.StringBuilder(ResourceDefine.IconFramePath, "role", UtilsProp.GetItemInfo(data.GetTpl().activeItemID).iColorLevel), null);

                if (string.IsNullOrEmpty(data.id))
                {
                    FindChild(item, "FuncBtn").SetActive(false);
                }
                else
                {
                    FindChild(item, "FuncBtn").SetActive(true);
                    // Indexes the view dictionary directly, so the id must exist in
                    // PartnerDataView or this throws KeyNotFoundException.
                    var vo = Instance.Get<PartnerDataView>().dicPartnerDataViewObject[data.id];
                    // A fightState of 0 shows the fight label; any other value shows the rest
                    // label.
                    BindText(FindChild(item, "FuncBtn/Text").GetComponent<Text>(), vo.fightState == 0 ? TextManager.GetUIString("PetPanel_PetFight") : TextManager.GetUIString("PetPanel_PetRest"));

                    BindButton(FindChild<Button>(item, "FuncBtn"), () =>
                    {
                        ObjectManager.mRole.ConfirmClearCD(vo);
                    }, ButtonAniType.shake, true, 0f, 118);
                }
            }
        }

        // The closure captures this refresh's record, so the click acts on whatever the slot
        // showed when it was last refreshed.
        BindButton(FindChild<Button>(item, "BG"), () =>
        {
            curSelectPartnerID = data.id;
            // A blank slot opens the picker only when the right-hand list has entries; otherwise
            // it shows a notice and the panel stays open.
            if (string.IsNullOrEmpty(data.id))
            {
                //打开筛选界面
                if (partnerItemList2.childCount > 0)
                {
                    UIManager.CreatePanel<PartnerSlotPanel>();
                    this.HideSelf(false);
                }else
                {
                    SystemText.ShowNoneSystemText(TextManager.GetUIString("PartnerNoArrayPartner"), true);
                }
                
            }
            else
            {
                //打开伙伴详情界面
                UIManager.CreatePanel<PartnerPanel>(true, curSelectPartnerID);
                // A filled slot opens the detail panel with the selected id and hides this panel.
                this.HideSelf(false);
            }
        }, ButtonAniType.shake, true, 0f, 118);
    }

    /// <summary>
    /// 刷新备选栏
    /// </summary>
    /// <param name="data"></param>
    /// <param name="item"></param>
    void RefreshRightItem(PartnerDataViewObjectItem data, GameObject item)
    {
        // Entries need both a uniqueID and a main template; otherwise the portrait and background
        // are hidden, so the entry has no clickable background.
        if (!string.IsNullOrEmpty(data.uniqueID) && data.GetPetMainTpl() != null)
        {
            FindChild(item, "Image").SetActive(true);
            FindChild(item, "BG").SetActive(true);
            FindChild<UGUISprite>(item, "Image").spriteName = data.partnerID;
            BindImage(FindChild<Image>(item, "BG"), UtilTools.StringBuilder(ResourceDefine.IconFramePath, "role", UtilsProp.GetItemInfo(data.GetPetMainTpl().activeItemID).iColorLevel), null);
            BindButton(FindChild<Button>(item, "BG"), () =>
            {
                // An empty selection sends an add request for this partner; otherwise it sends an
                // exchange of the selected slot's partner for this one.
                if (string.IsNullOrEmpty(curSelectPartnerID))//加入候选栏
                {
                    MessageHandler.OnLogicRequestPartnerArrayOn(data.partnerID);
                }
                else//替换候选栏中的宠物
                {
                    MessageHandler.OnLogicRequestPartnerArrayExChange(curSelectPartnerID, data.partnerID);
                }
            }, ButtonAniType.shake, true, 0f, 118);
        }
        else
        {
            FindChild(item, "Image").SetActive(false);
            FindChild(item, "BG").SetActive(false);
        }
    }

    void OnClickMaskBG(BaseEventData data)
    {
        HideSelf();
    }

    /// <summary>
    /// The mode, key and item are ignored; any array change rebuilds both lists in full.
    /// </summary>
    void OnArrayChanged(RecordMode mode, string key, PartnerBaseRecordItem item)
    {
        RefreshLeftRoleItems();
        RefreshRightRoleItems();
    }

    void OnPropertyChanged(params object[] args)
    {
        RefreshLeftRoleItems();
        RefreshRightRoleItems();
    }

    /// <summary>
    /// Expects exactly one int argument and ignores any other shape. Only filled slots start a
    /// countdown: with 3 slots, 2 filled and cd 10, slots 0 and 1 count down.
    /// </summary>
    void OnPartnerStateCDChange(params object[] args) {
        if(args == null || args.Length != 1) {
            return;
        }
        int cd = (int) args[0];
        if(leftGos != null) {
            for(int i = 0; i < leftGos.Length; i++) {
                if(leftGos[i] != null && i < listPartnerID.Count) {
                    leftGos[i].StartTimeDown(cd);
                }
            }
        }
    }

    void UpdatePartnerItemTime(params object[] args)
    {
        // args[0] is the partner id and args[1] is an int of seconds. An id not among the filled
        // slots is ignored, and a value of 0 or less hides the text.
        string strId = args[0].ToString();
        int value = (int)args[1];
        PartnerItemMask item = null;
        if (listPartnerID.Contains(strId))
        {
            item = leftGos[listPartnerID.IndexOf(strId)];
        }
        if (item == null)
            return;
        if (value <= 0)
        {
            FindChild(item.transform.gameObject, "CountDownTimeText").gameObject.SetActive(false);
        }
        else
        {
            FindChild(item.transform.gameObject, "CountDownTimeText").gameObject.SetActive(true);
            FindChild(item.transform.gameObject, "CountDownTimeText").GetComponent<Text>().text = ObjectManager.mRole.ConvertToSecondsForPartner(value);
        }
    }
}
