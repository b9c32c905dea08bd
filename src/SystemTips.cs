/*
 * Shows a pop-up with a title and scrollable body text, closed from either the close button or the
 * backing panel. OnInit binds the child widgets, then each OnOpen fills the texts and replays a
 * short scale bounce on the animated root.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// 系统提示弹窗（统一风格）
/// </summary>
public class SystemTips : PanelLogic
{
    private Text labTitle;
    private Text labContent;
    private Button _mbtnClosed;
    private Button maskClosedBtn;
    private GameObject ani;

    public SystemTips() : base("SystemTips")
    {
    }

    protected override void OnInit()
    {
        BindObjs();
    }

    private void BindObjs()
    {
        labTitle = gameObject.FindChild<Text>("TweenRoot/Title/TitleText");
        labContent = gameObject.FindChild<Text>("TweenRoot/Scroll View/Viewport/content");

        _mbtnClosed = gameObject.FindChild<Button>("TweenRoot/BtnClose");
        maskClosedBtn = gameObject.FindChild<Button>("Panel");
        ani = gameObject.FindChild("TweenRoot");

        BindButton(_mbtnClosed, HideSelf, UIBase.ButtonAniType.shake);
        BindButton(maskClosedBtn, HideSelf, UIBase.ButtonAniType.shake);

    }

    /// <summary>传参：arge[0]=标题，arge[1]=正文</summary>
    protected override void OnOpen(object[] arge)
    {
        // With fewer than two arguments, the texts keep whatever an earlier opening set, and no
        // animation plays.
        if (arge.Length < 2) { return; }

        labTitle.text = arge[0].ToString();
        // Turns each backslash-n escape sequence into a real line break.
        labContent.text = arge[1].ToString().Replace("\\n", "\n");
        PlayDotween(ani);
    }

    protected void PlayDotween(GameObject go)
    {
        var asset = Resources.Load(string.Empty);
        // The root shrinks to 0.9, grows to 0.95, shrinks to 0.9 and settles at full size. Each
        // step is chained through OnComplete, for 0.25 seconds in all.
        go.transform.DOScale(0.9f, 0.05f).OnComplete(() =>
        {
            go.transform.DOScale(0.95f, 0.05f).OnComplete(() =>
            {
                go.transform.DOScale(0.9f, 0.05f).OnComplete(() =>
                {
                    go.transform.DOScale(1f, 0.1f);
                });
            });
        });
    }


    protected override void OnClose(bool pushSelf)
    {
    }
}
