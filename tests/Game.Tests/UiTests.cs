// The game's UI framework (UIManager, PanelLogic, UIBase) with real panels of src/ on the Unity stand-in:
// missing prefabs load as blank placeholders, so the panels open as the program opens them.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Headless;
using UnityEngine.UI;
using Xunit;

public class UiTests
{
    /// <summary>What the first scene and GameUnity.InitGUI give the UI: a run folder, the resource loader, the UI camera and UIManager.</summary>
    static void NewStage()
    {
        string dir = Path.Combine(Path.GetTempPath(), "uitests_" + Guid.NewGuid().ToString("N"));
        Host.Reset();
        Host.Init(dir);
        new GameObject("GameLoader").AddComponent<LocalResourceLoader>();
        // GameEntry.Run: the pools' root (PoolManagerUtils.Init registers its tables once a process).
        if (PoolManagerUtils.poolmanager is null)
            PoolManagerUtils.Init();
        else if (PoolManagerUtils.poolmanager == null)
            PoolManagerUtils.poolmanager = new GameObject("PoolManager");
        GameObject root = new GameObject("UIRoot"), cam = new GameObject("UICamera");
        cam.tag = "UICamera";
        cam.AddComponent<Camera>();
        cam.transform.SetParent(root.transform);
        // UIManager.Init fills static registries with Dictionary.Add, so it runs once a process;
        // later stages only attach the manager again, as Init does.
        if (UIManager.GetPanelLayer(typeof(LoginPanel).ToString()) == UILayer.None)
            UIManager.Init();
        else
        {
            root.AddComponent<UIManager>();
            UIManager.uiCamera = cam.GetComponent<Camera>();
        }
    }

    static T Open<T>(params object[] args) where T : PanelLogic
    {
        UIManager.CreatePanel<T>(true, args);
        for (int i = 0; i < 10 && !UIManager.HasPanel<T>(); i++)
            Host.Step(1f / 30f);
        T panel = UIManager.GetPanelScript<T>();
        Assert.True(panel != null && panel.isShowing, typeof(T) + " did not open");
        return panel;
    }

    /// <summary>What the start's "click PATH" does.</summary>
    static void Click(GameObject go)
    {
        var data = new PointerEventData(EventSystem.current);
        ExecuteEvents.Execute(go, data, ExecuteEvents.pointerDownHandler);
        ExecuteEvents.Execute(go, data, ExecuteEvents.pointerUpHandler);
        ExecuteEvents.Execute(go, data, ExecuteEvents.pointerClickHandler);
    }

    [Fact]
    public void NormalPanelHidesThePreviousOneAndItsCloseButtonGoesBack()
    {
        NewStage();
        // The offline hang-up report the server pushes, then the marriage hint over it.
        OfflineHangUpPanel offline = Open<OfflineHangUpPanel>();
        PreMarryPanel marry = Open<PreMarryPanel>();
        Assert.Equal((int)UILayer.Normal, marry.UIFlag);
        Assert.False(offline.isShowing);
        Assert.False(offline.gameObject.activeSelf);
        Assert.Same(offline, UIManager.GetPanelScript<OfflineHangUpPanel>());

        Click(marry.transform.Find("BG/Middle/CloseBtn").gameObject);
        Assert.False(marry.isShowing);
        Assert.True(offline.isShowing && offline.gameObject.activeSelf);
        // A hidden Normal panel stays loaded and the same one opens again.
        Assert.Same(marry, Open<PreMarryPanel>());
        Assert.False(offline.isShowing);
    }

    [Fact]
    public void TopPanelsSortInOpenOrderAndAreDestroyedOnHide()
    {
        NewStage();
        // The login screen's notice, then an escort's colour reveal.
        NoticePanelU notice = Open<NoticePanelU>(NoticePanelU.NoticeStyle.NOTICE, null, null);
        EscortLevelUpPanel escort = Open<EscortLevelUpPanel>(0, 0);
        Assert.Equal(new[] { 200, 202 }, new[] { notice.GetComponent<Canvas>().sortingOrder, escort.GetComponent<Canvas>().sortingOrder });

        UIManager.HidePanel(notice);
        Host.Step(1f / 30f);
        Assert.Null(UIManager.GetPanelScript<NoticePanelU>());
        Assert.True(notice == null);
        Assert.Equal(200, escort.GetComponent<Canvas>().sortingOrder);
        NoticePanelU again = Open<NoticePanelU>(NoticePanelU.NoticeStyle.NOTICE, null, null);
        Assert.Equal(202, again.UIFlag);
    }

    [Fact]
    public void BoundButtonRunsOnceAndWaitsOutItsCooldown()
    {
        NewStage();
        OfflineHangUpPanel panel = Open<OfflineHangUpPanel>();
        Button btn = panel.transform.Find("Bottom/ComfireBtn").gameObject.GetComponent<Button>();
        int clicks = 0;
        panel.BindButton(btn, () => clicks++, UIBase.ButtonAniType.shake, true, 0.5f);
        Click(btn.gameObject);
        Click(btn.gameObject);
        Assert.Equal(1, clicks);
        Host.RunFor(0.3f);
        Click(btn.gameObject);
        Assert.Equal(1, clicks);
        Host.RunFor(0.3f);
        Click(btn.gameObject);
        Assert.Equal(2, clicks);
        // Binding again (isClear) replaces the action instead of adding to it.
        panel.BindButton(btn, () => clicks += 10, UIBase.ButtonAniType.none);
        Host.RunFor(0.6f);
        Click(btn.gameObject);
        Assert.Equal(12, clicks);
        Assert.True(panel.isShowing);
    }

    [Fact]
    public void EscortColourRevealRunsItsCoroutinesAndCloses()
    {
        NewStage();
        // CRoleObject opens it when the escort's colour goes up: old colour, new colour.
        EscortLevelUpPanel panel = Open<EscortLevelUpPanel>(1, 3);
        for (int i = 0; i < panel.colors.Length; i++)
            panel.colors[i].transform.position = new Vector3(i, 0, 0);
        Host.RunFor(1f);
        Assert.Equal(string.Empty, panel.desc.text);
        for (int i = 0; i < 400 && panel.desc.text.Length == 0; i++)
            Host.Step(1f / 30f);
        Assert.Equal("EscortLevelUpPanel_Desc", panel.desc.text);
        Assert.Equal(panel.colors[3].transform.position, panel.selected.transform.position);
        Click(panel.transform.Find("CloseBtn").gameObject);
        Assert.Null(UIManager.GetPanelScript<EscortLevelUpPanel>());
    }
}
