/*
 * Displays one partner slot in one of three modes (help record, array, normal list) and turns
 * clicks into partner placement, removal and exchange requests. OnOpen reads a slot type and an id
 * from its arguments, then RefreshUI picks which child objects to show for that mode. Clicks go
 * through partnerSlotPanel, which decides which item is the current exchange item and hands
 * partner ids back through SetSlot. partnerSlotPanel must be assigned before OnInit, because the
 * mask setup reads its uiFlag. On close the object is pushed back into the prefab pool.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PartnerSlotItem : PartnerItemMask
{
    /// <summary>
    /// Help slots treat partnerID as an index into the help record data, while Array and Noraml
    /// treat it as a partner id. None is the value before OnOpen, and no switch below has a case
    /// for it, so nothing is drawn or sent.
    /// </summary>
    public enum SlotType
    {
        Help,
        Array,
        Noraml,
        None
    }
    private Text textLevel;
    private UGUISprite imageHead;

    private GameObject lockGo;
    private Button btnOff;
    private GameObject selectGo;
    private Button btnFunc;

    /// <summary>
    /// In Help mode this is a numeric index string parsed with UtilTools.IntParse; in the other
    /// modes it is a partner id that also serves as the head sprite name.
    /// </summary>
    private string partnerID;

    public PartnerSlotPanel partnerSlotPanel;

    private SlotType curSlotType = SlotType.None;

    protected override void OnInit()
    {
        base.OnInit();
        
        textLevel = gameObject.FindChild<UnityEngine.UI.Text>("TextLevel");
        imageHead = gameObject.FindChild<UGUISprite>("RoleIconImageMask/RoleIconImage");
        lockGo = gameObject.FindChild("Lock");

        btnOff = gameObject.FindChild<Button>("BtnOff");
        btnOff.gameObject.SetActive(false);
        selectGo = gameObject.FindChild("Selected");
        btnFunc = gameObject.FindChild<Button>("BtnFunc");
        selectGo.SetActive(false);

        BindButton(btnOff, OnClickOffBtn);
        BindButton(gameObject.GetComponent<Button>(), OnClickSelfBtn);

        // The cooldown comes from the role's current partner state; a null partnerSlotPanel would
        // throw here.
        MaskInit(gameObject.FindChild("mask"), partnerSlotPanel.uiFlag, ObjectManager.mRole.GetCurPartnerStateCD());
    }

    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);

        // Only an empty array is rejected, yet both args[0] and args[1] are read, so callers must
        // pass the slot type as an int-compatible value (for example 1 for Array) followed by the
        // id.
        if (args.Length == 0)
        {
            LogSystem.Log("PartnerSlotItem OpenParam Error");
            return;
        }
        curSlotType = (SlotType)(int)args[0];
        partnerID = args[1].ToString();
        RefreshUI();
    }

    protected override void OnClose()
    {
        base.OnClose();
        PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_PartnerPanelSlot, gameObject);
    }

    public override void StartTimeDown(int value)
    {
        // An empty slot has no partner to time, so the base countdown is skipped for it.
        if (string.IsNullOrEmpty(partnerID))
        {
            return;
        }
        base.StartTimeDown(value);
    }

    private void RefreshUI()
    {
        switch (curSlotType)
        {
            case SlotType.Help:
                var recordItem = ObjectManager.mRole.partnerHelpRecordData.GetPartnerItemByIndex(UtilTools.IntParse(partnerID));
                btnFunc.gameObject.SetActive(false);
                // State 0 means the help slot is still locked and shows its level limit under the
                // lock icon. Once it is unlocked, an empty record id shows the empty text and any
                // other id becomes the head sprite.
                if (recordItem.state == 0)
                {
                    imageHead.gameObject.SetActive(false);
                    textLevel.gameObject.SetActive(true);
                    lockGo.gameObject.SetActive(true);
                    UIHelp.ShowLimitLevel(textLevel, recordItem.limitLevel);
                }
                else
                {
                    lockGo.gameObject.SetActive(false);
                    if (string.IsNullOrEmpty(recordItem.id))
                    {
                        imageHead.gameObject.SetActive(false);
                        textLevel.gameObject.SetActive(true);
                        BindText(textLevel, TextManager.GetUIString("PartnerHelpStateEmpty"));
                    }
                    else
                    {
                        imageHead.gameObject.SetActive(true);
                        textLevel.gameObject.SetActive(false);
                        imageHead.spriteName = recordItem.id;
                    }
                }
                break;
            case SlotType.Array:
                lockGo.gameObject.SetActive(false);
                if (string.IsNullOrEmpty(partnerID))
                {
                    btnFunc.gameObject.SetActive(false);
                    imageHead.gameObject.SetActive(false);
                    textLevel.gameObject.SetActive(true);
                    BindText(textLevel, TextManager.GetUIString("PartnerHelpStateEmpty"));
                }
                else
                {
                    imageHead.gameObject.SetActive(true);
                    textLevel.gameObject.SetActive(false);
                    imageHead.spriteName = partnerID;
                    // The function button appears only when view data exists for this partner, and
                    // the click clears the cooldown of the item captured at refresh time. The
                    // label changes only for fightState 1 or fightValue 0; in any other case it
                    // keeps its previous text.
                    if (Instance.Get<PartnerDataView>().dicPartnerDataViewObject.ContainsKey(partnerID))
                    {
                        btnFunc.gameObject.SetActive(true);
                        var item = Instance.Get<PartnerDataView>().dicPartnerDataViewObject[partnerID];
                        BindButton(btnFunc, delegate
                        {
                            ObjectManager.mRole.ConfirmClearCD(item);
                        });
                        if(item.fightState == 1)
                        {
                            btnFunc.gameObject.FindChild<Text>("Text").text = TextManager.GetUIString("PetPanel_PetRest");
                        }
                        else if(item.fightValue == 0)
                        {
                            btnFunc.gameObject.FindChild<Text>("Text").text = TextManager.GetUIString("PetPanel_PetFight");
                        }
                    }
                    else
                    {
                        btnFunc.gameObject.SetActive(false);
                    }
                }
                break;
            case SlotType.Noraml:
                btnFunc.gameObject.SetActive(false);
                lockGo.gameObject.SetActive(false);
                textLevel.gameObject.SetActive(false);
                imageHead.gameObject.SetActive(true);
                imageHead.spriteName = partnerID;
                break;
        }
    }

    public void EnterExMode()
    {
        // Exchange works only while the panel is in editing mode, and the panel's StartExChange
        // decides whether this item becomes the exchange item.
        if(!partnerSlotPanel.IsEditing())
        {
            return;
        }
        // An occupied slot is emptied through a server request, and EndExMode runs in the same
        // call. For example, an Array slot holding "1001" is selected, sends ArrayOff("1001") and
        // is then deselected at once.
        if (partnerSlotPanel.StartExChange(this))
        {
            SetSelect(true);
            switch (curSlotType)
            {
                case SlotType.Help:
                    var item = ObjectManager.mRole.partnerHelpRecordData.GetPartnerItemByIndex(UtilTools.IntParse(partnerID));
                    // A help partner is removed only when the record holds an id and its state is
                    // 1.
                    if (!string.IsNullOrEmpty(item.id) && item.state == 1)
                    {
                        MessageHandler.OnLogicRequestPartnerHelpOff(item.index);
                    }
                    break;
                case SlotType.Array:
                    if(!string.IsNullOrEmpty(partnerID))
                    {
                        MessageHandler.OnLogicRequestPartnerArrayOff(partnerID);
                    }
                    break;
            }
            EndExMode();
        }
    }

    public void EndExMode()
    {
        // The visuals are reset only when the panel confirms that this item was the exchange item.
        if (partnerSlotPanel.EndExChange(this))
        {
            SetSelect(false);
            btnOff.gameObject.SetActive(false);
        }
    }

    public void ExitExMode(string id)
    {
        // The off button is hidden only on the slot whose partner id matches the given id.
        if (id == partnerID)
        {
            btnOff.gameObject.SetActive(false);
        }
    }

    private void OnClickSelfBtn()
    {
        // A Noraml slot offers its partner to the panel, and an empty Array slot ignores the
        // click.
        switch (curSlotType)
        {
            case SlotType.Help:
                break;
            case SlotType.Array:
                if (string.IsNullOrEmpty(partnerID))
                {
                    return;
                }
                break;
            case SlotType.Noraml:
                partnerSlotPanel.SetSlot(partnerID);
                break;
        }

        // A Noraml slot always goes to EndExMode. A Help slot or a filled Array slot toggles: it
        // enters exchange mode if it is not yet the exchange item, and otherwise leaves it.
        if(!partnerSlotPanel.IsExChangeItem(this) && curSlotType != SlotType.Noraml)
        {
            EnterExMode();
        }
        else
        {
            EndExMode();
        }
    }

    private void OnClickOffBtn()
    {
        // This uses the same removal rules as EnterExMode, then clears the selection.
        switch (curSlotType)
        {
            case SlotType.Help:
                var item = ObjectManager.mRole.partnerHelpRecordData.GetPartnerItemByIndex(UtilTools.IntParse(partnerID));
                if (!string.IsNullOrEmpty(item.id) && item.state == 1)
                {
                    MessageHandler.OnLogicRequestPartnerHelpOff(item.index);
                }
                break;
            case SlotType.Array:
                if (!string.IsNullOrEmpty(partnerID))
                {
                    MessageHandler.OnLogicRequestPartnerArrayOff(partnerID);
                }
                break;
        }
        EndExMode();
    }

    /// <summary>
    /// The id is the partner to place into this slot.
    /// </summary>
    public void SetSlot(string id)
    {
        switch (curSlotType)
        {
            case SlotType.Help:
                var record = ObjectManager.mRole.partnerHelpRecordData.GetPartnerItemByIndex(UtilTools.IntParse(partnerID));
                // For example, at role level 30 with a limitLevel of 35, only the error text is
                // shown and no request is sent.
                if (ObjectManager.mRole.mLevel >= record.limitLevel)
                {
                    MessageHandler.OnLogicRequestPartnerHelpOn(record.index, id);
                }
                else
                {
                    SystemText.ShowNoneSystemText(TextManager.GetUIString("PartnerHelpErrorLevelLimit"));
                }
                break;
            case SlotType.Array:
                // An empty array slot asks for the partner to be added, while a filled one asks to
                // exchange the old partner for the new one. Noraml and None slots send nothing.
                if (string.IsNullOrEmpty(partnerID))
                {
                    MessageHandler.OnLogicRequestPartnerArrayOn(id);
                }
                else
                {
                    MessageHandler.OnLogicRequestPartnerArrayExChange(partnerID, id);
                }
                break;
        }
    }

    public void SetSelect(bool selected)
    {
        selectGo.SetActive(selected);
    }
}
