/*
 * Press-and-hold voice button. Pointer down checks the voice cooldown and starts a coroutine that
 * begins talking only if the pointer is still held after 0.2 s. Dragging at least 60 units upward
 * marks the talk as cancelled, and release ends the talk with that flag. A quick tap on the
 * main-panel variant opens the main panel's voice buttons instead.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class VoiceBtn : MonoBehaviour, IPointerUpHandler, IPointerDownHandler, IDragHandler
{
    public enum VoiceBtnType
    {
        //聊天界面
        ChatPanel,
        //主界面（川娃头像界面）
        PlayerMianPanel,
        None
    }
    /// <summary>
    /// PlayerMianPanel makes the talk use the main panel's voice channel.
    /// </summary>
    public VoiceBtnType curVoiceBtnType = VoiceBtnType.None;
    private bool bPointUp = false;
    private bool bStartTalk = false;
    private float moveY = 0;
    private bool talkCancel = false;

    void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
    {
        bPointUp = true;
        if (GVoiceModule.GVoiceModuleInited)
        {
            //此时联系已经开始
            if (bStartTalk)
            {
                Instance.Get<GVoiceModule>().EndTalk(talkCancel);
                SystemText.ShowVoiceTip(false);
            }
        }
    }
    void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
    {
        bPointUp = false;
        bStartTalk = false;
        talkCancel = false;
        if (GVoiceModule.GVoiceModuleInited)
        {
            moveY = 0;
            int cd = ChatModule.GetTimeDown();
            // A value of -1 means no cooldown; any other value is shown in the tip and stops the
            // press.
            if (cd != -1)
            {
                SystemText.ShowNoneSystemText(string.Format(TextManager.GetUIString("ChatPanelVoiceChannelCD"), cd), true);
                return;
            }
            StartCoroutine(StartTalk());
        }
    }

    void IDragHandler.OnDrag(PointerEventData eventData)
    {
        if (GVoiceModule.GVoiceModuleInited)
        {
            // The first drag records the start height, with 0 meaning unset. Example: starting at
            // 300, reaching 360 cancels.
            if (moveY == 0)
            {
                moveY = eventData.position.y;
            }
            if (eventData.position.y - moveY >= 60)
            {
                SystemText.ShowVoiceTip(false);
                talkCancel = true;
            }
        }
    }

    IEnumerator StartTalk()
    {
        // The 0.2 s wait separates a tap from a hold.
        yield return new WaitForSeconds(0.2f);
        if (!bPointUp)
        {
            bStartTalk = true;
            if (curVoiceBtnType == VoiceBtnType.PlayerMianPanel)
            {
                // The main-panel button forces its own channel and stops if that channel is
                // closed.
                ChatModule.CurChatChannel = ChatModule.CurPmpVoiceChannel;
                if (!ChatModule.BPmpVoiceOpen)
                {
                    yield break;
                }
            }
            if (ChatModule.CurChatChannel == ChatType.None)
            {
                yield break;
            }
            Instance.Get<GVoiceModule>().StartTalk();
            SystemText.ShowVoiceTip(true);
        }
        else if (curVoiceBtnType == VoiceBtnType.PlayerMianPanel)
        {
            // Released before 0.2 s on the main panel, so the press is treated as a tap.
            PlayerMainPanel pmp = UIManager.GetPanelScript<PlayerMainPanel>();
            if (pmp != null)
            {
                pmp.OnClickVoiceBtns();
            }
        }
    }
}
