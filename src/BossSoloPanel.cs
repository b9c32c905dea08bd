/*
 * Shows a solo boss's power, name, level, description, scene, drop rewards and 3D model from a
 * BossClient passed in on open. The challenge button accepts the boss's task. Award entries come
 * from the NormalItem pool and go back to it before each refill and on close. The model loads
 * asynchronously. modelLoadVersion is raised on each load request and on close, so a model is kept
 * only if it comes from the latest request and the panel has not closed since.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Galletro.CommonValueDefine;

public class BossSoloPanel : PanelLogic
{
    Text bossPowerNum;
    Text bossName;
    Text bossLevel;
    Text bossDes;
    Text levelLimits;
    Text recommendPower;
    Button challengeBtn;

    GameObject dropAwardContainer;

    Text curLevel;
    List<GameObject> awardItemList;
    ModelUIFactory.UIModelInfo uiModel;
    /// <summary>
    /// Tag for model loads; a callback whose captured tag no longer matches this value discards its
    /// model.
    /// </summary>
    int modelLoadVersion;
    RawImage bossModel;
    public BossSoloPanel() : base("BossSoloPanel")
    {
    }
    protected override void OnInit()
    {
        base.OnInit();
        bossPowerNum = base.gameObject.FindChild<Text>("BossPowerNum");
        bossName = base.gameObject.FindChild<Text>("BossName");
        bossLevel = base.gameObject.FindChild<Text>("BossLevel");
        bossDes = base.gameObject.FindChild<Text>("bossDes");
        bossModel = base.gameObject.FindChild<RawImage>("model");
        levelLimits = base.gameObject.FindChild<Text>("LevelLimits");
        recommendPower = base.gameObject.FindChild<Text>("RecommendPower");
        challengeBtn = base.gameObject.FindChild<Button>("challengeBtn");
        dropAwardContainer = base.gameObject.FindChild("dropAwardContainer");
        curLevel = base.gameObject.FindChild<Text>("curLevel");
        awardItemList = new List<GameObject>();
        BindButton("closeBtn", HideSelf,UIBase.ButtonAniType.shake, false, false);
    }



    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        // showParams[0] must be a BossClient, since the direct cast throws otherwise.
        BossClient data = (BossClient)showParams[0];
        UIHelp.ShowPower(bossPowerNum, data.Power);
        bossName.text = TextManager.GetNameString(data.Name);
        UIHelp.ShowLimitLevel(bossLevel, data.Level, true);
        bossDes.text = TextManager.GetUIString(data.Desc);
        UIHelp.ShowLimitLevel(levelLimits, data.LimitLevel, false, "WorldBossPanel_LevelLimits");
        // The scene text key is built from the scene id, so SceneID 3 gives "BossSoloScene_3".
        curLevel.text = TextManager.GetString("BossSoloScene_" + data.SceneID);
        UIHelp.ShowPower(recommendPower, data.RecommedPower, "WorldBossPanel_RecommendPower");
        ShowBossAward(data.AwardID);
        ShowBossModel(data.Model, data.Size);
        // The handler captures this open's data, so the button accepts the task of the boss
        // currently shown and then closes the panel.
        BindButton(challengeBtn, () =>
        {
            MessageHandler.OnLogicAcceptFixedTask(data.TaskID);
            HideSelf();
        }, UIBase.ButtonAniType.shake);
    }

    void RecycleAwardItem()
    {
        for (int i = 0; i < awardItemList.Count; i++)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, awardItemList[i]);
        }
        awardItemList.Clear();
    }

    void ShowBossAward(string awardId)
    {
        // Returns the previous rewards to the pool first so reopening does not stack them.
        RecycleAwardItem();
        List<PackDataViewBaseItem> items = AwardManager.ConvertToList(awardId);
        for (int i = 0; i < items.Count; i++)
        {
            NormalItem item = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
            item.gameObject.SetActive(true);
            item.transform.AttachTo(dropAwardContainer.transform);
            NormalItem.NormalItemParam param = new NormalItem.NormalItemParam()
            {
                itemInfo = items[i].itemInfo,
                name = ObjectManager.mRole.GetColorName(items[i].itemInfo),
                showTip = true
            };
            item.Open(param);
            awardItemList.Add(item.gameObject);
        }
    }

    void ShowBossModel(string model, float size)
    {
        var modelInfo = new RoleModel();
        modelInfo.modelId = model;
        modelInfo.needAssemble = false;
        // Captures the new tag. If a second open sets it to 2 and the panel closes, raising it to
        // 3 before the load returns, the callback compares 2 with 3 and destroys the model.
        int version = ++modelLoadVersion;
        ModelUIFactory.CreateUIModel("RenderTextureModel_BossSolo", bossModel.gameObject, bossModel.gameObject, modelInfo, false, uiModel, (ModelUIFactory.UIModelInfo uInfo) =>
        {
            // The loading panel is hidden whether or not the model is kept.
            UIManager.HideUILoadingPanel();
            if (version != modelLoadVersion)
            {
                ModelUIFactory.DestroryUIModel(uInfo);
                return;
            }
            uiModel = uInfo;
            bossModel.gameObject.SetActive(true);
            // Scales the model uniformly by the boss's Size; a Size of 1.5 gives (1.5, 1.5, 1.5).
            uInfo.oModel.transform.localScale = Vector3.one * size;
            gameObject.SetActive(true);
        });
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        RecycleAwardItem();
        ModelUIFactory.DestroryUIModel(uiModel);
        uiModel = null;
        // Invalidates any load still in progress, so its model is destroyed when it arrives.
        modelLoadVersion++;
    }
}
