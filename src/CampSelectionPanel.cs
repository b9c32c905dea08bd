/*
 * Lists the applicants for an official selection in a recycled vertical scroll view and lets the
 * player vote for one or open their profile. It can also show an apply button that asks for
 * confirmation and checks the gold cost before sending. OnInit builds the applicant pool from a
 * template child and binds the role's VoteNum property to the remaining-votes label. OnOpen sends
 * two lookup requests, but rows are only drawn when RefreshApplyers is called. OnClose clears the
 * scroll, destroys the pool and unbinds the property.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Galletro.Client.Core;
using static MessageDefine;

public class CampSelectionPanel : PanelLogic
{
    /// <summary>
    /// The label shows MaxVoteNum minus the role's VoteNum. With VoteNum 0 it shows a blue "1" of
    /// 1; with VoteNum 1 it shows a red "0" of 1.
    /// </summary>
    const int MaxVoteNum = 1;

    private Button mBtnClosed;
    private Button mBtnApply;
    private Text lblApply;
    private Text lblApplyNum;
    private GameObject applyCost;
    private Text lblApplyCost;

    private GameObject mApplyerItem;
    private LoopVerticalScrollRect mLoopScrollRect;

    public List<CampBattleApplyer> mApplyers = new List<CampBattleApplyer>();
    public CampSelectionPanel() : base("CampSelectionPanel")
    { }

    protected override void OnInit()
    {
        base.OnInit();
        mBtnClosed = FindChild<Button>(gameObject, "MaskBG/Top/CloseBG/BtnClose");
        mBtnApply = FindChild<Button>(gameObject, "MaskBG/Buttom/ApplyBtn");
        lblApply = FindChild<Text>(gameObject, "MaskBG/Buttom/ApplyBtn/Text");
        lblApplyNum = FindChild<Text>(gameObject, "MaskBG/Buttom/Time");
        mApplyerItem = FindChild(gameObject, "MaskBG/Buttom/Layer3/ApplyerItem");
        mLoopScrollRect = FindChild<LoopVerticalScrollRect>(gameObject, "MaskBG/Buttom/Layer3/Scroll View");
        applyCost = FindChild(gameObject, "MaskBG/Buttom/Coin");
        lblApplyCost = FindChild<Text>(gameObject, "MaskBG/Buttom/Coin/Text");
        // The pool is created from the hidden template row; the scroll's create and return
        // callbacks pop from it and push back to it.
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_CampBattleApplyer, mApplyerItem, true);

        // Called once with null so the label is filled before any property change arrives.
        OnVoteNumCallBack(null);
        BindPropManager.BindProp(ObjectManager.mRole, "VoteNum", OnVoteNumCallBack, true);
        BindButtons();
    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        // The cost text comes from the same config entry that the apply click parses as an
        // integer.
        lblApplyCost.text = GameConfigManager.GetConfigDataById("OfficialApplyCost");
        MessageHandler.OnLogicLoopupApplyState();
        MessageHandler.OnLogicLookupApply();
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        LoopScrollManager.Clear(mLoopScrollRect);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_CampBattleApplyer);
        BindPropManager.UnBindProp(ObjectManager.mRole, "VoteNum", OnVoteNumCallBack);
    }

    private void BindButtons()
    {
        BindButton(mBtnClosed, delegate () {
            HideSelf();
        }, UIBase.ButtonAniType.shake);
    }

    public void OnVoteNumCallBack(IGameSceneObject sceneObject)
    {
        int voteNum = 0;
        ObjectManager.mRole.mDataObject.QueryPropInt("VoteNum", ref voteNum);
        if (voteNum >= MaxVoteNum)
        {
            lblApplyNum.text = string.Format(TextManager.GetUIString("CampSelectionPanel_VoteNum"), LabelTool.RedString((MaxVoteNum - voteNum).ToString()), MaxVoteNum);
        }
        else
        {
            lblApplyNum.text = string.Format(TextManager.GetUIString("CampSelectionPanel_VoteNum"), LabelTool.BlueString((MaxVoteNum - voteNum).ToString()), MaxVoteNum);
        }
    }

    public void SetApplyBtn(bool visible, bool bApply = false)
    {
        // Whatever the caller asks, the button stays hidden unless the role's official state is
        // NATION_OFFICIAL_apply.
        if (ObjectManager.mRole.officialState != ENationOfficialState.NATION_OFFICIAL_apply)
            visible = false;
        mBtnApply.gameObject.SetActive(visible);
        // Earlier click handlers are dropped on every call, so repeated calls never stack more
        // than one apply action. In the already-applied state the button keeps no handler at all.
        mBtnApply.onClick.RemoveAllListeners();
        // The cost badge is hidden by default and shown only in the not-yet-applied state.
        applyCost.gameObject.SetActive(false);
        if (visible)
        {
            if (bApply)
            {
                lblApply.text = TextManager.GetUIString("CampSelectionPanel_HasApply");
            }
            else
            {
                applyCost.gameObject.SetActive(true);
                lblApply.text = TextManager.GetUIString("CampSelectionPanel_Apply");
                BindButton(mBtnApply, delegate () {
                    // int.Parse throws if the config value is not a plain integer.
                    int cost = int.Parse(GameConfigManager.GetConfigDataById("OfficialApplyCost"));
                    var msg_content = string.Format(TextManager.GetUIString("CampSelectionPanel_ApplyTip"), cost);
                    SystemPrompt.ShowMsgBox("UI_Tips", msg_content, PromptType.Style.CANCEL_OK, (data) => {
                        // After OK, the request is sent only if the role has at least that much
                        // gold; otherwise the confirmation simply closes without any effect.
                        if (ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_Gold, cost))
                        {
                            MessageHandler.OnLogicApply();
                        }
                    });
                }, UIBase.ButtonAniType.shake);
            }
        }
    }

    public void RefreshOfficalState()
    {
        mBtnApply.gameObject.SetActive(false);
    }

    public void RefreshApplyers(List<CampBattleApplyer> applyers)
    {
        // The list is kept by reference, not copied, and the scroll is cleared and restarted so
        // its item count matches the new list.
        mApplyers = applyers;
        LoopScrollManager.Clear(mLoopScrollRect);
        InitLoopScroll();
    }

    void InitLoopScroll()
    {
        // The scroll is given the row count, a fill callback, a callback that pushes a released
        // row back to the pool, and one that pops a new row from it.
        LoopScrollManager.Start(mLoopScrollRect, mApplyers.Count, FreshApplyerItemsCallBack,
            delegate (Transform item, int index) {
                PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_CampBattleApplyer, item.gameObject);
            },
            delegate () {
                return PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_CampBattleApplyer);
            });
    }

    void FreshApplyerItemsCallBack(GameObject item, int index, bool bRefresh)
    {
        // Rows are reused for different indexes, so the children are looked up and the buttons
        // rebound on every fill. Earlier bindings on a reused row are handled inside BindButton.
        var Rank = FindChild<Text>(item.transform.gameObject, "Rank");
        var Name = FindChild<Text>(item.transform.gameObject, "Name");
        var VoteNum = FindChild<Text>(item.transform.gameObject, "VoteNum");
        var Guild = FindChild<Text>(item.transform.gameObject, "Guild");
        var LookBtn = FindChild<Button>(item.transform.gameObject, "LookBtn");
        var VoteBtn = FindChild<Button>(item.transform.gameObject, "VoteBtn");

        Rank.text = mApplyers[index].rank.ToString();
        Name.text = mApplyers[index].name;
        VoteNum.text = mApplyers[index].count.ToString();
        Guild.text = mApplyers[index].GuildName;

        BindButton(VoteBtn, delegate()
        {
            SystemPrompt.ShowMsgBox(TextManager.GetString("SystemPrompt_UI00031"), TextManager.GetString("CampBattleSelectionPanel_VoteTip"),
                  PromptType.Style.CANCEL_OK, (data) => {
                      // The applicant's name, passed as argsOk, comes back as okParam and is
                      // converted with WideStr.Make before the vote is sent.
                      MessageHandler.OnLogicVoteSelection(WideStr.Make((string)data.okParam));
                  }, argsOk: mApplyers[index].name);
        }, UIBase.ButtonAniType.none);

        BindButton(LookBtn, delegate ()
        {
            ThirdRolePanel.Show(mApplyers[index].name);
            HideSelf(true);
        }, UIBase.ButtonAniType.none);
    }
}
