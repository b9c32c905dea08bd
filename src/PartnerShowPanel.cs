/*
 * Shows a result panel for one partner after an Active or Awake operation. On open it renders the
 * partner's model into a RawImage, plays a spawn effect and then a type-specific effect, and fills
 * fight value and property texts. It also shows gift icons for Active or the awaken skill for
 * Awake. OnInit looks up the UI nodes once and subscribes to partner property changes; OnOpen
 * expects the show type at index 0 and the partner view data at index 1. OnClose destroys the
 * model and effect and unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class PartnerShowPanel : PanelLogic
{
    /// <summary>
    /// Filled from the children of MaskBG/LastProp in hierarchy order, then passed by ref to the
    /// role, which may replace the list.
    /// </summary>
    private List<Text> lastPropertyList;            //武将变化前数据
    private List<Text> curPropertyList;             //武将变化后数据
    private Transform mEffectLocation;              // 特效位置
    private Text textLastFightValue;                // 变化前战力
    private Text textCurFightValue;                 // 变化后战力
    private GameObject fightValueArrow;             // 显示战力箭头
    private RawImage mRoleImage;                    // 武将图标
    private Transform giftsParent;                  // 赐予材料父节点
    private GameObject skillPart;                   // 技能部分
    private Text textSkillDesc;                     // 技能描述
    private Image imgSkill;                         // 技能头像

    /// <summary>
    /// Passed to CreateUIModel as the existing model, replaced by the loaded result in the
    /// callback, and destroyed then nulled on close.
    /// </summary>
    private ModelUIFactory.UIModelInfo uiModel;     // 武将模型
    private PartnerDataViewObjectItem curOperateRole;//当前操作的武将数据接口
    private PartnerShowType showType;               // 显示面板的类型(进阶，突破)

    /// <summary>
    /// Holds only the type-specific effect from OnEffectLoaded, because the EUI_RoleRenovate spawn
    /// effect is not stored.
    /// </summary>
    private GameObject effectGO;                    // 特效预设

    protected PartnerShowPanel() : base("RoleShowPanel")
    {
        
    }

    protected override void OnInit()
    {
        base.OnInit();
        BindButton("ConfirmBtn", OnClickConfrimBtn, ButtonAniType.shake, false, false, 118);
        mRoleImage = Extensions.FindChild<RawImage>(gameObject, "MaskBG/RoleImage");
        mEffectLocation = Extensions.FindChild<Transform>(gameObject, "MaskBG/EffectLocation");
        textLastFightValue = Extensions.FindChild<Text>(gameObject, "MaskBG/Power/PowerText");
        // The current value text and the arrow live under the previous value's text, so hiding the
        // arrow also hides the current value.
        textCurFightValue = Extensions.FindChild<Text>(gameObject, "MaskBG/Power/PowerText/Arrow/PowerText");
        fightValueArrow = Extensions.FindChild(gameObject, "MaskBG/Power/PowerText/Arrow");
        giftsParent = Extensions.FindChild<Transform>(gameObject, "MaskBG/Gifts");
        skillPart = Extensions.FindChild(gameObject, "MaskBG/Skill");
        textSkillDesc = Extensions.FindChild<Text>(skillPart, "SkillDesc");
        imgSkill = Extensions.FindChild<Image>(skillPart, "Skill");
        AddRoleListTextComponentToList();

        if (ObjectManager.mRole != null)
        {
            // This subscription is made in OnInit, while the matching unsubscribe happens in
            // OnClose.
            ObjectManager.mRole.RegistOnPartnerPropChangeCallBack(OnPartnerPropChange);
        }
    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        // With fewer than two parameters the panel keeps whatever partner and show type it had
        // from the previous open.
        if (showParams.Length < 2)
        {
            return;
        }

        curOperateRole = showParams[1] as PartnerDataViewObjectItem;
        // showParams[0] must be a boxed PartnerShowType value or something that unboxes to it,
        // otherwise the cast throws InvalidCastException.
        showType = (PartnerShowType)showParams[0];

        // The model id is the star template's Model for this partner and star level plus "_ui"; a
        // Model of "m01" gives "m01_ui".
        string modelName = TemplateManager.GetTemplateData<PartnerStarData>().GetStarInfoByIDAndStarLevel(curOperateRole.partnerID,
            curOperateRole.starLevel).Model + "_ui";
        RoleModel model = new RoleModel();
        model.modelId = modelName;
        model.path = ResourceDefine.RoleModelPath;
        model.needAssemble = false;
        ModelUIFactory.CreateUIModel("RenderTextureModel", mRoleImage.gameObject, mRoleImage.gameObject,
            model, false, uiModel, (uInfo) =>
            {
                // The callback stores the loaded model so OnClose can destroy it, then adds
                // UIModelFrameEvent if it is missing and fires the Show trigger.
                uiModel = uInfo;
                if (uiModel.oModel != null)
                {
                    if (uiModel.oModel.GetComponent<UIModelFrameEvent>() == null)
                    {
                        uiModel.oModel.AddComponent<UIModelFrameEvent>();
                    }
                    Animator animator = uiModel.oModel.GetComponent<Animator>();
                    if (animator != null)
                    {
                        // fireEvents makes the Animator deliver animation events from the Show
                        // clip to components such as UIModelFrameEvent.
                        animator.fireEvents = true;
                        animator.SetTrigger("Show");
                    }
                    else
                    {
                        LogSystem.Log(curOperateRole.partnerID + "Show Not Exist");
                    }
                }

                #region 特效
                Transform flagPoint = Extensions.FindChild<Transform>(uiModel.oRoot, "flagPoint");
                // The type-specific effect is spawned only once this spawn effect has loaded:
                // EUI_Partner03 for Active, EUI_Partner02 for Awake, and none for any other type.
                UtilTools.InstantiateUIEffect(flagPoint, "EUI_RoleRenovate",
                       Vector3.one, Vector3.zero, UIFlag, (go) =>
                       {
                           go.SetActive(true);
                           switch (showType)
                           {
                               case PartnerShowType.Active:
                                   UtilTools.InstantiateUIEffect(mEffectLocation, "EUI_Partner03",
                                       Vector3.one, Vector3.zero, UIFlag, OnEffectLoaded);
                                   break;
                               case PartnerShowType.Awake:
                                   UtilTools.InstantiateUIEffect(mEffectLocation, "EUI_Partner02",
                                       Vector3.one, Vector3.zero, UIFlag, OnEffectLoaded);
                                   break;
                               default:
                                   break;
                           }

                       });
                #endregion

                SoundControl.PlayUIAudio(114); 
            }, ModelRenderType.RenderTexture, 0f, Vector3.zero, Vector3.zero, true
       );

        // For Active only the single current score is shown, matching RefreshFightValue, which
        // fills just the first text in that case.
        fightValueArrow.SetActive(showType != PartnerShowType.Active);
        RefreshFightValue();

        // The lists go by ref, so after this call the fields may point to lists the role built.
        ObjectManager.mRole.RefreshPropertyTextList(showType, curOperateRole, ref lastPropertyList, ref curPropertyList);
        // Gift icons are shown only for Active and the skill block only for Awake, so any other
        // type hides both.
        if (showType == PartnerShowType.Active)
        {
            giftsParent.gameObject.SetActive(true);
            RefreshGiftsItems();
        }
        else
        {
            giftsParent.gameObject.SetActive(false);
        }

        if (showType == PartnerShowType.Awake)
        {
            skillPart.SetActive(true);
            RefreshSkill();
        }
        else
        {
            skillPart.SetActive(false);
        }
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        ModelUIFactory.DestroryUIModel(uiModel);

        // Only the stored type-specific effect is destroyed here.
        if (effectGO != null)
        {
            DestroyUtils.GameDestory(effectGO);
        }

        uiModel = null;
        if (ObjectManager.mRole != null)
        {
            ObjectManager.mRole.UnRegistOnPartnerPropChangeCallBack(OnPartnerPropChange);
        }
    }

    private void OnPartnerPropChange(params object[] args)
    {
        if (curOperateRole == null)
            return;

        string key = args[0].ToString();
        string id = args[1].ToString();
        // Only PetScore changes of the shown partner matter. The entry is reloaded from
        // PartnerDataView so score and lastScore come from the latest object, and an id missing
        // from the dictionary is ignored.
        if (key == PartnerStatEnum.PetScore.ToString() && id == curOperateRole.partnerID)
        {
            if (Instance.Get<PartnerDataView>().dicPartnerDataViewObject.ContainsKey(id))
            {
                curOperateRole = Instance.Get<PartnerDataView>().dicPartnerDataViewObject[id];
                RefreshFightValue();
            }
        }
    }

    //隐藏自身
    private void OnClickConfrimBtn()
    {
        if(UIManager.HasPanel<PartnerPanel>())
        {
            // The open PartnerPanel is told to SetModelShow before this panel hides.
            UIManager.GetPanelScript<PartnerPanel>().SetModelShow();
        }
        HideSelf();
    }

    //特效加载完成后执行
    private void OnEffectLoaded(GameObject go)
    {
        if (go != null)
        {
            effectGO = go;
            
            //调节特效的排序
            UIDepth depth = effectGO.transform.GetChild(0).GetComponent<UIDepth>();
            // Sorting one step above UIFlag draws the effect over this panel's UI. This needs the
            // effect's first child to carry a UIDepth, and Reset applies the new order.
            depth.order = UIFlag + 1;
            depth.Reset();
        }
    }

    //将武将属性列表加载出来
    private void AddRoleListTextComponentToList()
    {
        // The lists are created only if absent. Each child adds one Text entry in hierarchy order,
        // and a child without a Text adds a null entry.
        if (lastPropertyList == null)
        {
            lastPropertyList = new List<Text>();
        }
        if (curPropertyList == null)
        {
            curPropertyList = new List<Text>();
        }

        int i = 0;
        Transform parent = Extensions.FindChild(gameObject, "MaskBG/LastProp").transform;

        for (i = 0; i < parent.childCount; i++)
        {
            lastPropertyList.Add(parent.GetChild(i).GetComponent<Text>());
        }

        parent = Extensions.FindChild(gameObject, "MaskBG/CurProp").transform;
        for (i = 0; i < parent.childCount; i++)
        {
            curPropertyList.Add(parent.GetChild(i).GetComponent<Text>());
        }
    }

    //刷新武将战力数据
    private void RefreshFightValue()
    {
        if (curOperateRole == null)
        {
            return;
        }
        // For Active, the last-value text shows the current score and the current-value text is
        // left as it was.
        if (showType == PartnerShowType.Active)
        {
            textLastFightValue.text = curOperateRole.score.ToString();
        }
        else
        {
            textLastFightValue.text = curOperateRole.lastScore.ToString();
            textCurFightValue.text = curOperateRole.score.ToString();
        }
    }

    //刷新增加上阵材料
    private void RefreshGiftsItems()
    {
        if (curOperateRole == null)
        {
            return;
        }

        List<PartnerGiftRecordItem> itemList = new List<PartnerGiftRecordItem>();

        Dictionary<int, PartnerGiftRecordItem>.Enumerator enumerator = curOperateRole.dicGiftRecord.GetEnumerator();
        while (enumerator.MoveNext())
        {
            // Records with an empty or null id are skipped; three records with one empty id give
            // two icons.
            if (!string.IsNullOrEmpty(enumerator.Current.Value.id))
            {
                itemList.Add(enumerator.Current.Value);
            }
        }

        // Exactly four slots are handled, so giftsParent needs at least four children. Items past
        // the fourth are not shown, and extra children are left untouched.
        for (int i = 0; i < 4; i++)
        {
            if (i < itemList.Count)
            {
                giftsParent.GetChild(i).gameObject.SetActive(true);
                BindImage(Extensions.FindChild<Image>(giftsParent.GetChild(i), "Icon"), ResourceDefine.IconItemPath + 
                    itemList[i].GetTpl().Icon);
            }
            else
            {
                giftsParent.GetChild(i).gameObject.SetActive(false);
            }
        }
    }

    //刷新技能部分
    private void RefreshSkill()
    {
        // The awaken skill is always described at level 1: skill id "s1" reads description pack
        // "s1_1" and the level-1 upgrade template.
        string skillID = curOperateRole.GetPetMainTpl().AwakenSkill;
        PropPack pack = new PropPack(TemplateManager.GetTemplateData<SkillDescPackData>().GetTemplate(skillID + "_" + 1));

        //突破技能数值
        PartnerSkillTpl awakenSkillTpl = TemplateManager.GetTemplateData<PartnerSkillData>().GetSkillUpInfoByIDAndLevel(skillID, 1);
        // The role builds the final text from the localized description and the values in the
        // pack.
        string skillDes = ObjectManager.mRole.ShowSkillDes(TextManager.GetString(awakenSkillTpl.skillDes), pack);
        BindText(textSkillDesc, skillDes);

        PartnerSkillInfoTpl skillInfoTpl = TemplateManager.GetTemplateData<PartnerSkillInfoData>().GetSkillInfoByID(skillID);
        BindImage(imgSkill, ResourceDefine.PetSkillIconPath + skillInfoTpl.Icon);
    }
}
