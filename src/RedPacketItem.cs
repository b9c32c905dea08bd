/*
 * Shows one red packet in the list and turns a click on it into the next step. It is opened with a
 * single RedPacketInfo and drawn either closed (a prompt to open and a password marker) or open
 * (received state plus message or password text). The owning RedPacketPanel refreshes it after the
 * server answers a take request. Clicks go through the panel's isC2Sing flag so only one request
 * is in flight at a time, and the panel clears that flag when a reply arrives.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Games.GlobeDefine;
using GCGame.Table;

public class RedPacketItem : SubPanelLogic
{
    private UnityEngine.UI.Text textReceived;
    private UnityEngine.UI.Text textPassword;
    private GameObject pwGo;
    private UnityEngine.UI.Text textName;
    private GameObject openGo;
    private UnityEngine.UI.Text textViewDetail;

    private RedPacketInfo rpInfo;

    /// <summary>
    /// Set by RedPacketPanel after it pops the item from the pool; while it is null, clicks do
    /// nothing.
    /// </summary>
    public RedPacketPanel redpacketPanel;

    protected override void OnInit()
    {
        base.OnInit();
        pwGo = Extensions.FindChild(gameObject, "PasswordGo");
        textReceived = Extensions.FindChild<UnityEngine.UI.Text>(gameObject, "State");
        textPassword = Extensions.FindChild<UnityEngine.UI.Text>(gameObject, "InputStr");
        textName = Extensions.FindChild<UnityEngine.UI.Text>(gameObject, "Name");
        openGo = Extensions.FindChild(gameObject, "Image");
        textViewDetail = Extensions.FindChild<UnityEngine.UI.Text>(gameObject, "ViewDetails");

        BindButton(this.gameObject.GetComponent<UnityEngine.UI.Button>(), OnClickSelf, ButtonAniType.shake);
    }

    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);
        // Anything other than exactly one argument hides the item instead of drawing it.
        if (args.Length != 1)
        {
            LogSystem.Log("RedPacketItem OpenParam Error");
            Hide();
            return;
        }
        rpInfo = (RedPacketInfo)args[0];
        RefreshUI();
    }

    protected override void OnRefresh(params object[] args)
    {
        base.OnRefresh(args);
        // One argument is the take result; a second argument also marks the packet as emptied.
        // Example: Refresh(true, true) after an empty failure sets residualCount to 0, so the open
        // view reads as none left. Both paths play the gift effect.
        if (args.Length == 1)
        {
            if (rpInfo != null)
            {
                RefreshUI((bool)args[0],false);
                SystemText system = UIManager.GetPanelScript<SystemText>();
                if (system != null)
                {
                    system.AddEffect("EUI_Gifts05", new Vector3(0f, -160f, 0f));
                }
            }
        }
        else if (args.Length == 2)
        {
            if (rpInfo != null)
            {
                RefreshUI((bool)args[0], (bool)args[1]);
                SystemText system = UIManager.GetPanelScript<SystemText>();
                if (system != null)
                {
                    system.AddEffect("EUI_Gifts05", new Vector3(0f, -160f, 0f));
                }
            }
        }
        else
        {
            LogSystem.Log("RedPacketItem RefreshParam Error");
            Hide();
            return;
        }
    }

    protected override void OnClose()
    {
        base.OnClose();
    }

    private void RefreshUI()
    {
        // System packets store a text key as the player name, so the label is localized instead of
        // printed as is.
        if (rpInfo.playerName.Contains("system_red_packet"))
        {
            BindText(textName, TextManager.GetUIString(rpInfo.playerName));
        }
        else
        {
            BindText(textName, rpInfo.playerName);
        }
        // A packet counts as open if the local take record lists its uid or none remain; the
        // received label is shown in both cases.
        if (ObjectManager.mRole.takeRedPacketRecord.CheckTakeRP(rpInfo.uid) ||　rpInfo.residualCount == 0)
        {
            RefreshOpenPart(true);
        }
        else
        {
            RefreshClosePart();
        }
    }

    private void RefreshUI(bool result,bool emptyFail = false)
    {
        if (result)
        {
            if (emptyFail == true)
            {
                rpInfo.residualCount = 0;
            }
            RefreshOpenPart(result);
        }
        else
        {
            RefreshClosePart(); 
        }
    }

    /// <summary>
    /// The flag only controls whether the received label is visible; its wording depends on
    /// residualCount alone.
    /// </summary>
    private void RefreshOpenPart(bool b = false)
    {
        pwGo.SetActive(false);
        textPassword.gameObject.SetActive(true);
        textReceived.gameObject.SetActive(b);
        if (rpInfo.residualCount > 0)
        {
            BindText(textReceived, TextManager.GetUIString("RedPacketPanel_HasTaked"));
        }
        else
        {
            BindText(textReceived, TextManager.GetUIString("RedPacketPanel_NoneRP"));
        }
        string pwString = string.Empty;
        // Without a password the message is shown. For system packets it holds 'arg,key' and is
        // formatted as GetSysString(key) with arg filled in, so 'A,K' gives the K text with A
        // substituted.
        if (string.IsNullOrEmpty(rpInfo.passwordStr))
        {
            if (rpInfo.playerName.Contains("system_red_packet"))
            {
                string[] system = rpInfo.messageStr.Split(',');
                pwString = string.Format(TextManager.GetSysString(system[1]), system[0]);
            }
            else
            {
                pwString = rpInfo.messageStr;
            }
        }
        else
        {
            if (rpInfo.playerName.Contains("system_red_packet"))
            {
                string[] system = rpInfo.passwordStr.Split(',');
                // A system password may be a bare key with no argument, which is looked up
                // directly.
                if (system.Length == 2)
                {
                    pwString = string.Format(TextManager.GetSysString(system[1]), system[0]);
                }
                else
                {
                    pwString = TextManager.GetSysString(rpInfo.passwordStr);
                }
            }
            else
            {
                pwString = rpInfo.passwordStr;
            }
        }
        BindText(textViewDetail, TextManager.GetUIString("RedPacketPanel_ViewDetails"));
        BindText(textPassword, pwString);
        openGo.SetActive(true);
    }

    private void RefreshClosePart()
    {
        BindText(textViewDetail, TextManager.GetUIString("RedPacketPanel_ClickToOpen"));
        // The password marker appears only while the packet is closed, and only for packets that
        // have a password.
        pwGo.SetActive(!string.IsNullOrEmpty(rpInfo.passwordStr));
        textPassword.gameObject.SetActive(false);
        textReceived.gameObject.SetActive(false);
        openGo.SetActive(false);
    }

    private void OnClickSelf()
    {
        // isC2Sing is set before any request or sub panel, so repeated clicks are ignored until
        // the panel gets a reply or the password panel opens.
        if (redpacketPanel != null && redpacketPanel.isC2Sing == false && rpInfo != null)
        {
            redpacketPanel.isC2Sing = true;
            if (string.IsNullOrEmpty(rpInfo.passwordStr))
            {
                if (rpInfo.residualCount > 0 && !ObjectManager.mRole.takeRedPacketRecord.CheckTakeRP(rpInfo.uid))
                {
                    MessageHandler.OnLogicTakeRedPacket((int)redpacketPanel.CurRpType, rpInfo.uid, string.Empty);
                }
                else
                {
                    // Packets that are already taken or empty request their details instead of
                    // another take.
                    MessageHandler.OnLogicRequstRedPacketInfo((int)redpacketPanel.CurRpType, rpInfo.uid, string.Empty);
                }
            }
            else
            {
                if (rpInfo.residualCount > 0 && !ObjectManager.mRole.takeRedPacketRecord.CheckTakeRP(rpInfo.uid))
                {
                    // Takeable password packets open the password panel, which sends the take
                    // request when confirmed.
                    redpacketPanel.OpenSubUI(RedPacketPanel.SubUIType.PW, rpInfo);
                }
                else
                {
                    MessageHandler.OnLogicRequstRedPacketInfo((int)redpacketPanel.CurRpType, rpInfo.uid, rpInfo.passwordStr);
                }
            }
        }
    }
}
