/*
 * Drives a panel for worshipping an NPC. Opening it with an NPC object caches that NPC's
 * identifier and position, looks up a worship template by the player's level, attaches a
 * background camera to the NPC's model, and fills in the title, name, costs and two reward lists.
 * Two buttons send a free worship command (type 0) or a paid one (type 1) for that NPC, after
 * checking the remaining daily count and the player's money. The server reply arrives in
 * WorshipCallBack, which either shows an error or plays an effect and, after a delay, opens the
 * reward panel. The animationEnd flag is shared by all of these steps, so only one request is
 * pending at a time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Galletro.Client.Core;
using Galletro.Client.Logic;
using Galletro.Client.Core.Util;

public class WorshipPanel : PanelLogic
{
    private Text rankName;
    private Text playerName;
    private Text worshipNum;
    private Text dayWorshipNum;
    private Text consumeCoin;
    private Transform freeAwardContainer;
    private Transform coinAwardContainer;

    private Button backBtn;
    private Button helpBtn;
    private Button freeWorshipBtn;
    private Button coinWorshipBtn;

    private Camera BGCamera;

    /// <summary>
    /// Times already used today, copied from the role's WorshipTimes property; the remaining count
    /// is maxTimes minus this.
    /// </summary>
    private int worshipCnt;

    private CNpcObject cNpc;

    private TplWorship tplWorship;

    /// <summary>
    /// Every reward icon created by ShowWorshipInfo, kept so OnClose can return them to the pool.
    /// </summary>
    private List<GameObject> normalItems;

    /// <summary>
    /// Local offset and rotation of BGCamera relative to the NPC model; both are set in OnOpen.
    /// </summary>
    private Vector3 cameraPos;
    private Vector3 cameraRot;

    private Button helpCloseBtn;
    private GameObject worshipTipObj;

    /// <summary>
    /// 0 for free and 1 for paid; it is set just before sending so WorshipCallBack can choose the
    /// matching rewards and effect.
    /// </summary>
    private int worshipType;

    /// <summary>
    /// True when no request or reward delay is pending. A button sets it false, and it becomes true
    /// again after a failed money check, after any non-success reply, or when the reward timer
    /// fires.
    /// </summary>
    private bool animationEnd;

    private int maxTimes;

    private GameObject model;

    /// <summary>
    /// World position of the NPC's visual transform when the panel opens; worship effects play
    /// here.
    /// </summary>
    private Vector3 position;

    private Text freeCostItem;

    /// <summary>
    /// Identifier of the NPC, parsed into an ObjectID for each worship command.
    /// </summary>
    private string mstrIdent;

    public WorshipPanel(string name) : base(String.Empty)
    {
    }

    protected override void OnInit()
    {
        base.OnInit();

        animationEnd = true;

        // Daily limit read from game config; it is the denominator of the remaining-count text.
        maxTimes = GameConfigManager.GetIntVal("WorshipTimes");

        normalItems = new List<GameObject>();

        worshipTipObj = this.gameObject.FindChild("What");

        helpCloseBtn = this.gameObject.FindChild<Button>("TipCancelBtn");

        freeCostItem = this.gameObject.FindChild<Text>("freeCostItem");
        consumeCoin = this.gameObject.FindChild<Text>("ConsumeNum");

        rankName = this.gameObject.FindChild<Text>("TitleName");
        playerName = this.gameObject.FindChild<Text>("Name");
        worshipNum = this.gameObject.FindChild<Text>("Time");
        dayWorshipNum = this.gameObject.FindChild<Text>("Chance");
        freeAwardContainer = this.gameObject.FindChild<Transform>("freeAwardContainer");
        coinAwardContainer = this.gameObject.FindChild<Transform>("coinAwardContainer");
        backBtn = this.gameObject.FindChild<Button>("SMCloseBtn");
        helpBtn = this.gameObject.FindChild<Button>("WhatBtn");
        freeWorshipBtn = this.gameObject.FindChild<Button>("freeWorshipBtn");
        coinWorshipBtn = this.gameObject.FindChild<Button>("coinWorshipBtn");
        BGCamera = this.gameObject.FindChild<Camera>("BGCamera");

        // Keeps worshipCnt and the remaining-count text in step with the role's WorshipTimes
        // property.
        BindPropManager.BindProp(ObjectManager.mRole, "WorshipTimes", WorshipNumChanged, true);

        // Server worship replies are routed to WorshipCallBack until OnClose removes this
        // listener.
        Instance.Get<Game>().GetCore().SetMainCustomListener(CallbackDefine.SERVER_CUSTOMMSG_OFFICER_WORSHIP, WorshipCallBack);

        BindButton(backBtn, () =>
        {
            HideSelf();
        }, UIBase.ButtonAniType.shake);

        BindButton(helpCloseBtn, () =>
        {
            worshipTipObj.SetActive(false);
        }, UIBase.ButtonAniType.shake);

        BindButton(helpBtn, () =>
        {
            worshipTipObj.SetActive(true);
        }, UIBase.ButtonAniType.shake);

        BindButton(freeWorshipBtn, () =>
        {
            // Ignores taps while a previous request or its reward delay is still pending.
            if (animationEnd)
            {
                animationEnd = false;
                // Example: with maxTimes 5 and worshipCnt 5, 5 - 5 = 0, so no command is sent and
                // the flag is released. Otherwise the copper cost is the text after the first
                // colon of FreeCostItems, so a value like "x:50" requires 50.
                if (maxTimes - worshipCnt <= 0)
                {
                    animationEnd = true;
                    // 您今日的膜拜次数已用完
                    SystemText.ShowNoneSystemText(TextManager.GetUIString("WorshipPanel_NoHaveCnt"), true);
                }
                else if (ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_COPPER, int.Parse(tplWorship.FreeCostItems.Split(':')[1]), true, () =>
                {
                    // Same send as the branch below; when this lambda runs is decided inside
                    // HaveEnoughMoney.
                    worshipType = 0;
                    // 膜拜指令
                    GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_OFFICER_WORSHIP, ObjectID.FromString(mstrIdent), 0);
                }))
                {
                    worshipType = 0;
                    // 膜拜指令
                    GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_OFFICER_WORSHIP, ObjectID.FromString(mstrIdent), 0);
                }
                else
                {
                    // Not enough money, so release the flag and let the player try again.
                    animationEnd = true;
                }
            }
        }, UIBase.ButtonAniType.shake);

        BindButton(coinWorshipBtn, () =>
        {
            // Same flow as the free button, but it checks trade silver against costItems and sends
            // type 1.
            if (animationEnd)
            {
                animationEnd = false;
                if (maxTimes - worshipCnt <= 0)
                {
                    animationEnd = true;
                    // 您今日的膜拜次数已用完
                    SystemText.ShowNoneSystemText(TextManager.GetUIString("WorshipPanel_NoHaveCnt"), true);
                }
                else if (ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER, int.Parse(tplWorship.costItems.Split(':')[1]), true, () =>
                {
                    worshipType = 1;
                    // 膜拜指令
                    GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_OFFICER_WORSHIP, ObjectID.FromString(mstrIdent), 1);
                }))
                {
                    worshipType = 1;
                    // 膜拜指令
                    GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_OFFICER_WORSHIP, ObjectID.FromString(mstrIdent), 1);
                }
                else
                {
                    animationEnd = true;
                }
            }
        }, UIBase.ButtonAniType.shake);
    }

    private void BeWorshipNumChanged(IGameSceneObject sceneObj)
    {
        int worshipValue = 0;
        // The count displayed is the NPC's WorshipValue, not the player's count.
        sceneObj.QueryPropInt("WorshipValue", ref worshipValue);

        worshipNum.text = string.Format(TextManager.GetUIString("WorshipPanel_Desc01"), worshipValue);
    }

    private void WorshipNumChanged(IGameSceneObject sceneObj)
    {
        sceneObj.QueryPropInt("WorshipTimes", ref worshipCnt);

        // Shows remaining over max; with 2 of 5 used, the text built is "3/5".
        dayWorshipNum.text = string.Format(TextManager.GetUIString("WorshipPanel_Desc02"), UtilTools.StringBuilder(maxTimes - worshipCnt, "/", maxTimes));
    }

    private void WorshipCallBack(int nid, VarList args, object context)
    {
        int index = 0;
        // The first integer of the reply is the result code.
        EmResult result = (EmResult)args.GetInt32(index++);
        switch (result)
        {
            // 膜拜成功
            case EmResult.EM_WORSHIP_RESULT_SUCCEED:
                List<PackDataViewBaseItem> items;
                // worshipType still holds the value set when this request was sent.
                if (worshipType == 0)
                {
                    items = AwardManager.ConvertToList(tplWorship.freeGainItems);
                    Instance.Get<EffectControl>().PlayPosEffect("EModel_Worship02", position);
                }
                else
                {
                    items = AwardManager.ConvertToList(tplWorship.costGainItems);
                    Instance.Get<EffectControl>().PlayPosEffect("EModel_Worship03", position);
                }
                
                // Replacing an existing timer means only one delayed reward popup is pending.
                if (TimerManager.IsHaveTimer("WorshipEffect"))
                {
                    TimerManager.Destroy("WorshipEffect");
                }
                // After 1.5 seconds, WorshipEffectCallBack receives items as args[0].
                TimerManager.AddDelayTimer("WorshipEffect",1.5f, WorshipEffectCallBack, items);
                break;
            case EmResult.EM_WORSHIP_RESULT_FAILED:
                animationEnd = true;
                SystemText.ShowNoneSystemText(TextManager.GetUIString("EM_WORSHIP_RESULT_FAILED"), true);
                break;
            case EmResult.EM_WORSHIP_RESULT_TARGET_NOT_FOUND:
                animationEnd = true;
                SystemText.ShowNoneSystemText(TextManager.GetUIString("EM_WORSHIP_RESULT_TARGET_NOT_FOUND"), true);
                break;
            case EmResult.EM_WORSHIP_RESULT_TARGET_ERROR:
                animationEnd = true;
                SystemText.ShowNoneSystemText(TextManager.GetUIString("EM_WORSHIP_RESULT_TARGET_ERROR"), true);
                break;
            case EmResult.EM_WORSHIP_RESULT_TIMES_LIMIT:
                animationEnd = true;
                SystemText.ShowNoneSystemText(TextManager.GetUIString("EM_WORSHIP_RESULT_TIMES_LIMIT"), true);
                break;
            case EmResult.EM_WORSHIP_RESULT_LACK_RESOURCE:
                // No message here; only the flag is released.
                animationEnd = true;
                //资源不足的报错逻辑在客户端已经处理完毕
                break;
            case EmResult.EM_WORSHIP_RESULT_DIS_TO_FAR:
                animationEnd = true;
                SystemText.ShowNoneSystemText(TextManager.GetUIString("WorshipResult_ToFar"), true);
                break;
            // Unknown result codes just release the flag.
            default:
                animationEnd = true;
                break;
        }
    }

    private void WorshipEffectCallBack(params object[] args)
    {
        // The flag is released only now, so the buttons stay blocked for the whole effect delay.
        animationEnd = true;
        List<PackDataViewBaseItem> items = args[0] as List<PackDataViewBaseItem>;
        UIManager.CreatePanel<TaskAwardPanel>(true, items, TaskAwardPanel.AwardType.Worship, true);
    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);

        UIManager.VisibleCG(true, true, false);

        if (showParams != null)
        {
            // showParams[0] is expected to be the CNpcObject being worshipped. cNpc is later read
            // by SetCameraPos and ShowWorshipInfo without a null check.
            cNpc = showParams[0] as CNpcObject;
            position = cNpc.mVisualTrans.position;
            mstrIdent = cNpc.mstrIdent;
            BindPropManager.BindProp(cNpc, "WorshipValue", BeWorshipNumChanged, true);

            // The cost and reward template depends on the player's current level.
            tplWorship = TemplateManager.GetTemplateData<WorshipData>().GetTplWorshipByLevel(ObjectManager.mRole.mLevel);
        }
        cameraPos = new Vector3(-1.02f, 2.71f, 3.06f);
        cameraRot = new Vector3(2.017f, 166.5f, 0);

        // Must run after cNpc is set, since the model lookup uses its identifier.
        SetCameraPos(BGCamera.transform);

        ShowWorshipInfo();
    }

    private void SetCameraPos(Transform t)
    {
        // If no model is registered for this NPC, the camera is left where it is.
        if (SpecialCullingManager.woshipNpcModelDic.TryGetValue(cNpc.mstrIdent, out model))
        {
            // Parenting to the model makes the camera follow it, using the local pose from OnOpen.
            t.SetParent(model.transform);
            t.localPosition = cameraPos;
            t.localEulerAngles = cameraRot;
            t.gameObject.SetActive(true);
        }
    }

    private void ShowWorshipInfo()
    {
        string key = string.Empty;
        // Kings get a nation-specific title key for nations 1 and 2. For any other nation, key
        // stays empty. Every other worship type uses its enum name as the key.
        if (cNpc.worshipType == EmWorshipType.EM_WORSHIP_TYPE_KING)
        {
            if (cNpc.Nation == 1)
            {
                key = "WorshipType_King1";
            }
            else if (cNpc.Nation == 2)
            {
                key = "WorshipType_King2";
            }
        }
        else
        {
            key = cNpc.worshipType.ToString();
        }

        rankName.text = TextManager.GetUIString(key);
        playerName.text = cNpc.Name;
        // Both cost labels show the text after the first colon of the cost strings.
        consumeCoin.text = tplWorship.costItems.Split(':')[1];
        freeCostItem.text = tplWorship.FreeCostItems.Split(':')[1];
        // Each open creates fresh icons; OnClose recycles them, so they do not pile up.
        List<PackDataViewBaseItem> freeItems = AwardManager.ConvertToList(tplWorship.freeGainItems);
        for (int i = 0; i < freeItems.Count; i++)
        {
            NormalItem normalItem = UIManager.CreateNormalItem(freeItems[i].itemInfo, freeItems[i].StackNumber);
            normalItem.gameObject.SetActive(true);
            normalItem.transform.AttachTo(freeAwardContainer);
            normalItems.Add(normalItem.gameObject);
        }

        // Semicolons are turned into commas before parsing the paid reward list for display.
        List<PackDataViewBaseItem> coinItems = AwardManager.ConvertToList(tplWorship.costGainItems.Replace(';', ','));
        for (int i = 0; i < coinItems.Count; i++)
        {
            NormalItem normalItem = UIManager.CreateNormalItem(coinItems[i].itemInfo, coinItems[i].StackNumber);
            normalItem.gameObject.SetActive(true);
            normalItem.transform.AttachTo(coinAwardContainer);
            normalItems.Add(normalItem.gameObject);
        }
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        // Unbinds the same property handlers that were bound in OnOpen and OnInit.
        BindPropManager.UnBindProp(cNpc, "WorshipValue", BeWorshipNumChanged);
        BindPropManager.UnBindProp(ObjectManager.mRole, "WorshipTimes", WorshipNumChanged);
        Instance.Get<Game>().GetCore().RemoveMainCustomListener(CallbackDefine.SERVER_CUSTOMMSG_OFFICER_WORSHIP, WorshipCallBack);

        for (int i = 0; i < normalItems.Count; i++)
        {
            // Icons go back to the NormalItem pool instead of being destroyed.
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, normalItems[i]);
        }
        normalItems.Clear();

        UIManager.VisibleCG(false, false, false);

        // Takes the camera back from the NPC model so it is not left under an object this panel
        // does not own.
        BGCamera.transform.SetParent(this.transform);
        BGCamera.gameObject.SetActive(false);
    }
}
