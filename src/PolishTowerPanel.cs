/*
 * Shows the tower floor the player is on: the floor number, the floor's monster as a
 * render-texture model, the recommended power, and the reward for that floor. It also offers
 * reset, sweep and challenge buttons, each of which sends a world-tower custom message to the
 * server. OnInit finds the widgets, binds the buttons and subscribes to role property changes.
 * Those callbacks move curTower and redraw the floor view through ShowBaseInfo, ShowModel and
 * ShowAwardInfo. OnClose releases the model and pooled items and removes each subscription made in
 * OnInit. Only the award red-point callback is unregistered and never registered again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Galletro.Client.Core;
using Galletro.GameLogic;
using Galletro.CsvData;
using Galletro.ServerDefine;
using UnityEngine.UI;
using Galletro.Template;
using DG.Tweening;
public class PolishTowerPanel : PanelLogic
{
    private RawImage model;
    private Text curLevel;
    private Text monsterName;
    private Text power;
    private Text curMaxLevel;
    private Text resetNum;
    private Transform awardContainer;
    private Button resetBtn;
    private Button sweepBtn;
    private Button challengeBtn;
    private Button closeBtn;
    private Button awardBtn;
    
    /// <summary>
    /// Floor shown and challenged. It is kept between 1 and the number of PolishTowerData
    /// templates, except that ResetNumCallBack sets it straight to 1.
    /// </summary>
    private int curTower;
    /// <summary>
    /// Handle of the current render-texture model. ShowModel passes it in and the creation callback
    /// replaces it; OnClose destroys it and sets it to null.
    /// </summary>
    private ModelUIFactory.UIModelInfo uiModel;
    private TplPolishTower data;
    /// <summary>
    /// Reward item objects taken from the NormalItem pool. They must go back through
    /// RecycleNormalItem rather than be destroyed.
    /// </summary>
    private List<GameObject> normalList;
    private int maxResetNum;
    private GameObject redPoint;
    private Text isFirstPass;
    private Button antiSweep;
    private Button rankBtn;
    private GameObject resetRedPoint;
    private Text myPower;


    public PolishTowerPanel(string name)
        : base("PolishTowerPanel")
    {

    }

    protected override void OnInit()
    {
        // Daily reset cap for the role's VIP level. It is read once here, so it does not change
        // while the panel exists, even if the VIP level changes.
        maxResetNum = TemplateManager.GetTemplateData<VipRightData>().GetVipMaxTimes("vip_tower_reset_num", ObjectManager.mRole.VipLevel);
        // Clamp the recorded floor, for example a current floor of 0 becomes 1. This keeps the
        // later template lookups in range.
        curTower = Mathf.Clamp(ObjectManager.mRole.towerRecordData.GetCurFloor(), 1, TemplateManager.GetTemplateData<PolishTowerData>().GetAll().Length);
        // Created before base.OnInit, so the list already exists for anything that base
        // initialisation may trigger.
        normalList = new List<GameObject>();
        base.OnInit();
        myPower = gameObject.FindChild<Text>("myPower");
        rankBtn = gameObject.FindChild<Button>("rankBtn");
        antiSweep = gameObject.FindChild<Button>("AntiSweepBtn");
        isFirstPass = gameObject.FindChild<Text>("isFirstPass");
        redPoint = gameObject.FindChild("redPoint");
        model = gameObject.FindChild<RawImage>("model");
        curLevel = gameObject.FindChild<Text>("curLevel");
        monsterName = gameObject.FindChild<Text>("monsterName");
        power = gameObject.FindChild<Text>("power");
        curMaxLevel = gameObject.FindChild<Text>("maxLevel");
        awardContainer = gameObject.FindChild<Transform>("awardContainer");
        resetBtn = gameObject.FindChild<Button>("resetBtn");
        sweepBtn = gameObject.FindChild<Button>("sweepBtn");
        challengeBtn = gameObject.FindChild<Button>("challengeBtn");
        resetNum = gameObject.FindChild<Text>("resetNum");
        closeBtn = gameObject.FindChild<Button>("closeBtn");
        awardBtn = gameObject.FindChild<Button>("awardBtn");
        // The reset red point is a child of the reset button, so it is looked up only after
        // resetBtn has been found.
        resetRedPoint = resetBtn.gameObject.FindChild("redPoint");
        BindButton(resetBtn, () =>
        {
            // Remaining resets are the cap minus the resets used. With a cap of 2 and 2 used, this
            // shows the shortage text and sends nothing.
            if (maxResetNum - ObjectManager.mRole.TowerResetNum <= 0)
            {
                SystemText.ShowNoneSystemText(TextManager.GetUIString("ResetNumLack"));
                return;
            }
            SystemPrompt.ShowMsgBox(string.Empty, TextManager.GetUIString("TowerResetHint"), PromptType.Style.CANCEL_OK, (PromptType data) =>
                {
                    // Sub-command 1 asks the server to reset the tower. It is sent only after the
                    // player confirms the prompt.
                    GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_WORLD_TOWER, 1);
                }, limitType: PromptType.LimitTimeType.Sure);
        });
        BindButton(sweepBtn, () =>
            {
                // Same condition that makes the sweep button visible in ShowSweepState, checked
                // again at click time. Sub-command 3 carries no floor.
                if (ObjectManager.mRole.HighestFloor > 0 && curTower <= ObjectManager.mRole.HighestFloor)
                {
                    GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_WORLD_TOWER, 3);
                }
            });
        BindButton(challengeBtn, () =>
            {
                // Sub-command 2 carries the floor currently displayed.
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_WORLD_TOWER, 2, curTower);
            });
        BindButton(awardBtn, () =>
            {
                UIManager.CreatePanel<TowerPassAwardPanel>();
            });
        BindButton(antiSweep, () =>
        {
            SystemText.ShowNoneSystemText(TextManager.GetUIString("TowerSweepCondition"));
        });
        BindButton(rankBtn, () =>
        {
            UIManager.CreatePanel<RankPanel>(true, new object[] { "world_tower_rank_list" });
        });
        BindButton(closeBtn, () =>
        {
            HideSelf();
        });

        // Each binding here is removed in OnClose with the same property name and handler. Keep
        // the two lists in step.
        BindPropManager.BindProp(ObjectManager.mRole, "TowerResetNum", ResetNumCallBack);
        BindPropManager.BindProp(ObjectManager.mRole, "HighestFloor", MaxFloorCallBack, true);
        BindPropManager.BindProp(ObjectManager.mRole, "TowerSweepNum", TowerSweepNumCallBack, true);
        // Sub-command 5 is sent with no argument each time the panel initialises.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_WORLD_TOWER, 5);

        // Fills the remaining-resets text directly from the role's current count.
        resetNum.text = string.Format(TextManager.GetUIString("TowerResetNum"), maxResetNum - ObjectManager.mRole.TowerResetNum);

        ObjectManager.mRole.towerPassRecordData.RegistAwardStateCallBack(RedPointStateChangeCallBack);

        UIHelp.ShowSelfPower(myPower, "PolishTowerPanel_MyPower");
        redPoint.SetActive(ObjectManager.mRole.towerPassRecordData.HasAward());
        ShowSweepState();
        ShowResetRedPoint();
    }


    void TowerSweepNumCallBack(IGameSceneObject sceneObj)
    {
        // A sweep moves the role to a new current floor, so the floor is reclamped. The floor view
        // is redrawn only while the panel is showing.
        curTower = Mathf.Clamp(ObjectManager.mRole.towerRecordData.GetCurFloor(), 1, TemplateManager.GetTemplateData<PolishTowerData>().GetAll().Length);
        if (isShowing) ShowBaseInfo(curTower);
        ShowSweepState();
    }

    void RedPointStateChangeCallBack(params object[] args)
    {
        redPoint.SetActive(ObjectManager.mRole.towerPassRecordData.HasAward());
    }

    /// <summary>
    /// Updates only the best-floor label. The floor view and the sweep buttons are left unchanged.
    /// </summary>
    void MaxFloorCallBack(IGameSceneObject sceneObj)
    {
        int value = 0;
        sceneObj.QueryPropInt("HighestFloor", ref value);
        curMaxLevel.text = string.Format(TextManager.GetUIString("TowerIndex"), value);
    }

    /// <summary>
    /// The two buttons are exclusive: one is shown when curTower is at or below HighestFloor and
    /// above 0, the other when curTower is above HighestFloor. With HighestFloor 0 and curTower 1,
    /// only the anti-sweep hint button shows.
    /// </summary>
    void ShowSweepState()
    {
        sweepBtn.gameObject.SetActive(ObjectManager.mRole.HighestFloor > 0 && curTower <= ObjectManager.mRole.HighestFloor);
        antiSweep.gameObject.SetActive(curTower > ObjectManager.mRole.HighestFloor);
    }

    /// <summary>
    /// After a reset the view returns to floor 1. The remaining text uses the value from the
    /// changed object, for example a cap of 3 with 1 used shows 2.
    /// </summary>
    void ResetNumCallBack(IGameSceneObject sceneObj)
    {
        int value = 0;
        sceneObj.QueryPropInt("TowerResetNum", ref value);
        resetNum.text = string.Format(TextManager.GetUIString("TowerResetNum"), maxResetNum - value);
        curTower = 1;
        ShowBaseInfo(curTower);
        ShowSweepState();
        ShowResetRedPoint();
    }

    void ShowResetRedPoint()
    {
        // Lit whenever at least one reset remains.
        resetRedPoint.SetActive(maxResetNum - ObjectManager.mRole.TowerResetNum > 0);
    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        // Each open redraws the floor from curTower. The model and reward items that OnClose
        // released are rebuilt here.
        ShowBaseInfo(curTower);
        
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        ModelUIFactory.DestroryUIModel(uiModel);
        uiModel = null;
        RecycleNormalItem();
        ObjectManager.mRole.towerPassRecordData.UnRegistAwardStateCallBack(RedPointStateChangeCallBack);
        BindPropManager.UnBindProp(ObjectManager.mRole, "TowerResetNum", ResetNumCallBack);
        BindPropManager.UnBindProp(ObjectManager.mRole, "HighestFloor", MaxFloorCallBack);
        BindPropManager.UnBindProp(ObjectManager.mRole, "TowerSweepNum", TowerSweepNumCallBack);
    }

    public void ShowBaseInfo(int level)
    {
        // Caps the floor at the TowerMaxLevel config value before the template lookup. The
        // caller's curTower itself is not changed.
        if (GameConfigManager.GetIntVal("TowerMaxLevel") < level)
        {
            level = GameConfigManager.GetIntVal("TowerMaxLevel");
        }
        data = TemplateManager.GetTemplateData<PolishTowerData>().GetTemplate(level);
        curLevel.text = string.Format(TextManager.GetUIString("TowerIndex"), level);
        monsterName.text = TextManager.GetNameString(data.MonsterID);
        UIHelp.ShowLimitPower(power,data.RecommendPower, "TowerRecommendPower"); 
        ShowModel(data);
        ShowAwardInfo(data);
    }

    private void ShowModel(TplPolishTower data)
    {
        RoleModel param = new RoleModel();
        // The model id is the third segment of the NPC resource path split on '/'. For example
        // "x/y/z" gives "z", so the path needs at least three segments.
        param.modelId = TemplateManager.GetTemplateData<NpcClientData>().GetTemplate(data.MonsterID).Resource.Split('/')[2];
        param.path = ResourceDefine.NPCPath;
        param.needAssemble = false;
        // Passing the current uiModel in lets the factory work with the existing model. The
        // callback then stores whichever model info it returns.
        ModelUIFactory.CreateUIModel("RenderTextureModel_Tower",
            model.gameObject,
            model.gameObject,
            param,
            false, uiModel, (ModelUIFactory.UIModelInfo uInfo) => { 
                uiModel = uInfo;
            }, ModelRenderType.RenderTexture);
    }

    private void ShowAwardInfo(TplPolishTower data)
    {
        // Returns the previous floor's items to the pool first, so that repeated calls do not pile
        // up items in the container.
        RecycleNormalItem();
        string awardId=string.Empty;
        // The Award field is a comma-separated list of reward ids. Index 0 is used for a floor
        // already passed (curTower at or below HighestFloor), and index 1 for a first pass, which
        // is labelled as such.
        if (ObjectManager.mRole.HighestFloor >= curTower)
        {
            awardId = data.Award.Split(',')[0];
            isFirstPass.text = TextManager.GetUIString("TowerPanel_Pass");
        }
        else
        {
            awardId = data.Award.Split(',')[1];
            isFirstPass.text = TextManager.GetUIString("TowerPanel_FirstPass");
        }
        Reward reward = TemplateManager.GetTemplateData<TowerAwardData>().GetTemplate(awardId);
        List<PackDataViewBaseItem> items = AwardManager.ConvertToList(ObjectManager.mRole.GetReward(reward));
        // Each reward entry becomes one pooled NormalItem under awardContainer. It is tracked in
        // normalList so that it can be recycled later.
        for (int i = 0; i < items.Count; i++)
        {
            NormalItem item = UIManager.CreateNormalItem(items[i].itemInfo, items[i].StackNumber);
            item.gameObject.SetActive(true);
            item.transform.AttachTo(awardContainer);
            normalList.Add(item.gameObject);
        }
    }

    private void RecycleNormalItem()
    {
        for (int i = 0; i < normalList.Count; i++)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, normalList[i]);
        }
        normalList.Clear();
    }

}
