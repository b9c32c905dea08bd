/*
 * Shows a screen capture from ScreenCapturer as a panel background: opening or refreshing puts the
 * captured texture into the RawImage child, while closing or MineHide drops it and calls
 * ScreenCapturer.RenderScreenCapTexture(true).
 */
using UnityEngine;
using UnityEngine.UI;

public class BackgroundPanel:PanelLogic
{
    private RawImage rawImage;
    public BackgroundPanel()
        : base("BackgroundPanel")
    {

    }

    protected override void OnInit()
    {
        rawImage = this.gameObject.FindChild<RawImage>("RawImage");

        gameObject.SetActive(false);
    }

    protected override void OnOpen(params object[] showParams)
    {
        OnRefresh(showParams);
    }

    protected override void OnRefresh(params object[] showParams)
    {
        rawImage.texture = ScreenCapturer.GetScreenCapTexture();

        rawImage.gameObject.SetActive(true);
    }

    protected override void OnClose(bool pushSelf = true)
    {
        rawImage.texture = null;

        ScreenCapturer.RenderScreenCapTexture(true);
    }

    public void MineHide()
    {
        ScreenCapturer.RenderScreenCapTexture(true);

        // Unlike OnClose, MineHide also deactivates the image and the panel object itself.
        rawImage.gameObject.SetActive(false);

        gameObject.SetActive(false);
    }
}
