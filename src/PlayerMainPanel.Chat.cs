/*
 * Drives the chat strip at the bottom of the player's main panel and the controls around it:
 * channel selection, team voice, red packets, minimizing, photo mode and the function-activity
 * preview. InitChat caches the UI pieces and layout sizes and pools a chat-line template. AddChat
 * shows at most four lines and recycles the oldest one through that pool. Text lines are formatted
 * at once by GenerateChatContent; voice lines wait in dicSpeakToTextItems until a speech-to-text
 * callback supplies their text. ReSizeChatItem scrolls the container so the newest lines fit the
 * background. Role-change handlers update the channel buttons, chatVoiceOpenArr and the channel
 * stored in ChatModule.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using System;
using Galletro.Client.Core;
using System.Linq;
using Data;

public partial class PlayerMainPanel : PanelLogic
{
    #region 聊天相关

    /// <summary>
    /// Every other method here reads fields set in this method, such as chatItemParent, chatHeight,
    /// orgWidth, voiceBtnsParent and teamVoiceToggle, so it has to run before them.
    /// </summary>
    private void InitChat()
    {
        chatItemParent = FindChild<Transform>(gameObject, "RootNode/Root/CenterBottom/ChatContainer/Image/Mask/ChatItemParent");

        // The ChatItem child already under chatItemParent becomes the pooled template, and its
        // textChat component supplies the original text size.
        GameObject go = FindChild(gameObject, "ChatItem", chatItemParent.gameObject);
        TextPic chatText = FindChild(go, "textChat", null).GetComponent<TextPic>();

        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_PlayerMainPanelChatItem, go, false);

        BindButton(FindChild<Button>(gameObject, "ChatContainer/Image", BottomElem.gameObject), () =>
        {
            UIManager.CreatePanel<ChatPanel>();
        }, UIBase.ButtonAniType.shake);

        friendChatBtn = FindChild(gameObject, "RootNode/Root/CenterBottom/FunctionBtns/FriendChat");
        BindButton(FindChild<Button>(friendChatBtn, "CallFriendChatImage/FriendChatBtn"), () =>
        {
            // Opening the private chat also hides the friend-chat prompt; ShowFriendPrivateChat
            // can show it again.
            UIManager.CreatePanel<ChatPanel>(true, MessageDefine.ChatOpenType.forPrivateChat);
            friendChatBtn.SetActive(false);
        }, UIBase.ButtonAniType.shake);

        // chatHeight is the visible space for lines: background height minus the layout group's
        // top and bottom padding minus 10. For example, a height of 120 with padding 5 and 5 gives
        // 100.
        chatHeight = FindChild<RectTransform>(gameObject, "ChatContainer/Image").sizeDelta.y -
            chatItemParent.GetComponent<VerticalLayoutGroup>().padding.top -
            chatItemParent.GetComponent<VerticalLayoutGroup>().padding.bottom - 10; //聊天背景的高度　

        // orgWidth and orgHeight are passed to TextPic.GetPicTextContent as the measuring box for
        // each line. chatX and chatY are the resting position that ReSizeChatItem restores when
        // the lines fit.
        orgWidth = chatText.rectTransform.sizeDelta.x;
        orgHeight = chatText.rectTransform.sizeDelta.y;
        chatX = chatItemParent.GetComponent<RectTransform>().anchoredPosition.x;
        chatY = chatItemParent.GetComponent<RectTransform>().anchoredPosition.y;
        chatSpace = chatItemParent.GetComponent<VerticalLayoutGroup>().spacing;

        dicSpeakToTextItems = new Dictionary<string, SpeakToTextItem>();

        #region 频道
        {
            BindButton(FindChild<Button>(gameObject, "RootNode/Root/CenterBottom/ChatContainer/Image/BtnSystem"), () =>
            {
                UIManager.CreatePanel<ChatChannelSetPanel>();
            }, UIBase.ButtonAniType.shake);

            voiceBtnsParent = FindChild<Transform>(gameObject, "RootNode/Root/CenterBottom/ChatContainer/Image/speaklist");
            textVoiceBtnChannel = FindChild<Text>(gameObject, "RootNode/Root/CenterBottom/ChatContainer/speak/Text");
            arrowVoiceBtn = FindChild<RectTransform>(gameObject, "RootNode/Root/CenterBottom/ChatContainer/speak/arrow");

            // Children 0 to 3 of speaklist are World, Country, Guild and Team, in that order. The
            // role handlers and chatVoiceOpenArr use the same indices.
            BindButton(voiceBtnsParent.GetChild(0).GetComponent<Button>(), () =>
            {
                OnClickVoiceBtn(ChatType.World);
            }, UIBase.ButtonAniType.shake);

            BindButton(voiceBtnsParent.GetChild(1).GetComponent<Button>(), () =>
            {
                OnClickVoiceBtn(ChatType.Country);
            }, UIBase.ButtonAniType.shake);

            BindButton(voiceBtnsParent.GetChild(2).GetComponent<Button>(), () =>
            {
                OnClickVoiceBtn(ChatType.Guild);
            }, UIBase.ButtonAniType.shake);

            BindButton(voiceBtnsParent.GetChild(3).GetComponent<Button>(), () =>
            {
                OnClickVoiceBtn(ChatType.Team);
            }, UIBase.ButtonAniType.shake);


            btnTakePhoto = FindChild<Button>(gameObject, "RootNode/Root/CenterBottom/BtnLayout/BtnVoiceSwitch");
            BindButton(btnTakePhoto, () =>
            {
                StartTakePhotoMode();
            }, UIBase.ButtonAniType.shake);

            teamVoiceToggle = FindChild<UGUISprite>(gameObject, "RootNode/Root/CenterBottom/ChatContainer/Image/BtnTeamVoice");
            // The team voice toggle stays hidden until OnTeamIDChatChanged sees a team ID.
            BindButton(teamVoiceToggle.GetComponent<Button>(), OnClickTeamVoiceBtn, UIBase.ButtonAniType.shake);
            teamVoiceToggle.gameObject.SetActive(false);

            GameObject speakObj = FindChild(gameObject, "RootNode/Root/CenterBottom/ChatContainer/speak");
            voiceBtn = speakObj.AddComponent<VoiceBtn>();
            voiceBtn.curVoiceBtnType = VoiceBtn.VoiceBtnType.PlayerMianPanel;
            // There is one slot per channel button, set to 1 while that channel is available;
            // ChangeChatCount sums the slots into chatVoiceOpenCount.
            chatVoiceOpenArr = new int[4];
            // Each button is given a quarter of the list's initial width. A list 400 wide gives
            // 100 per button, so two open channels expand it to 200.
            orgChatVoiceX = voiceBtnsParent.GetComponent<RectTransform>().sizeDelta.x / 4;
            // This reads ObjectManager.mRole, so the role must exist by now. Below level 15
            // nothing is selected and no tip is shown, but the list is still collapsed.
            OnClickVoiceBtn(ChatType.World, false);
        }
        #endregion

        #region 红包
        {
            redPacketGo = FindChild(gameObject, "RootNode/Root/CenterBottom/FunctionBtns/RedPacket");
            BindButton(FindChild<Button>(redPacketGo, "RedPacketImage/RedPacketBtn"), () =>
            {
                // The red packet panel opens at the stored rpSearchIndex, and the index is then
                // reset to 0. With no role, the click does nothing.
                if (ObjectManager.mRole != null)
                {
                    UIManager.CreatePanel<RedPacketPanel>(true, ObjectManager.mRole.rpSearchIndex);
                    ObjectManager.mRole.rpSearchIndex = 0;
                }
            }, UIBase.ButtonAniType.shake);
            // The timer name is stored so ClearChatPart can find and destroy the timer.
            PMPRedPacketDealy = "PMPRedPacketDealy";
        }
        #endregion

        #region 最小化
        {
            btnMini = FindChild<RectTransform>(gameObject, "RootNode/Root/CenterBottom/MiniBtn");
            BindButton(btnMini.GetComponent<Button>(), OnClickMiniBtn, UIBase.ButtonAniType.shake);
            btnLayout = FindChild<RectTransform>(gameObject, "RootNode/Root/CenterBottom/BtnLayout");
            chatPart = FindChild<RectTransform>(gameObject, "RootNode/Root/CenterBottom/ChatContainer");
        }
        #endregion
    }

    /// <summary>
    /// Dropping the pending voice entries means any transcript that arrives later for them is
    /// ignored by OnSpeechToTextComplete.
    /// </summary>
    private void ClearChatPart()
    {
        if (dicSpeakToTextItems != null)
        {
            dicSpeakToTextItems.Clear();
        }

        if (TimerManager.IsHaveTimer(PMPRedPacketDealy))
        {
            TimerManager.Destroy(PMPRedPacketDealy);
        }
    }

    /// <summary>
    /// Each line's TextPic is closed and the line returned to the pool. The pending voice entries
    /// and the red packet timer are then cleared.
    /// </summary>
    public void RefreshAllChatItems()
    {
        if (chatItemParent != null && chatItemParent.childCount > 0)
        {
            // The loop runs from the last child down, so the indices stay valid if returning an
            // item to the pool takes it out of chatItemParent.
            for (int i = chatItemParent.childCount - 1; i >= 0; i--)
            {
                chatItemParent.GetChild(i).GetChild(0).GetComponent<TextPic>().Close();
                PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_PlayerMainPanelChatItem, chatItemParent.GetChild(i).gameObject);
            }
        }

        ClearChatPart();
    }

    public void AddChat(ChatInfo info)
    {
        // Four lines is the limit, and child 0 is treated as the oldest line to recycle.
        if (chatItemParent.childCount >= 4)
        {
            GameObject itemNoUse = chatItemParent.GetChild(0).gameObject;
            itemNoUse.GetComponentInChildren<TextPic>().Close();

            // A voice line recycled before its transcript arrives loses its pending entry, so the
            // callback cannot write into the reused object. The break is required because a
            // Dictionary cannot be changed while a foreach is still walking it.
            foreach (KeyValuePair<string, SpeakToTextItem> kv in dicSpeakToTextItems)
            {
                if (kv.Value.item == itemNoUse)
                {
                    dicSpeakToTextItems.Remove(kv.Key);
                    break;
                }
            }
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_PlayerMainPanelChatItem, itemNoUse);
        }

        GameObject chatItem = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_PlayerMainPanelChatItem);
        chatItem.transform.AttachTo(chatItemParent);

        // Only an exactly empty VoiceID counts as a text message; any other value takes the voice
        // path.
        if (info.VoiceID == string.Empty)
        {
            GenerateChatContent(info, chatItem);
        }
        else
        {
            // A voice line is laid out now with whatever height its LayoutElement already holds.
            // The real height is set when the transcript arrives.
            ReSizeChatItem();

            // If this VoiceID is already pending, the earlier entry is kept, and the callback
            // fills that earlier item.
            if (!dicSpeakToTextItems.ContainsKey(info.VoiceID))
            {
                SpeakToTextItem item = new SpeakToTextItem();
                item.item = chatItem;
                item.info = info;

                dicSpeakToTextItems.Add(info.VoiceID, item);
            }

            Instance.Get<GVoiceModule>().SpeechToText(true, info.VoiceID, OnSpeechToTextComplete);
        }
    }


    /// <summary>
    /// Entries whose item was recycled or cleared are no longer in the dictionary, so their late
    /// transcripts are ignored.
    /// </summary>
    private void OnSpeechToTextComplete(string fileID, string content)
    {
        if (dicSpeakToTextItems.ContainsKey(fileID))
        {
            GenerateChatContent(dicSpeakToTextItems[fileID].info, dicSpeakToTextItems[fileID].item, content);

            dicSpeakToTextItems.Remove(fileID);
        }

    }

    IEnumerator StartReSizeChatItem()
    {
        // A yielded value that is not a yield instruction just resumes the coroutine on the next
        // frame. The layout has then had a frame to settle before it is measured.
        yield return 1;

        ReSizeChatItem();
        yield return new WaitForEndOfFrame();
        // After the resize and a wait until the end of the frame, the first main quest's
        // FastTaskInfo, if cached, refits its particle effect to the moved layout.
        if (ObjectManager.mRole != null && ObjectManager.mRole.taskRecordData != null)
        {
            var task = ObjectManager.mRole.taskRecordData.GetTaskList(TaskType.Type.QUEST_TYPE_MAIN);
            if (task.Count > 0)
            {
                FastTaskInfo info = null;
                if (fastTaskInfos != null)
                {
                    if (fastTaskInfos.TryGetValue(task[0].taskNo.ToString(), out info))
                    {
                        info.OnFitParticle(null);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds up each line's preferred height plus one spacing and scrolls the container upward by
    /// the overflow.
    /// </summary>
    private void ReSizeChatItem()
    {
        float totalY = 0;
        for (int i = 0; i < chatItemParent.childCount; i++)
        {
            // The preferredHeight values come from GenerateChatContent, so lines not yet formatted
            // count with their pooled height.
            totalY += chatItemParent.GetChild(i).GetComponent<LayoutElement>().preferredHeight + chatSpace;
        }

        if (totalY - chatHeight > 0)
        {
            // The trailing spacing counted after the last line is taken off again. For example,
            // three lines of 30 with spacing 4 give 102; with chatHeight 90 the container sits at
            // y = 102 - 90 - 4 = 8.
            chatItemParent.GetComponent<RectTransform>().anchoredPosition = new Vector2(chatX, totalY - chatHeight - chatSpace);
            
        }
        else
        {
            chatItemParent.GetComponent<RectTransform>().anchoredPosition = new Vector2(chatX, chatY);
        }
    }

    /// <summary>
    /// Each time the panel is enabled, it hides the mission-complete effect and re-runs the delayed
    /// resize.
    /// </summary>
    void OnEnable()
    {
        if (EUI_Mission_Complete02 != null)
        {
            EUI_Mission_Complete02.SetActive(false);
        }

        StartCoroutine(StartReSizeChatItem());
    }

    /// <summary>
    /// Builds the line as the channel prefix code, then the speaker name, then the content. It
    /// measures the result with TextPic and sets the line's height from that measurement.
    /// </summary>
    private void GenerateChatContent(ChatInfo info, GameObject chatItem, string strVoice = "")
    {
        string chatName = string.Empty;
        string chatContent = string.Empty;

        // A line without a textChat child is left untouched.
        TextPic chatText = FindChild<TextPic>(chatItem, "textChat");
        if (chatText == null)
        {
            return;
        }
        // Private lines show the target's name when one is set, with false as the second argument;
        // otherwise they show the sender's name.
        if (info.type == ChatType.Private)
        {
            if (string.IsNullOrEmpty(info.targetName))
            {
                chatName = ChatModule.GetFormatPrivateContent(info.name);
            }
            else
            {
                chatName = ChatModule.GetFormatPrivateContent(info.targetName, false);
            }
            chatName = chatName.Trim();
        }
        else
        {
            chatName = info.name;

            // System lines show the channel's name instead of a player name. Every non-private
            // name is passed through GenerateVipName and ends with a colon.
            if (info.type == ChatType.System ||
                info.type == ChatType.Guild_System ||
                info.type == ChatType.Team_System)
            {
                chatName = ChatModule.GetChannelName((int)info.type);
            }

            chatName = ChatModule.GenerateVipName(info.vip, chatName) + ":";
        }

        if (string.IsNullOrEmpty(strVoice))
        {
            chatContent = info.text;
        }
        else
        {
            // Transcribed voice adds the text for the ChatFormatExpressionCodeLaBa key after the
            // name and uses the transcript as the content.
            chatName = chatName + TextManager.GetUIString("ChatFormatExpressionCodeLaBa");
            chatContent = strVoice;
        }

        string finalText = string.Empty;
        // The ChatFormatExpressionCodeChannel text is a format string filled with the channel's
        // integer value.
        string prifixCode = string.Format(TextManager.GetUIString("ChatFormatExpressionCodeChannel"), (int)info.type);
        // The channel colour is applied only to plain typed text. Content that already holds a
        // color tag, and every transcript, is appended without it.
        if (!chatContent.Contains("<color") && string.IsNullOrEmpty(strVoice))
        {
            finalText = prifixCode + string.Format("{0}<color={1}>{2}</color>", chatName, ChatModule.GetChannelColor(info.type), chatContent);
        }
        else
        {
            finalText = string.Format("{0}{1}", prifixCode + chatName, chatContent);
        }

        chatText.gameObject.SetActive(true);

        float w = 0;
        float h = 0;
        // The 16 passed here matches the 16f font size used to measure the text on the next line.
        string result = ChatModule.GenerateExpressionCode(finalText, 16, 1);
        TextPic.GetPicTextContent(chatText, result, orgWidth, orgHeight, 16f, ref w, ref h, false);
        BindText(chatText, result);
        // Only the height changes; the width stays at the text's current width.
        chatText.GetComponent<RectTransform>().sizeDelta = new Vector2(chatText.GetComponent<RectTransform>().sizeDelta.x, h);

        // This height is what ReSizeChatItem adds up for the line.
        chatItem.GetComponent<LayoutElement>().preferredHeight = h;
        chatItem.SetActive(true);
        ReSizeChatItem();
    }

    public void ShowFriendPrivateChat(bool b)
    {
        friendChatBtn.SetActive(b);
    }

    /// <summary>
    /// Only World, Country, Guild, Team and None are handled; any other type does nothing. World
    /// needs level 15 here, and only its failure tip can be suppressed through showTip.
    /// </summary>
    void OnClickVoiceBtn(ChatType type, bool showTip = true)
    {
        if (type == ChatType.World || type == ChatType.Country || type == ChatType.Guild || type == ChatType.Team || type == ChatType.None)
        {
            string channelTextKey = string.Empty;
            bool success = false;
            switch (type)
            {
                case ChatType.World:
                    if (ObjectManager.mRole.mLevel < 15)
                    {
                        if (showTip)
                        {
                            SystemText.ShowNoneSystemText(TextManager.GetUIString("ChatPanel_NoWorldLevel"));
                        }
                    }
                    else
                    {
                        channelTextKey = "Chat_BtnWorldPMP";
                        success = true;
                    }
                    break;
                case ChatType.Country:
                    if (ObjectManager.mRole.Nation == 0)
                    {
                        SystemText.ShowNoneSystemText(TextManager.GetUIString("ChatPanel_NoNation"));
                    }
                    else
                    {
                        channelTextKey = "Chat_BtnCampPMP";
                        success = true;
                    }
                    break;
                case ChatType.Guild:
                    if (string.IsNullOrEmpty(ObjectManager.mRole.GuildName))
                    {
                        SystemText.ShowNoneSystemText(TextManager.GetUIString("ChatPanel_NoGuild"));
                    }
                    else
                    {
                        channelTextKey = "Chat_BtnGuildPMP";
                        success = true;
                    }
                    break;
                case ChatType.Team:
                    if (ObjectManager.mRole.teamID == 0)
                    {
                        SystemText.ShowNoneSystemText(TextManager.GetUIString("ChatPanel_NoTeam"));
                    }
                    else
                    {
                        channelTextKey = "Chat_BtnTeamPMP";
                        success = true;
                    }
                   break;
                // None always succeeds and shows the Chat_BtnTeamNotOpen label, so some label is
                // shown even when no channel is available.
                case ChatType.None:
                    channelTextKey = "Chat_BtnTeamNotOpen";
                    success = true;
                    break;
            }
            // The channel and label change only on success. Either way the list collapses to width
            // 0 and the arrow turns to 270 degrees.
            if (success)
            {
                ChatModule.CurPmpVoiceChannel = type;
                BindText(textVoiceBtnChannel, TextManager.GetUIString(channelTextKey));
            }

            voiceBtnsParent.GetComponent<RectTransform>().DOSizeDelta(new Vector2(0, 97), 0.2f);
            voiceBtnsOpen = false;
            arrowVoiceBtn.DOLocalRotate(new Vector3(0, 0, 270), 0.2f);
        }
    }

    /// <summary>
    /// The list expands to one button width per open channel, with the arrow at 90 degrees. It
    /// collapses to width 0, with the arrow at 270 degrees. The height stays at 97 both ways.
    /// </summary>
    public void OnClickVoiceBtns()
    {
        if (!voiceBtnsOpen)
        {
            (voiceBtnsParent as RectTransform).DOSizeDelta(new Vector2(orgChatVoiceX * chatVoiceOpenCount, 97), 0.2f);
        }
        else
        {
            (voiceBtnsParent as RectTransform).DOSizeDelta(new Vector2(0, 97), 0.2f);
        }

        voiceBtnsOpen = !voiceBtnsOpen;

        if (voiceBtnsOpen)
        {
            arrowVoiceBtn.DOLocalRotate(new Vector3(0, 0, 90), 0.2f);
        }
        else
        {
            arrowVoiceBtn.DOLocalRotate(new Vector3(0, 0, 270), 0.2f);
        }
    }

    /// <summary>
    /// Restoring sets the button's rotation to 0 and slides the button row to y 94.5 and the chat
    /// to 0. Minimizing turns the button 180 degrees and slides them to 5 and -100, each over 0.5
    /// seconds.
    /// </summary>
    void OnClickMiniBtn()
    {
        if (bMini)
        {
            bMini = false;
            btnMini.transform.localRotation = Quaternion.Euler(Vector3.zero);
            btnLayout.DOAnchorPosY(94.5f, 0.5f);
            chatPart.DOAnchorPosY(0, 0.5f);
        }
        else
        {
            bMini = true;
            btnMini.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 180));

            RectTransform rt = voiceBtnsParent.GetComponent<RectTransform>();
            // If the channel list has any height, it first shrinks to 44 by 0 over 0.2 seconds,
            // and the panels slide only when that finishes.
            if (rt.sizeDelta.y > 0)
            {
                rt.DOSizeDelta(new Vector2(44, 0), 0.2f).OnComplete(() =>
                {
                    btnLayout.DOAnchorPosY(5, 0.5f);
                    chatPart.DOAnchorPosY(-100, 0.5f);
                });
            }
            else
            {
                btnLayout.DOAnchorPosY(5, 0.5f);
                chatPart.DOAnchorPosY(-100, 0.5f);
            }
        }
    }

    //队伍聊天开关，handler
    private void OnTeamIDChatChanged(IGameSceneObject obj)
    {
        // The team ID is read from the data object's TeamID property, not from the role's teamID
        // field.
        int teamid = 0;
        ObjectManager.mRole.mDataObject.QueryPropInt("TeamID", ref teamid);
        ChangeChatCount(ChatType.Team, teamid != 0);

        voiceBtnsParent.GetChild(3).gameObject.SetActive(teamid != 0);
        // Joining a team silently selects the Team channel, shows the team voice toggle, turns
        // auto-play on and marks voice as open. Leaving turns auto-play off, and
        // CheckVoiceOpenState chooses another channel.
        if (teamid > 0)
        {
            OnClickVoiceBtn(ChatType.Team, false);
            teamVoiceToggle.gameObject.SetActive(true);
            SetVoiceSwitch(true);
            SetVoiceBtnState(true);
        }
        else
        {
            teamVoiceToggle.gameObject.SetActive(false);
            SetVoiceSwitch(false);
            CheckVoiceOpenState();
        }
    }

    //公会聊天开关，handler
    private void OnGuildNameChanged(IGameSceneObject obj)
    {
        voiceBtnsParent.GetChild(2).gameObject.SetActive(!string.IsNullOrEmpty(ObjectManager.mRole.GuildName));
        ChangeChatCount(ChatType.Guild, !string.IsNullOrEmpty(ObjectManager.mRole.GuildName));
        CheckVoiceOpenState();
    }

    //世界聊天开关，handler
    private void OnPlayerLevelChanged(IGameSceneObject obj)
    {
        // This handler uses the configured ChatWorldLevelLimit.
        voiceBtnsParent.GetChild(0).gameObject.SetActive(ObjectManager.mRole.mLevel >= GameConfigManager.GetIntVal("ChatWorldLevelLimit"));
        ChangeChatCount(ChatType.World, ObjectManager.mRole.mLevel >= GameConfigManager.GetIntVal("ChatWorldLevelLimit"));
        CheckVoiceOpenState();
    }

    //国家聊天，handler
    private void OnPlayerNationChanged(IGameSceneObject obj)
    {
        voiceBtnsParent.GetChild(1).gameObject.SetActive(ObjectManager.mRole.Nation != 0);
        ChangeChatCount(ChatType.Country, ObjectManager.mRole.Nation != 0);
        CheckVoiceOpenState();
    }

    //聊天广播启闭检查
    private void CheckVoiceOpenState()
    {
        // Picks the first available channel in the order World, Country, Guild, Team. The first
        // condition that holds sets channelChosen, so the later checks only add to anyChannelOpen.
        // For example, a role below the level limit with no nation but in a guild gets Guild.
        bool anyChannelOpen = false;
        bool channelChosen = false;
        int teamid = 0;
        ObjectManager.mRole.mDataObject.QueryPropInt("TeamID", ref teamid);

        anyChannelOpen |= ObjectManager.mRole.mLevel >= GameConfigManager.GetIntVal("ChatWorldLevelLimit");
        if (anyChannelOpen && !channelChosen)
        {
            OnClickVoiceBtn(ChatType.World);
            channelChosen = true;
        }

        anyChannelOpen |= ObjectManager.mRole.Nation != 0;
        if (anyChannelOpen && !channelChosen)
        {
            OnClickVoiceBtn(ChatType.Country);
            channelChosen = true;
        }

        anyChannelOpen |= !string.IsNullOrEmpty(ObjectManager.mRole.GuildName);
        if (anyChannelOpen && !channelChosen)
        {
            OnClickVoiceBtn(ChatType.Guild);
            channelChosen = true;
        }

        anyChannelOpen |= teamid > 0;
        if (anyChannelOpen && !channelChosen)
        {
            OnClickVoiceBtn(ChatType.Team);
            channelChosen = true;
        }

        // With no channel available, None is chosen, and SetVoiceBtnState hides the arrow.
        if (!channelChosen)
        {
            OnClickVoiceBtn(ChatType.None);
        }

        SetVoiceBtnState(anyChannelOpen);
    }

    /// <summary>
    /// Stores the open flag in ChatModule and shows the arrow only while at least one channel is
    /// available.
    /// </summary>
    private void SetVoiceBtnState(bool b)
    {
        ChatModule.BPmpVoiceOpen = b;
        arrowVoiceBtn.gameObject.SetActive(b);
    }

    //头缀按钮的启闭统计
    private void ChangeChatCount(ChatType type, bool b)
    {
        // Rebuilding the total from the four slots means repeating a call cannot double-count. For
        // example, with World and Guild set, the count is 2.
        switch (type)
        {
            case ChatType.World: chatVoiceOpenArr[0] = b ? 1 : 0; break;
            case ChatType.Country: chatVoiceOpenArr[1] = b ? 1 : 0; break;
            case ChatType.Guild: chatVoiceOpenArr[2] = b ? 1 : 0; break;
            case ChatType.Team: chatVoiceOpenArr[3] = b ? 1 : 0; break;
        }
        chatVoiceOpenCount = 0;
        for (int i = 0; i < chatVoiceOpenArr.Length; i++)
        {
            chatVoiceOpenCount += chatVoiceOpenArr[i];
        }
    }

    public void SetRedPacketTip(bool b)
    {
        if (redPacketGo != null)
        {
            redPacketGo.SetActive(b);
        }
    }

    /// <summary>
    /// The toggle flips ChatModule.BAutoPlayVoice, so it starts from whatever that shared flag
    /// currently holds.
    /// </summary>
    void OnClickTeamVoiceBtn()
    {
        SetVoiceSwitch(!ChatModule.BAutoPlayVoice);
    }

    void SetVoiceSwitch(bool b)
    {
        ChatModule.BAutoPlayVoice = b;
        if (b)
        {
            // The two sprites show the on and off states of voice auto-play.
            teamVoiceToggle.spriteName = "laba01";
        }
        else
        {
            teamVoiceToggle.spriteName = "laba02";
        }
    }

    /// <summary>
    /// bStartPhotoing is set first because the asynchronous load below checks it again when the
    /// load finishes. The main root is hidden at once, even while the load is still running.
    /// </summary>
    void StartTakePhotoMode()
    {
        bStartPhotoing = true;

        //人物界面开启拍照
        if (takePhotoPanel == null)
        {
            // The photo UI is loaded only once and then kept in takePhotoPanel for later calls.
            ResourceManagerEx.LoadRes(ResourceDefine.UIPath + "TakePhotoPanel", new AssetCallBack((object[] args) =>
            {
                if (args[0] != null)
                {
                    GameObject go = GameObject.Instantiate(args[0] as GameObject);
                    go.name = "TakePhotoPart";
                    RectTransform rt = go.GetComponent<RectTransform>();
                    // Anchors from 0 to 1 with zero size and position make the instance fill this
                    // panel. Position and size are set after AttachTo, so they apply relative to
                    // the new parent.
                    rt.anchorMax = Vector2.one;
                    rt.anchorMin = Vector2.zero;
                    go.transform.AttachTo(transform);
                    rt.anchoredPosition = Vector2.zero;
                    rt.sizeDelta = Vector2.zero;
                    takePhotoPanel = go.AddComponent<TakePhotoPanel>();
                    takePhotoPanel.Init();

                    // If CloseTakePhotoPanel cleared the flag during the load, the new panel is
                    // hidden instead of opened.
                    if (bStartPhotoing)
                    {
                        takePhotoPanel.Open();
                    }
                    else
                    {
                        takePhotoPanel.HidePanel(false);
                    }
                }
            }), LoadedWeight.Low, TYPERES.ETE_PREFAB);
        }
        else
        {
            if (bStartPhotoing)
            {
                takePhotoPanel.Open();
            }
            else
            {
                takePhotoPanel.HidePanel(false);
            }
        }

        rootNode.SetActive(false);
    }

    /// <summary>
    /// Shows the main root again and moves the light-skill image and slider back under
    /// skillQingGong.
    /// </summary>
    public void EndTakePhotoMode()
    {
        rootNode.SetActive(true);
        bStartPhotoing = false;

        Transform ts = skillQingGong.transform;
        if (ts != null)
        {
            qinggongImg.transform.AttachTo(ts);
            qingGongSlider.transform.AttachTo(ts);
        }
    }


    #endregion


    /// <summary>
    /// 拍照结束，隐藏拍照流程ui
    /// </summary>
    public static void CloseTakePhotoPanel(bool bCheckScene = false)
    {
        // This method is static, so it works without a panel instance. The photo panel is hidden
        // only while photo mode is active, and the flag is cleared in every case.
        if (takePhotoPanel != null && bStartPhotoing)
        {
            takePhotoPanel.HidePanel(true);
        }
        bStartPhotoing = false;

        if (bCheckScene)
        {
            SceneMode smode = GameSceneManager.GetSceneMode();
            PlayerMainPanel pl = UIManager.GetPanelScript<PlayerMainPanel>();
            if (pl == null) return;
            // The photo button is hidden in secret scenes and in the EnemyChallenge, Arena and
            // WorldTower modes, and shown everywhere else.
            if (GameSceneManager.IsSecretScene() || smode == SceneMode.EnemyChallenge || smode == SceneMode.Arena || smode == SceneMode.WorldTower)
            {
                pl.btnTakePhoto.gameObject.SetActive(false);
            }
            else
            {
                pl.btnTakePhoto.gameObject.SetActive(true);
            }
        }
    }


    #region 人物活动功能介绍
    /// <summary>
    /// Caches the preview button's parts and maps each usable activity's child path to its scene
    /// object. It then refreshes the function panel and the preview list.
    /// </summary>
    public void InitFuncActivityPanel()
    {
        funcRecData = TemplateManager.GetTemplateData<FuncRecData>();

        btnFuncPreIns = FindChild(gameObject, "RootNode/Root/RightTopPanel/FuncPreBtn");
        btnFuncPre = FindChild<Button>(gameObject, "RootNode/Root/RightTopPanel/FuncPreBtn");
        imgFuncPre = FindChild<UGUISprite>(gameObject, "RootNode/Root/RightTopPanel/FuncPreBtn/Image");
        labFuncPre = FindChild<UIText>(gameObject, "RootNode/Root/RightTopPanel/FuncPreBtn/Name");
        labFuncPreCondition = FindChild<UIText>(gameObject, "RootNode/Root/RightTopPanel/FuncPreBtn/Title");
        labFuncPreF = FindChild<UIText>(gameObject, "RootNode/Root/RightTopPanel/FuncPreBtn/NameF");

        // funcObjects is emptied each run, so calling this again rebuilds the mapping from
        // scratch.
        if (funcObjects == null)
        {
            funcObjects = new Dictionary<string, GameObject>();
        }
        else
        {
            funcObjects.Clear();
        }

        if (funcInfoList == null)
        {
            funcInfoList = new List<FuncActivityTpl>();
        }

        foreach (FuncActivityTpl item in TemplateManager.GetTemplateData<FuncActivityData>().GetAll())
        {
            // item._spriteName is a key into funcRecData, and that template's SpriteName is the
            // child path searched for under this panel.
            if (string.IsNullOrEmpty(funcRecData.GetTemplate(item._spriteName).SpriteName))
            {
                continue;
            }

            // Paths that cannot be found are logged and skipped.
            if (FindChild<RectTransform>(gameObject, funcRecData.GetTemplate(item._spriteName).SpriteName) == null)
            {
                LogSystem.LogError(string.Format("SpriteName : {0} is error, please check FuncActivity.xml", funcRecData.GetTemplate(item._spriteName).SpriteName));
                continue;
            }

            GameObject go = FindChild<RectTransform>(gameObject, funcRecData.GetTemplate(item._spriteName).SpriteName).gameObject;
            // When several activities share a path, only the first one is stored and has its
            // button state set.
            if (!funcObjects.ContainsKey(funcRecData.GetTemplate(item._spriteName).SpriteName))
            {
                funcObjects.Add(funcRecData.GetTemplate(item._spriteName).SpriteName, go);
                SetFuncBtnState((CRoleObject.FuncType)item.Type, item, false);
            }
        }

        UpdateFunctionPanel();

        InitFuncActivityPreBtn();
    }

    // 设置预览按钮内容
    public void InitFuncActivityPreBtn()
    {
        // funcInfoList is refilled on each call with the templates that match the role's nation.
        // Templates whose Nation is 8 are included for every role.
        funcInfoList.Clear();

        FuncActivityTpl[] tpls = TemplateManager.GetTemplateData<FuncActivityData>().GetAll();
        for (int i = 0; i < tpls.Length; i++)
        {
            if (ObjectManager.mRole.Nation == tpls[i].Nation || tpls[i].Nation == 8)
            {
                // 过滤国家
                funcInfoList.Add(tpls[i]);
            }
        }

        ShowFuncActivityPreBtn(true);
    }
    #endregion
}
