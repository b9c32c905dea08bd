/*
 * Shows either a notice or a paged user protocol, both read from NoticeDataManager. OnOpen takes a
 * style alone, or a style plus protocol and notice callbacks, which UpdateContext stores after
 * clearing the previous ones. The confirm button runs only the callback for the shown style.
 * Clicking the background may first open quality selection, then runs both callbacks and hides the
 * panel. Protocol pages are stepped through curPage, kept within the available pages, and
 * UpdateProtocolContent redraws the text and arrow buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class NoticePanelU : PanelLogic
{
    public enum NoticeStyle
    {
        NOTICE = 0,
        PROTOCOL = 1,
    }
    
    public System.Action callback_protocol;
    public System.Action callback_notice;

    private NoticeInfo NoticeStr;
    private NoticeInfo ProtocolStr;

    GameObject pagePart = null;
    Button btnLast = null;
    Button btnNext = null;
    private int curPage;

    protected NoticePanelU()
        : base("NoticePanelU")
    {

    }

    protected override void OnOpen(params object[] showParams)
    {
        base.OnOpen(showParams);
        if (showParams.Length == 1)
        {
            // A single parameter carries only the style, with no callbacks.
            UpdateContext((NoticeStyle)showParams[0], null, null);
        }
        else if(showParams.Length == 3)
        {
            // Three parameters are the style, then the protocol callback, then the notice
            // callback, in UpdateContext's order.
            UpdateContext((NoticeStyle)showParams[0], (System.Action)showParams[1], (System.Action)showParams[2]);
        }
        else
        {
            LogSystem.Log("NoticePanelU ShowParams Error");
        }
    }

    protected override void OnInit()
   {
         base.OnInit();

         BindButton(gameObject.FindChild<Button>("BG"), () =>
         {
             // On a first run the quality selection panel is created before the callbacks run.
             if (SystemSetting.First)
             {
                 UIManager.CreatePanel<QualitySelectPanel>();
             }

            if(this.callback_notice != null)
            {
                this.callback_notice();
            }

            if (this.callback_protocol != null)
            {
                this.callback_protocol();
            }

            HideSelf();
         });

         pagePart = gameObject.FindChild("TweenRoot/PagePart");
        btnLast = pagePart.FindChild<Button>("LastBtn");
        btnNext = pagePart.FindChild<Button>("NextBtn");
        BindButton(btnLast, OnClickLastBtn);
        BindButton(btnNext, OnClickNextBtn);
    }

    /// <summary>
    /// Clearing the callbacks first stops a later open that passes nulls from reusing handlers from
    /// an earlier open.
    /// </summary>
    private void ClearStrContext()
    {
        NoticeStr = null;
        ProtocolStr = null;
        this.callback_protocol = null;
        this.callback_notice = null;
    }


    public void UpdateContext(NoticeStyle ns, System.Action protocolAct, System.Action noticeAct)
    {
        ClearStrContext();

        if (noticeAct != null)
        {
            this.callback_notice = noticeAct;
        }

        if (protocolAct != null)
        {
            this.callback_protocol = protocolAct;
        }

        switch (ns)
        {
            case NoticeStyle.NOTICE:
                pagePart.SetActive(false);
                // With no notices loaded, the default title and content from the UI strings are
                // shown; otherwise only the first notice is used.
                if (NoticeDataManager.NoticeInfos.Count == 0)
                {
                    BindText("Title", TextManager.GetUIString("NoticePanel_DefaultNoticeTitle"));
                    BindText("content", TextManager.GetUIString("NoticePanel_DefaultNoticeContent"));
                    BindText("BtnText", "NoticePanel_NoticeBtn");
                }
                else
                {
                    NoticeStr = NoticeDataManager.NoticeInfos[0];
                    BindText("Title", NoticeStr.strName);
                    BindText("content", NoticeStr.strText);
                    BindText("BtnText", "NoticePanel_NoticeBtn");
                }
                
                BindButton("ConfirmBtn", OnClickNoticeBtn);

                break;
            case NoticeStyle.PROTOCOL:
               pagePart.SetActive(true);
                // Every protocol open starts again at the first page.
                this.curPage = 0;
                if (NoticeDataManager.Protocol.Count == 0)
                {
                    BindText("Title", TextManager.GetUIString("NoticePanel_DefaultProtocalTitle"));
                }
                else
                {
                    ProtocolStr = NoticeDataManager.Protocol[0];
                    BindText("Title", ProtocolStr.strName);
                }
                BindText("BtnText", "NoticePanel_ProtocolBtn");

                BindButton("ConfirmBtn", OnClickProtocolBtn);

                UpdateProtocolContent();

                break;
            default:
                LogSystem.Log("OnOpen - showParams Error");
                break;
        }
    }


    private void OnClickProtocolBtn()
    {
        if (this.callback_protocol != null)
        {
            this.callback_protocol();
        }
    }

    private void OnClickNoticeBtn()
    {
        if (this.callback_notice != null)
        {
            this.callback_notice();
        }
    }


    private void OnClickLastBtn()
    {
        // Steps back one page and stops at 0.
        this.curPage = this.curPage > 0 ? --this.curPage : 0;

        UpdateProtocolContent();
    }


    private void OnClickNextBtn()
    {
        // Steps forward and stops at the last page; with three pages, index 2 stays 2.
        this.curPage = (this.curPage < NoticeDataManager.Protocol.Count - 1) ? ++this.curPage : NoticeDataManager.Protocol.Count - 1;

        UpdateProtocolContent();
    }


    private void UpdateProtocolContent()
    {
        // Without protocol data, the default text is shown and both arrows are hidden.
        if (NoticeDataManager.Protocol.Count == 0)
        {
            BindText("content", TextManager.GetUIString("NoticePanel_DefaultProtocalContent"));

            this.btnLast.gameObject.SetActive(false);
            this.btnNext.gameObject.SetActive(false);
        }
        else
        {
            ProtocolStr = NoticeDataManager.Protocol[this.curPage];
            BindText("content", ProtocolStr.strText);

            // The arrows hide at the ends: previous on page 0, next on the last page.
            this.btnLast.gameObject.SetActive(this.curPage != 0);
            this.btnNext.gameObject.SetActive(this.curPage != (NoticeDataManager.Protocol.Count - 1));
        }

        // Page numbers are shown one-based.
        BindText("CurIndex", (this.curPage + 1).ToString());
    }
}
