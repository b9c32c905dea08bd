/*
 * One chat message row. It finds its child widgets once in Init, then fills them from a ChatInfo
 * in SetContent and sizes the bubble to the rendered text. Init must run before SetContent,
 * because SetContent and the sizing code use the cached references and the ChatPanel found there,
 * whose original widths, heights and positions drive every size computation. Text messages are
 * laid out directly. Voice messages show a speaker button and their speech-to-text result, which
 * arrives later and is accepted only if it still matches the row's current message. Size changes
 * ask the chat panel to relocate its content, and DestroySelf removes the voice callback for this
 * row.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatItem : UIBase
{
    protected Text mName;
    protected TextPic mContent;
    protected Transform mHead;

    protected GameObject right;
    protected RectTransform mRightRectTransform;
    protected Image mContentBG;
    protected VerticalLayoutGroup mVerticalLayoutGroup;
    protected UGUISprite mHeadObj;
    protected UGUISprite imageChannel;
    protected Text mVipLevel;
    protected GameObject btnVoice;
    protected Text textVoiceTime;
    protected Text textLevel;
    protected ChatInfo mData;
    private ChatPanel chatpanel;
    
    public virtual void Init()
    {
        mName = gameObject.FindChild<Text>("Content/Name");
        mHead = gameObject.FindChild<Transform>("Head");
        right = gameObject.FindChild("Content");
        
        mContentBG = gameObject.FindChild<Image>("Content/RealContent");
        btnVoice = gameObject.FindChild("Content/BtnSpeaker");
        textVoiceTime = btnVoice.FindChild<Text>("Time");
        mContent = mContentBG.gameObject.FindChild<TextPic>("Text");
        mRightRectTransform = right.GetComponent<RectTransform>();
        imageChannel = right.FindChild<UGUISprite>("ChannelIcon");
        mVipLevel = mName.gameObject.FindChild<Text>("Vip/VipLevel");
        mHeadObj = mHead.FindChild<UGUISprite>("Mask/Head");
        textLevel = mHead.FindChild<Text>("Bg/Level");

        BindButton(btnVoice.GetComponent<Button>(), OnClickVoiceBtn);

        //聊天面板的宽高，高广播的时候用
        if (chatpanel == null)
        {
            chatpanel = UIManager.GetPanelScript<ChatPanel>();
        }
        // Resets the bubble to the panel's original size so each row starts from the same
        // dimensions before text sizing.
        mContentBG.GetComponent<RectTransform>().sizeDelta = chatpanel.orgBgSize;

    }
    public virtual void SetContent(ChatInfo chatdata)
    {
        mData = chatdata;
        UIHelp.ShowOtherLevel(textLevel, chatdata.Level);
        // The level badge is hidden for the three system channel types and for messages whose
        // sender name equals the system button's UI text.
        textLevel.transform.parent.gameObject.SetActive((chatdata.type != ChatType.System)
                                                                            && (chatdata.type != ChatType.Guild_System)
                                                                            && (chatdata.type != ChatType.Team_System)
                                                                            && chatdata.name != TextManager.GetUIString("Chat_BtnSystem"));
        // The VIP badge appears only for messages that are not system or None and whose vip is
        // above 0.
        if ((chatdata.type == ChatType.System) || (chatdata.type == ChatType.None) || (chatdata.type == ChatType.Guild_System) || (chatdata.type == ChatType.Team_System) || (chatdata.vip <= 0))
        {
            mVipLevel.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            mVipLevel.transform.parent.gameObject.SetActive(true);
        }
        // Nation 1 enables the first camp icon child and nation 2 the second. Any other value
        // hides the whole Camp node.
        if (chatdata.nation == 1 || chatdata.nation == 2)
        {
            mHead.FindChild("Camp").gameObject.SetActive(true);
            mHead.FindChild("Camp").GetChild(0).gameObject.SetActive(chatdata.nation == 1);
            mHead.FindChild("Camp").GetChild(1).gameObject.SetActive(chatdata.nation == 2);
        }
        else
        {
            mHead.FindChild("Camp").gameObject.SetActive(false);
        }

        //头像显示
        string tempHeadStr = string.Empty;
        if (chatdata.type == ChatType.System || chatdata.type == ChatType.Guild_System || chatdata.type == ChatType.Team_System)
        {
            tempHeadStr = GameConfigManager.GetStrVal("ChatSystemHead");
        }
        else if (TemplateManager.GetTemplateData<RoleInfoData>().HasTemplate(chatdata.modelId))
        {
            tempHeadStr = TemplateManager.GetTemplateData<RoleInfoData>().GetTemplate(chatdata.modelId).Icon;
        }
        else
        {
            tempHeadStr = GameConfigManager.GetStrVal("ChatSystemHead");
        }

        // The head icon is requested over HTTP by player name and server. On failure it falls back
        // to tempHeadStr, which is the configured system head for system messages or unknown model
        // ids, and the role template icon otherwise. Both callbacks check mHeadObj because they
        // run after the request finishes.
        HttpInfo info = new HttpInfo()
        {
            playerName = mData.name,
            serverId = ObjectManager.mRole.serverID,
            OnSuccess = data =>
            {
                if (mHeadObj != null)
                    HttpManager.SetHeadIcon(mHeadObj.gameObject, data);
            },
            OnFail = () =>
            {
                if (mHeadObj != null)
                    mHeadObj.spriteName = tempHeadStr;
            }
        };
        HttpManager.AddHeadIconDownload(info, true);

        int index = ChatModule.GetChannelNoramlIndex(chatdata.type);
        // Channel indices 0 to 5 have sprites named Channel0 to Channel5. Larger indices hide the
        // icon.
        if (index < 6)
        {
            imageChannel.spriteName = "Channel" + index;
            imageChannel.gameObject.SetActive(true);
        }
        else
            imageChannel.gameObject.SetActive(false);
        
        btnVoice.SetActive(!string.IsNullOrEmpty(chatdata.VoiceID));

        // With an empty VoiceID the message text is laid out at once. Otherwise the bubble stays
        // hidden until a cached text or the speech-to-text result is shown.
        if (chatdata.VoiceID == string.Empty)
        {
            SetContentText(mData.text);
        }
        else
        {
            mContentBG.gameObject.SetActive(false);
            OnClickShowVoiceTextBtn();
        }

        // Relocation is requested only while the chat panel is active. OnEnable requests it again
        // when the row becomes active later.
        if (chatpanel.gameObject.activeSelf)
        {
            chatpanel.StartReLocationContent();
        }
    }

    private void OnEnable()
    {
        if (chatpanel != null)
        {
            chatpanel.StartReLocationContent();
        }       
    }

    private void SetContentText(string text)
    {
        if (!string.IsNullOrEmpty(mData.VoiceID))
        {
            BindText(textVoiceTime, mData.VoiceDate + "'");
        }
        mContentBG.gameObject.SetActive(true);
        float width = 0f;
        float height = 0f;
        // The converted string is both measured and assigned below, so the bubble size and the
        // displayed text come from the same content.
        string res = ChatModule.GenerateExpressionCode(text, 40, 2);
        // Speaker messages get 45 less than the panel's original width. FinalSetContentHeight uses
        // the same limit.
        float outputwidth = mData.type == ChatType.Speaker ? chatpanel.orgWidth - 45f : chatpanel.orgWidth;
        // GetPicTextContent writes the measured width and height back through the ref arguments.
        TextPic.GetPicTextContent(mContent.GetComponent<TextPic>(), res, outputwidth, chatpanel.orgHeight, 40, ref width, ref height, true);
        FinalSetContentHeight(width, height);
        mContent.text = res;
    }

    protected void OnClickHeadImage()//点击头像功能按钮出现
    {
        ChatModule.OpenChatButtonList(mData);
    }

    /// <summary>
    /// 点击语音播放
    /// </summary>
    private void OnClickVoiceBtn()
    {
        ChatModule.CurVoicePlayingItem = this;
        SetVoicePlayState(true);
        if (GVoiceModule.GVoiceModuleInited)
        {
            Instance.Get<GVoiceModule>().DownloadVoiceMessage(mData.VoiceID, true);
        }
    }

    /// <summary>
    /// 语音转换文字
    /// </summary>
    private void OnClickShowVoiceTextBtn()
    {
        if (GVoiceModule.GVoiceModuleInited)
        {
            if (mData.hasVoiceTextShow)
            {
                SetContentText(mData.text);
            }
            else
            {
                Instance.Get<GVoiceModule>().SpeechToText(false, mData.VoiceID, OnSpeechToTextComplete);
            }
        }
    }

    private void OnSpeechToTextComplete(string fileID, string content)
    {      
        // The result is dropped if the row now holds a different message or is inactive. Otherwise
        // it is shown and cached on mData, so OnClickShowVoiceTextBtn later shows it without
        // sending another request.
        if (mData != null && fileID == mData.VoiceID && gameObject.activeSelf)
        {
            SetContentText(content);
            mData.hasVoiceTextShow = true;
            mData.text = content;
        }
    }

    private void FinalSetContentHeight(float width, float height)
    {
        // Extra bubble height is 20 for plain text and 50 for voice rows, which leaves room for
        // the speaker button.
        float voiceContentHeigth = 0;
        if (string.IsNullOrEmpty(mData.VoiceID))//无语音
        {
            voiceContentHeigth = 20;
            mContent.GetComponent<RectTransform>().anchoredPosition = chatpanel.orgContentPos;
        }
        else//有语音
        {
            voiceContentHeigth = 50;
            // Voice bubbles are never narrower than voiceLimitWidth.
            width = width < chatpanel.voiceLimitWidth ? chatpanel.voiceLimitWidth : width;
            mContent.GetComponent<RectTransform>().anchoredPosition = chatpanel.voiceContentPos;
        }

        float maxWidth = mData.type == ChatType.Speaker ? chatpanel.orgWidth - 45f : chatpanel.orgWidth;
        float contentHeigth = height;
        if (mData.type == ChatType.Speaker)
        {
            // Speaker rows cap the bubble's text height at speakerHeight, while the text rect and
            // row height below still use the full measured height.
            contentHeigth = contentHeigth > chatpanel.speakerHeight ? chatpanel.speakerHeight : contentHeigth;
        }
        // Bubble width is the measured width clamped to maxWidth, plus 48. For example, width 300,
        // maxWidth 500 and height 60 with no voice give a bubble of 348 by 80.
        if (width <= maxWidth)
        {
            mContentBG.GetComponent<RectTransform>().sizeDelta = new Vector2(width + 48, contentHeigth + voiceContentHeigth);
        }
        else
        {
            mContentBG.GetComponent<RectTransform>().sizeDelta = new Vector2(maxWidth + 48, contentHeigth + voiceContentHeigth);
        }
        mContent.GetComponent<RectTransform>().sizeDelta = new Vector2(maxWidth, height + 10);
        mRightRectTransform.sizeDelta = new Vector2(mRightRectTransform.sizeDelta.x, height + chatpanel.mNameHeight + voiceContentHeigth);
        // The row's LayoutElement takes the content rect's height so the parent list spaces rows
        // by it.
        gameObject.GetComponent<LayoutElement>().preferredHeight = mRightRectTransform.sizeDelta.y;
        if (mData.type == ChatType.Speaker)
        {
            return;
        }

        // Speaker rows have already returned, so only other rows force a relayout. The parent's
        // VerticalLayoutGroup is looked up once and then cached.
        if (mVerticalLayoutGroup == null)
        {
            mVerticalLayoutGroup = gameObject.transform.parent.GetComponent<VerticalLayoutGroup>();
        }
        mVerticalLayoutGroup.SetLayoutVertical();
    }

    public virtual void DestroySelf()
    {
        mContent.GetComponent<TextPic>().Close();
        if (Instance.Contains<GVoiceModule>() && mData != null && !string.IsNullOrEmpty(mData.VoiceID))
        {
            // Removes the show-text callback stored under the voice id plus the CI suffix. Nothing
            // is removed for rows without a voice id or when the voice module is absent.
            Instance.Get<GVoiceModule>().DelDicShowTextCallBack(mData.VoiceID + "CI");
        }
    }

    public void SetVoicePlayState(bool b)
    {
        if (!string.IsNullOrEmpty(mData.VoiceID))
        {
            // A true value shows the localized playing text, and false restores the voice duration
            // from VoiceDate.
            textVoiceTime.text = b ? TextManager.GetUIString("ChatPlaying") : mData.VoiceDate.ToString();
        }
    }

    /// <summary>
    /// 创建聊天格式（左）-- 世界、国家、队伍、公会（vip，+tile+名称）;广播（名称）
    /// </summary>
    protected string GenerateFormatContentLeft(int type, int title, string name, int vip, string time, int nation)
    {
        // The three system channel types use the system format with the channel name and time, and
        // they ignore the name, title and vip.
        if (type == (int)ChatType.System || (type == (int)ChatType.Guild_System) || (type == (int)ChatType.Team_System)) //系统
        {
            return string.Format(TextManager.GetUIString("ChatFormatNormalSystem"), ChatModule.GetChannelName(type), time);
        }
        else
        {
            // A title is shown only when title is positive and nation is 1 or 2. Otherwise the
            // no-title format holds just the name.
            if (title <= 0 || (nation != 1 && nation != 2))
            {
                return string.Format(TextManager.GetUIString("ChatFormatNormalLeftNoTitle"), name);
            }
            else
            {
                return string.Format(TextManager.GetUIString("ChatFormatNormalLeft"), GetTitleString(title, nation), name);
            }
        }
    }

    /// <summary>
    /// 创建聊天格式（右） -- 世界、国家、队伍、公会（名称，+title）； 广播（vip，+title，名称）
    /// </summary>
    protected string GenerateFormatContentRight(int type, int title, string name, int vip, string time, int nation)
    {
        // Only ChatType.System returns an empty string here. Guild_System and Team_System fall
        // through to the name formats.
        if (type == (int)ChatType.System) //系统
        {
            return "";
        }
        else
        {
            if (title <= 0 || (nation != 1 && nation != 2))
            {
                return string.Format(TextManager.GetUIString("ChatFormatNormalRightNoTitle"), name);
            }
            else
            {
                return string.Format(TextManager.GetUIString("ChatFormatNormalRight"), name, GetTitleString(title, nation));
            }
        }
    }

    /// <summary>
    /// 喇叭聊天格式 -- 广播（vip，+title，名称）
    /// </summary>
    protected string GenerateFormatContentSpeaker(int title, string name, int vip, string time, int nation)
    {
        if (title <= 0 || (nation != 1 && nation != 2))
        {
            return string.Format(TextManager.GetUIString("ChatFormSpeakerNoTitle"), name);
        }
        else
        {
            return string.Format(TextManager.GetUIString("ChatFormSpeaker"), GetTitleString(title, nation), name);
        }
    }

    private string GetTitleString(int title, int nation)
    {
        // Both keys are built from the numbers. For example, title 3 with nation 2 reads the
        // format ChatFormatNationPost3 and the official name CampInfoPanel_Official3_2.
        return string.Format(TextManager.GetUIString("ChatFormatNationPost" + title), TextManager.GetUIString("CampInfoPanel_Official" + title + "_" + nation));
    }
}
