/*
 * Runs the chat window. It slides its background in and out with a DOTween tween, fills a scroll
 * list with pooled left- and right-side message items for the selected channel, and sends typed
 * text, emoji codes and loudspeaker messages. OnInit finds the child widgets, binds buttons,
 * role-property listeners and the channel tabs, and builds the two item pools. OnOpen runs the
 * channel selection once the slide-in finishes, and OnClose returns the items, unbinds the
 * listeners and destroys the pools. Switching channel goes from OnChooseChannelForGrid to
 * OnChooseChannel, which rebuilds the list through the Add coroutine and sets the status bar and
 * the send cooldown. needUpdateLocation, isChangeChannel and newsCount are shared by the scroll
 * listener, Add and StartReLocationContent to decide between auto-scrolling and showing a
 * new-message counter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using System.Text;

/// <summary>
/// 聊天面板
/// </summary>
public class ChatPanel : PanelLogic
{

    //聊天内容框
    private InputField inputContent;

    //聊天存放的父节点
    private Transform chatItemParent;

    //聊天框
    private ScrollRect scrollRect;

    //频道父节点
    private Transform channelButtonList;

    //背景
    private RectTransform BG;

    //发送按钮
    private Button btnSend;

    //发送按钮文字cd
    private Text textSendBtnTime;

    //发送按钮日期遮罩
    private GameObject textSendBtnTimeMask;

    //喇叭通知
    private LeftChatItem speakerItem;

    //喇叭弹出框
    private GameObject speakerPanel;

    //喇叭弹出框拥有数
    private Text textSpeakerItemNum;

    //新消息按钮
    private Button newsNumBtn;

    //禁言按钮
    private GameObject chatMaskBG;

    //表情的item
    private GameObject chatExpressionItem;

    //表情item的父节点
    private Transform chatExpressionItemParent;

    //表情框
    private ScrollRect expressionPanel;

    //禁言的操作按钮
    private Button btnChatMask;

    //禁言的操作按钮的文字
    private Text textChatMaskBtn;

    //禁言文字的文本
    private Text textChatMask;

    //搜索角色的文本框
    private InputField textPrivateName;

    //私聊是否有新消息提示
    private GameObject privateChatRedPoint;

    //语音按钮
    private GameObject btnVoice;

    //发红包按钮
    private Button btnRedPacket;

    //关闭按钮
    private Button btnClose;

    //聊天频道设置按钮
    private Button btnSet;

    //跟随页签运行的事件
    private List<Action> mTabActions = null;

    public float mNameHeight = 30;

    //聊天预设初始宽度
    public float orgWidth = 380;

    //聊天预设初始高度
    public float orgHeight = 23;

    //喇叭预设初始高度
    public float speakerHeight = 47;

    //聊天背景的宽高
    public Vector2 orgBgSize = new Vector2(158.8f, 38.6f);

    //语音内容的位置
    public Vector2 voiceContentPos = new Vector2(25.65f, -30.2f);

    //聊天内容的固定位置
    public Vector2 orgContentPos = new Vector2(25.65f, -3.2f);

    //语音文本初始化最大宽度
    public float voiceLimitWidth = 88f;

    //频道页签的数据
    public class ChannelBtnData
    {
        public ChatType type;

        public ChannelBtnData(ChatType _type)
        {
            type = _type;
        }
    }

    //存储的聊天ITEM
    private List<ChatItem> mPrefabsList = null;

    //聊天输入框的历史记录
    private static List<string> mTextHistorys = null;

    //聊天输入框的历史记录索引
    private int mIndexHistory = 0;

    //聊天内容的高度
    private float scrollRectHeight = 0;

    //新消息的数量
    private int newsCount = 0;

    //是否自动定位
    private bool needUpdateLocation = true;

    //是否切换了频道
    private bool isChangeChannel = false;

    //主相机是否返回了
    private bool bMainCameraReturn = false;

    //是否需要重置摄像机是跟随
    private bool needResetCamera = false;

    protected ChatPanel() : base("ChatPanel")
    {
    }

    //根据玩家名字生成私聊的输入框字符串
    string GeneratePrivateName()
    {
        // Fills the localized "ChatFormatPirvateInput" template with ChatModule.CurSelectRoleName
        // through string.Format. If the template has no {0} placeholder, the name does not appear
        // in the result.
        return string.Format(TextManager.GetUIString("ChatFormatPirvateInput"), ChatModule.CurSelectRoleName);
    }

    /// <summary>
    /// 打开面板
    /// </summary>
    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);

        // Sets the status bar before the tween starts, so the bar already matches the stored
        // channel while the panel slides in. ChangeChatMaskBarState reads
        // ChatModule.CurChatChannel through its handlers, so that value must already be set.
        ChangeChatMaskBarState(ChatModule.CurChatChannel);

        // Moves the background's anchored X to 0 over 0.5 seconds. Everything in OnComplete waits
        // until the slide-in ends: the channel list, the launch parameters, the speaker item and
        // the red point. OnClickCloseBtn reverses this by moving X to -900.
        BG.DOAnchorPosX(0, 0.5f).OnComplete
        (() =>
        {
            // isFirst is true so OnChooseChannel rebuilds the list even though CurChatChannel
            // already equals this channel. needSetSelected is true so SetChannelBtnSelected
            // highlights the matching tab.
            OnChooseChannelForGrid(ChatModule.CurChatChannel, true, true);

            // OnChooseChannelForGrid has just set needUpdateLocation to true, so the new-message
            // counter stays hidden here unless the scroll listener has cleared that flag since
            // then.
            StartReLocationContent();

            // Callers from other panels pass an open mode in showParams[0] and its data in the
            // next slots. OnOpenBtnList decodes them.
            if (showParams.Length > 0)
            {
                OnOpenBtnList(showParams);
            }

            AddSpeaker();

            //更新是否有新悄悄话的红点
            UpdateRedPointState();

            StartSpecialScreenFit();

        });

        // Moves the first-person camera offset 6 units toward negative X while the panel is open.
        // MainCameraReturn sets the offset to zero instead of adding the 6 back, so any offset
        // that existed before opening is also cleared.
        FirstPersonCameraControl firstPerson = Instance.Get<FirstPersonCameraControl>();
        if (firstPerson != null)
        {
            firstPerson.CameraOffsetPos -= new Vector3(6f, 0, 0);
        }

        // In free camera view, switches to the fixed view and records this in needResetCamera.
        // MainCameraReturn then switches back to the free view and clears the flag.
        if (SystemSetting.CameraView == EnumView.Free && firstPerson != null)
        {
            needResetCamera = true;
            firstPerson.ResetFixedView();
        }

        //隐藏其他不需要的界面
        PlayerMainPanel mainPanel = UIManager.GetPanelScript<PlayerMainPanel>();
        if (mainPanel != null)
        {
            mainPanel.gameObject.SetActive(false);
        }

        // The main, download and guide panels hidden here are all turned back on in
        // MainCameraReturn. That runs from the close button, or from OnClose if the close button
        // was not used.
        DownloadPanel downloadPanel = UIManager.GetPanelScript<DownloadPanel>();
        if (downloadPanel != null)
        {
            downloadPanel.gameObject.SetActive(false);
        }

        GuidePanel guidePanel = UIManager.GetPanelScript<GuidePanel>();
        if (guidePanel != null)
        {
            guidePanel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 面板初始化,绑定事件
    /// </summary>
    protected override void OnInit()
    {
        base.OnInit();

        // If no channel has been chosen yet (None), stores the value 99 cast to ChatType. Any
        // other stored channel is kept, so the panel reopens on the last channel used.
        ChatModule.CurChatChannel = (ChatType)(ChatModule.CurChatChannel == ChatType.None ? 99 : (int)ChatModule.CurChatChannel);

        // mPrefabsList is created once per instance. mTextHistorys is static and set to null in
        // OnClose, so this check rebuilds it on every init after a close.
        if (null == mPrefabsList)
        {
            mPrefabsList = new List<ChatItem>();
        }

        if (null == mTextHistorys)
        {
            mTextHistorys = new List<string>();
        }

        // Later lookups search under objects found by earlier ones, so the order matters:
        // scrollRect before chatItemParent, btnSend before the timer mask, and the mask before its
        // text. A renamed node in the prefab breaks the lookup that depends on it.
        BG = gameObject.FindChild<RectTransform>("Root/BG");
        scrollRect = gameObject.FindChild<ScrollRect>("UP/Scroll View", BG.gameObject);
        inputContent = gameObject.FindChild<InputField>("Down/ChatInput/ChatInput", BG.gameObject);
        chatItemParent = gameObject.FindChild<Transform>("Viewport/Content", scrollRect.gameObject);
        channelButtonList = gameObject.FindChild("UP/ChannelList", BG.gameObject).transform;
        btnSend = gameObject.FindChild<Button>("Down/BtnSend", BG.gameObject);
        textSendBtnTimeMask = gameObject.FindChild("textSendTimeMask", btnSend.gameObject);
        textSendBtnTime = gameObject.FindChild<Text>("textSendTime", textSendBtnTimeMask.gameObject);
        // The speaker row gets its own LeftChatItem component, initialised once here. AddSpeaker
        // later fills it with ChatModule.SpeakerChatInfo.
        speakerItem = gameObject.FindChild("UP/Speaker/LeftChatItem", BG.gameObject).AddComponent<LeftChatItem>();
        speakerItem.Init();
        speakerPanel = gameObject.FindChild("Root/SpeakerPanel");
        textSpeakerItemNum = gameObject.FindChild<Text>("AllPanel/Consume/speakerItemNum", speakerPanel);
        newsNumBtn = gameObject.FindChild<Button>("UP/NewsBtn", BG.gameObject);
        chatMaskBG = gameObject.FindChild("Down/ChatMaskBG", BG.gameObject);
        expressionPanel = gameObject.FindChild<ScrollRect>("Down/BtnExpression/Scroll View", BG.gameObject);
        // Emoji clones are placed under the same content node that holds the chatExpressionItem
        // template. This is why OnClickExpressionBtn treats a child count of 1 as "not generated
        // yet".
        chatExpressionItemParent = expressionPanel.content.transform;
        chatExpressionItem = gameObject.FindChild("ChatExpressionItem", chatExpressionItemParent.gameObject);
        btnChatMask = gameObject.FindChild<Button>("ChatMaskBtn", chatMaskBG);
        textChatMaskBtn = gameObject.FindChild<Text>("Text", btnChatMask.gameObject);
        textChatMask = gameObject.FindChild<Text>("Text", chatMaskBG);
        textPrivateName = gameObject.FindChild<InputField>("Down/ChatInput/PrivateName/InputField", BG.gameObject);
        privateChatRedPoint = gameObject.FindChild("BtnPrivate/RedPoint", channelButtonList.gameObject);
        btnRedPacket = gameObject.FindChild<Button>("Root/BG/RedPacketBtn");
        btnVoice = gameObject.FindChild("BtnSpeak", BG.gameObject);
        btnClose = gameObject.FindChild<Button>("Root/BtnClose");
        // The settings button sits under chatMaskBG, so it can only be seen while SetChatMaskBar
        // keeps the status bar active.
        btnSet = chatMaskBG.FindChild<Button>("ChatChannelSetBtn");

        // Marks the voice button as belonging to the chat panel. The channel handlers below then
        // show or hide btnVoice depending on whether the player may speak in that channel.
        var voiceBtn = btnVoice.AddComponent<VoiceBtn>();
        voiceBtn.curVoiceBtnType = VoiceBtn.VoiceBtnType.ChatPanel;
        btnVoice.SetActive(true);

        //监听聊天输入框的值变化
        inputContent.onValueChanged.AddListener(OnInputValueChanged);

        //监听滚动框的值改变
        scrollRect.onValueChanged.AddListener(OnScrollRectValueChanged);

        BindButton(newsNumBtn, new UnityAction(OnClickGoNews));

        BindButton(btnSend, new UnityAction(OnClickSendBtn));

        BindButton(btnClose, new UnityAction(OnClickCloseBtn));

        BindButton("BtnExpression", new UnityAction(OnClickExpressionBtn));

        BindButton("BtnOpenSpeaker", new UnityAction(OnClickSpeakerBtn));

        BindButton("BtnSpeakerSend", new UnityAction(OnClickSpeakerSendBtn));

        // Opens the red-packet panel and hides this panel. The button is hidden at 307, but
        // ShowRedPacket turns it on again on every ChangeChatMaskBarState call, which includes the
        // call in OnOpen.
        BindButton(btnRedPacket, new UnityAction(() =>
        {
            UIManager.CreatePanel<RedPacketPanel>();
            HideSelf();
        }));

        BindButton(btnSet, new UnityAction(() =>
        {
            UIManager.CreatePanel<ChatChannelSetPanel>();
        }));

        btnRedPacket.gameObject.SetActive(false);

        BindButton("BtnSpeakerClose", new UnityAction(() =>
        {
            speakerPanel.SetActive(false);
        }));

        //监听Role组队属性
        BindPropManager.BindProp(ObjectManager.mRole, "TeamID", OnTeamIDChanged);

        //监听Role的GuildName属性
        BindPropManager.BindProp(ObjectManager.mRole, "GuildName", OnGuildNameChanged);

        //监听Role的等级属性
        BindPropManager.BindProp(ObjectManager.mRole, "Level", OnPlayerLevelChanged);

        //监听Role的国家属性
        BindPropManager.BindProp(ObjectManager.mRole, "Nation", OnPlayerNationChanged);

        //监听Role的VIP等级属性
        BindPropManager.BindProp(ObjectManager.mRole, "VipLevel", OnPlayerLevelChanged);

        //监听Role的背包属性
        ObjectManager.mRole.AddPackDataUpdataCallBack(OnPackDataChange);

        //绑定悄悄话的输入框
        BG.gameObject.FindChild<InputField>("Down/ChatInput/PrivateName/InputField").onValueChanged.AddListener(OnPrivateNameChanged);

        //添加事件入口                
        mTabActions = AddEventToChannelBtn();

        // The left and right item pools must exist before any Add(ChatInfo) call. That call pops
        // from these pools, and the Add coroutine only starts after the open tween.
        CreateLeftRightChatItem();

        //临时保存上次输入框的内容
        inputContent.text = ChatModule.CurInputContent;

        //获得总Scroll的尺寸
        scrollRectHeight = chatItemParent.parent.transform.parent.GetComponent<RectTransform>().sizeDelta.y;
    }

    /// <summary>
    /// 关闭UI
    /// </summary>
    /// <param name="pushSelf"></param>
    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);

        // On Windows, Mac and editor builds, destroys the timer named "ChaForGM" when the panel
        // closes.
        if (Config.bWin || Config.bMac || Config.bEditor)
        {
            TimerManager.Destroy("ChaForGM");
        }

        //销毁预设

        ClearChatItem();

        // The close button has already run MainCameraReturn and set the flag. This branch covers
        // closes that happen by other paths, so the camera and the hidden panels are restored only
        // once.
        if (bMainCameraReturn == false)
        {
            MainCameraReturn();
            bMainCameraReturn = true;
        }

        // Each unbind uses the same property name and delegate as the matching bind in OnInit, so
        // the role stops calling into this panel. Level and VipLevel both use
        // OnPlayerLevelChanged.
        BindPropManager.UnBindProp(ObjectManager.mRole, "TeamID", OnTeamIDChanged);

        BindPropManager.UnBindProp(ObjectManager.mRole, "GuildName", OnGuildNameChanged);

        BindPropManager.UnBindProp(ObjectManager.mRole, "Level", OnPlayerLevelChanged);

        BindPropManager.UnBindProp(ObjectManager.mRole, "Nation", OnPlayerNationChanged);

        BindPropManager.UnBindProp(ObjectManager.mRole, "VipLevel", OnPlayerLevelChanged);

        // Runs after ClearChatItem has released the live items, then destroys both item pools.
        // CreateLeftRightChatItem builds them again on the next init.
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_RightChatItemU);

        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_LeftChatItemU);

        ObjectManager.mRole.RemovePackDataUpdataCallBack(OnPackDataChange);

        ChatModule.CurVoicePlayingItem = null;

        // Drops the static history list. The null check in OnInit creates a new empty one.
        mTextHistorys = null;

        EndSpecialScreenFit();
    }

    /// <summary>
    /// 面板刷新
    /// </summary>
    /// <param name="showParams"></param>
    protected override void OnRefresh(object[] showParams)
    {
        base.OnRefresh(showParams);


    }

    /// <summary>
    /// 点击发送按钮
    /// </summary>
    void OnClickSendBtn()
    {
        // A positive SilenceTick on the role means the player is muted. The message "ChatSilence"
        // is shown and the typed text stays in the input box.
        int SilenceTick = 0;
        ObjectManager.mRole.mDataObject.QueryPropInt("SilenceTick", ref SilenceTick);

        if (SilenceTick > 0)
        {
            SystemText.ShowNoneSystemText(TextManager.GetUIString("ChatSilence"));
            return;
        }

        ChatModule.SendMessage(inputContent.text);
        // Clearing the field fires onValueChanged, so OnInputValueChanged also empties
        // ChatModule.CurInputContent and no draft is restored on the next open.
        inputContent.text = string.Empty;
    }

    /// <summary>
    /// 私聊的玩家名字发生改变
    /// </summary>
    /// <param name="value"></param>
    void OnPrivateNameChanged(string value)
    {
        // Keeps ChatModule.CurSelectRoleName equal to the name field after each edit.
        // ChangeChatMaskBarState writes that value back into the field when the private channel
        // opens.
        ChatModule.CurSelectRoleName = value;
    }

    /// <summary>
    /// 点击关闭按钮
    /// </summary>
    void OnClickCloseBtn()
    {
        // Slides the background to X = -900 over 0.5 seconds and hides the panel when the tween
        // ends. The camera and the hidden panels are restored at once, not after the tween.
        BG.DOAnchorPosX(-900, 0.5f).OnComplete
        (() =>
        {
            UIManager.HidePanel(this);
        });

        MainCameraReturn();

        bMainCameraReturn = true;
    }

    /// <summary>
    /// 点击表情框的按钮
    /// </summary>
    void OnClickExpressionBtn()
    {
        //当前没有表情时再生成表情
        if (chatExpressionItemParent.childCount <= 1)
        {
            // Emojis are generated only once. After the first click the parent holds the template
            // plus the clones, so later clicks only toggle the panel.
            GenerateChatExpressionItems();
        }

        expressionPanel.gameObject.SetActive(!expressionPanel.gameObject.activeSelf);
    }

    /// <summary>
    /// 点击聊天内容的链接
    /// </summary>
    /// <param name="urlName"></param>
    void OnClickChatItemUrl(string urlName)
    {
        // Links are comma-separated and the first field picks the handler. For example,
        // "4,SomePanel:3:7" gives the kind 4, then the parts ["SomePanel","3","7"], and opens
        // SomePanel with the parameters [3,7]. Kind 5 is a guild red-packet link. Every other kind
        // goes to ChatModule.OnClickUrl.
        if (string.IsNullOrEmpty(urlName))
        {
            return;
        }

        string[] chatUrlData = urlName.Split(',');

        if (UtilTools.IntParse(chatUrlData[0]) == 4)
        {
            // The chat panel is hidden before the target is checked. If the first-pay branch
            // refuses because activeMarkID is set, the chat stays hidden and only the message is
            // shown.
            HideSelf();
            string[] subData = chatUrlData[1].Split(':');
            if (subData[0] == "FirstPayPanel")  //首冲 
            {
                if (!string.IsNullOrEmpty(ObjectManager.mRole.activeMarkID))
                {
                    SystemText.ShowNoneSystemText(TextManager.GetUIString("ChatLinkHaveMark"));
                    return;
                }
                UIManager.CreatePanel(subData[0]);

            }
            else if (subData[0] == "FlowerSendPanel")  //送花 
            {
                // A flower link needs exactly four parts: panel, name, sex and uid. Any other
                // count does nothing. int.Parse throws FormatException if the sex part is not
                // numeric.
                if (subData.Length == 4)
                {
                    string roleName = subData[1];
                    int roleSex = int.Parse(subData[2]);
                    string roleUid = subData[3];
                    FlowerRankPanel.ShowFlowerSendPanel(roleUid, roleName, roleSex);
                }
            }
            else if (subData.Length - 1 > 0)
            {
                object[] obj = new object[subData.Length - 1];

                // i is fixed at the last index and j runs from 1 to i. Every part after the panel
                // name is parsed into obj[j-1], so the parts ["P","3","7"] become obj [3,7].
                for (int i = subData.Length - 1, j = 1; j < i + 1; ++j)
                {
                    obj[j - 1] = UtilTools.IntParse(subData[j]);
                }

                UIManager.CreatePanel(subData[0], true, obj);
            }
            else
            {
                UIManager.CreatePanel(subData[0]);
            }
        }
        else if (UtilTools.IntParse(chatUrlData[0]) == 5)  //聊天红包链接
        {

            // A player with no guild is sent to the guild list. An open GuildListPanel is hidden
            // first so that a fresh one is created.
            if (string.IsNullOrEmpty(ObjectManager.mRole.GuildName))
            {
                if (UIManager.HasPanel<GuildListPanel>())
                {
                    UIManager.GetPanelScript<GuildListPanel>().HideSelf();
                }
                UIManager.CreatePanel<GuildListPanel>();
                return;
            }

            // Only a member of the guild named in the link opens the guild red-packet tab. An open
            // RedPacketPanel switches tabs; otherwise a new panel is created on that tab.
            if (ObjectManager.mRole.GuildName == chatUrlData[1])
            {
                if (UIManager.HasPanel<RedPacketPanel>())
                {
                    UIManager.GetPanelScript<RedPacketPanel>().OpenTab(SendRPType.GUILD_RED_PACKET);
                }
                else
                {
                    UIManager.CreatePanel<RedPacketPanel>(true, SendRPType.GUILD_RED_PACKET);
                }
                return;
            }

            SystemText.ShowNoneSystemText(TextManager.GetUIString("RedPacketNotSameGuild"));
        }
        else
        {
            ChatModule.OnClickUrl(urlName);
        }
    }

    /// <summary>
    /// 点击表情
    /// </summary>
    /// <param name="name"></param>
    void OnClickChatExpressItem(string name)
    {
        // Appends the code in braces. The emoji named e01 adds "{e01}" to the current text, and
        // the change is saved to ChatModule through onValueChanged.
        inputContent.text += UtilTools.StringBuilder("{", name, "}");
        expressionPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// 选择不同的聊天频道
    /// </summary>
    /// <param name="btnName"></param>
    void OnChooseChannel(ChatType type, bool isFrist = false)
    {
        // Does nothing when the channel has not changed, unless isFrist forces a rebuild. The
        // channel is stored before ChangeChatMaskBarState runs, because the handlers it calls
        // return early unless CurChatChannel matches their channel.
        if (ChatModule.CurChatChannel != type || isFrist)
        {
            ChatModule.CurChatChannel = type;

            ChangeChatMaskBarState(type);

            ClearChatItem();

            // The list is emptied and then refilled in batches by the Add coroutine. Items for any
            // channel other than the current one are filtered out inside Add(ChatInfo).
            StartCoroutine(Add(ChatModule.CurChatChannel));

            short timeDown = ChatModule.GetTimeDown(type);

            // A timeDown of -1 means this channel has no active cooldown, so the send button is
            // enabled. Any other value, for example 12, shows "(12s)" and disables sending until
            // DelSendBtnTimeDown runs.
            if (timeDown == -1)
            {
                btnSend.interactable = true;

                textSendBtnTimeMask.SetActive(false);
            }
            else
            {
                BindText(textSendBtnTime, UtilTools.StringBuilder("(", timeDown, "s)"));

                btnSend.interactable = false;

                textSendBtnTimeMask.SetActive(true);
            }
        }
    }

    /// <summary>
    /// 改变聊天频道中间的状态栏
    /// </summary>
    /// <param name="type"></param>
    public void ChangeChatMaskBarState(ChatType type)
    {
        ShowRedPacket();

        // World, Country, Guild and Team pass null to the same handlers used as role-property
        // listeners. Each handler checks only the current channel and the role's state, not its
        // argument.
        switch (type)
        {
            case ChatType.World:
                OnPlayerLevelChanged(null);
                break;
            case ChatType.Country:
                OnPlayerNationChanged(null);
                break;
            case ChatType.Guild:
                OnGuildNameChanged(null);
                break;
            case ChatType.System:
                SetChatMaskBar(TextManager.GetUIString("ChatPanel_CanNotSpeak"));
                textPrivateName.transform.parent.gameObject.SetActive(false);
                btnVoice.SetActive(false);
                break;
            // Opening the private channel shows the name field with the stored recipient and
            // clears the unread flag. The tab's red point then disappears.
            case ChatType.Private:
                SetChatMaskBar();
                textPrivateName.transform.parent.gameObject.SetActive(true);
                textPrivateName.text = ChatModule.CurSelectRoleName;
                btnVoice.SetActive(true);

                ChatModule.HavePrivateChat = false;
                UpdateRedPointState();

                break;
            case ChatType.Team:
                OnTeamIDChanged(null);
                break;
            // The combined channel cannot be spoken in. bSet is true here, so this is the only
            // branch that shows the channel-settings button.
            case ChatType.Complex:
                textPrivateName.transform.parent.gameObject.SetActive(false);
                SetChatMaskBar(TextManager.GetUIString("ChatPanel_CanNotSpeak"), true);
                btnVoice.SetActive(false);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 添加一个消息
    /// </summary>
    /// <param name="type"></param>
    IEnumerator Add(ChatType type)
    {
        // Every 30 messages (at index 0, 30, 60 and so on) the coroutine scrolls to the newest
        // message and waits 0.1 seconds. With 75 messages it pauses three times. If the list is
        // empty, isChangeChannel stays true because the loop body never runs.
        List<ChatInfo> list = ChatModule.GetShowList(type);

        newsCount = 0;

        for (int i = 0; i < list.Count; i++)
        {
            if (i % 30 == 0)
            {
                OnClickGoNews();
                yield return new WaitForSeconds(0.1f);
            }

            // Add(ChatInfo) keeps at most 64 items, so with a longer history only the last 64
            // messages remain at the end.
            Add(list[i]);

            isChangeChannel = false;
        }
    }

    /// <summary>
    /// 按不同聊天频道选中聊天按钮上的格子
    /// </summary>
    /// <param name="type"></param>
    /// <param name="needSetSelected"></param>
    void OnChooseChannelForGrid(ChatType type, bool needSetSelected = false, bool isFirst = false)
    {
        // Both flags are set before the rebuild starts. The scroll listener then resets the
        // counter while items are added, and later messages auto-locate.
        needUpdateLocation = true;

        isChangeChannel = true;

        newsNumBtn.gameObject.SetActive(false);

        if (needSetSelected)
        {
            SetChannelBtnSelected(type);
        }

        OnChooseChannel(type, isFirst);
    }

    void OnClickSpeakerBtn()
    {
        // Refreshes the count of the consumed item before the loudspeaker dialog appears.
        UpdataConsumeItem();
        speakerPanel.SetActive(true);
    }

    void OnClickSpeakerSendBtn()
    {
        // When the role already has one of the item, the message is sent at once. SendSpeak is
        // also passed to the check as its callback argument.
        if (ObjectManager.mRole.HaveEnoughItem("Item3220001", 1, true, SendSpeak))
        {
            SendSpeak();
        }
    }

    void SendSpeak()
    {
        //处理发送文本
        string inputText = gameObject.FindChild<InputField>("AllPanel/Content/Input").text;
        // An empty loudspeaker text shows an error and leaves the dialog open.
        if (string.IsNullOrEmpty(inputText))
        {
            SystemText.ShowNoneSystemText(TextManager.GetUIString("GuildInfoPanel_Err_WordLess"));
            return;
        }
        // Filters the text in place before sending. The filtered text is sent as a wide string in
        // a custom chat message with the arguments 6 and 0. The dialog is then hidden and its
        // input cleared.
        FilterManager.FilterWords(ref inputText);

        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_CHAT, 6, 0, Galletro.Client.Core.WideStr.Make(inputText));
        speakerPanel.gameObject.SetActive(false);
        gameObject.FindChild<InputField>("AllPanel/Content/Input").text = string.Empty;
    }

    /// <summary>
    /// 点击新消息按钮
    /// </summary>
    void OnClickGoNews()
    {
        // Scrolls to the newest message and resets the unread counter. The Add coroutine also
        // calls this once per batch of 30.
        ReLocationContent();

        newsCount = 0;

        newsNumBtn.gameObject.SetActive(false);
    }


    /// <summary>
    /// 添加一个消息
    /// </summary>
    /// <param name="chat"></param>
    public void Add(ChatInfo chat, bool isSingleAdd = false)
    {
        // A message is shown if its type equals the current channel, or if the channel is Complex
        // and ChatModule reports that type enabled. Guild also takes Guild_System messages and
        // Team takes Team_System messages.
        GameObject itemGo = null;
        ChatItem chatItem = null;
        TextPic itemText = null;

        //处理上线系统频道
        if ((ChatModule.CurChatChannel == ChatType.Complex && ChatModule.CheckChannelState((int)chat.type))
            || chat.type == ChatModule.CurChatChannel || (ChatModule.CurChatChannel == ChatType.Guild && chat.type == ChatType.Guild_System)
            || (ChatModule.CurChatChannel == ChatType.Team && chat.type == ChatType.Team_System))
        {
            //如果预设总数大于64个时清除第一个
            if (mPrefabsList.Count >= 64)
            {
                // When 64 items exist, the oldest (index 0) is destroyed before the new one is
                // added, so the list never grows past 64.
                chatItem = mPrefabsList[0];

                mPrefabsList.Remove(chatItem);

                chatItem.DestroySelf();
            }

            //区分左右聊天
            if (chat.IsMainPlayer)
            {
                // The player's own messages use the right-side pool and everyone else's use the
                // left-side pool. Only text containing "<url" gets a link-click listener, which
                // routes to OnClickChatItemUrl.
                itemGo = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_RightChatItemU);

                chatItem = itemGo.GetComponent<RightChatItemU>();

                if (chat.text.Contains("<url"))
                {
                    itemText = itemGo.transform.Find("Content/RealContent/Text").GetComponent<TextPic>();
                    itemText.onHrefClick.AddListener(OnClickChatItemUrl);
                }

            }
            else
            {
                itemGo = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_LeftChatItemU);

                chatItem = itemGo.GetComponent<LeftChatItem>();

                if (chat.text.Contains("<url"))
                {
                    itemText = itemGo.transform.Find("Content/RealContent/Text").GetComponent<TextPic>();
                    itemText.onHrefClick.AddListener(OnClickChatItemUrl);
                }
            }

            // The item is parented to the list content before it is activated and filled, so
            // SetContent works on an item that already sits in the scroll view.
            itemGo.transform.AttachTo(chatItemParent);

            itemGo.SetActive(true);

            chatItem.Init();

            chatItem.SetContent(chat);

            mPrefabsList.Add(chatItem);
        }
    }

    /// <summary>
    /// 创建左右聊天的预设体
    /// </summary>
    void CreateLeftRightChatItem()
    {
        // The two templates sit under a "ChatItem" node beside the content. Their components are
        // added before the pools are created, so every pooled copy carries the LeftChatItem or
        // RightChatItemU script that Add(ChatInfo) gets.
        Transform chatItemRoot = gameObject.FindChild<Transform>("ChatItem", chatItemParent.transform.parent.gameObject);

        GameObject itemLeft = chatItemRoot.gameObject.FindChild("LeftChatItem").gameObject;
        
        itemLeft.AddComponent<LeftChatItem>();

        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_LeftChatItemU, itemLeft);

        GameObject itemRight = chatItemRoot.gameObject.FindChild("RightChatItem").gameObject;

        itemRight.AddComponent<RightChatItemU>();

        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_RightChatItemU, itemRight);
    }

    /// <summary>
    /// 其他脚本传入参数打开时所需要的操作 
    /// </summary>
    /// <param name="showParams"></param>
    void OnOpenBtnList(object[] showParams)
    {
        // showParams[0] is an int cast to ChatOpenType. openButtonList expects a ChatInfo in [1].
        // forUrl takes an optional channel int in [1] and a ChatUrl in [2]. forPrivateChat takes
        // nothing further.
        MessageDefine.ChatOpenType chatOpenType = (MessageDefine.ChatOpenType)(int)showParams[0];

        switch (chatOpenType)
        {
            case MessageDefine.ChatOpenType.openButtonList:
                if (showParams[1] != null)
                {
                    ShowButtonList((ChatInfo)showParams[1]);
                }

                break;
            case MessageDefine.ChatOpenType.forUrl:

                if (showParams[1] != null)
                {
                    // This runs in the open tween's callback after the channel was already chosen,
                    // so the value set here affects later reads of CurChatChannel rather than the
                    // list already built.
                    ChatModule.CurChatChannel = (ChatType)(int)showParams[1];
                }
                AddUrl(showParams[2] as ChatUrl);

                break;
            case MessageDefine.ChatOpenType.forPrivateChat:

                // Passing null keeps the previously selected private name. The private channel
                // opens only if that name is not empty.
                OnClickPrivateChatBtn(null);
                
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 绑定频道页签监听
    /// </summary>
    List<Action> AddEventToChannelBtn()
    {
        // Builds the seven tabs in a fixed order: World, Country, Guild, Team, Private, System,
        // Complex. SetChannelBtnSelected uses ChatModule.GetChannelIndex as an index into the list
        // that BindTab returns, so that index must follow this order to select the right tab.
        ToggleTab[] toggleTabs = new ToggleTab[7]
        {
            new ToggleTab()
            {
                m_TabBtn = gameObject.FindChild<Button>("BtnWorld", channelButtonList.gameObject),
                m_TabText = gameObject.FindChild<Text>("BtnWorld/Text", channelButtonList.gameObject),
                m_ToggleAction = () => { OnChooseChannelForGrid(ChatType.World); }
            },

             new ToggleTab()
            {
                m_TabBtn = gameObject.FindChild<Button>("BtnCamp", channelButtonList.gameObject),
                m_TabText = gameObject.FindChild<Text>("BtnCamp/Text", channelButtonList.gameObject),
                m_ToggleAction = () => { OnChooseChannelForGrid(ChatType.Country); }
            },

              new ToggleTab()
            {
                m_TabBtn = gameObject.FindChild<Button>("BtnGuild", channelButtonList.gameObject),
                m_TabText = gameObject.FindChild<Text>("BtnGuild/Text", channelButtonList.gameObject),
                m_ToggleAction = () => { OnChooseChannelForGrid(ChatType.Guild); }
            },

             new ToggleTab()
            {
                m_TabBtn = gameObject.FindChild<Button>("BtnTeam", channelButtonList.gameObject),
                m_TabText = gameObject.FindChild<Text>("BtnTeam/Text", channelButtonList.gameObject),
                m_ToggleAction = () => { OnChooseChannelForGrid(ChatType.Team); }
            },

              new ToggleTab()
            {
                m_TabBtn = gameObject.FindChild<Button>("BtnPrivate", channelButtonList.gameObject),
                m_TabText = gameObject.FindChild<Text>("BtnPrivate/Text", channelButtonList.gameObject),
                m_ToggleAction = () => { OnChooseChannelForGrid(ChatType.Private); }
            },

              new ToggleTab()
            {
                m_TabBtn = gameObject.FindChild<Button>("BtnSystem", channelButtonList.gameObject),
                m_TabText = gameObject.FindChild<Text>("BtnSystem/Text", channelButtonList.gameObject),
                m_ToggleAction = () =>{ OnChooseChannelForGrid(ChatType.System); }
            },

              new ToggleTab()
            {
                  m_TabBtn = gameObject.FindChild<Button>("BtnComplex", channelButtonList.gameObject),
                  m_TabText = gameObject.FindChild<Text>("BtnComplex/Text", channelButtonList.gameObject),
                  m_ToggleAction = ()=>{ OnChooseChannelForGrid(ChatType.Complex); }
            }
        };

        // One shared "Selected" image and one "ActiveText" label are handed to BindTab with the
        // seven tabs.
        Image m_SelectedIcon = gameObject.FindChild<Image>("Selected", channelButtonList.gameObject);
        Text m_SelectedText = gameObject.FindChild<Text>("ActiveText", channelButtonList.gameObject);

        return BindTab(toggleTabs, m_SelectedIcon, m_SelectedText);
    }

    /// <summary>
    /// 回收聊天预设
    /// </summary>
    void ClearChatItem()
    {
        // Calls DestroySelf on every live item, then empties the list. This runs on each channel
        // change and on close.
        for (int i = 0; i < mPrefabsList.Count; i++)
        {
            mPrefabsList[i].DestroySelf();
        }

        mPrefabsList.Clear();
    }

    /// <summary>
    ///按下频道选中聊天按钮上的格子 
    /// </summary>
    /// <param name="btnName"></param>
    void SetChannelBtnSelected(ChatType type)
    {
        // An index outside the tab list returns without selecting anything.
        int index = ChatModule.GetChannelIndex(type);

        if (index < 0 || index >= mTabActions.Count || mTabActions == null) return;

        mTabActions[index].Invoke();
    }

    /// <summary>
    /// 重定位当前聊天内容的位置
    /// </summary>
    public void StartReLocationContent()
    {
        // Counts a new message only when the user has scrolled away from the newest one. newsCount
        // += 1 returns the new value, so a count of 2 shows as 3 in the "ChatTipNews" text.
        if (needUpdateLocation == false)
        {
            newsNumBtn.gameObject.SetActive(true);

            BindText(gameObject.FindChild<Text>("Text", newsNumBtn.gameObject), string.Format(TextManager.GetUIString("ChatTipNews"), newsCount += 1));
        }
    }

    /// <summary>
    /// 重新定位当前聊天的位置
    /// </summary>
    public void ReLocationContent()
    {
        RectTransform contentRect = chatItemParent.GetComponent<RectTransform>();

        // A content height of 360 or less is left where it is.
        if (contentRect.sizeDelta.y <= 360)
        {
            return;
        }

        // Sets the content's y position to its height minus the scroll area's height from OnInit.
        // A content height of 1000 with an area of 400 gives 600.
        contentRect.anchoredPosition = new Vector2(contentRect.anchoredPosition.x, contentRect.sizeDelta.y - scrollRectHeight);
    }

    /// <summary>
    /// 读取物品的消耗数
    /// </summary>
    void UpdataConsumeItem()
    {
        //根据ItemID获取数量

        int ConsumItemNum = ObjectManager.mRole.GetItemCountByItemId("Item3220001");
       
        // Shows how many of the item the role owns against the 1 needed per loudspeaker send.
        // OnPackDataChange refreshes this whenever that item changes.
        BindText(textSpeakerItemNum, UtilTools.BuildConsumeString(ConsumItemNum, 1));
    }

    /// <summary>
    /// 生成聊天表情列表
    /// </summary>
    void GenerateChatExpressionItems()
    {
        GameObject item = null;
        string itemName = string.Empty;

        for (int i = 0; i < ChatModule.ExpressionCode.Count; i++)
        {
            // Each clone takes its code from ChatModule.ExpressionCode as both its object name and
            // its sprite name.
            item = Instantiate(chatExpressionItem);

            itemName = ChatModule.ExpressionCode[i];

            item.name = itemName;

            item.GetComponent<UGUISprite>().spriteName = itemName;

            item.transform.AttachTo(chatExpressionItemParent);

            //绑定表情按钮
            string expressName = item.name;
            // The lambda captures expressName, which is declared inside the loop, so each button
            // gets its own code. Capturing itemName, which is declared outside the loop, would
            // give every button the last code.
            BindButton(item.GetComponent<Button>(), () =>
            {
                OnClickChatExpressItem(expressName);
            });

            item.SetActive(true);
        }
    }

    /// <summary>
    /// 主相机的返回
    /// </summary>
    void MainCameraReturn()
    {
        // Sets the camera offset to zero, shows the panels hidden in OnOpen again, and switches
        // back to free view if OnOpen left it.
        FirstPersonCameraControl firstPerson = Instance.Get<FirstPersonCameraControl>();
        if (firstPerson != null)
        {
            firstPerson.CameraOffsetPos = Vector3.zero;
        }

        PlayerMainPanel mainPanel = UIManager.GetPanelScript<PlayerMainPanel>();
        if (mainPanel != null)
        {
            mainPanel.gameObject.SetActive(true);
        }

        DownloadPanel downloadPanel = UIManager.GetPanelScript<DownloadPanel>();
        if (downloadPanel != null)
        {
            downloadPanel.gameObject.SetActive(true);
        }

        GuidePanel guidePanel = UIManager.GetPanelScript<GuidePanel>();
        if (guidePanel != null)
        {
            guidePanel.gameObject.SetActive(true);
        }

        if (needResetCamera)
        {
            needResetCamera = false;
            firstPerson.ResetFreeView();
        }
    }

    /// <summary>
    /// 聊天内容输入框值发生改变时
    /// </summary>
    /// <param name="inputText"></param>
    void OnInputValueChanged(string inputText)
    {
        // Saving the draft on every change lets OnInit put it back into the input box the next
        // time the panel is built.
        ChatModule.CurInputContent = inputText;
    }

    /// <summary>
    /// 添加链接
    /// </summary>
    /// <param name="u"></param>
    public void AddUrl(ChatUrl u)
    {
        // Replaces the whole input text with the link text; it is not appended.
        inputContent.text = u.mText;
    }

    /// <summary>
    /// 显示按钮列表
    /// </summary>
    public void ShowButtonList(ChatInfo info)
    {
        // View and private chat are always offered. Blacklist and add-friend are added when the
        // Friends function is active. A team invite is added only for the same nation, with the
        // Team function active and info.Level at least TeamLevelLimit. Report is always last.
        List<SystemBtnItem> btnItems = new List<SystemBtnItem>();

        btnItems.Add(new SystemBtnItem(TextManager.GetUIString("GuildInfoPanel_MemberSee"), OnClickLookRoleBtn));

        btnItems.Add(new SystemBtnItem(TextManager.GetUIString("GuildInfoPanel_MemberChat"), OnClickPrivateChatBtn));

        if (ObjectManager.mRole != null && ObjectManager.mRole.CheckFuncActivity(CRoleObject.FuncType.Friends))
        {
            btnItems.Add(new SystemBtnItem(TextManager.GetUIString("FriendPanel_Title_BlackList"), OnClickAddBlackListBtn));

            btnItems.Add(new SystemBtnItem(TextManager.GetUIString("FriendPanel_Title_AddFriend"), OnClickAddFriendListBtn));
        }

        if (info.nation == ObjectManager.mRole.Nation)
        {
            //邀请组队功能是否开启, 邀请角色等级
            if (ObjectManager.mRole.CheckFuncActivity(CRoleObject.FuncType.Team) && info.Level >= GameConfigManager.GetIntVal("TeamLevelLimit"))
            {
                btnItems.Add(new SystemBtnItem(TextManager.GetUIString("FriendPanel_Title_GetTeam"), OnClickGetTeamBtn));
            }
        }

        btnItems.Add(new SystemBtnItem(TextManager.GetUIString("ChatPanel_Head_Report"), OnClickReportBtn));

       
        RoleInfoTpl roleInfoTpl = new RoleInfoTpl();
        // When the model id has no template, the default RoleInfoTpl supplies the sex and job
        // shown in the menu header.
        if (TemplateManager.GetTemplateData< RoleInfoData>().HasTemplate(info.modelId))
        {
            roleInfoTpl = TemplateManager.GetTemplateData<RoleInfoData>().GetTemplate(info.modelId);
        }

        //根据玩家信息打开指定UI界面
        Information name = new Information(
                        info.name,      //名字
                        info.CountryTitle,    //国家
                        info.Level,     //等级
                        info.guildName, //帮会名
                        roleInfoTpl.Sex,         //角色性别
                        roleInfoTpl.Job,        //玩家职业
                        false
       );


        // info is passed to SystemBtnList with the menu. The handlers below cast their object
        // argument back to ChatInfo.
        UIManager.CreatePanel<SystemBtnList>(true, btnItems, name, info);
    }

    /// <summary>
    /// 点击组队按钮
    /// </summary>
    /// <param name="content"></param>
    void OnClickGetTeamBtn(object data)
    {
        ChatInfo info = data as ChatInfo;

        // Checks the nation again at click time before inviting, and shows "sys_friend_010" when
        // the nations differ.
        if (info.nation != ObjectManager.mRole.Nation)
        {
            SystemText.ShowNoneSystemText(TextManager.GetUIString("sys_friend_010"));
            return;
        }

        TeamPanel.InviteFriendCreateTeam(info.name);
    }

    /// <summary>
    /// 点击查看角色
    /// </summary>
    /// <param name="content"></param>
    void OnClickLookRoleBtn(object data)
    {
        if (data != null)
        {
            // Hides the chat first, then opens the other player's role panel by name.
            HideSelf();
            ChatInfo info = data as ChatInfo;
            ThirdRolePanel.Show(info.name);
        }
    }

    /// <summary>
    /// 点击私密聊天按钮
    /// </summary>
    /// <param name="content"></param>
    void OnClickPrivateChatBtn(object data)
    {
        // With data, stores the clicked player as the private target. Without data, the previously
        // selected name is kept.
        if (data != null)
        {
            ChatInfo info = data as ChatInfo;
            ChatModule.SetPrivateChatName(info.name);
        }

        if (string.IsNullOrEmpty(ChatModule.CurSelectRoleName) == false)
        {
            // needSetSelected is true so the Private tab is also highlighted.
            OnChooseChannelForGrid(ChatType.Private, true);
        }
    }

    /// <summary>
    /// 点击加入黑名单按钮
    /// </summary>
    /// <param name="content"></param>
    void OnClickAddBlackListBtn(object data)
    {
        if (data != null)
        {
            ChatInfo info = data as ChatInfo;
            ObjectManager.mRole.AddBlackList(info.name);
        }
    }

    /// <summary>
    /// 点击加入好友按钮
    /// </summary>
    /// <param name="content"></param>
    void OnClickAddFriendListBtn(object data)
    {
        if (data != null)
        {
            ChatInfo info = data as ChatInfo;
            ObjectManager.mRole.AddFriend(info.name);
        }
    }

    /// <summary>
    /// 举报
    /// </summary>
    /// <param name="content"></param>
    void OnClickReportBtn(object data)
    {
        if (data != null)
        {
            ChatInfo info = data as ChatInfo;
            // Logs the report at error level, then sends the reporter's name, the reported name
            // and the role's server id through HttpManager.ReportHeadIcon.
            Debug.LogErrorFormat("你举报了{0}", info.name);

            string reporterName = ObjectManager.mRole.Name;
            string reportedName = info.name;
            int serverId = ObjectManager.mRole.serverID;

            HttpManager.ReportHeadIcon(reporterName, reportedName, serverId);
        }
    }

    /// <summary>
    /// 给聊天面板添加一个喇叭通知
    /// </summary>
    /// <param name="chat"></param>
    public void AddSpeaker()
    {
        // With no speaker message stored, the row's visibility is left as it is. HideSpeaker is
        // the only place in this panel that hides it.
        if (ChatModule.SpeakerChatInfo != null)
        {
            speakerItem.gameObject.SetActive(true);

            speakerItem.SetContent(ChatModule.SpeakerChatInfo);
        }
    }

    /// <summary>
    /// 移除聊天面板上的喇叭通知
    /// </summary>
    /// <param name="chat"></param>
    public void HideSpeaker()
    {
        speakerItem.gameObject.SetActive(false);
    }

    /// <summary>
    /// 更新是否有新悄悄话的红点
    /// </summary>
    public void UpdateRedPointState()
    {
        // The red point mirrors ChatModule.HavePrivateChat. Opening the private channel clears
        // that flag before this runs.
        privateChatRedPoint.SetActive(ChatModule.HavePrivateChat);
    }

    /// <summary>
    /// 当滚动框发生位置变化时
    /// </summary>
    void OnScrollRectValueChanged(Vector2 pos)
    {
        //当滚动条在顶端时

        if (pos.y <= 0 || isChangeChannel)
        {

            // Reached when the normalized y is at or below 0, which is the bottom edge in Unity's
            // ScrollRect, or while a channel rebuild is running. The counter is reset and hidden,
            // and new messages keep auto-locating.
            newsCount = 0;

            newsNumBtn.gameObject.SetActive(false);

            needUpdateLocation = true;
        }
        //当滚动条在其他位置时
        else
        {
            // Any other scroll position makes StartReLocationContent count new messages instead of
            // leaving them silent.
            needUpdateLocation = false;
        }
    }

    /// <summary>
    /// 开始发送按钮倒计时
    /// </summary>
    /// <param name="text"></param>
    public void StartSenBtnTimeDown(int time)
    {
        // Disables sending and shows the remaining time; a time of 5 shows "(5s)".
        // UpdateSendBtnTimeDown changes the text, and DelSendBtnTimeDown enables the button again.
        btnSend.interactable = false;

        textSendBtnTimeMask.SetActive(true);

        BindText(textSendBtnTime, UtilTools.StringBuilder("(", time, "s)"));
    }

    /// <summary>
    /// 更新按钮时间倒计时
    /// </summary>
    /// <param name="text"></param>
    public void UpdateSendBtnTimeDown(short time)
    {
        BindText(textSendBtnTime, UtilTools.StringBuilder("(", time, "s)"));
    }

    /// <summary>
    /// 结束发送按钮倒计时
    /// </summary>
    /// <param name="text"></param>
    public void DelSendBtnTimeDown()
    {
        btnSend.interactable = true;

        textSendBtnTimeMask.SetActive(false);
    }
    #region 刷新聊天框状态

    //组队模式变化时
    void OnTeamIDChanged(Galletro.Client.Core.IGameSceneObject value)
    {
        // Acts only while the Team channel is open. A TeamID of 0 means no team, so the
        // "ChatPanel_NoTeam" bar is shown and voice is hidden.
        if (ChatModule.CurChatChannel != ChatType.Team)
        {
            return;
        }

        int teamNumberID = 0;

        ObjectManager.mRole.mDataObject.QueryPropInt("TeamID", ref teamNumberID);

        if (teamNumberID != 0)
        {
            SetChatMaskBar();
            btnVoice.SetActive(true);
        }
        else
        {
            btnVoice.SetActive(false);
            SetChatMaskBar(TextManager.GetUIString("ChatPanel_NoTeam"));
        }

        textPrivateName.transform.parent.gameObject.SetActive(false);
    }

    //帮派名字满足时句刷新帮会聊天框
    void OnGuildNameChanged(Galletro.Client.Core.IGameSceneObject value)
    {
        if (ChatModule.CurChatChannel != ChatType.Guild)
        {
            return;
        }

        // Without a guild, the bar gets a button that opens the guild list and closes this panel.
        // With a guild, CanSpeek(false) decides between a clear bar and a level-requirement
        // message.
        if (string.IsNullOrEmpty(ObjectManager.mRole.GuildName))
        {
            btnVoice.SetActive(false);
            SetChatMaskBar(TextManager.GetUIString("ChatPanel_NoGuild"), false, TextManager.GetUIString("ChatPanelTips_GuildList"),
                () =>
                {
                    UIManager.CreatePanel<GuildListPanel>();
                    OnClickCloseBtn();
                });
        }
        else if (ChatModule.CanSpeek(false))
        {
            SetChatMaskBar();
            btnVoice.SetActive(true);
        }
        else
        {
            btnVoice.SetActive(false);
            // The displayed level is ChatWorldLevelLimit times UIHelp.UIShowLevelTimes; a limit of
            // 20 with a multiplier of 1 shows 20. The VIP level is shown as configured.
            SetChatMaskBar(string.Format(TextManager.GetUIString("ChatPanel_Guild_Level"),
                            GameConfigManager.GetIntVal("ChatWorldLevelLimit") * UIHelp.UIShowLevelTimes,
                            GameConfigManager.GetIntVal("ChatWorldVipLevel")));
        }
        textPrivateName.transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// 当玩家等级改变时
    /// </summary>
    /// <param name="value"></param>
    void OnPlayerLevelChanged(Galletro.Client.Core.IGameSceneObject value)
    {
        if (ChatModule.CurChatChannel != ChatType.World)
        {
            return;
        }

        // CanSpeek(true) is checked first. When it fails, a Nation of 0 shows the no-nation
        // message; otherwise the world-level message is shown.
        if (ChatModule.CanSpeek(true))
        {
            SetChatMaskBar();
            btnVoice.SetActive(true);
        }
        else if (ObjectManager.mRole.Nation == 0)
        {
            btnVoice.SetActive(false);
            SetChatMaskBar(TextManager.GetUIString("ChatPanel_NoNation"));
        }
        else
        {
            btnVoice.SetActive(false);
            SetChatMaskBar(TextManager.GetUIString("ChatPanel_NoWorldLevel"));
        }

        textPrivateName.transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// 当玩家国家状态改变时
    /// </summary>
    /// <param name="value"></param>
    void OnPlayerNationChanged(Galletro.Client.Core.IGameSceneObject value)
    {
        if (ChatModule.CurChatChannel != ChatType.Country)
        {
            return;
        }

        // A Nation of 0 always blocks the country channel. With a nation set, CanSpeek(false)
        // decides, using the same level values as the guild message.
        if (ObjectManager.mRole.Nation != 0)
        {
            if (ChatModule.CanSpeek(false))
            {
                SetChatMaskBar();
                btnVoice.SetActive(true);
            }
            else
            {
                SetChatMaskBar(string.Format(TextManager.GetUIString("ChatPanel_Nation_Level"), GameConfigManager.GetIntVal("ChatWorldLevelLimit") * UIHelp.UIShowLevelTimes, GameConfigManager.GetIntVal("ChatWorldVipLevel")));
                btnVoice.SetActive(false);
            }
        }
        else
        {
            SetChatMaskBar(TextManager.GetUIString("ChatPanel_NoNation"));
            btnVoice.SetActive(false);
        }

        textPrivateName.transform.parent.gameObject.SetActive(false);
    }
    /// <summary>
    /// Called from ChangeChatMaskBarState on every channel change and on open, so the red-packet
    /// button is visible after its hide in OnInit.
    /// </summary>
    void ShowRedPacket()
    {
        btnRedPacket.gameObject.SetActive(true);
    }

    /// <summary>
    /// 设置聊天频道选中时中间的状态栏
    /// </summary>
    /// <param name="content"></param>
    /// <param name="bSet"></param>
    void SetChatMaskBar(string content = "", bool bSet = false, string btnContent = "", UnityAction action = null)
    {
        // An empty content hides the whole bar. Calling SetChatMaskBar() with no arguments
        // therefore hides the bar, the settings button and the action button.
        if (string.IsNullOrEmpty(content))
        {
            chatMaskBG.SetActive(false);
        }
        else
        {
            chatMaskBG.SetActive(true);
            BindText(textChatMask, content);
        }

        btnSet.gameObject.SetActive(bSet);

        // The action button is shown only when an action is given. The action is bound to the
        // button and btnContent is set as its label.
        if (action == null)
        {
            btnChatMask.gameObject.SetActive(false);
        }
        else
        {
            btnChatMask.gameObject.SetActive(true);
            BindButton(btnChatMask, action);
            BindText(textChatMaskBtn, btnContent);
        }
    }

    void OnPackDataChange(UpdataType updataType, string obj_index, string name)
    {
        // Looks up the changed pack slot by its parsed index. The count is refreshed only when
        // that slot holds the item ID that OnClickSpeakerSendBtn consumes.
        PackDataViewBaseItem packItem = Instance.Get<PackageDataView>().GetPackItemByIndex(UtilTools.IntParse(obj_index));
        if (packItem != null && packItem.itemInfo.strID.Equals("Item3220001"))
        {
            UpdataConsumeItem();
        }
    }
    #endregion

    /// <summary>
    /// Has no body. It is called at the end of the open tween callback, and EndSpecialScreenFit is
    /// called at the end of OnClose.
    /// </summary>
    private void StartSpecialScreenFit()
    {
    }
    private void EndSpecialScreenFit()
    {
    }
}
