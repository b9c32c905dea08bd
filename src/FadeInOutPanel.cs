/*
 * Fades a full-screen image to black and back around a cutscene, and stops the main camera from
 * rendering anything while the screen is black. The static OnCGStart and OnCGOver create the panel
 * through UIManager if it does not exist yet, then pass work to private handlers that set the
 * starting colour and run the tween. When the fade-in completes, it saves the camera's culling
 * mask once into static state and sets the mask to zero. OnCGOver or OnCGOverNow later restores
 * that mask and clears the flag.
 */
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;

public class FadeInOutPanel : PanelLogic
{
    private Image BG;
    private float fadeTime;
    /// <summary>
    /// Static, so the mask saved by one fade-in can be restored later by OnCGOver or OnCGOverNow. A
    /// second fade-in that completes before a restore keeps the mask already saved.
    /// </summary>
    private static int lastCullMark;
    private static bool hasCullMark;

    public FadeInOutPanel(string name) : base("FadeInOutPanel") { }

    protected override void OnInit()
    {
        // One second, shared by the fade-in and fade-out tweens.
        fadeTime = 1f;
        BG = gameObject.FindChild<Image>("BG");
    }

    protected override void OnOpen(object[] showParams)
    {

    }

    public void FadeIn(System.Action callback)
    {
        BG.DOColor(Color.black, fadeTime).OnComplete(() =>
        {
            if (!hasCullMark)
            {
                lastCullMark = Camera.main.cullingMask;
                hasCullMark = true;
            }
            // A culling mask of 0 renders no layers, so only UI drawn by other cameras stays
            // visible while the screen is black.
            Camera.main.cullingMask = 0;
            if (callback != null)
                callback();
        });
    }

    public void ChangeLayer()
    {
        // Unity layers are set per GameObject and are not inherited, so the child image needs its
        // own assignment.
        gameObject.layer = GameLayer.Layer_Dialogue;
        BG.gameObject.layer = GameLayer.Layer_Dialogue;
    }

    public void FadeOut()
    {
        //安全机制，关闭克隆动画
        BG.DOKill(false);//只杀死动画，OnComplete事件不执行
        // HideSelf runs only when this tween reaches its end.
        BG.DOColor(Color.clear, fadeTime).OnComplete(HideSelf);
    }

    public static void OnCGStart(System.Action callback = null)
    {
        if (!UIManager.HasPanel<FadeInOutPanel>())
            UIManager.CreatePanel<FadeInOutPanel>();
        // The callback travels in the args array and arrives as args[0] in the private overload.
        UIManager.CallPanelFunc<FadeInOutPanel>(OnCGStart, callback);
    }

    static void OnCGStart(PanelLogic panel, params object[] args)
    {
        if (panel != null)
        {
            ((FadeInOutPanel)panel).BG.color = Color.clear;
            ((FadeInOutPanel)panel).FadeIn(args[0] as System.Action);
        }
    }

    public static void OnCGOver()
    {
        if (!UIManager.HasPanel<FadeInOutPanel>())
            UIManager.CreatePanel<FadeInOutPanel>();
        UIManager.CallPanelFunc<FadeInOutPanel>(OnCGOver);
    }

    static void OnCGOver(PanelLogic panel, params object[] args)
    {
        if (panel != null)
        {
            ((FadeInOutPanel)panel).BG.color = Color.black;
            ((FadeInOutPanel)panel).FadeOut();
            // The mask is restored as soon as the fade-out begins, so the scene is already visible
            // behind the image while it fades.
            if (hasCullMark)
            {
                Camera.main.cullingMask = lastCullMark;
                hasCullMark = false;
            }
        }
    }

    /// <summary>
    /// Restores the camera at once, with no tween and without creating the panel.
    /// </summary>
    public static void OnCGOverNow()
    {
        if (hasCullMark)
        {
            Camera.main.cullingMask = lastCullMark;
            hasCullMark = false;
        }
    }
}
