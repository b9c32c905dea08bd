/*
 * One server row on the login screen. OnOpen takes a single ServerInfo; RefreshUI shows its name,
 * state text, status icon and new tag; clicking the row selects it and reports it to loginPanel,
 * which must be assigned before any click and is cleared on close.
 */
using UnityEngine;
using UnityEngine.UI;

public class ServerListItem : SubPanelLogic
{
    GameObject selectGo;
    UGUISprite statusGos;
    Text textServerName;
    Text textState;
    GameObject newGo;
    private ServerInfo data;

    public LoginPanel loginPanel;
    protected override void OnInit()
    {
        base.OnInit();

        this.selectGo = this.gameObject.FindChild("Selected");
        this.textServerName = this.gameObject.FindChild<Text>("ServerNameText");
        this.textState = this.gameObject.FindChild<Text>("StateText");
        this.newGo = this.gameObject.FindChild("New");

        statusGos = this.gameObject.FindChild<UGUISprite>("StatusIcon");

        this.BindButton(this.gameObject.GetComponent<Button>(), () =>
        {
            SetSelected(true);
        });
    }


    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);

        // Anything other than exactly one argument hides the row instead of drawing it.
        if (args.Length != 1)
        {
            LogSystem.Log("ServerListItem OpenParam Error");

            this.Hide();
            return;
        }

        this.data = args[0] as ServerInfo;

        this.RefreshUI();
    }


    protected override void OnClose()
    {
        base.OnClose();

        this.data = null;
        this.loginPanel = null;
    }


    void RefreshUI()
    {
        this.BindText(this.textServerName, this.data.Name);
        this.BindText(this.textState, LoginPanel.GetServerState(this.data.State));
        // The status sprite name is 00 followed by 4 minus the state, so state 1 gives 003.
        statusGos.spriteName = UtilTools.StringBuilder("00", (4 - data.State));
        this.newGo.SetActive(this.data.NewService == 1);
    }

    /// <summary>
    /// Changes only the highlight, without notifying the login panel.
    /// </summary>
    public void UpdateSelectGo(bool real)
    {
        if (this.selectGo != null)
        {
            this.selectGo.SetActive(real);
        }
    }

    public void SetSelected(bool b)
    {
        if (this.selectGo != null)
        {
            this.selectGo.SetActive(b);
        }
        if (b)
            this.loginPanel.SetCurSelectServer(this, data);
    }
}
