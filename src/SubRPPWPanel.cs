/*
 * Shows the password hint for a red packet and sends the take request when confirmed.
 * RedPacketItem opens it through RedPacketPanel.OpenSubUI with one RedPacketInfo. Confirming sends
 * a take for the current tab with the packet's stored passwordStr and then hides the panel; the
 * take reply comes back to RedPacketPanel.
 */
using UnityEngine;
using UnityEngine.UI;
using GCGame.Table;

public class SubRPPWPanel : SubPanelLogic
{
    private Text textPassword;
    RedPacketInfo rpInfo;
    public RedPacketPanel redPacketPanel;
    protected override void OnInit()
    {
        base.OnInit();
        textPassword = Extensions.FindChild<Text>(gameObject,"BG/Password");
        BindButton(Extensions.FindChild<Button>(gameObject, "BG/ConfirmBtn"), OnClickConfirmBtn, ButtonAniType.shake);
        BindButton(gameObject.GetComponent<Button>(), ()=> { Hide(); }, ButtonAniType.shake);
    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        // The item set isC2Sing before opening this panel without sending anything, so it is
        // cleared here, ahead of the argument check, to let clicks through again.
        redPacketPanel.isC2Sing = false;
        if (showParams.Length != 1)
        {
            LogSystem.Log("SubRPPWPanel OpenParam Error");
            Hide();
            return;
        }
        rpInfo = (RedPacketInfo)showParams[0];
        RefreshUI();
    }

    protected override void OnClose()
    {
        base.OnClose();
    }

    private void RefreshUI()
    {
        if (rpInfo != null)
        {
            string pwStr = string.Empty;
            // The message is shown when present and the password otherwise; system packets hold
            // 'arg,key' and are formatted through GetSysString.
            if (string.IsNullOrEmpty(rpInfo.messageStr))
            {
                if (rpInfo.playerName.Contains("system_red_packet"))
                {
                    string[] pwArr = rpInfo.passwordStr.Split(',');
                    if (pwArr.Length == 2)
                    {
                        pwStr = string.Format(TextManager.GetSysString(pwArr[1]), pwArr[0]);
                    }
                    else
                    {
                        pwStr = TextManager.GetSysString(rpInfo.passwordStr);
                    }
                }
                else
                {
                    pwStr = rpInfo.passwordStr;
                }
            }
            else
            {
                if (rpInfo.playerName.Contains("system_red_packet"))
                {
                    string[] pwArr = rpInfo.messageStr.Split(',');
                    pwStr = string.Format(TextManager.GetSysString(pwArr[1]), pwArr[0]);
                }
                else
                {
                    pwStr = rpInfo.messageStr;
                }
            }
            BindText(textPassword,pwStr);
        }
    }

    private void OnClickConfirmBtn()
    {
        if (rpInfo != null && redPacketPanel != null)
        {
            // The hint text is not read back; the stored passwordStr is sent as the key.
            MessageHandler.OnLogicTakeRedPacket((int)redPacketPanel.CurRpType, rpInfo.uid, rpInfo.passwordStr);
        }
        Hide();
    }
}
