/*
 * Shows ways to raise combat power: a row of type tabs, a list of suggested activities for the
 * selected tab, stage buttons for level ranges, and a rating of the role's power against the
 * recommended power for its level. OnOpen adds any missing tabs, selects the first type, and
 * rebuilds the stage buttons and rating. Selecting a tab returns the current activity entries,
 * destroys their stars and builds new ones. Activity entries come from a prefab pool created in
 * OnInit and destroyed in OnClose, while tab, stage and star objects are instantiated directly.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class PromotePowerPanel : PanelLogic
{
    Button closeBtn;
    Transform itemContainer;
    GameObject itemPrefab;
    List<GameObject> itemList;
    GameObject starPrefab;
    List<GameObject> starList;
    GameObject btnPrefab;
    Transform btnPrefabContainer;
    List<GameObject> btnPrefabList;
    GameObject levelBtnPrefab;
    Transform prefabContainer;
    List<GameObject> levelPrefabList;
    Transform selectBtn;
    Button evaluateBtn;
    Text curLevel;
    Text recommendPower;
    Text curFightPower;
    Text evaluateText;
    GameObject evaluateObj;
    /// <summary>
    /// Tracks whether the rating tips object is shown; the evaluate button flips it.
    /// </summary>
    bool isOpen;

    public PromotePowerPanel(string name)
       : base("PromotePowerPanel")
    {
    }

    protected override void OnInit()
    {
        base.OnInit();
        isOpen = false;
        levelPrefabList = new List<GameObject>();
        btnPrefabList = new List<GameObject>();
        starList = new List<GameObject>();
        itemList = new List<GameObject>();
        starPrefab = gameObject.FindChild("StarItem");
        curFightPower = gameObject.FindChild<Text>("curFightPower");

        recommendPower = gameObject.FindChild<Text>("recomendPower");
       

        closeBtn = gameObject.FindChild<Button>("closeBtn");
        itemContainer = gameObject.FindChild<Transform>("Content");
        itemPrefab = gameObject.FindChild("PromotePowerItem");
        btnPrefab = gameObject.FindChild("btnPrefab");
        levelBtnPrefab = gameObject.FindChild("LevelBtn01");
        curLevel = gameObject.FindChild<Text>("MyCurrentLevel");
        evaluateBtn = gameObject.FindChild<Button>("PinFenBtn");
        evaluateText = gameObject.FindChild<Text>("evaluateText");
        prefabContainer = gameObject.FindChild<Transform>("prefabContainer");
        selectBtn = gameObject.FindChild<Transform>("BtnSelected");
        btnPrefabContainer = gameObject.FindChild<Transform>("btnPrefabContainer");
        evaluateObj = gameObject.FindChild("PingFenTips");

        BindButton(closeBtn, HideSelf);

        BindButton(evaluateBtn, () =>
        {
            evaluateObj.SetActive(!isOpen);
            isOpen = !isOpen;
        });
        // Pool for activity entries: InitActivityList pops entries from it and RecycleItemList
        // pushes them back.
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_PromotePower, itemPrefab, false);
    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        InitTotalType();
        ShowBaseInfo();
    }
    private void InitTotalType()
    {
        // Tab buttons are kept across opens and only the missing ones are created; the first type
        // must exist or types[0] throws.
        List<int> types = TemplateManager.GetTemplateData<PromoteActivityData>().GetTotalType();
        for (int i = btnPrefabList.Count; i < types.Count; i++)
        {
            // Copied to a local so each tab's click handler keeps its own type rather than sharing
            // the loop index.
            int type = types[i];
            GameObject btn = GameObject.Instantiate(btnPrefab);
            btn.SetActive(true);
            btn.transform.AttachTo(btnPrefabContainer);
            btnPrefabList.Add(btn);
            Text btnText = btn.FindChild<Text>("Text");
            btnText.text = TextManager.GetUIString(((PromoteType)types[i]).ToString());
            BindButton(btn.GetComponent<Button>(), () =>
            {
                InitActivityList(type);
                // The one selection marker moves under the clicked tab. Making it the first
                // sibling draws it behind the tab's other children.
                selectBtn.AttachTo(btn.transform);
                selectBtn.SetAsFirstSibling();
            });
        }
        InitActivityList(types[0]);
        selectBtn.AttachTo(btnPrefabList[0].transform);
        selectBtn.SetAsFirstSibling();
    }

    private void ShowBaseInfo()
    {
        UIHelp.ShowLevel(curLevel, false, "PromotePowerPanel_CurLevel");
        UIHelp.ShowPower(recommendPower, TemplateManager.GetTemplateData<LevelFightPowerData>().GetTemplate(ObjectManager.mRole.mLevel).Power, string.Empty);
        UIHelp.ShowSelfPower(curFightPower, string.Empty);
        //评价
        float a = (float)ObjectManager.mRole.power / (float)TemplateManager.GetTemplateData<LevelFightPowerData>().GetTemplate(ObjectManager.mRole.mLevel).Power;
        if (a < 0.4f)
        {
            evaluateText.text = TextManager.GetUIString("PromotePanel_Progress");
        }
        else if (a < 0.8f)
        {
            evaluateText.text = TextManager.GetUIString("PromotePanel_Pass");
        }
        else
        {
            evaluateText.text = TextManager.GetUIString("PromotePanel_Perfect");
        }

        // Stage buttons are destroyed and rebuilt on every open, so their highlight follows the
        // current level.
        for (int i = 0; i < levelPrefabList.Count; i++)
        {
            GameObject.Destroy(levelPrefabList[i]);
        }
        levelPrefabList.Clear();
        TplPromoteStage[] list = TemplateManager.GetTemplateData<PromoteStageData>().data;
        for (int i = 0; i < list.Length; i++)
        {
            GameObject ins = GameObject.Instantiate(levelBtnPrefab);
            levelPrefabList.Add(ins);
            ins.SetActive(true);
            ins.transform.AttachTo(prefabContainer);
            GameObject light = ins.FindChild("btnLight");
            // A stage is lit when the role's level is above its Level or when it is the stage
            // returned for the current level. Only that current stage gets the selected mark.
            light.SetActive(ObjectManager.mRole.mLevel > list[i].Level || list[i] == TemplateManager.GetTemplateData<PromoteStageData>().GetTplDataByLevel(ObjectManager.mRole.mLevel));
            GameObject color = ins.FindChild("btnSelected");
            color.SetActive(list[i] == TemplateManager.GetTemplateData<PromoteStageData>().GetTplDataByLevel(ObjectManager.mRole.mLevel));
            Text text = ins.FindChild<Text>("des");
            text.text = TextManager.GetUIString(list[i].Des);
        }
    }

    private void InitActivityList(int type)
    {
        // Previous entries go back to the pool and their stars are destroyed before the new list
        // is built, because stars are created fresh for each entry.
        RecycleItemList();
        RecycleStarList();
        List<PromoteActivity> activityList = TemplateManager.GetTemplateData<PromoteActivityData>().GetActivityListByType(type);
        // Sorts by Recommend from highest to lowest. List.Sort is not stable, so entries with
        // equal Recommend may come out in any order.
        activityList.Sort((x, y) =>
        {
            if (x.Recommend > y.Recommend)
            {
                return -1;
            }
            else if (x.Recommend < y.Recommend)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        });

        for (int i = 0; i < activityList.Count; i++)
        {
            // An activity whose Type is a known function type needs that function to pass
            // CheckFuncActivity. Any other activity needs the role level to reach LimitLevel, so
            // level 29 against a limit of 30 is skipped.
            if (ObjectManager.mRole.IsContainFuncType(activityList[i].Type))
            {
                //检测活动是否囊括入其中
                if (!ObjectManager.mRole.CheckFuncActivity((CRoleObject.FuncType)activityList[i].Type))
                {
                    continue;
                }
            }
            else
            {
                //活动未被囊括在功能中，那么走等级走
                if (ObjectManager.mRole.mLevel < activityList[i].LimitLevel)
                {
                    continue;
                }
            }
            // Type 17 entries are also skipped while activeMarkID is null or empty.
            if (activityList[i].Type == 17)
            {
                //天界印记，未开启
                if (string.IsNullOrEmpty(ObjectManager.mRole.activeMarkID))
                {
                    continue;
                }
            }

            GameObject itemObj = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_PromotePower);
            itemObj.SetActive(true);
            itemObj.transform.AttachTo(itemContainer);
            // A copy of the index for the click handler, which reads activityList at click time
            // rather than when it is bound.
            int temp = i;
            Text name = itemObj.FindChild<Text>("Name");
            name.text = TextManager.GetUIString(activityList[i].ActivityName);
            UGUISprite image = itemObj.FindChild<UGUISprite>("Icon");
            image.spriteName = activityList[i].SpriteName;
            GameObject timeLimitLable = itemObj.FindChild("TimeLimitTip");
            timeLimitLable.SetActive(false);
            Button btn = itemObj.FindChild<Button>("promoteBtn");
            btn.gameObject.SetActive(true);
            // For activities with SubType 2, the go button shows only while the activity is open,
            // and the time-limit tip shows otherwise. Every other entry keeps the button visible.
            if (activityList[i].ActivityID != 0)
            {
                Activity iter = TemplateManager.GetTemplateData<ActivityData>().GetTemplate(activityList[temp].ActivityID);
                if (iter.SubType == 2)
                {
                    btn.gameObject.SetActive(UtilTools.ActivityIsOpen(activityList[temp].ActivityID));
                    timeLimitLable.SetActive(!UtilTools.ActivityIsOpen(activityList[temp].ActivityID));
                }
            }
            BindButton(btn, () =>
            {
                // An ActivityID of 0 goes through GoParam with the entry's Param. Otherwise the
                // activity template is looked up at click time and passed to OnClickActivity.
                if (activityList[temp].ActivityID == 0)
                {
                    ObjectManager.mRole.GoParam(activityList[temp].Param);
                }
                else
                {
                    Activity iter = TemplateManager.GetTemplateData<ActivityData>().GetTemplate(activityList[temp].ActivityID);
                    ObjectManager.mRole.OnClickActivity(iter);
                }
            });

            GameObject levelupObj = itemObj.FindChild("LevelUpContainer");
            GameObject powerupObj = itemObj.FindChild("PowerUpContainer");
            // Entries with a non-zero ID show a description and one star per Recommend point, so
            // Recommend 3 gives three stars. Entries with ID 0 show a progress bar instead.
            if (activityList[i].ID != 0)
            {
                levelupObj.SetActive(true);
                powerupObj.SetActive(false);
                Transform starContainer = itemObj.FindChild<Transform>("RecommendStars");
                Text desc = itemObj.FindChild<Text>("Desc");
                desc.text = TextManager.GetUIString(activityList[i].ActivityDesc);
                for (int j = 0; j < activityList[i].Recommend; j++)
                {
                    GameObject star = GameObject.Instantiate(starPrefab);
                    star.SetActive(true);
                    star.transform.AttachTo(starContainer);
                    starList.Add(star);
                }
            }
            else
            {
                //权重推荐战力和评分
                levelupObj.SetActive(false);
                powerupObj.SetActive(true);

                //获取活动进度
                int progress = GetProgress((ActivityType)activityList[i].Index);

                // The slider value is progress over the recommended amount for the role's level
                // and this Index, so 150 of 300 gives 0.5, and the Slider clamps values above its
                // maximum. A total of 0 logs a warning and leaves the slider as it was.
                int total = TemplateManager.GetTemplateData<PromotePowerData>().GetPowerByLevel(ObjectManager.mRole.mLevel, activityList[i].Index);
                if (total != 0)
                {
                    Slider slider = itemObj.FindChild<Slider>("RankSlider");
                    slider.value = (float)progress / (float)total;
                }
                else
                {
                    Debug.LogWarning("Index为" + activityList[i].Index + "没有推荐战力");
                }
            }
            // Tracked so that RecycleItemList can return it to the pool on the next tab change or
            // on close.
            itemList.Add(itemObj);
        }
    }

    private void RecycleItemList()
    {
        for (int i = 0; i < itemList.Count; i++)
        {
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_PromotePower, itemList[i]);
        }
        itemList.Clear();
    }

    private void RecycleStarList()
    {
        for (int i = 0; i < starList.Count; i++)
        {
            GameObject.Destroy(starList[i]);
        }
        starList.Clear();
    }


    /// <summary>
    /// Maps each ActivityType to the role statistic that measures it. Types not listed leave
    /// progress at 0, which gives a slider value of 0 when a total exists.
    /// </summary>
    private int GetProgress(ActivityType type)
    {
        int progress = 0;
        switch (type)
        {
            case ActivityType.EquipEnhance: progress = Instance.Get<RoleEquipmentInfo>().GetTotalEquipEnhanceLv(); break;
            case ActivityType.GemMount: progress = Instance.Get<RoleEquipmentInfo>().GetGemPower(); break;
            case ActivityType.EquipClear: progress = Instance.Get<RoleEquipmentInfo>().GetRefinePower(); break;
            case ActivityType.EquipMelt: progress = ObjectManager.mRole.smeltLevel; break;
            case ActivityType.Ride: progress = ObjectManager.mRole.GetMountFight(); break;
            case ActivityType.Mark: progress = Instance.Get<MarkDataView>().GetMarkTotalPower(); break;
            case ActivityType.Skill: progress = Instance.Get<SkillDataView>().GetSkillLevel(); break;
            case ActivityType.Pet: progress = ObjectManager.mRole.GetTotalRoleRatio(); break;
            case ActivityType.Rank: progress = ObjectManager.mRole.mArmyRank; break;
            case ActivityType.GuildSkill: progress = ObjectManager.mRole.passiveSkillRecordData.GetGuildSkillLevel(); break;

            case ActivityType.MeridianLevel: progress = ObjectManager.mRole.meridianLevel; break;
            case ActivityType.EquipMagic: progress = ObjectManager.mRole.GetEquipMagicLevel; break;
            case ActivityType.BianStone: progress = ObjectManager.mRole.MeridianPower; break;
            case ActivityType.MysticalBook: progress = UtilsProp.CalcBattleAbility(ObjectManager.mRole.mysticalBookBaptiseData.GetMysticalBookAttr()); break;

            default: break;
        }
        return progress;
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        // Entries are pushed back into the pool first, then the pool itself is destroyed.
        RecycleItemList();
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_PromotePower);
    }
}
