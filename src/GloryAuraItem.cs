/*
 * One glory aura slot that responds to short taps and long presses. In CHOOSE mode it loads the
 * aura by id, and a release within 1.5 seconds of the press sends the choice through
 * MessageHandler and hides the slot. In Tips mode it is opened with no id and shows the lock.
 * While a loaded slot is held longer than 1.5 seconds, Update asks GuildFightingPanel to open its
 * glory aura tips view, once per press.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GloryAuraItem : SubPanelLogic,IPointerUpHandler,IPointerDownHandler
{
    public enum GloryAuraType
    {
        CHOOSE,
        Tips,
        NULL
    } 

    private Image imageIcon;
    private GameObject goLock;

    public GuildFightingPanel guildFightingPanel;

    private int group;
    private GloryAuraConfigTpl data;
    /// <summary>
    /// Set once the tips view has been opened for the current press; cleared on release.
    /// </summary>
    private bool bShowTips;
    /// <summary>
    /// True only after aura data has loaded, so locked or empty slots never open tips.
    /// </summary>
    private bool bOpen;

    private bool isDown;
    private float clickTime;

    private GloryAuraType itemType = GloryAuraType.NULL;

    #region 系统函数

    void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
    {
        isDown = true;
        clickTime = Time.time;
    }

    void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
    {
        isDown = false;
        bShowTips = false;
        // A release after more than 1.5 seconds counts as a long press and sends no choice.
        if (Time.time - clickTime <= 1.5f)
        {
            if (itemType == GloryAuraType.CHOOSE)
            {
                MessageHandler.OnLogicChooseGloryAura(data.ID);
                Hide();
            }
        }
    }

    protected override void OnInit()
    {
        base.OnInit();

        imageIcon = gameObject.FindChild<Image>("Icon");
        goLock = gameObject.FindChild("Lock");
    }

    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);

        if (args.Length > 0)
        {
            // CHOOSE also needs the aura id in args[1]; Tips ignores any further arguments.
            itemType = (GloryAuraType)args[0];
            if(itemType == GloryAuraType.CHOOSE)
            {
                ShowGloryAura(args[1].ToString());
            }else if (itemType == GloryAuraType.Tips)
            {
                ShowTipsGloryAura("");
            }
        }
        else
        {
            Hide();
            LogSystem.Log("GloryAuraItem OpenParam Error");
        }
    }
    
    protected override void OnClose()
    {
        base.OnClose();
    }

    void Update()
    {
        // Runs every frame, but bShowTips limits it to one open per press.
        if (isDown && (Time.time - clickTime) > 1.5f && !bShowTips && bOpen)
        {
            GuildFightingPanel guildFightingPanel = UIManager.GetPanelScript<GuildFightingPanel>();
            if(guildFightingPanel != null)
            {
                guildFightingPanel.OpenSubUI(GuildFightingPanel.SubUIType.GloryAuraTips);
            }
            bShowTips = true;
        }
    }

    #endregion

    #region 外部接口

    public void ShowGloryAura(string id)
    {
        // Without an id or matching data the slot is hidden and bOpen is left as it was.
        if (string.IsNullOrEmpty(id))
        {
            Hide();
            return;
        }

        data = TemplateManager.GetTemplateData<GloryAuraConfigData>().GetGloryAura(id);

        if (data == null)
        {
            Hide();
            return;
        }

        goLock.SetActive(false);

        BindImage(imageIcon, data.Path);
        bOpen = true;
    }

    public void ShowTipsGloryAura(string id)
    {
        if (string.IsNullOrEmpty(id))
        {
            goLock.SetActive(true);
        }else
        {
            data = TemplateManager.GetTemplateData<GloryAuraConfigData>().GetGloryAura(id);

            if (data == null)
            {
                Hide();
                return;
            }

            goLock.SetActive(false);

            BindImage(imageIcon, data.Path);
            bOpen = true;
        }
    }
    #endregion
}
