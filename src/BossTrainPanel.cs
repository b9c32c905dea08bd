/*
 * Lets the player spend one of two currencies to train the invading boss. The panel shows the
 * boss's HP, remaining and total training counts, and the reward items for each option. OnInit
 * asks the server for the current training info. ShowBossTrainInfo and BossTainSuccess are public
 * entry points that take server replies as a VarList plus an offset. On open, the background
 * camera is parented to the NPC's model at a fixed local pose, and the reward lists for templates
 * 0 and 1 are built. A training request stores the chosen template in curData, which
 * BossTainSuccess later reads to show the reward, so a success reply is only handled correctly
 * after TrainBoss has run.
 */
using System.Collections.Generic;
using Galletro.Client.Core.Util;
using UnityEngine.UI;
using UnityEngine;
using Galletro.CommonValueDefine;
using Galletro.Template;

public class BossTrainPanel : PanelLogic
{
    Button closeBtn;
    Text bossHp;
    Text trainTimes;
    Text trainTotalTimes;
    Transform copperItems;
    Transform silverItems;
    Text copper;
    Text silver;
    Button copperBtn;
    Button silverBtn;
    Camera BGCamera;
    Vector3 cameraPos;
    Vector3 cameraRot;
    /// <summary>
    /// Trainings used so far; the remaining count shown is maxTimes minus this value.
    /// </summary>
    int curTims;
    int totalTimes;
    int curHP;
    Button helpBtn;
    /// <summary>
    /// Training cap from game config, read once in OnInit.
    /// </summary>
    int maxTimes;
    TplBossTrain copperData;
    TplBossTrain silverData;
    /// <summary>
    /// Set by TrainBoss and read by BossTainSuccess; null until a train button has been pressed.
    /// </summary>
    TplBossTrain curData;//当前需要消耗的

