/*
 * Shows the recharge panel. On open it renders a gold UI effect into a raw image, and once that
 * model is ready it fills a looping horizontal scroll with one pooled PayGoldItem per entry in
 * PlayerInfoData.shopsInfo. OnClose clears the scroll and destroys the item pool and the rendered
 * model.
 */
using UnityEngine;
using UnityEngine.UI;

public class PayPanel : PanelLogic
{
    private Button closeBtn;
    private GameObject payGoldItem;
    private LoopHorizontalScrollRect loopScroll_PayGoldItem;
    ModelUIFactory.UIModelInfo uiModel;
    private RawImage rawImg;

    public PayPanel() : base("PayPanel")
    {

    }

    protected override void OnInit()
    {
        base.OnInit();
        closeBtn = gameObject.FindChild<Button>("CloseBtn");
        payGoldItem = gameObject.FindChild("PayGoldItem");
        rawImg = payGoldItem.FindChild<RawImage>("RawImage");
        loopScroll_PayGoldItem = gameObject.FindChild<LoopHorizontalScrollRect>("PayScrollView");

        BindButton(closeBtn, HideSelf);
    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);

        RoleModel m_playerSelectModel = new RoleModel();
        {
            m_playerSelectModel.modelId = "EUI_Gold";
            m_playerSelectModel.path = ResourceDefine.UIEffectPath;
            m_playerSelectModel.needAssemble = false;
        }

        // The scroll is filled only inside this callback, after the model exists. The callback
        // also stores the model info for OnClose and removes the SpinWithMouse component from the
        // raw image.
        ModelUIFactory
            .CreateUIModel(
            "RenderTextureModel_PayGold",
            rawImg.gameObject,
            rawImg.gameObject,
            m_playerSelectModel, false, uiModel, (ModelUIFactory.UIModelInfo uInfo) => {
                uiModel = uInfo;
                GameObject.Destroy(rawImg.gameObject.GetComponent<SpinWithMouse>());
                LoadPanel();
            });
    }

    protected override void OnClose(bool pushSelf)
    {
        LoopScrollManager.Clear(loopScroll_PayGoldItem);
        UIManager.DestroyPrefabPool(PoolManagerUtils.PoolKey.Prefab_PayGoldItem);
        ModelUIFactory.DestroryUIModel(uiModel);
        // Nulling uiModel means the next OnOpen passes null as the previous model to
        // CreateUIModel.
        uiModel = null;
    }

    private void LoadPanel()
    {
        // OnClose destroys the pool, so after a close the next load builds it again from the
        // PayGoldItem template object.
        if (!PoolManagerUtils.HasPool(PoolManagerUtils.PoolKey.Prefab_PayGoldItem))
        {
            UIManager.CreateUIPrefabPool<PayGoldItem>(PoolManagerUtils.PoolKey.Prefab_PayGoldItem, payGoldItem);
        }

        int count = PlayerInfoData.shopsInfo.Count;

        LoopScrollManager.Start(loopScroll_PayGoldItem, count, LoopScrollCallBack, (item, index) =>
        {
            UIManager.RecycleCommonUI<PayGoldItem>(PoolManagerUtils.PoolKey.Prefab_PayGoldItem, item.gameObject);
        },
        () =>
        {
            return UIManager.LoadCommonUIs<PayGoldItem>(PoolManagerUtils.PoolKey.Prefab_PayGoldItem).gameObject;
        });
    }

    private void LoopScrollCallBack(GameObject item, int index, bool bRefresh)
    {
        PayGoldItem temp = item.GetComponent<PayGoldItem>();
        // Items come from a pool, so each one is initialised and opened again with the shop entry
        // at its scroll index.
        temp.Init();
        temp.Open(PlayerInfoData.shopsInfo[index]);
    }
}
