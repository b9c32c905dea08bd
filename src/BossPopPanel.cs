/*
 * Pops up details for a growing boss: name, power, level, award items and a 3D model drawn on a
 * RawImage. Opening only sends the boss id to the server. The panel fills in later, when
 * WorldBossManager invokes OnGetBorderBossInfo, which is registered in OnInit and removed in
 * OnClose. That callback looks up the template by id and level, then RefreshUI writes the texts,
 * takes pooled NormalItem entries for the awards and starts an asynchronous model load. OnClose
 * returns the pooled items and destroys the model.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Galletro.CommonValueDefine;


public class BossPopPanel : PanelLogic
{
    private Text textPower;
    private Text textName;
    private Text textLevel;
    private RawImage bossModel;
    private Transform normalItemParent;

    /// <summary>
    /// Set only by the server callback and null until the first reply arrives; RefreshUI reads it
    /// without a check, so it must run only after a successful lookup.
    /// </summary>
    private BossGrowTpl bossData;

    private List<NormalItem> listNormalItems;

    private ModelUIFactory.UIModelInfo uiModel;

    public BossPopPanel() : base("BossPopPanel")
    {

    }

    protected override void OnInit()
    {
        base.OnInit();
        // Keeps an already existing list if OnInit runs again.
        if (listNormalItems == null)
        {
            listNormalItems = new List<NormalItem>();
        }
        textPower = base.gameObject.FindChild<Text>("Root/BG/FightStr/Value");
        textName = base.gameObject.FindChild<Text>("Root/BG/NameStr");
        textLevel = base.gameObject.FindChild<Text>("Root/BG/LevelStr/Value");
        bossModel = base.gameObject.FindChild<RawImage>("Root/BG");
        normalItemParent = base.gameObject.FindChild<Transform>("Root/BG/Scroll View/Viewport/Content");

        Button mask = base.gameObject.FindChild<Button>("Root");
        // The root object works as a click-anywhere mask that hides the panel.
        BindButton(mask, HideSelf, UIBase.ButtonAniType.none, true);

        WorldBossManager.GrowBossInfoCallBack.AppendCalls(new UserDelegate.OnCallBack(OnGetBorderBossInfo));
        //关闭按钮
        Button btnClose = base.gameObject.FindChild<Button>("Root/BG/BtnClose");
        BindButton(btnClose, HideSelf, UIBase.ButtonAniType.shake);
    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);

        // Exactly one parameter, the boss id, is accepted; any other count hides the panel at
        // once.
        if (showParams.Length != 1)
        {
            LogSystem.Log("BossPopPanel OpenParam Error");
            HideSelf();
            return;
        }

        string bossId = showParams[0].ToString();

        if (!string.IsNullOrEmpty(bossId))
        {
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_QUERY_GROW_BOSS,
                new object[] { bossId.ToString() });
        }
        else
        {
            HideSelf();
            return;
        }
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);

        // A new delegate for the same method on the same instance compares equal to the one
        // appended in OnInit.
        WorldBossManager.GrowBossInfoCallBack.RemoveCalls(new UserDelegate.OnCallBack(OnGetBorderBossInfo));
        if(listNormalItems != null && listNormalItems.Count > 0)
        {
            for(int i = 0; i < listNormalItems.Count; i++)
            {
                UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem,
                    listNormalItems[i].gameObject);
            }
            listNormalItems.Clear();
        }
        ModelUIFactory.DestroryUIModel(uiModel);
        uiModel = null;
    }

    //更新UI表现
    void RefreshUI()
    {
        BindText(textName, TextManager.GetNameString(bossData.ID));
        BindText(textPower, bossData.Power);
        UIHelp.ShowOtherLevel(textLevel, bossData.DisplayLevel, false);

        RefreshAwardItems();

        RefreshModel();
    }

    void RefreshAwardItems()
    {
        // Each award entry is added to listNormalItems so OnClose can return it to the pool.
        List<PackDataViewBaseItem> baseItemList = AwardManager.ConvertToList(bossData.AwardID);
        for (int i = 0; i < baseItemList.Count; i++)
        {
            NormalItem item = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);

            item.gameObject.transform.AttachTo(normalItemParent);
            item.gameObject.SetActive(true);
            NormalItem.NormalItemParam param = new NormalItem.NormalItemParam()
            {
                itemInfo = baseItemList[i].itemInfo,
                showTip = true
            };
            item.Open(param);

            listNormalItems.Add(item);
        }
    }

    void RefreshModel()
    {
        var modelInfo = new RoleModel();
        modelInfo.modelId = bossData.Model;
        modelInfo.needAssemble = false;
        // The current uiModel is passed in, and the finished model arrives later through the
        // callback.
        ModelUIFactory.CreateUIModel("RenderTextureModel", bossModel.gameObject, bossModel.gameObject, modelInfo, false, uiModel, (ModelUIFactory.UIModelInfo uInfo) =>
        {
            // If the panel is no longer available when loading finishes, the new model is
            // destroyed instead of being kept.
            if (UIManager.GetPanelScript<BossPopPanel>() == null)
            {
                ModelUIFactory.DestroryUIModel(uInfo);
                return;
            }
            uiModel = uInfo;
            bossModel.gameObject.SetActive(true);
            gameObject.SetActive(true);
        });
    }

    /// <summary>
    /// 获得boss信息回调
    /// </summary>
    /// <param name="args"></param>
    void OnGetBorderBossInfo(params System.Object[] args)
    {
        // Expects the boss id at index 0 and the level at index 1. The level must be a boxed int,
        // or the cast throws.
        if (args.Length != 2)
        {
            return;
        }
        var bossId = args[0].ToString();
        var lv = (int)args[1];

        // The template key joins id and level with an underscore; boss "1001" at level 5 looks up
        // "1001_5".
        bossData = TemplateManager.GetTemplateData<BossGrowData>().GetTemplate(bossId + "_" + lv);
        // An id/level pair with no template closes the panel instead of showing stale data.
        if(bossData == null)
        {
            HideSelf();
            return;
        }
        RefreshUI();
    }


}