    List<GameObject> itemList;
    public BossTrainPanel(string name) : base("BossTrainPanel")
    {

    }
    protected override void OnInit()
    {
        itemList = new List<GameObject>();
        maxTimes = GameConfigManager.GetIntVal("BossTrainTimes");
        base.OnInit();
        closeBtn = base.gameObject.FindChild<Button>("SMCloseBtn");
        bossHp = base.gameObject.FindChild<Text>("curBossHp");
        trainTimes = base.gameObject.FindChild<Text>("Chance");
        trainTotalTimes = base.gameObject.FindChild<Text>("Time");
        copperItems = base.gameObject.FindChild<Transform>("freeAwardContainer");
        silverItems = base.gameObject.FindChild<Transform>("coinAwardContainer");
        copper = base.gameObject.FindChild<Text>("freeCostItem");
        silver = base.gameObject.FindChild<Text>("ConsumeNum");
        copperBtn = base.gameObject.FindChild<Button>("freeWorshipBtn");
        silverBtn = base.gameObject.FindChild<Button>("coinWorshipBtn");
        BGCamera = base.gameObject.FindChild<Camera>("BGCamera");
        helpBtn = base.gameObject.FindChild<Button>("WhatBtn");

        BindButton(closeBtn, HideSelf, UIBase.ButtonAniType.shake);
        BindButton(helpBtn, () =>
        {
            UIManager.CreatePanel<HelpPromotePanel>(true, new object[] { "BossTrainHelp" });
        }, UIBase.ButtonAniType.shake);
        BindButton(copperBtn, () => { TrainBoss(0); }, UIBase.ButtonAniType.shake);
        BindButton(silverBtn, () => { TrainBoss(1); }, UIBase.ButtonAniType.shake);

        // The info request is sent once at init, not on each open; its reply fills HP and counts
        // through ShowBossTrainInfo.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_BOSS_INVADE,
            new object[] { (int)BossInvadeFunType.GetTrainInfo });
    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        // showParams[0] should be the NPC whose model the camera follows. With `as`, any other
        // object becomes null and the later mFBX access throws.
        CNpcObject npc = showParams[0] as CNpcObject;
        UIManager.VisibleCG(true, true);
        cameraPos = new Vector3(2.38f, 3.05f, 3.5f);
        cameraRot = new Vector3(2.01f, 230f, 0f);
        // Parenting to the NPC model makes the stored position and rotation local to that model.
        SetCamera(BGCamera.transform, npc.mFBX.transform);
        ShowBossTrainCost();
    }

    void SetCamera(Transform t, Transform parent)
    {
        t.transform.SetParent(parent);
        t.transform.localPosition = cameraPos;
        t.transform.localEulerAngles = cameraRot;
        t.gameObject.SetActive(true);
    }
    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        for (int i = 0; i < itemList.Count; i++)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, itemList[i]);
        }
        itemList.Clear();
        UIManager.VisibleCG(false, false);
        // Moves the camera back under the panel and hides it, so it does not stay attached to the
        // NPC model after closing.
        BGCamera.transform.SetParent(base.transform);
        BGCamera.gameObject.SetActive(false);
    }

    /// <summary>
    /// 各自前端的消耗
    /// </summary>
    /// <param name="id"></param>
    void TrainBoss(int id)
    {
        // Id 0 is the copper option and 1 the silver option, matching the two buttons bound in
        // OnInit.
        curData = TemplateManager.GetTemplateData<BossInvadeTrainData>().GetTemplate(id);
        // The request is sent only if the template exists and the role can pay its cost; otherwise
        // the press does nothing. The message carries the template's CapitalType, not the id.
        if (curData != null && ObjectManager.mRole.HaveEnoughMoney((MoneyRecordData.CapitalType)curData.CapitalType, curData.CapitalCost))
        {
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_BOSS_INVADE,
            new object[] { (int)BossInvadeFunType.Train, curData.CapitalType });
        }
    }

    public void BossTainSuccess(VarList args, int index)
    {
        SystemText.ShowNoneSystemText("BossInvade_Success");
        // The server reports only the HP gained, and the counts are raised locally; curHP 100 with
        // addHp 20 and curTims 2 becomes 120 and 3.
        int addHp = args.GetInt32(index++);
        curHP += addHp;
        curTims++;
        totalTimes++;
        RefreshBossTrainInfo();
        List<PackDataViewBaseItem> items = AwardManager.ActivityToAward(curData.Reward);
        UIManager.CreatePanel<TaskAwardPanel>(true, new object[] { items, TaskAwardPanel.AwardType.activity });
    }

    public void ShowBossTrainInfo(VarList args, int index)
    {
        curHP = args.GetInt32(index++);
        curTims = args.GetInt32(index++);
        totalTimes = args.GetInt32(index++);
        RefreshBossTrainInfo();
    }

    private void RefreshBossTrainInfo()
    {
        bossHp.text = string.Format(TextManager.GetUIString("BossInvade_BossHP"), curHP);
        // With maxTimes 5 and curTims 3, this shows 2 remaining out of 5.
        trainTimes.text = string.Format(TextManager.GetUIString("BossInvade_CurTimes"), maxTimes - curTims, maxTimes);
        trainTotalTimes.text = string.Format(TextManager.GetUIString("BossInvade_TotalTimes"), totalTimes);
    }

    void ShowBossTrainCost()
    {
        // Templates 0 and 1 must exist. Their rewards go into separate containers but are tracked
        // together in itemList so OnClose can return every entry.
        copperData = TemplateManager.GetTemplateData<BossInvadeTrainData>().GetTemplate(0);
        List<PackDataViewBaseItem> copperAwards = AwardManager.ActivityToAward(copperData.Reward);
        for (int i = 0; i < copperAwards.Count; i++)
        {
            NormalItem item = UIManager.CreateNormalItem(copperAwards[i].itemInfo
                , copperAwards[i].StackNumber);
            item.gameObject.SetActive(true);
            item.transform.AttachTo(copperItems);
            itemList.Add(item.gameObject);
        }

        silverData = TemplateManager.GetTemplateData<BossInvadeTrainData>().GetTemplate(1);
        List<PackDataViewBaseItem> silverAwards = AwardManager.ActivityToAward(silverData.Reward);
        for (int i = 0; i < silverAwards.Count; i++)
        {
            NormalItem item = UIManager.CreateNormalItem(silverAwards[i].itemInfo
                , silverAwards[i].StackNumber);
            item.gameObject.SetActive(true);
            item.transform.AttachTo(silverItems);
            itemList.Add(item.gameObject);
        }

        copper.text = copperData.CapitalCost.ToString();
        silver.text = silverData.CapitalCost.ToString();
    }
}
