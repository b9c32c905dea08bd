/*
 * Drives an equipment smelting panel: it lists the player's pack equipment, picks up to six pieces
 * to smelt, sends them to the server and animates the result. On open it sorts the pack's
 * equipment and preselects pieces no stronger than what is worn in the same slot, then fills six
 * slots. A side list lets the player edit that choice through cache lists that are only committed
 * on confirm. A server success message removes the smelted pieces and flies the slot items to a
 * point, then records rewards and reselects; in auto mode it sends the next batch at once. Smelt
 * experience, level and level bonuses are redrawn whenever the role's experience property changes,
 * tweened from their last shown values.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Galletro;
using Galletro.Client;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;
using Galletro.Client.Logic;
using Galletro.Templates;

public class ForgePanel : PanelLogic
{
    private Button _mClosedBtn;
    private Button _mClosedBtn2;
    private Button _mNormalBtn;
    private Button _mQuickBtn;
    private Button _btnHelp;
    private Text _mlblSmelt0;
    private Text _mlblSmelt;
    private Button btnForgealue;
    private GameObject meltEff1;
    private GameObject meltEff2;
    private Button _mbtnComfire;
    private Button _mbtnCloseSelectPanel;
    private GameObject _mSelectEquipPanel;
    private GameObject _mSelectItem;
    private LoopScrollRect _mLoopScrollRect;
    private Text mlblForgeExp;
    private Slider mSliderForge;
    private Text mlblForgeLv;
    private Text mlblBattleAbility;
    private GameObject mImgBattleAbilityUp;
    private GameObject mForgeLvUp;
    private GameObject mPropItem;
    private GameObject mPropsGrid;
    /// <summary>
    /// The four fields from here down hold the last values shown for the smelt bar, experience,
    /// level, battle ability and level bonuses. The -1 and null starting values tell
    /// SmeltExpCallBack that nothing has been shown yet, so its first call draws directly instead
    /// of tweening.
    /// </summary>
    private float mForgeSliderValue = -1f;
    private float mForgeExp;
    private int mForgeLvValue = -1;
    private int mForgeBattleAbility = -1;
    /// <summary>
    /// Bonus name to value for the current smelt level, kept so the next update can compare each
    /// bonus with the old one and tween only the ones that rose.
    /// </summary>
    private Dictionary<string, int> mForgePropList;
    /// <summary>
    /// Six pooled item views, one per slot point. The index matches _mEquipPoint and imgAddList,
    /// and PlayFocusEffect moves these same objects.
    /// </summary>
    private NormalItem[] _mEquipItemList = new NormalItem[6];
    private Image[] imgAddList = new Image[6];
    private Image[] _mEquipPoint = new Image[6];
    private const int MaxCount = 6;
    /// <summary>
    /// Every equipment item in the pack, sorted by EquipSort; the default choice and the select
    /// list both read from it.
    /// </summary>
    private List<PackDataViewBaseItem> mAllEquipList = new List<PackDataViewBaseItem>();
    /// <summary>
    /// The committed smelt selection of at most six items; FuseRequest sends exactly these.
    /// </summary>
    private List<PackDataViewBaseItem> mEquipForFusesList = new List<PackDataViewBaseItem>();
    /// <summary>
    /// Working copies made each time the select panel opens, so edits there can be dropped by the
    /// close button and only reach the committed list through the confirm button.
    /// </summary>
    private List<PackDataViewBaseItem> mAllEquipCacheList = new List<PackDataViewBaseItem>();
    private List<PackDataViewBaseItem> mEquipForFusesCacheList = new List<PackDataViewBaseItem>();
    /// <summary>
    /// Row helpers of the select list keyed by scroll index, so a recycled row can be closed and
    /// its cloned labels destroyed.
    /// </summary>
    private Dictionary<int, EquipSubObject> equipSubList = new Dictionary<int, EquipSubObject>();
    private Transform _mEquipOverPoint;
    /// <summary>
    /// True while auto smelting runs; OnFuseProcessFinishHandle reads it to decide whether to send
    /// the next batch.
    /// </summary>
    private bool bAtuoFuse;
    /// <summary>
    /// Highest colour level auto smelting may consume, restored from Config in OnInit and saved
    /// whenever a quality toggle turns on.
    /// </summary>
    private QUALITYTYPE curQuality;
    private Toggle toggleOrange;
    private Toggle togglePurple;
    private Toggle toggleBlue;
    private Toggle toggleGreen;
    private Toggle toggleAutoForge;

    public ForgePanel() : base("ForgePanel")
    {
    }

    protected override void OnInit()
    {
        base.OnInit();
        // Every widget is looked up by a path under the panel root; a path that does not match the
        // prefab leaves the field null.
        _mClosedBtn = gameObject.FindChild<Button>("BG_Closed/ClosedBtn", null);
        _mNormalBtn = gameObject.FindChild<Button>("AllPanel/Bottom/NormalBtn", null);
        _mQuickBtn = gameObject.FindChild<Button>("AllPanel/Bottom/QuickBtn", null);
        _btnHelp = gameObject.FindChild<Button>("AllPanel/ForgeTop/btnHelp", null);
        btnForgealue = gameObject.FindChild<Button>("AllPanel/ForgeTop/Image", null);
        // The smelt currency icon opens an item tip for the "CapitalSmelt" item, and only when
        // that item info exists.
        BindButton(btnForgealue, delegate
        {
            ItemInfo itemInfo = UtilsProp.GetItemInfo("CapitalSmelt", 0);
            if (itemInfo != null)
            {
                Instance.Get<ShowTip>().ShowItemTip(itemInfo, ShowTip.OpenType.Others, 0, false, true);
            }
        }, UIBase.ButtonAniType.shake, true, 0f, 118);
        _mlblSmelt0 = gameObject.FindChild<Text>("AllPanel/ForgeTop/lblSmelt0", null);
        _mlblSmelt = gameObject.FindChild<Text>("AllPanel/ForgeTop/Smeltlbl", null);
        _mbtnComfire = gameObject.FindChild<Button>("SelectEquipPanel/Button", null);
        _mbtnCloseSelectPanel = gameObject.FindChild<Button>("SelectEquipPanel/BG/ClosedBtn", null);
        _mSelectEquipPanel = gameObject.FindChild("SelectEquipPanel", null);
        _mSelectItem = gameObject.FindChild("SelectEquipPanel/Panel/SelectItem", null);
        _mLoopScrollRect = gameObject.FindChild<LoopScrollRect>("SelectEquipPanel/Panel/Scroll View", null);
        _mEquipOverPoint = gameObject.FindChild<Transform>("AllPanel/Top/ItemOverPoint", null);
        for (var i = 0; i < 6; i++)
        {
            _mEquipPoint[i] = gameObject.FindChild<Image>($"AllPanel/Top/ItemPoint{i}", null);
            imgAddList[i] = gameObject.FindChild<Image>($"AllPanel/Top/ItemPoint{i}/AddIcon", null);
        }

        for (var i = 0; i < 6; i++)
        {
            // The six slot views come from the shared NormalItem pool and are parented to their
            // slot points. OnClose returns them to the pool.
            _mEquipItemList[i] = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
            _mEquipItemList[i].transform.AttachTo(_mEquipPoint[i].transform, true);
        }

        meltEff1 = gameObject.FindChild("AllPanel/Top/Bg/EUI_Melting01", null);
        meltEff2 = gameObject.FindChild("AllPanel/Top/Bg/EUI_Melting02", null);
        mlblForgeExp = gameObject.FindChild<Text>("AllPanel/Bottom/Slider/Exp", null);
        mSliderForge = gameObject.FindChild<Slider>("AllPanel/Bottom/Slider", null);
        mPropItem = gameObject.FindChild("AllPanel/PropPanel/PropItem", null);
        mlblForgeLv = gameObject.FindChild<Text>("AllPanel/PropPanel/ForgeLv", null);
        mlblBattleAbility = gameObject.FindChild<Text>("AllPanel/PropPanel/BattleAbilityItem/PropNum", null);
        mImgBattleAbilityUp = gameObject.FindChild("AllPanel/PropPanel/BattleAbilityItem/UP", null);
        mForgeLvUp = gameObject.FindChild("AllPanel/PropPanel/ForgeLv/UP", null);
        mPropsGrid = gameObject.FindChild("AllPanel/PropPanel/PropsGrid", null);
        // Shows the current smelt currency once; OnUpdateMSmelt keeps the label current after
        // OnOpen registers the money callback.
        _mlblSmelt.text = ObjectManager.mRole.moneyData.MSmelt.ToString();
        toggleOrange = gameObject.FindChild<Toggle>("AllPanel/AutoParmConfigPanel/Container/Orange", null);
        togglePurple = gameObject.FindChild<Toggle>("AllPanel/AutoParmConfigPanel/Container/Purple", null);
        toggleBlue = gameObject.FindChild<Toggle>("AllPanel/AutoParmConfigPanel/Container/Blue", null);
        toggleGreen = gameObject.FindChild<Toggle>("AllPanel/AutoParmConfigPanel/Container/Green", null);
        toggleAutoForge = gameObject.FindChild<Toggle>("AllPanel/AutoForge", null);
        // Registers the hidden SelectItem row as the pool template that the select list's scroll
        // rows are popped from and pushed back to.
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_ForgePropItem, _mSelectItem, true);
        // Mode 0 binds the quick button to start auto smelting and labels it accordingly.
        SetAutoBtnAction(0);
        // The toggles are set from the saved quality before BindBtnsEvent attaches their
        // listeners, so restoring the state does not call ClickToggle or save the value again.
        curQuality = (QUALITYTYPE) Config.GetForgeQuality();
        toggleOrange.isOn = curQuality == QUALITYTYPE.ORANGE;
        togglePurple.isOn = curQuality == QUALITYTYPE.PURPLE;
        toggleBlue.isOn = curQuality == QUALITYTYPE.BLUE;
        toggleGreen.isOn = curQuality == QUALITYTYPE.GREEN;
        BindBtnsEvent();
    }

    protected override void OnOpen(params object[] showParams)
    {
        base.OnOpen(showParams);
        // Order matters here: the sorted list must exist before the default selection reads it,
        // and the selection must exist before the slots are drawn.
        UpdateAllEquipList();
        ChooseEquipForDefaultRule();
        DisplayItemsForFuse();
        // Server success for a smelt request arrives here as OnSucceed; OnClose removes the same
        // listener.
        Instance.Get<Game>().GetCore().SetMainCustomListener(CallbackDefine.SERVER_CUSTOMMSG_EQUIP_SMELT, OnSucceed, null);
        ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_SMELT, OnUpdateMSmelt,
            true);
        BindAttribution();
        if (UIManager.HasPanel<FastUsePanel>())
        {
            UIManager.GetPanelScript<FastUsePanel>().HideSelf();
        }

        // Pack additions and removals rebuild the sorted equipment list while the panel is open.
        ObjectManager.mRole.AddPackDataUpdataCallBack(OnPackDataUpdataCallBack);
        // This runs after the toggle listener is bound. If the stored setting differs from the
        // toggle's current state, the listener fires and writes the value and shows the on or off
        // message.
        toggleAutoForge.isOn = Config.GetAutoForge();
    }

    /// <summary>
    /// Undoes what OnOpen registered and returns pooled objects, so a closed panel gets no server,
    /// money, property or pack callbacks.
    /// </summary>
    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        for (var i = 0; i < _mEquipItemList.Length; i++)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem,
                _mEquipItemList[i].gameObject);
        }

        if (_mLoopScrollRect != null)
        {
            LoopScrollManager.Clear(_mLoopScrollRect);
        }

        Instance.Get<Game>().GetCore().RemoveMainCustomListener(CallbackDefine.SERVER_CUSTOMMSG_EQUIP_SMELT, OnSucceed);
        ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_SMELT,
            OnUpdateMSmelt);
        UnBindAttribution();
        // The select-row pool made in OnInit is destroyed here.
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_ForgePropItem);
        ObjectManager.mRole.RemovePackDataUpdataCallBack(OnPackDataUpdataCallBack);
    }

    private void BindBtnsEvent()
    {
        BindButton(_mClosedBtn, HideSelf, UIBase.ButtonAniType.shake, true, 0f, 118);
        BindButton(_mNormalBtn, ConfirmFuseHandle, UIBase.ButtonAniType.shake, true, 0f, 118);
        BindButton(_btnHelp,
            delegate
            {
                UIManager.CreatePanel<SystemTips>(true,
                    TextManager.GetUIString("ForgePanel_HelpTitle"),
                    TextManager.GetUIString("ForgePanel_Help").ToString());
            }, UIBase.ButtonAniType.shake, true, 0f, 118);
        // Closing the select panel drops the cache lists' edits: the committed selection and slots
        // are left as they were.
        BindButton(_mbtnCloseSelectPanel,
            delegate
            {
                if (_mLoopScrollRect != null)
                {
                    LoopScrollManager.Clear(_mLoopScrollRect);
                }

                _mSelectEquipPanel.SetActive(false);
            }, UIBase.ButtonAniType.shake, true, 0f, 118);
        // Confirm replaces the committed selection with the cache selection and redraws the six
        // slots from it.
        BindButton(_mbtnComfire,
            delegate
            {
                if (_mLoopScrollRect != null)
                {
                    LoopScrollManager.Clear(_mLoopScrollRect);
                }

                mEquipForFusesList.Clear();
                for (var i = 0; i < mEquipForFusesCacheList.Count; i++)
                {
                    mEquipForFusesList.Add(mEquipForFusesCacheList[i]);
                }

                DisplayItemsForFuse();
                _mSelectEquipPanel.SetActive(false);
            }, UIBase.ButtonAniType.shake, true, 0f, 118);
        BindToggle(toggleOrange, delegate(bool arg0) { ClickToggle(arg0, QUALITYTYPE.ORANGE); });
        BindToggle(togglePurple, delegate(bool arg0) { ClickToggle(arg0, QUALITYTYPE.PURPLE); });
        BindToggle(toggleBlue, delegate(bool arg0) { ClickToggle(arg0, QUALITYTYPE.BLUE); });
        BindToggle(toggleGreen, delegate(bool arg0) { ClickToggle(arg0, QUALITYTYPE.GREEN); });
        // The auto-smelt toggle only stores its state in PlayerPrefs under "AutoForge" and shows a
        // notice.
        BindToggle(toggleAutoForge, delegate(bool isOn)
        {
            if (isOn)
            {
                PlayerPrefs.SetInt("AutoForge", 1);
                SystemText.ShowNoneSystemText("ForgePanel_AutoForge_ON");
            }
            else
            {
                PlayerPrefs.SetInt("AutoForge", 0);
                SystemText.ShowNoneSystemText("ForgePanel_AutoForge_OFF");
            }
        });
    }

    /// <summary>
    /// A toggle turning off is ignored, so the saved quality is whichever toggle turned on most
    /// recently.
    /// </summary>
    private void ClickToggle(bool isOn, QUALITYTYPE type)
    {
        if (isOn)
        {
            curQuality = type;
            Config.SaveForgeQuality((int) curQuality);
        }
    }

    /// <summary>
    /// Rebinds the quick button and its label for one of three modes: 0 starts auto smelting, 1
    /// pauses it, 2 resumes it after a stop. Any other value changes nothing.
    /// </summary>
    private void SetAutoBtnAction(int functionType)
    {
        if (_mQuickBtn == null)
        {
            return;
        }

        var text = _mQuickBtn.transform.gameObject.FindChild<Text>("Text", null);
        if (functionType == 0)
        {
            BindButton(_mQuickBtn, AutoFuseHandle, UIBase.ButtonAniType.shake, true, 0f, 118);
            text.text = TextManager.GetUIString("ForgePanel_Quick");
        }
        else if (functionType == 1)
        {
            BindButton(_mQuickBtn, PauseAutoFuseHandle, UIBase.ButtonAniType.shake, true, 0f, 118);
            text.text = TextManager.GetUIString("ForgePanel_Pause");
        }
        else if (functionType == 2)
        {
            BindButton(_mQuickBtn, AutoFuseHandle, UIBase.ButtonAniType.shake, true, 0f, 118);
            text.text = TextManager.GetUIString("ForgePanel_Contine");
        }
    }

    /// <summary>
    /// Redraws the six slots from the committed selection. Filled slots show the item and hide the
    /// slot image and add icon; empty slots show the add icon and open the select panel when
    /// clicked.
    /// </summary>
    private void DisplayItemsForFuse()
    {
        for (var i = 0; i < 6; i++)
        {
            // Stops any move tween left from PlayFocusEffect and puts the item back at its slot
            // centre, because the smelt animation moves these views to the gather point.
            DOTween.Kill(_mEquipItemList[i].transform, false);
            _mEquipItemList[i].transform.localPosition = Vector3.zero;
            if (i < mEquipForFusesList.Count)
            {
                var param = new NormalItem.NormalItemParam
                {
                    itemInfo = mEquipForFusesList[i].itemInfo,
                    battleAbility = mEquipForFusesList[i].battleAbility,
                    btnAction = delegate { OnShowSelectEquip(); }
                };
                _mEquipItemList[i].Open(param);
                _mEquipPoint[i].enabled = false;
                imgAddList[i].enabled = false;
            }
            else
            {
                BindButton(_mEquipPoint[i].GetComponent<Button>(), OnShowSelectEquip, UIBase.ButtonAniType.shake, true,
                    0f, 118);
                _mEquipPoint[i].enabled = true;
                imgAddList[i].enabled = true;
                _mEquipItemList[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Opens the select list over the full equipment list. Both cache lists are fresh copies, so
    /// edits stay in the caches until confirm.
    /// </summary>
    private void OnShowSelectEquip()
    {
        _mSelectEquipPanel.SetActive(true);
        mAllEquipCacheList = new List<PackDataViewBaseItem>(mAllEquipList.ToArray());
        mEquipForFusesCacheList = new List<PackDataViewBaseItem>(mEquipForFusesList.ToArray());
        equipSubList = new Dictionary<int, EquipSubObject>();
        LoopScrollManager.Clear(_mLoopScrollRect);
        LoopScrollManager.Start(_mLoopScrollRect,
            mAllEquipCacheList.Count, FreshAllItemsCallBack, delegate(Transform item, int index)
            {
                if (equipSubList.ContainsKey(index))
                {
                    equipSubList[index].Close();
                }

                equipSubList.Remove(index);
                PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_ForgePropItem, item.gameObject);
            },
            () => PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_ForgePropItem), null);
    }

    /// <summary>
    /// Fills one scroll row. The row starts selected when its item is found with == in the cache
    /// selection.
    /// </summary>
    private void FreshAllItemsCallBack(GameObject item, int index, bool bRefresh)
    {
        var bSelected = false;
        for (var i = 0; i < mEquipForFusesCacheList.Count; i++)
        {
            if (mAllEquipCacheList[index] == mEquipForFusesCacheList[i])
            {
                bSelected = true;
                break;
            }
        }

        EquipSubObject subObject = new EquipSubObject();
        // The callback receives the row's selected state at click time. An unselected row is added
        // only while fewer than six are chosen: with six already in the cache, a seventh click
        // only shows a tip. A selected row is removed.
        subObject.Init(item, mAllEquipCacheList[index], bSelected, delegate(bool arg)
        {
            if (!arg)
            {
                if (mEquipForFusesCacheList.Count >= 6)
                {
                    SystemText.ShowNoneSystemText(TextManager.GetString("ForgePanel_Tip8"));
                }
                else
                {
                    subObject.Selected = true;
                    mEquipForFusesCacheList.Add(mAllEquipCacheList[index]);
                }
            }
            else
            {
                subObject.Selected = false;
                mEquipForFusesCacheList.Remove(mAllEquipCacheList[index]);
            }
        });
        equipSubList.Add(index, subObject);
    }

    /// <summary>
    /// Asks for confirmation before smelting when any selected item has orange quality; otherwise
    /// it sends at once. Nothing is sent when the selection is empty or there is no role.
    /// </summary>
    private void ConfirmFuseHandle()
    {
        if (mEquipForFusesList.Count == 0)
        {
            SystemText.ShowNoneSystemText(TextManager.GetUIString("ForgePanel_NoEquipSelected"));
            return;
        }

        if (ObjectManager.mRole == null)
        {
            return;
        }

        var hasOrange = false;
        for (var i = 0; i < mEquipForFusesList.Count; i++)
        {
            if (mEquipForFusesList[i].itemInfo.quality == ItemQuality.Orange)
            {
                hasOrange = true;
            }

            // Each item is checked for equip template data up to the first orange one. A missing
            // template ends the method without a prompt or a request.
            var strID = mEquipForFusesList[i].itemInfo.strID;
            var equipItemInfo = TemplateManager.GetTemplateData<EquipClientData>().GetEquipItemInfo(strID);
            if (equipItemInfo == null)
            {
                return;
            }

            if (hasOrange)
            {
                break;
            }
        }

        if (hasOrange)
        {
            var promptType = PoolManagerUtils.PopObject<PromptType>(PoolManagerUtils.PoolKey.Object_PromptType);
            promptType.layer = 3;
            promptType.title = TextManager.GetUIString("ForgePanel_Tip1");
            if (hasOrange)
            {
                promptType.content = TextManager.GetUIString("ForgePanel_Tip2");
            }

            promptType.style = PromptType.Style.CANCEL_OK;
            // The request is only sent if the player accepts the prompt.
            promptType.callback_ok = delegate { FuseRequest(); };
            UIManager.CreatePanel<SystemPrompt>(true, promptType);
        }

        if (!hasOrange)
        {
            FuseRequest();
        }
    }

    /// <summary>
    /// Sends the unique ids of the committed selection as one smelt request. An empty selection
    /// sends nothing, which also ends an auto-smelt chain.
    /// </summary>
    private void FuseRequest()
    {
        if (mEquipForFusesList == null || mEquipForFusesList.Count == 0)
        {
            return;
        }

        var varList = VarList.GetVarList();
        for (var i = 0; i < mEquipForFusesList.Count; i++)
        {
            varList.AddString(mEquipForFusesList[i].uniqueId);
        }

        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_EQUIP_SMELT, 1, varList);
        // The argument list is returned to its pool after sending.
        varList.Collect();
    }

    /// <summary>
    /// Picks up to six items in sorted order, so lower quality and level limit come first. An item
    /// is taken only when something is worn in its slot whose battle ability is at least the
    /// item's. For example, with 500 worn, a 400 or a 500 piece is chosen and a 600 piece is
    /// skipped. Items for an empty slot are never chosen.
    /// </summary>
    private void ChooseEquipForDefaultRule()
    {
        mEquipForFusesList.Clear();
        var chosenCount = 0;
        for (var i = 0; i < mAllEquipList.Count; i++)
        {
            if (chosenCount >= 6)
            {
                break;
            }

            var equipPosition = UtilsProp.GetEquipPosition(((EquipItemInfo) mAllEquipList[i].itemInfo).strEquipType);
            var equipDataByIndex = Instance.Get<RoleEquipmentInfo>().GetEquipDataByIndex(equipPosition);
            if (equipDataByIndex == null || equipDataByIndex.battleAbility < mAllEquipList[i].battleAbility)
            {
                continue;
            }

            mEquipForFusesList.Add(mAllEquipList[i]);
            chosenCount++;
        }
    }

    private void OnUpdateMSmelt(long value)
    {
        _mlblSmelt.text = value.ToString();
    }

    /// <summary>
    /// Drops the smelted items from the equipment list at once, so the next default choice cannot
    /// pick them before the pack update arrives. It then starts the animation with a copy of the
    /// message arguments.
    /// </summary>
    private void OnSucceed(int nid, VarList args, object context)
    {
        for (var i = 0; i < mEquipForFusesList.Count; i++)
        {
            mAllEquipList.Remove(mEquipForFusesList[i]);
        }

        PlayFocusEffect(args.Clone());
    }

    /// <summary>
    /// Moves every filled slot view to the gather point over one second and spawns one melt effect
    /// clone per item. Only the first item's completion goes on to rewards and reselection, so that
    /// work runs once per smelt.
    /// </summary>
    private void PlayFocusEffect(VarList args)
    {
        var count = mEquipForFusesList.Count;
        for (var i = 0; i < count; i++)
        {
            if (_mEquipItemList[i] != null)
            {
                if (i == 0)
                {
                    _mEquipItemList[i].transform.DOMove(_mEquipOverPoint.position, 1f, false).OnComplete(delegate
                    {
                        SoundControl.PlayUIAudio(127);
                        // Turning the effect off and on again restarts it for each arriving item.
                        meltEff2.SetActive(false);
                        meltEff2.SetActive(true);
                        PlayFuseEffect(args);
                    });
                }
                else
                {
                    _mEquipItemList[i].transform.DOMove(_mEquipOverPoint.position, 1f, false).OnComplete(delegate
                    {
                        meltEff2.SetActive(false);
                        meltEff2.SetActive(true);
                    });
                }

                var meltEffect = UnityEngine.Object.Instantiate(meltEff1);
                meltEffect.transform.AttachTo(meltEff1.transform.parent, true);
                meltEffect.SetActive(true);
            }
        }
    }

    public void PlayFuseEffect(VarList args)
    {
        HandleFuseMsg(args);
        OnFuseProcessFinishHandle();
    }

    /// <summary>
    /// Reads the reward list from the message. Index 1 is a result code, and from index 2 the data
    /// comes in groups of three: name, id and a skipped value. With 8 arguments, indexes 2–4 and
    /// 5–7 are read. Nothing happens when there is no role pick panel or the message has only one
    /// value.
    /// </summary>
    private void HandleFuseMsg(VarList args)
    {
        var i = 1;
        var result = 0;
        var count = args.GetCount();
        if (count <= 1 || !ObjectManager.mRole.mItemPickPanel)
        {
            return;
        }

        result = args.GetInt32(i++, 0);

        var rewardsByName = new Dictionary<string, PackDataViewBaseItem>();
        if (count - i > 0)
        {
            for (var j = i; j < count; j += 3)
            {
                var itemName = args.GetString(i++, string.Empty);
                var itemId = args.GetInt32(i++, 0);
                i++;
                // Rewards with the same name are merged, with one more stack per group. Two groups
                // named alike give one entry with stackNumber 2.
                if (rewardsByName.ContainsKey(itemName))
                {
                    rewardsByName[itemName].stackNumber++;
                }
                else
                {
                    rewardsByName[itemName] = new PackDataViewBaseItem
                    {
                        itemInfo = UtilsProp.GetItemInfo(itemName, itemId),
                        stackNumber = 1
                    };
                }
            }

            foreach (var reward in rewardsByName)
            {
                ObjectManager.mRole.mItemPickPanel.AddItem(reward.Value);
            }
        }
    }

    /// <summary>
    /// Both branches pick a new default selection and redraw the slots. In auto mode it then tries
    /// the next batch, so smelting repeats until AutoFuseHandle stops it or no item is chosen.
    /// </summary>
    private void OnFuseProcessFinishHandle()
    {
        if (bAtuoFuse)
        {
            ChooseEquipForDefaultRule();
            DisplayItemsForFuse();
            AutoFuseHandle();
        }
        else
        {
            ChooseEquipForDefaultRule();
            DisplayItemsForFuse();
        }
    }

    private void UpdateAllEquipList()
    {
        mAllEquipList = GetAllEquipList();
        mAllEquipList.Sort(EquipSort);
    }

    private List<PackDataViewBaseItem> GetAllEquipList()
    {
        var certainKindOfItems = Instance.Get<PackageDataView>().GetCertainKindOfItems(ItemInfoType.Equip);
        return certainKindOfItems.Values.ToList();
    }

    /// <summary>
    /// Orders items ascending by quality, then by the template level limit. It returns 0, so no
    /// order, when either item is null or either item's template is missing.
    /// </summary>
    private int EquipSort(object x, object y)
    {
        var itemX = (PackDataViewBaseItem) x;
        var itemY = (PackDataViewBaseItem) y;
        if (itemX != null && itemY != null)
        {
            if (itemX.itemInfo.quality > itemY.itemInfo.quality)
            {
                return 1;
            }

            if (itemX.itemInfo.quality < itemY.itemInfo.quality)
            {
                return -1;
            }

            var equipX =
                TemplateManager.GetTemplateData<EquipClientData>()
                    .GetEquipItemInfo(itemX.itemInfo.strID);
            if (equipX == null)
            {
                return 0;
            }

            var equipY =
                TemplateManager.GetTemplateData<EquipClientData>()
                    .GetEquipItemInfo(itemY.itemInfo.strID);
            if (equipY == null)
            {
                return 0;
            }

            if (equipX.iLimitLevel > equipY.iLimitLevel)
            {
                return 1;
            }

            if (equipX.iLimitLevel < equipY.iLimitLevel)
            {
                return -1;
            }

            return 0;
        }

        return 0;
    }

    /// <summary>
    /// Only additions and removals rebuild the list. The current selection is not rebuilt here, so
    /// it keeps its old item objects.
    /// </summary>
    private void OnPackDataUpdataCallBack(UpdataType updataType, string obj_index, string name)
    {
        var packageItemData = ObjectManager.mRole.GetPackageItemData();
        if (packageItemData == null)
        {
            return;
        }

        switch (updataType)
        {
            case UpdataType.ADD:
            case UpdataType.REMOVE:
                UpdateAllEquipList();
                break;
        }
    }

    private void BindAttribution()
    {
        // Draws the smelt experience, level and bonuses from the role's "SmeltCurExp" property and
        // redraws them whenever that property changes.
        BindPropManager.BindProp(ObjectManager.mRole, "SmeltCurExp", SmeltExpCallBack, true);
    }

    private void UnBindAttribution()
    {
        BindPropManager.UnBindProp(ObjectManager.mRole, "SmeltCurExp", SmeltExpCallBack);
    }

    /// <summary>
    /// Reads the current experience, the experience needed for the next level and the level from
    /// the role, then draws them. For example, 300 of 1200 gives a bar ratio of 0.25.
    /// </summary>
    private void SmeltExpCallBack(IGameSceneObject sceneObj)
    {
        var smeltExp = 0L;
        sceneObj.QueryPropInt64("SmeltCurExp", ref smeltExp);
        long upgradeExp = 0L;
        sceneObj.QueryPropInt64("SmeltUpgradeExp", ref upgradeExp);
        var smeltLevel = 0;
        sceneObj.QueryPropInt("SmeltLevel", ref smeltLevel);
        var expRatio = smeltExp / (float) upgradeExp;
        mlblForgeLv.text = string.Format(TextManager.GetString("ForgePanel_ForgeLv"), smeltLevel);
        var smeltLevelProperty = UtilsProp.GetSmeltLevelProperty(smeltLevel);
        // Battle ability comes from the level bonuses before the extra entry below is added, so
        // that entry is shown but not counted.
        var fightAbilityFromProps = UtilsProp.CalcBattleAbility(smeltLevelProperty);
        // The added rate grows with level: level 5 gives 3000 + 100 = 3100, which SetSmeltProps
        // shows as 31% because rate keys are divided by 100.
        smeltLevelProperty.Add("GaintDecHurtRate", 3000 + 20 * smeltLevel);
        // First draw: values are set directly and the bonus rows are created.
        if (mForgeLvValue < 0 || mForgeSliderValue < 0f || mForgePropList == null || mForgeBattleAbility < 0)
        {
            BindSlider(mSliderForge, expRatio);
            BindText(_mlblSmelt0, string.Format(TextManager.GetUIString("ForgePanel_ExpValue"), smeltExp, upgradeExp));
            SetSmeltProps(smeltLevelProperty);
            mlblBattleAbility.text = fightAbilityFromProps.ToString();
            mForgeLvUp.SetActive(false);
        }
        else
        {
            // Later draws tween the experience label from the last shown value to the new one over
            // one second and animate rising bonuses and battle ability. The level-up marker shows
            // only when the level rose.
            var tempValue = mForgeExp;
            DOTween.To(() => tempValue, delegate(float x) { tempValue = x; }, smeltExp, 1f)
                .SetEase(Ease.InCubic)
                .OnUpdate(new TweenCallback(() =>
                {
                    if (upgradeExp == 0L)
                    {
                        BindText(mlblForgeExp, TextManager.GetString("ForgePnale_ForgeMax"));
                    }
                    else
                    {
                        BindText(mlblForgeExp, $"{(int) tempValue}/{upgradeExp}");
                        mForgeExp = tempValue;
                    }
                }));
            TweenSmeltProps(smeltLevelProperty);
            TweenBattleAbility(fightAbilityFromProps);
            if (smeltLevel > mForgeLvValue)
            {
                mForgeLvUp.SetActive(true);
            }
            else
            {
                mForgeLvUp.SetActive(false);
            }
        }

        // The label is also set to its final value right away; while the tween runs, its updates
        // write over it. An upgrade requirement of 0 shows the max-level text instead.
        if (upgradeExp == 0L)
        {
            BindText(mlblForgeExp, TextManager.GetString("ForgePnale_ForgeMax"));
        }
        else
        {
            BindText(mlblForgeExp, string.Format("{0}/{1}", (int) smeltExp, upgradeExp));
            mForgeExp = smeltExp;
        }

        // These become the starting point for the next update's comparisons and tweens.
        mForgeLvValue = smeltLevel;
        mForgeSliderValue = expRatio;
        mForgeBattleAbility = fightAbilityFromProps;
        mForgePropList = smeltLevelProperty;
    }

    /// <summary>
    /// Adds one row per bonus by cloning the hidden template into the grid. Keys containing "Rate"
    /// are shown as percent divided by 100, so 1500 becomes 15%; other values are shown as they
    /// are.
    /// </summary>
    private void SetSmeltProps(Dictionary<string, int> propList)
    {
        foreach (var prop in propList)
        {
            var propRow = UnityEngine.Object.Instantiate(mPropItem);
            propRow.transform.AttachTo(mPropsGrid.transform, true);
            propRow.transform.gameObject.FindChild<Text>("PropName", null).text =
                TextManager.GetString(prop.Key);
            if (!prop.Key.Contains("Rate"))
            {
                propRow.transform.gameObject.FindChild<Text>("PropNum", null).text = prop.Value.ToString();
            }
            else
            {
                propRow.transform.gameObject.FindChild<Text>("PropNum", null).text =
                    $"{(float) prop.Value / 100f}%";
            }

            propRow.SetActive(true);
        }
    }

    /// <summary>
    /// Updates the existing rows in place. It relies on the grid's child order matching the order
    /// in which the dictionary lists its keys, since rowIndex is used as the child index. Keys new
    /// since the last draw get a fresh row. A rise shows the row's up marker, and the marker is
    /// hidden when its tween completes.
    /// </summary>
    private void TweenSmeltProps(Dictionary<string, int> propList)
    {
        GameObject propRow = null;
        var rowIndex = 0;
        foreach (var prop in propList)
        {
            if (mForgePropList.ContainsKey(prop.Key))
            {
                propRow = mPropsGrid.transform.GetChild(rowIndex).gameObject;
                if (mForgePropList[prop.Key] < prop.Value)
                {
                    var upObj = propRow.transform.gameObject.FindChild("UP", null).gameObject;
                    upObj.SetActive(true);
                    var propNumObj = propRow.FindChild<Text>("PropNum", null);
                    var tempValue = (float) mForgePropList[prop.Key];
                    var tempProp = prop;
                    DOTween.To(() => tempValue, delegate(float x) { tempValue = x; }, prop.Value, 1f)
                        .OnUpdate(new TweenCallback(() =>
                        {
                            if (!tempProp.Key.Contains("Rate"))
                            {
                                propNumObj.text = tempProp.Value.ToString();
                            }
                            else
                            {
                                propNumObj.text = $"{tempProp.Value / 100f}%";
                            }
                        })).OnComplete(new TweenCallback(() => { OnCompletTween(upObj); }));
                }
                else
                {
                    propRow.transform.gameObject.FindChild("UP", null).gameObject.SetActive(false);
                }
            }
            else
            {
                propRow = UnityEngine.Object.Instantiate(mPropItem);
                propRow.transform.AttachTo(mPropsGrid.transform, true);
            }

            propRow.transform.gameObject.FindChild<Text>("PropName", null).text =
                TextManager.GetString(prop.Key);
            propRow.SetActive(true);
            rowIndex++;
        }
    }

    /// <summary>
    /// Ends the marker display for one row and also hides the level and battle ability markers.
    /// </summary>
    private void OnCompletTween(GameObject obj)
    {
        obj.gameObject.SetActive(false);
        mForgeLvUp.SetActive(false);
        mImgBattleAbilityUp.SetActive(false);
    }

    /// <summary>
    /// When battle ability rose, iTween runs from the old to the new value over one second and
    /// sends each step to the label object as the "OnUpdateTextValue" message.
    /// </summary>
    private void TweenBattleAbility(int fightNum)
    {
        if (mForgeBattleAbility < fightNum)
        {
            mImgBattleAbilityUp.SetActive(true);
            iTween.ValueTo(mlblBattleAbility.gameObject, iTween.Hash("from", mForgeBattleAbility, "to", fightNum,
                "time", 1f,
                "onupdate", "OnUpdateTextValue", "onupdatetarget", mlblBattleAbility.gameObject));
        }
        else
        {
            mImgBattleAbilityUp.SetActive(false);
        }
    }

    /// <summary>
    /// Starts or continues one auto-smelt step. It stops and resets the button when any selected
    /// item's colour level is above the chosen quality; with purple (3) selected, an orange item
    /// (4) stops it. It also stops with a tip and a resume button when a selected item is better
    /// than what is worn. Otherwise it marks auto mode, shows the pause button and sends the
    /// request.
    /// </summary>
    private void AutoFuseHandle()
    {
        for (var i = 0; i < mEquipForFusesList.Count; i++)
        {
            if (mEquipForFusesList[i] != null && mEquipForFusesList[i].itemInfo.iColorLevel > (int) curQuality)
            {
                PauseAutoFuseHandle();
                return;
            }
        }

        if (HasFusedBetterEquip())
        {
            SystemText.ShowNoneSystemText(TextManager.GetString("ForgePanel_Tip6"));
            SetAutoBtnAction(2);
            bAtuoFuse = false;
        }
        else
        {
            SetAutoBtnAction(1);
            bAtuoFuse = true;
            FuseRequest();
        }
    }

    /// <summary>
    /// True when any selected item's slot has nothing worn, or the item's battle ability is above
    /// the worn one. Both cases mean the item would be an upgrade.
    /// </summary>
    private bool HasFusedBetterEquip()
    {
        for (var i = 0; i < mEquipForFusesList.Count; i++)
        {
            var equipItemInfo = mEquipForFusesList[i].itemInfo as EquipItemInfo;
            var equipPosition = UtilsProp.GetEquipPosition(equipItemInfo.strEquipType);
            var equipDataByIndex = Instance.Get<RoleEquipmentInfo>().GetEquipDataByIndex(equipPosition);
            if (equipDataByIndex == null)
            {
                return true;
            }

            if (mEquipForFusesList[i].battleAbility > equipDataByIndex.battleAbility)
            {
                return true;
            }
        }

        return false;
    }

    private void PauseAutoFuseHandle()
    {
        SetAutoBtnAction(0);
        bAtuoFuse = false;
    }

    /// <summary>
    /// Builds a one-button prompt and shows it as a SystemText panel, but only when none is open
    /// already.
    /// </summary>
    private void OnCallSystemText3(PanelLogic view, params object[] args)
    {
        var promptType = PoolManagerUtils.PopObject<PromptType>(PoolManagerUtils.PoolKey.Object_PromptType);
        promptType.top = true;
        promptType.title = TextManager.GetUIString("UI50022");
        promptType.content = TextManager.GetString("UI120026");
        promptType.style = PromptType.Style.OK;
        if (!UIManager.HasPanel<SystemText>())
        {
            UIManager.CreatePanel<SystemText>(true, promptType);
        }
    }

    /// <summary>
    /// Helper for one row of the select list: it fills the row's labels and item view and tracks
    /// the row's selected state for the click callback.
    /// </summary>
    private class EquipSubObject
    {
        private List<GameObject> mlblPropList = new List<GameObject>();

        public EquipSubObject()
        {
        }

        /// <summary>
        /// Setting the state also shows or hides the row's selection image; there is no getter, so
        /// the click listener reads bSelected directly.
        /// </summary>
        public bool Selected
        {
            set
            {
                bSelected = value;
                imgSelected.gameObject.SetActive(bSelected);
            }
        }

        /// <summary>
        /// Fills the row from the item. It assumes the item info is equipment, because the job,
        /// level and property fields come from EquipItemInfo.
        /// </summary>
        public void Init(GameObject subRoot, PackDataViewBaseItem baseInfo, bool selected,
            Action<bool> selectAction)
        {
            itemPoint = subRoot.FindChild<Transform>("ItemPoint", null);
            lblName = subRoot.FindChild<Text>("Title", null);
            lblJob = subRoot.FindChild<Text>("lblJob", null);
            lblLv = subRoot.FindChild<Text>("lblLv", null);
            lblFighting = subRoot.FindChild<Text>("lblFighting", null);
            lblBaseProp = subRoot.FindChild<Text>("Base/lblProp", null);
            lblExtraProp = subRoot.FindChild<Text>("Other/lblProp", null);
            imgSelected = subRoot.FindChild<Image>("Selected", null);
            btnSelected = subRoot.FindChild<Button>("Button", null);
            normalItem = UIManager.CreateNormalItem(baseInfo.itemInfo, 1, null, 0, string.Empty, false);
            normalItem.transform.AttachTo(itemPoint, true);
            normalItem.gameObject.SetActive(true);
            lblName.text = ObjectManager.mRole.GetColorName(baseInfo.itemInfo);
            var equipItemInfo = baseInfo.itemInfo as EquipItemInfo;
            // The job text key is built from the class limit; a limit of 2 reads
            // "CreateRole_Career_02".
            lblJob.text = string.Format(TextManager.GetString("EquipTipPanel_Job"),
                TextManager.GetString($"CreateRole_Career_0{equipItemInfo.iClasslimit}"));
            UIHelp.ShowLimitLevel(lblLv, equipItemInfo.iLimitLevel, false, "EquipTipPanel_Lv");
            lblFighting.text = string.Format(TextManager.GetString("EquipTipPanel_Fighting"), baseInfo.battleAbility);
            // Only the first base property line is shown, and the label is left as it was when
            // there are none.
            var basePropField = GetBasePropField(equipItemInfo);
            if (basePropField.Count > 0)
            {
                lblBaseProp.gameObject.SetActive(true);
                lblBaseProp.text = basePropField[0];
            }

            // Each extra property gets its own clone of the template label. The clones are
            // recorded so Close can destroy them when the row is recycled.
            var extraPropField = GetExtraPropField(equipItemInfo);
            for (var j = 0; j < extraPropField.Count; j++)
            {
                var basePackInfo = extraPropField[j] as BasePackInfo;
                var propLine = UnityEngine.Object.Instantiate(lblExtraProp.gameObject);
                propLine.transform.AttachTo(lblExtraProp.transform.parent, true);
                propLine.SetActive(true);
                mlblPropList.Add(propLine);
                var propLabel = propLine.GetComponent<Text>();
                if (propLabel != null)
                {
                    propLabel.text = string.Format("{0} {1}", TextManager.GetString(basePackInfo.ValueName),
                        basePackInfo.ValueNum);
                }
            }

            Selected = selected;
            // Old listeners are removed first because pooled rows are reused. Without this, one
            // click would run the callbacks of earlier items too.
            btnSelected.onClick.RemoveAllListeners();
            btnSelected.onClick.AddListener(delegate { selectAction(bSelected); });
        }

        /// <summary>
        /// Destroys the cloned property labels and returns the item view to the NormalItem pool, so
        /// a reused row starts without them.
        /// </summary>
        public void Close()
        {
            for (var i = 0; i < mlblPropList.Count; i++)
            {
                UnityEngine.Object.Destroy(mlblPropList[i]);
            }

            mlblPropList.Clear();
            if (normalItem != null)
            {
                UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem,
                    normalItem.gameObject);
            }
        }

        /// <summary>
        /// Builds one "name value" line per base property for the item's id and colour level; an
        /// empty or null lookup gives an empty list.
        /// </summary>
        private List<string> GetBasePropField(EquipItemInfo itemInfo)
        {
            var list = new List<string>();
            list.Clear();
            var info = UtilsProp.GetEquipBaseProperty(itemInfo.strID, itemInfo.iColorLevel);
            if (info != null && info.Count > 0)
            {
                var count = info.Count;
                for (var i = 0; i < count; i++)
                {
                    string propText;
                    var basePackInfo = info[i] as BasePackInfo;
                    var propName = TextManager.GetString(basePackInfo.ValueName);
                    var propValue = UtilTools.StringBuilder(" ", basePackInfo.ValueNum);
                    var empty = string.Empty;
                    if (basePackInfo.ValueName == "BreakDefendRate")
                    {
                        propText = string.Format("{0}{1}{2}", propName, propValue, empty);
                    }
                    else
                    {
                        propText = string.Format("{0}{1}{2}", propName, propValue, empty);
                    }

                    list.Add(propText);
                }
            }

            return list;
        }

        private List<object> GetExtraPropField(EquipItemInfo itemInfo)
        {
            return UtilsProp.GetEquipExtraProp(itemInfo);
        }

        private Transform itemPoint;
        private Text lblName;
        private Text lblJob;
        private Text lblLv;
        private Text lblFighting;
        private Text lblBaseProp;
        private Text lblExtraProp;
        private Image imgSelected;
        private Button btnSelected;
        private NormalItem normalItem;
        private bool bSelected;
    }

    /// <summary>
    /// Quality ceilings for auto smelting. The numbers are compared with an item's iColorLevel and
    /// saved as ints through Config, so they must match the item colour levels.
    /// </summary>
    private enum QUALITYTYPE
    {
        ORANGE = 4,
        PURPLE = 3,
        BLUE = 2,
        GREEN = 1
    }
}
