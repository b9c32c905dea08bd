/*
 * Runs the partner line-up panel, which has three areas: the partners that are free to place, a
 * fixed row of fight-array slots and a row of help slots, all built from one shared pool of
 * PartnerSlotItem objects. OnInit finds the UI nodes, binds the buttons and the auto-array toggle,
 * creates the pool and subscribes to the role's partner records, prop changes and cooldowns.
 * OnOpen builds every area from the current records. The two tab buttons switch between array-edit
 * and help-edit mode, stored in curMode, and that mode decides where SetSlot sends a chosen
 * partner. SetSlot only sends requests through MessageHandler; the screen redraws when the record
 * callbacks report the server's change. OnClose undoes the subscriptions, closes the items and
 * destroys the pool, so the next OnInit must create it again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galletro.Client.Core;
using UnityEngine;
using UnityEngine.UI;


public partial class PartnerSlotPanel:PanelLogic
{
    #region 变量
    //伙伴出战布阵位置容器（上阵）
    private Transform arraySlotItemParent;
    //伙伴援助布阵位置容器
    private Transform helpSlotItemParent;
    //拥有的伙伴容器
    private Transform partnerItemParent;
    //是否自动布阵开关
    Toggle toggleAutoFight;
    /// <summary>
    /// Text labels collected from the children of each property list in OnInit. Entry i of a name
    /// list pairs with entry i of the matching value list.
    /// </summary>
    private List<Text> listHelpPropName;
    private List<Text> listHelpPropValue;
    private List<Text> listFightPropName;
    private List<Text> listFightPropValue;
    /// <summary>
    /// Shown when the available-partner content has no children after RefreshPartnerItems.
    /// </summary>
    private GameObject noPartnerTip;

    /// <summary>
    /// In both property parts, child 0 is the "nothing to show" view and children 1 and 2 are the
    /// name and value lists. The two refresh methods switch between these views.
    /// </summary>
    private Transform propHelpPart;
    private Transform propFightPart;

    private Button btnHelpTab;
    private Button btnArrayTab;

    /// <summary>
    /// Highlight that is moved under whichever tab is in edit mode and hidden when edit mode ends.
    /// </summary>
    private Transform selectedTabGo;

    private GameObject helpGo;
    private Text textHelp;

    private GameObject helpRedPoint; 

    /// <summary>
    /// Array slots are sized from config and help slots from the help record list. Both arrays are
    /// filled once per open and then reopened in place.
    /// </summary>
    private PartnerSlotItem[] arrPartnerSlotItems;
    private PartnerSlotItem[] helpPartnerSlotItems;

    /// <summary>
    /// At most one of these flags is set, because each tab click turns the other mode off before
    /// turning its own on.
    /// </summary>
    private bool bArrEditMode = false;
    private bool bHelpEditMode = false;

    /// <summary>
    /// -1 means no mode is selected. Otherwise it holds the int value of SlotType.Array or
    /// SlotType.Help, which decides SetSlot's target and whether record callbacks redraw the slots.
    /// </summary>
    private int curMode = -1;

    /// <summary>
    /// Exchange state shared with the slot items. bExchange is true while curExchangeItem is the
    /// slot waiting for a partner.
    /// </summary>
    public bool bExchange = false;
    private PartnerSlotItem curExchangeItem = null;

    #endregion

    #region 初始化
    /// <summary>
    /// Passes the panel's resource name to the base panel.
    /// </summary>
    public PartnerSlotPanel()
        : base("PartnerSlotPanel")
    {

    }

    /// <summary>
    /// The order at the end matters. CreatePool runs before RegistCallBack because the record
    /// callbacks call RefreshPartnerItems, which pops items from that pool.
    /// </summary>
    protected override void OnInit()
    {
        base.OnInit();

        listHelpPropName = new List<Text>();
        listHelpPropValue = new List<Text>();
        listFightPropName = new List<Text>();
        listFightPropValue = new List<Text>();

        //伙伴出战布阵位置容器（上阵）
        arraySlotItemParent = gameObject.FindChild<Transform> ("Root/BG/PartnerArraySlots");
        //伙伴援助布阵位置容器
        helpSlotItemParent = gameObject.FindChild<Transform>("Root/BG/PartnerHelpSlots");
        //拥有的伙伴容器
        partnerItemParent = gameObject.FindChild<Transform>("Root/BG/PartnerItems/Scroll View/Viewport/Content");
        //是否自动布阵开关
        toggleAutoFight = gameObject.FindChild<Toggle>("Root/BG/AutoArrayOn");

        noPartnerTip = gameObject.FindChild("Root/BG/NoPartnerTip");

        propHelpPart = gameObject.FindChild<Transform>("Root/BG/PropPart/HelpProp");
        propFightPart = gameObject.FindChild<Transform>("Root/BG/PropPart/FightProp");

        btnArrayTab = gameObject.FindChild<Button>("Root/BG/ArrayBtn");
        btnHelpTab = gameObject.FindChild<Button>("Root/BG/HelpBtn");
        selectedTabGo = btnArrayTab.gameObject.FindChild<Transform>("Selected");
        // The highlight stays hidden until an edit mode is chosen.
        selectedTabGo.gameObject.SetActive(false);

        helpGo = gameObject.FindChild("CloseHelp");
        textHelp = helpGo.FindChild<Text>("Image/Scroll View/Viewport/Content/TipText");

        BindButton(btnArrayTab,()=>{OnClickTabArr();});
        BindButton(btnHelpTab,()=>{OnClickTabHelp();});

        BindButton(gameObject.FindChild<Button>("CloseBtn"),HideSelf,UIBase.ButtonAniType.shake);
        // A click on the panel's own root Button also closes the panel, just like the close
        // button.
        BindButton(gameObject.GetComponent<Button>(),HideSelf); 

        // The help text is set every time the popup opens, not once in OnInit.
        BindButton(gameObject.FindChild<Button>("BtnHelp"),()=>{BindText(textHelp,TextManager.GetUIString("PartnerHelpString1"));helpGo.SetActive(true);},UIBase.ButtonAniType.shake);
        BindButton(helpGo.GetComponent<Button>(),()=>{helpGo.SetActive(false);},UIBase.ButtonAniType.shake);
        BindButton(helpGo.FindChild<Button>("Image/CloseBtn"),()=>{helpGo.SetActive(false);},UIBase.ButtonAniType.shake);

        int value = 0;
       
        ObjectManager.mRole.mDataObject.QueryPropInt("AutoWork",ref value);
        // An AutoWork value of 0 means the toggle is on, and any other value means off.
        // OnToggleChanged uses the same inverted mapping when it sends the value back.
        toggleAutoFight.isOn = value == 0 ? true : false;
        // isOn is set before BindToggle, so OnToggleChanged is not attached yet when this initial
        // value is applied.
        BindToggle(toggleAutoFight, OnToggleChanged);

        //属性
        Transform textList = gameObject.FindChild<Transform>("Root/BG/PropPart/HelpProp/PropertyNameTextList");
        // Adds one Text per child, in sibling order. The same happens for the other three lists
        // below.
        for (int i = 0; i < textList.childCount; i++)
        {
            listHelpPropName.Add(textList.GetChild(i).GetComponent<Text>());
        }
        textList = gameObject.FindChild<Transform>("Root/BG/PropPart/HelpProp/PropertyValueTextList");
        for (int i = 0; i < textList.childCount; i++)
        {
            listHelpPropValue.Add(textList.GetChild(i).GetComponent<Text>());
        }
        textList = gameObject.FindChild<Transform>("Root/BG/PropPart/FightProp/PropertyNameTextList");
        for (int i = 0; i < textList.childCount; i++)
        {
            listFightPropName.Add(textList.GetChild(i).GetComponent<Text>());
        }
        textList = gameObject.FindChild<Transform>("Root/BG/PropPart/FightProp/PropertyValueTextList");
        for (int i = 0; i < textList.childCount; i++)
        {
            listFightPropValue.Add(textList.GetChild(i).GetComponent<Text>());
        }

        helpRedPoint = gameObject.FindChild("Root/BG/HelpBtn/RedPoint");
        
     
        CreatePool();

        RegistCallBack();

        InitRedPoint();
    }

    /// <summary>
    /// Rebuilds every area from the current records each time the panel opens, because OnClose
    /// closed all the items and destroyed the pool.
    /// </summary>
    protected override void OnOpen(params System.Object[] args)
    {
        base.OnOpen(args);

        RefreshPartnerItems();
        RefreshFightPropPart();
        RefreshHelpPropPart();
        GenerateArrayItems();
        GenerateHelpItems();

        // When a partner state cooldown is still running, its current value is pushed to the newly
        // built array slots right away instead of waiting for the next change callback.
        if (ObjectManager.mRole.PartnerStateCDValue > 0)
        {
            OnPartnerStateCDChange(ObjectManager.mRole.PartnerStateCDValue);
        }      
    }

    /// <summary>
    /// Unsubscribes first so that no callback refreshes items while the pool is being torn down.
    /// The available-partner items are closed last.
    /// </summary>
    protected override void OnClose(bool b)
    {
        base.OnClose(b);

        UnRegistCallBack();
        ClearSlot();
        ClearPool();
        ClearRedPoint();

        if (partnerItemParent != null)
        {
            for (int i = 0; i < partnerItemParent.childCount; i++)
            {
                partnerItemParent.GetChild(i).GetComponent<PartnerSlotItem>().Close();
            }
        }
    }

    /// <summary>
    /// Adds PartnerSlotItem to the template child "SlotItem", so every popped instance has the
    /// component. Available, array and help slots all come from this one pool.
    /// </summary>
    private void CreatePool()
    {
        GameObject modelGo = gameObject.FindChild("SlotItem");
        modelGo.AddComponent<PartnerSlotItem>();
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_PartnerPanelSlot,modelGo,false);
    }

    private void ClearPool()
    {
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_PartnerPanelSlot);
        
    }

    /// <summary>
    /// Lists only partners that are not cooling down and are in neither the array nor the help
    /// records. For example, a partner with 30 cooldown seconds left, or one already in the array,
    /// is left out.
    /// </summary>
    private void RefreshPartnerItems()
    {
        ClearPartnerItems();

        PartnerSlotItem slotItem = null;
        foreach(var kvp in Instance.Get<PartnerDataView>().dicPartnerDataViewObject)
        {
            if (kvp.Value.cdRemainSeconds <= 0 && !ObjectManager.mRole.partnerArrayRecordData.CheckPartnerInArray(kvp.Value.partnerID)
                && !ObjectManager.mRole.partnerHelpRecordData.CheckPartnerIsHelping(kvp.Value.partnerID))
            {
                slotItem = PoolManagerUtils.PopPrefab (PoolManagerUtils.PoolKey.Prefab_PartnerPanelSlot).GetComponent<PartnerSlotItem>();
                slotItem.partnerSlotPanel = this;

                slotItem.Init();
                slotItem.Open(PartnerSlotItem.SlotType.Noraml,kvp.Key);
                slotItem.transform.AttachTo(partnerItemParent);
            }
        }

        noPartnerTip.SetActive(partnerItemParent.childCount == 0);
    }

    /// <summary>
    /// Walks from the last child to the first, so the indexes stay valid if closing an item
    /// detaches it from the content.
    /// </summary>
    private void ClearPartnerItems()
    {
        if (partnerItemParent != null)
        {
            int cnt = partnerItemParent.childCount;
            for (int i = cnt - 1; i >= 0; i--)
            {
                partnerItemParent.GetChild(i).GetComponent<PartnerSlotItem>().Close();
            }
        }
    }

    /// <summary>
    /// The slot count comes from the "PartnerArrayMaxCount" config value. With a max of 3 and 2
    /// array records, slots 0 and 1 open with those partner ids and slot 2 opens with an empty id.
    /// </summary>
    private void GenerateArrayItems()
    {
        int arrayPartnerSlotCnt = GameConfigManager.GetIntVal("PartnerArrayMaxCount");
        var list = ObjectManager.mRole.partnerArrayRecordData.GetAllData().Values.ToList();
        if (list.Count > arrayPartnerSlotCnt)
        {
            // More records than configured slots is logged and the panel is hidden.
            LogSystem.Log("Record ParnterArray Or GameConfig.xml Error");
            HideSelf();
        }

        arrPartnerSlotItems = new PartnerSlotItem[arrayPartnerSlotCnt];
        
        if (arrayPartnerSlotCnt > 0)
        {
            PartnerSlotItem slotItem = null;
            for (int i = 0; i < arrayPartnerSlotCnt; i++)
            {
                slotItem = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_PartnerPanelSlot).GetComponent<PartnerSlotItem>();
                slotItem.partnerSlotPanel = this;
                slotItem.Init();
                slotItem.transform.AttachTo(arraySlotItemParent);
                if (i < list.Count)
                {
                    slotItem.Open(PartnerSlotItem.SlotType.Array,list[i].id);
                }
                else
                {
                    slotItem.Open(PartnerSlotItem.SlotType.Array, string.Empty);
                }

                arrPartnerSlotItems[i] = slotItem;
            }
        }

        // Moving Mask to the last sibling makes Unity UI draw it over the slots that were just
        // attached.
        arraySlotItemParent.FindChild("Mask").SetAsLastSibling();
    }

    /// <summary>
    /// Reopens the existing slots with the current record order and pops nothing from the pool. If
    /// there are more records than slots, the slots are left as they are.
    /// </summary>
    private void RefreshArraySlotItems()
    {
        var list = ObjectManager.mRole.partnerArrayRecordData.GetAllData().Values.ToList();
        if (list.Count > arrPartnerSlotItems.Length)
        {
            return;
        }

        if (arrPartnerSlotItems != null)
        {
            for (int i = 0; i < arrPartnerSlotItems.Length; i++)
            {
                if (i < list.Count)
                {
                    arrPartnerSlotItems[i].Open(PartnerSlotItem.SlotType.Array, list[i].id);
                }
                else
                {
                    arrPartnerSlotItems[i].Open(PartnerSlotItem.SlotType.Array, string.Empty);
                }
            }
        }
    }

    /// <summary>
    /// Creates one help slot per help record. Each slot opens with its 1-based position as a string
    /// and is named HelpPartnerSlot0, HelpPartnerSlot1 and so on.
    /// </summary>
    private void GenerateHelpItems()
    {
        var recordlist = ObjectManager.mRole.partnerHelpRecordData.GetPartnerDataRecordList();

        helpPartnerSlotItems = new PartnerSlotItem[recordlist.Count];
        if (recordlist != null)
        {
            GameObject slotGo = null;
            for (int i = 0; i < recordlist.Count; i++)
            {
                slotGo = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_PartnerPanelSlot);
                slotGo.name = "HelpPartnerSlot" + i;
                PartnerSlotItem partnerSlotItem = slotGo.GetComponent<PartnerSlotItem>();
                partnerSlotItem.partnerSlotPanel = this;
                partnerSlotItem.Init();
                partnerSlotItem.Open(PartnerSlotItem.SlotType.Help, (i + 1).ToString());
                partnerSlotItem.gameObject.SetActive(true);
                partnerSlotItem.transform.AttachTo(helpSlotItemParent);
                helpPartnerSlotItems[i] = partnerSlotItem;
            }
        }

        // Same as in GenerateArrayItems: the mask is moved above the newly attached help slots.
        helpSlotItemParent.FindChild("Mask").SetAsLastSibling();
    }

    /// <summary>
    /// Help record indexes start at 1, so record index 1 updates array element 0.
    /// </summary>
    private void RefreshHelpSlot(PartnerHelpRecordItem item)
    {
        helpPartnerSlotItems[item.index - 1].Open(PartnerSlotItem.SlotType.Help,item.index);
    }

    private void ClearSlot()
    {
        if (helpPartnerSlotItems != null)
        {
            for (int i = 0; i < helpPartnerSlotItems.Length; i++)
            {
                if (helpPartnerSlotItems[i] != null)
                {
                    helpPartnerSlotItems[i].Close();
                }
            }
        }
    }

    /// <summary>
    /// Shows the fight bonus of the partner set by OnFightPartnerVo. When there is none, only the
    /// placeholder child 0 is shown.
    /// </summary>
    private void RefreshFightPropPart()
    {
        if (ObjectManager.mRole.OnFightPartnerVo == null)//没有
        {
            propFightPart.GetChild(0).gameObject.SetActive(true);
            propFightPart.GetChild(1).gameObject.SetActive(false);
            propFightPart.GetChild(2).gameObject.SetActive(false);
        }
        else
        {
            propFightPart.GetChild(0).gameObject.SetActive(false);
            propFightPart.GetChild(1).gameObject.SetActive(true);
            propFightPart.GetChild(2).gameObject.SetActive(true);

            // Builds a view object for the bonus query. A partner whose record state is ON_FIGHT
            // uses its real level, step and star values. Any other state uses base values: level
            // 1, step 0, star 0.
            PartnerRecordItem item = ObjectManager.mRole.OnFightPartnerVo.GetRecordItem();
            PartnerDataViewObjectItem dataViewPartnerVo = new PartnerDataViewObjectItem()
            {
                partnerID = item.id,
            };
            if (item.state == (int)PartnerState.ON_FIGHT)
            {
                dataViewPartnerVo.level = item.GetPartnerVo().level;
                dataViewPartnerVo.stepLevel = item.GetPartnerVo().stepLevel;
                dataViewPartnerVo.starLevel = item.GetPartnerVo().starLevel;
            }
            else
            {
                dataViewPartnerVo.level = 1;
                dataViewPartnerVo.stepLevel = 0;
                dataViewPartnerVo.starLevel = 0;
            }
            PropPack pack = new PropPack();
            ObjectManager.mRole.GetFightAddPackageByPartnerInfo(dataViewPartnerVo, ref pack);

            int cnt = 0;
            foreach (var v in pack.mProps)
            {
                if (listFightPropName != null)listFightPropName[cnt].text = TextManager.GetUIString(v.Key);
                if (listFightPropValue != null)listFightPropValue[cnt].text = v.Value.ToString();
                cnt++;
                // cnt has already been incremented here, so the loop stops after the fourth entry
                // and fills rows 0 to 3 at most.
                if (cnt > 3) break;
            }
        }
    }

    /// <summary>
    /// Shows the combined help bonus of all helping partners, or the placeholder child 0 when the
    /// package has no props.
    /// </summary>
    private void RefreshHelpPropPart()
    {
        PropPack pack = new PropPack();
        ObjectManager.mRole.GetAllHelpPackageByPartnerInfo(ref pack);
        if (pack.mProps != null && pack.mProps.Count > 0)
        {
            propHelpPart.GetChild(0).gameObject.SetActive(false);
            propHelpPart.GetChild(1).gameObject.SetActive(true);
            propHelpPart.GetChild(2).gameObject.SetActive(true);
            int cnt = 0;
            foreach (KeyValuePair<string, object> v in pack.mProps)
            {
                // Only positive values are written. cnt still advances for every entry, so an
                // entry of 0 leaves the text of its row as it was.
                if ((int)v.Value > 0)
                {
                    listHelpPropName[cnt].text = TextManager.GetUIString(v.Key);
                    listHelpPropValue[cnt].text = v.Value.ToString();
                }
                cnt++;
                // Stops once every name label has been used. For example, with 5 labels, at most
                // entries 0 to 4 are handled.
                if (cnt > (listHelpPropName.Count - 1)) break;
            }
        }
        else
        {
            propHelpPart.GetChild(0).gameObject.SetActive(true);
            propHelpPart.GetChild(1).gameObject.SetActive(false);
            propHelpPart.GetChild(2).gameObject.SetActive(false);
        }
    }

    #endregion

    #region 事件

    /// <summary>
    /// Sends 0 when the toggle is on and 1 when it is off. The toggle is synced again by
    /// OnAutoFightValueChange when the role's AutoWork prop changes.
    /// </summary>
    private void OnToggleChanged(bool isOn)
    {
        int autoFight = (isOn ? 0 : 1);

        MessageHandler.OnLogicRequestSetAutoArrayOn(autoFight);
    }

    /// <summary>
    /// True while either the array or the help edit mode is active.
    /// </summary>
    public bool IsEditing()
    {
        return bArrEditMode || bHelpEditMode;
    }

    /// <summary>
    /// Entering array edit mode moves the highlight under the array tab, changes its label to the
    /// cancel text, masks the help row and scales the array row to 1.08. Leaving it restores both
    /// rows, hides the highlight and sets curMode back to -1.
    /// </summary>
    private void ChangeArrEditMode(bool editing)
    {
        if (editing)
        {
            selectedTabGo.AttachTo(btnArrayTab.transform);
            btnArrayTab.gameObject.FindChild<Text>("Text").text = TextManager.GetUIString("PartnerCancelSlotEdit");
            arraySlotItemParent.FindChild("Mask").gameObject.SetActive(false);
            helpSlotItemParent.FindChild("Mask").gameObject.SetActive(true);
            arraySlotItemParent.localScale = new Vector3(1.08f, 1.08f, 1.08f);
            helpSlotItemParent.localScale = Vector3.one;
            bArrEditMode = true;
            curMode = (int)PartnerSlotItem.SlotType.Array;
        }
        else
        {
            btnArrayTab.gameObject.FindChild<Text>("Text").text = TextManager.GetUIString("PartnerSlotEdit");
            selectedTabGo.gameObject.SetActive(false);
            arraySlotItemParent.FindChild("Mask").gameObject.SetActive(false);
            helpSlotItemParent.FindChild("Mask").gameObject.SetActive(false);
            arraySlotItemParent.localScale = Vector3.one;
            helpSlotItemParent.localScale = Vector3.one;
            bArrEditMode = false;
            curMode = -1;
        }
    }

    /// <summary>
    /// Mirror of ChangeArrEditMode for the help row: the array row is masked and the help row is
    /// scaled up.
    /// </summary>
    private void ChangeHelpEditMode(bool editing)
    {
        if (editing)
        {
            selectedTabGo.AttachTo(btnHelpTab.transform);
            btnHelpTab.gameObject.FindChild<Text>("Text").text = TextManager.GetUIString("PartnerCancelSlotEdit");
            arraySlotItemParent.FindChild("Mask").gameObject.SetActive(true);
            helpSlotItemParent.FindChild("Mask").gameObject.SetActive(false);
            helpSlotItemParent.localScale = new Vector3(1.08f, 1.08f, 1.08f);
            arraySlotItemParent.localScale = Vector3.one;
            bHelpEditMode = true;
            curMode = (int)PartnerSlotItem.SlotType.Help;
        }
        else
        {
            btnHelpTab.gameObject.FindChild<Text>("Text").text = TextManager.GetUIString("PartnerSlotEdit");
            selectedTabGo.gameObject.SetActive(false);
            arraySlotItemParent.FindChild("Mask").gameObject.SetActive(false);
            helpSlotItemParent.FindChild("Mask").gameObject.SetActive(false);
            arraySlotItemParent.localScale = Vector3.one;
            helpSlotItemParent.localScale = Vector3.one;
            bHelpEditMode = false;
            curMode = -1;
        }
    }

    /// <summary>
    /// Clicking the help tab again leaves help mode. Otherwise array mode is closed first, so the
    /// two modes never overlap.
    /// </summary>
    private void OnClickTabHelp()
    {
        if (bHelpEditMode)
        {
            ChangeHelpEditMode(false);
        }
        else
        {
            ChangeArrEditMode(false);
            ChangeHelpEditMode(true);
        }
    }

    /// <summary>
    /// Same toggling for the array tab, with help mode closed before array mode opens.
    /// </summary>
    private void OnClickTabArr()
    {
        if (bArrEditMode)
        {
            ChangeArrEditMode(false);
        }
        else
        {
            ChangeHelpEditMode(false);
            ChangeArrEditMode(true);
        }
    }

    #endregion

    #region 回调
    /// <summary>
    /// Sets up five subscriptions, each matched by a call in UnRegistCallBack. Both methods do
    /// nothing when there is no role.
    /// </summary>
    private void RegistCallBack()
    {
        if (ObjectManager.mRole != null)
        {
            ObjectManager.mRole.partnerHelpRecordData.RegistCallback(OnPartnerHelpRecordChange);
            ObjectManager.mRole.partnerArrayRecordData.RegistCallback(OnPartnerArrayRecordChange);
            ObjectManager.mRole.RegistOnPartnerPropChangeCallBack(OnPartnerVoChanged);
            BindPropManager.BindProp(ObjectManager.mRole, "AutoWork", OnAutoFightValueChange, false);
            ObjectManager.mRole.RegistPartnerStateCD(OnPartnerStateCDChange);
        }
    }

    private void UnRegistCallBack()
    {
		if (ObjectManager.mRole != null)
		{
			ObjectManager.mRole.partnerHelpRecordData.UnRegistCallback(OnPartnerHelpRecordChange);
			ObjectManager.mRole.partnerArrayRecordData.UnRegistCallback(OnPartnerArrayRecordChange);
			ObjectManager.mRole.UnRegistOnPartnerPropChangeCallBack(OnPartnerVoChanged);
            BindPropManager.UnBindProp(ObjectManager.mRole,"AutoWork",OnAutoFightValueChange);
            ObjectManager.mRole.UnRegistPartnerStateCD(OnPartnerStateCDChange);
        }
    }

    #region HelpRecord回调
    /// <summary>
    /// Only ADD and UPDATE are handled. The available list is always rebuilt, but the help slot and
    /// the totals are redrawn only while in help mode.
    /// </summary>
    private void OnPartnerHelpRecordChange(RecordMode mode, int key, PartnerHelpRecordItem item)
    {
        switch (mode)
        {
            case RecordMode.ADD:
            case RecordMode.UPDATE:
                RefreshPartnerItems();
                if (curMode == (int)PartnerSlotItem.SlotType.Help)
                {
                    RefreshHelpSlot(item);
                    RefreshHelpPropPart();
                }
                break;
        }
    }
    #endregion

    #region ArrayRecord回调
    /// <summary>
    /// All three modes rebuild the available list. The array slots are reopened only while in array
    /// mode.
    /// </summary>
    private void OnPartnerArrayRecordChange(RecordMode mode, string key, PartnerBaseRecordItem item)
    {
        switch (mode)
        {
            case RecordMode.ADD:
            case RecordMode.REMOVE:
            case RecordMode.UPDATE:
                RefreshPartnerItems();
                if (curMode == (int)PartnerSlotItem.SlotType.Array)
                {
                    RefreshArraySlotItems();
                }
                break;
        }
    }
    #endregion

    #region PartnerVo回调
    /// <summary>
    ///PartnerVo属性 出战属性变化（装备/卸下）
    /// </summary>
    private void OnPartnerVoChanged(params System.Object[] args)
    {
        // Expects exactly two arguments, with the prop key first. "Work" and "WorkCD" refresh the
        // same three areas.
        if (args.Length != 2) return;

        string key = args[0].ToString();

        switch (key)
        {
            case "Work":
                RefreshPartnerItems();
                RefreshArraySlotItems();
                RefreshFightPropPart();
                break;
            case "WorkCD":
                RefreshPartnerItems();
                RefreshArraySlotItems();
                RefreshFightPropPart();
                break;
        }
    }
    #endregion

    #region AutoWork回调
    /// <summary>
    /// AutoFight值变化回调
    /// </summary>
    private void OnAutoFightValueChange(IGameSceneObject obj)
    {
        // Reads AutoWork from the role again instead of using the passed object, with the same
        // 0-means-on mapping as OnInit.
        int value = 0;

        ObjectManager.mRole.mDataObject.QueryPropInt("AutoWork", ref value);

        toggleAutoFight.isOn = value == 0 ? true : false;
    }
    #endregion

    #region StateCD回调
    private void OnPartnerStateCDChange(params object[] args)
    {
        // Expects one boxed int holding the remaining seconds, which is passed to every array
        // slot.
        if(args == null || args.Length != 1)
        {
            return;
        }
        int seconds = (int)args[0];

        if (arrPartnerSlotItems != null)
        {
            for (int i = 0; i < arrPartnerSlotItems.Length; i++)
            {
                arrPartnerSlotItems[i].StartTimeDown(seconds);
            }
        }
    }
    #endregion

    #endregion

    #region 交换
    /// <summary>
    /// Returns true when item becomes the exchange item. That happens when no exchange is running,
    /// or when a different item was waiting, in which case that item's EndExMode is called first.
    /// Returns false if item is already the waiting item.
    /// </summary>
    public bool StartExChange(PartnerSlotItem item)
    {
        if(!bExchange || curExchangeItem != item)
        {
            if(curExchangeItem != null)
            {
                curExchangeItem.EndExMode();
            }
            bExchange = true;
            curExchangeItem = item;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Clears the exchange only when item is the waiting one. Otherwise it returns false and leaves
    /// the state unchanged.
    /// </summary>
    public bool EndExChange(PartnerSlotItem item)
    {
        if(bExchange )
        {
            if(item == curExchangeItem)
            {
                curExchangeItem = null;
                bExchange = false;
                return true; 
            }
        }
        return false;
    }

    /// <summary>
    /// Ends any running exchange by calling EndExMode on the waiting item, then clears the state.
    /// </summary>
    public bool EndExChange()
    {
        if(bExchange )
        {
            curExchangeItem.EndExMode();
             
            curExchangeItem = null;
            bExchange = false;
   
            return true;  
        }
        return false;
    }

    public bool IsExChangeItem(PartnerSlotItem item)
    {
        return item == curExchangeItem;
    }

    /// <summary>
    /// Decides where the partner with this id goes, in this order: into the waiting exchange slot,
    /// then into help or array according to curMode. If no mode is set, a prompt asking the player
    /// to select a mode is shown.
    /// </summary>
    public void SetSlot(string id)
    {
        if(curExchangeItem != null)
        {
            curExchangeItem.SetSlot(id);
            if(bExchange)
            {
                EndExChange();
            }
        }
        else if(curMode == (int)PartnerSlotItem.SlotType.Help)
        {
            // CheckHaveEmptySlot returns -1 when no help slot is free, and in that case no request
            // is sent.
            int index = ObjectManager.mRole.partnerHelpRecordData.CheckHaveEmptySlot();
            if(index != -1 && !bExchange)
            {
                MessageHandler.OnLogicRequestPartnerHelpOn(index,id);
            }
        }
        else if(curMode == (int)PartnerSlotItem.SlotType.Array)
        {
            if (ObjectManager.mRole.partnerArrayRecordData.CheckHasEmptySlot() && !bExchange)
            {
                MessageHandler.OnLogicRequestPartnerArrayOn(id);
            }
        }
        else
        {
            SystemText.ShowNoneSystemText(TextManager.GetUIString("PartnerNeedSelectMode"), true);
        }
    }
    #endregion

    #region 红点
    /// <summary>
    /// Fetched in InitRedPoint and used to show or hide the red point on the help tab.
    /// </summary>
    private RedPoint.PartnerHelpRedPointTipper partnerHelpRedPointTipper;
    private void InitRedPoint()
    {
        // The tipper's panel action is set to UpdateHelpBtnRP, and the current state is requested
        // right away.
        partnerHelpRedPointTipper = (RedPoint.PartnerHelpRedPointTipper)Instance.Get<RedPointTiperManager>().GetRedPointTipper(RedPointTiperManager.RedPointTippperKind.PartnerHelpRedPointTipper);
        if(partnerHelpRedPointTipper != null)
        {
            partnerHelpRedPointTipper.SetPanelAction(UpdateHelpBtnRP);
            partnerHelpRedPointTipper.GetRedPointsState();
        }
    }

    /// <summary>
    /// Removes the action that InitRedPoint registered. It is called from OnClose.
    /// </summary>
    private void ClearRedPoint()
    {
        partnerHelpRedPointTipper.DelPanelAction(UpdateHelpBtnRP);
    }

    /// <summary>
    /// Shows or hides the help tab's red point.
    /// </summary>
    private void UpdateHelpBtnRP(bool show)
    {
        if(helpRedPoint != null)
        {
            helpRedPoint.SetActive(show);
        }
    }
    #endregion
}
