/*
 * Drives a notice panel that shows several independent kinds of message: scrolling broadcast
 * tickers, a blinking headline, short-lived stacked notices, rising tip prompts, chat barrages, a
 * speaker ticker, combat power and property change readouts, and a voice recording countdown.
 * Static entry points look up the live panel through UIManager and return quietly when it is
 * absent, then hand off to instance methods. The tickers, speaker and combat readout each keep a
 * queue or list plus a playing flag or repeating timer; a DOTween completion callback or timer
 * tick removes the finished item and starts the next. OnInit finds the child objects and creates
 * the object pools that OnClose destroys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
public class SystemText : PanelLogic
{
    public Tweener fightTweener;
    /// <summary>
    /// True from the moment the first plain broadcast starts until its list is drained;
    /// AddBroadcastText uses it to avoid starting a second scroll over the running one.
    /// </summary>
    public bool isBroadPlaying;

    public bool isImpBroadPlaying;
    /// <summary>
    /// Set while the blinking headline runs its three cycles; a headline that arrives meanwhile is
    /// dropped, not queued.
    /// </summary>
    public bool isGreatBroadPlaying;
    /// <summary>
    /// True while a combat power readout is animating; ShowBattleAbility only pulls from
    /// mFightQueue directly when this is false, otherwise the completion callback does it.
    /// </summary>
    public bool isFightPlaying;
    /// <summary>
    /// Pending plain broadcast strings; index 0 is the one on screen and stays in the list until
    /// its scroll finishes, so a duplicate of the playing text is also rejected.
    /// </summary>
    public List<string> mBroadcastInfo = new List<string>();
    public List<string> mImportantBroadInfo = new List<string>();
    /// <summary>
    /// Pending combat power changes, each carrying the scaled old and new values in minValue and
    /// maxValue.
    /// </summary>
    public Queue<PromptType> mFightQueue = new Queue<PromptType>();
    public Queue<PromptType> mSystemTipQueue = new Queue<PromptType>();
    public Queue<PromptType> mGameTipQueue = new Queue<PromptType>();
    public Queue<PromptType> mCampBattleQueue = new Queue<PromptType>();
    /// <summary>
    /// Pending speaker lines; drained by the SpeakerRepeat timer one per second at most.
    /// </summary>
    public Queue<SpeakerInfo> mSpeakerQueue = new Queue<SpeakerInfo>();
    /// <summary>
    /// Property change labels waiting to float up; index 0 is the one currently being animated or
    /// next to animate.
    /// </summary>
    public List<GameObject> mFightNumList = new List<GameObject>();
    /// <summary>
    /// Rest position of the speaker text, captured in OnInit and restored before each new line
    /// scrolls.
    /// </summary>
    Vector2 orgSpeakerVector2;
    /// <summary>
    /// Shared counter that makes each stacked notice timer key unique; both PlayBroadTextEffect and
    /// PlaySysFuncEffect increment it.
    /// </summary>
    int boardIndex = 0;
    /// <summary>
    /// Counts headline blink cycles started; PlayTween stops once it reaches 3.
    /// </summary>
    private int greatBoardIndex;
    /// <summary>
    /// Makes each property label delay timer key unique.
    /// </summary>
    int fightIndex = 0;

    Transform effectLocation;
    /// <summary>
    /// Effect instances keyed by effect ID, so a repeated ID reuses and reactivates the same object
    /// instead of loading again.
    /// </summary>
    private Dictionary<string, GameObject> dicEffects;

    GameObject mFlowString;
    Text mlblFight;
    Text mlblFightAdd;
    GameObject fightUpArrow;
    GameObject fightDownArrow;
    public GameObject mFightBg;
    GameObject mPropString;
    GameObject broadcastBG;
    Text broadcastText;

    GameObject importantBroadBG;
    TextPic importantBroadText;

    GameObject greatBroadBG;
    Text greatBroadText;

    GameObject broadBG;
    GameObject broadItem;

    GameObject sysFuncBG;
    GameObject sysFuncItem;

    GameObject speakerBG;
    Text speakerText;

    Transform systemTextLoaction;
    Transform gameTextLocation;

    GameObject barragePrefab;
    Transform barrageContainer;
    /// <summary>
    /// Layout limits passed to TextPic.GetPicTextContent when measuring barrage text.
    /// </summary>
    float orgBarrageWidth = 711f;
    float orgBarrageHeight = 100f;

    /// <summary>
    /// The speaker line on screen, or null when none is playing; a Gmcc line held here blocks the
    /// queue until its scroll completes.
    /// </summary>
    SpeakerInfo curPlaySpeakInfo;

    GameObject voiceTip;
    Slider sliderVoiceTime;
    Text textVoiceTimeDown;
    public enum BroadcastType
    {
        Normal,
        RedPacket,
        UnKnow
    }
    /// <summary>
    /// One stacked notice: its text, how it is rendered and for how long, and an optional effect
    /// ID.
    /// </summary>
    public class BroadcastInfo
    {
        public BroadcastType type = BroadcastType.Normal;

        /// <summary>
        /// For RedPacket this is expected as "code:text"; PlayBroadTextEffect splits it on ':' and
        /// reads both parts.
        /// </summary>
        public string content = string.Empty;

        public string effectStr = string.Empty;
    }
    public enum SpeakerType
    {
        Gmcc,
        Normal,
        None,
    }
    public class SpeakerInfo
    {
        public string text;

        public SpeakerType type;

        public SpeakerInfo(string text, SpeakerType type)
        {
            this.text = text;
            this.type = type;
        }
    }
    public SystemText()
        : base("SystemText")
    {
    }
    /// <summary>
    /// Child lookups must succeed before Reset, which dereferences every panel root it hides.
    /// </summary>
    protected override void OnInit()
    {
        mlblFight = Extensions.FindChild<Text>(gameObject, "FightBg/Fight");
        mlblFightAdd = Extensions.FindChild<Text>(gameObject, "FightBg/Add");
        fightUpArrow = Extensions.FindChild(gameObject, "FightBg/Add/Up");
        fightDownArrow = Extensions.FindChild(gameObject, "FightBg/Add/Down");
        mFightBg = Extensions.FindChild(gameObject, "FightBg");
        mPropString = Extensions.FindChild(gameObject, "PropString");

        broadcastBG = Extensions.FindChild(gameObject, "BroadcastBG");
        broadcastText = Extensions.FindChild<Text>(gameObject, "BroadcastBG/BroadcastTip");

        importantBroadBG = Extensions.FindChild(gameObject, "ImportantBroadBG");
        importantBroadText = Extensions.FindChild<TextPic>(gameObject, "ImportantBroadBG/BroadcastTip");

        greatBroadBG = Extensions.FindChild(gameObject, "GreatBroadBG");
        greatBroadText = Extensions.FindChild<Text>(gameObject, "GreatBroadBG/BroadcastTip");

        broadBG = Extensions.FindChild(gameObject, "BroadBG/Content");
        broadItem = Extensions.FindChild(gameObject, "BroadBG/Content/BroadItem");

        sysFuncBG = Extensions.FindChild(gameObject, "SysFuncBG/Content");
        sysFuncItem = Extensions.FindChild(gameObject, "SysFuncBG/Content/BroadItem");

        mFlowString = Extensions.FindChild(gameObject, "FlowString");

        speakerBG = Extensions.FindChild(gameObject, "Speaker");
        // Searched inside speakerBG, not the panel root.
        speakerText = Extensions.FindChild<Text>(gameObject, "SpeakerBG/SpeakerTip", speakerBG.gameObject);
        systemTextLoaction = Extensions.FindChild<Transform>(gameObject, "systemTipLocation");
        gameTextLocation = Extensions.FindChild<Transform>(gameObject, "gameTipLocation");

        voiceTip = Extensions.FindChild(gameObject, "VoiceTip");
        // Both voice lookups are relative to voiceTip, so their paths repeat the VoiceTip segment.
        sliderVoiceTime = Extensions.FindChild<Slider>(voiceTip, "VoiceTip/Slider");
        textVoiceTimeDown = Extensions.FindChild<Text>(voiceTip, "VoiceTip/Time");
        barrageContainer = Extensions.FindChild<Transform>(gameObject, "BarrageContainer");
        barragePrefab = Extensions.FindChild(gameObject, "Barrage");

        effectLocation = Extensions.FindChild<Transform>(gameObject, "EffectLocation");

        // Hides every display before anything plays, then records the speaker rest position from
        // the untouched layout.
        Reset();
        orgSpeakerVector2 = speakerText.rectTransform.anchoredPosition;

        // Pools are created from the scene's own template children; the HasPool checks keep an
        // existing pool when one is already registered.
        if (!PoolManagerUtils.HasPool(PoolManagerUtils.PoolKey.Prefab_SystemTextFlow))
            PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_SystemTextFlow, mFlowString);
        if (!PoolManagerUtils.HasPool(PoolManagerUtils.PoolKey.Prefab_SystemTextTip))
            PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_SystemTextTip, Extensions.FindChild(gameObject, "systemTip"));
        if (!PoolManagerUtils.HasPool(PoolManagerUtils.PoolKey.Prefab_SystemTextBarrage))
           PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_SystemTextBarrage, barragePrefab);

        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_SystemTextProp, mPropString);

        dicEffects = new Dictionary<string, GameObject>();
    }

    /// <summary>
    /// Destroys all effect instances and all four prefab pools; a later OnInit rebuilds the pools
    /// from the templates.
    /// </summary>
    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);

        ClearEffectIDic();

        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_SystemTextFlow);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_SystemTextTip);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_SystemTextBarrage);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_SystemTextProp);
    }
    /// <summary>
    /// Destroys every stored effect that still exists and empties the dictionary, so the next
    /// AddEffect with any ID loads afresh.
    /// </summary>
    public void ClearEffectIDic()
    {
        if (dicEffects != null && dicEffects.Count > 0)
        {
            var iter = dicEffects.GetEnumerator();
            while (iter.MoveNext())
            {
                if (iter.Current.Value != null)
                {
                    DestroyUtils.GameDestory(iter.Current.Value);
                }
            }
            dicEffects.Clear();
        }
    }
    public void Reset()
    {
        mFlowString.SetActive(false);
        mFightBg.SetActive(false);
        broadBG.SetActive(false);
        speakerBG.SetActive(false);
        broadcastBG.SetActive(false);
        importantBroadBG.SetActive(false);
        greatBroadBG.SetActive(false);
        sysFuncBG.SetActive(false);
        voiceTip.SetActive(false);
    }
    /// <summary>
    /// Silently does nothing when the panel is not open; the message is not kept for later.
    /// </summary>
    public static void AddBroadcast(object value)
    {
        SystemText instance = UIManager.GetPanelScript<SystemText>();
        if (instance == null)
            return;
        instance.AddBroadcastText(value);
    }
    /// <summary>
    /// Appends to the broadcast list unless an equal string is already there, and starts playback
    /// only when nothing is scrolling; otherwise the running scroll's completion picks it up.
    /// </summary>
    public void AddBroadcastText(object value, BroadcastType type = BroadcastType.Normal)
    {
        ///如果队列当中存在该值，则不在加入队列
        string str = (string)value;
        if (str == null)
            return;
        for (int i = 0; i < mBroadcastInfo.Count; i++)
        {
            if (mBroadcastInfo[i].Equals(str))
            {
                return;
            }
        }
        mBroadcastInfo.Add(str);
        //播放
        if (!isBroadPlaying)
            StartBroadCastText();
    }

    public void StartBroadCastText()
    {
        isBroadPlaying = true;
        PlayBroadcastTextEffect(mBroadcastInfo[0]);
    }
    /// <summary>
    /// Places the text at the right edge of the background: the anchored x is half the background
    /// width, so with an 800 wide background the text starts at x 400.
    /// </summary>
    void PlayBroadcastTextEffect(string p)
    {
        broadcastBG.SetActive(true);

        broadcastText.text = p;
        Vector2 startPos = broadcastBG.GetComponent<RectTransform>().rect.size;
        startPos.x = startPos.x / 2;
        startPos.y = 0;
        RectTransform broadcastRect = broadcastText.GetComponent<RectTransform>();
        broadcastRect.anchoredPosition = startPos;

        // The width of the new text is read only after a 5-frame trigger, so the end point is
        // computed from the text as laid out rather than from the previous string.
        AsyncTrigger.CreateFrameTrigger(5, WaitOneFramePlayBroadCast, broadcastRect, startPos);
    }

    void WaitOneFramePlayBroadCast(params object[] args)
    {
        RectTransform broadcastRect = (RectTransform)args[0];
        Vector2 startPos = (Vector2)args[1];

        if (broadcastRect == null)
            return;
        // The scroll runs until the text's right edge passes the left edge, at a fixed speed of 50
        // units per second: for a start x of 400 and text width 300, endX is -700 and the duration
        // is 700 * 2 / 100 = 14 seconds.
        float endX = -startPos.x - broadcastRect.rect.width;
        broadcastRect.DOAnchorPosX(endX, (-endX * 2 / 100)).OnComplete(() =>
        {
            // Removes the finished head only now, then either plays the next head or hides the
            // ticker and clears the flag so the next AddBroadcastText restarts playback.
            mBroadcastInfo.Remove(mBroadcastInfo[0]);
            ///是否队列当中有消息
            if (mBroadcastInfo.Count >= 1)
            {
                //播放
                PlayBroadcastTextEffect(mBroadcastInfo[0]);
            }
            else
            {
                broadcastBG.SetActive(false);
                isBroadPlaying = false;
            }
        }).SetEase(Ease.Linear);

    }
    /// <summary>
    /// Ignored entirely while the headline is shown; otherwise deduplicated against the pending
    /// list like plain broadcasts.
    /// </summary>
    public void AddImportantBroadText(object value)
    {
        if (greatBroadBG.activeSelf)
            return;
        ///如果队列当中存在该值，则不在加入队列
        string str = (string)value;
        if (str == null)
            return;
        for (int i = 0; i < mImportantBroadInfo.Count; i++)
        {
            if (mImportantBroadInfo[i].Equals(str))
            {
                return;
            }
        }
        mImportantBroadInfo.Add(str);
        //播放
        if (!isImpBroadPlaying)
            StartImportantBroadText();
    }

    public static void AddBarrage(string text)
    {
        var self = UIManager.GetPanelScript<SystemText>();
        if (self == null)
            return;
        self.PlayBarrage(text);
    }
    /// <summary>
    /// Each barrage is an independent pooled object, so several can cross the screen at once; there
    /// is no queue.
    /// </summary>
    void PlayBarrage(string text)
    {
        var barrageObj = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_SystemTextBarrage);
        barrageObj.SetActive(true);
        barrageObj.transform.AttachTo(barrageContainer);
        TextPic contentObj = barrageObj.FindChild<TextPic>("BarrageString");
        float w = 0;
        float h = 0;
        string expContent = ChatModule.GenerateExpressionCode(text, 30, 1f);
        // Measures the converted text within the width and height limits, writing the resulting
        // size into w and h.
        TextPic.GetPicTextContent(contentObj, expContent, orgBarrageWidth, orgBarrageHeight,
            30f, ref w, ref h);
        // The text box gets 10 units of padding and is shifted right by half its width, so its
        // left edge sits at the barrage origin.
        contentObj.rectTransform.sizeDelta = new Vector2(w + 10, h);
        contentObj.rectTransform.anchoredPosition = new Vector2(w / 2, contentObj.rectTransform.anchoredPosition.y);
        contentObj.text = expContent;
        var barrageRect = barrageObj.GetComponent<RectTransform>();
        // Random vertical lane between -260 and 259, since the integer overload of Random.Range
        // excludes its maximum.
        barrageRect.anchoredPosition = new Vector2(0, UnityEngine.Random.Range(-260, 260));
        // Travels left past the whole screen plus one and a half text widths; the integer
        // Random.Range(8, 10) gives a duration of 8 or 9 seconds.
        barrageRect.DOAnchorPosX(-(Screen.width + w * 1.5f), ((float)UnityEngine.Random.Range(8, 10))).OnComplete(() =>
        {
            // The text component is closed before the object goes back to the pool for reuse.
            barrageObj.FindChild<TextPic>("BarrageString").Close();
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_SystemTextBarrage, barrageObj);
        }).SetEase(Ease.Linear);
    }
    public void StartImportantBroadText()
    {
        isImpBroadPlaying = true;
        PlayImportantBroadEffect(mImportantBroadInfo[0]);
    }
    /// <summary>
    /// Works like the plain ticker but measures with sizeDelta at once instead of waiting frames,
    /// and uses the same 50 units per second speed.
    /// </summary>
    void PlayImportantBroadEffect(string p)
    {
        importantBroadBG.SetActive(true);

        importantBroadText.text = p;
        Vector2 startPos = importantBroadBG.GetComponent<RectTransform>().sizeDelta;
        startPos.x = startPos.x / 2;
        startPos.y = 0;
        RectTransform broadcastRect = importantBroadText.GetComponent<RectTransform>();
        broadcastRect.anchoredPosition = startPos;
        float endX = -startPos.x - broadcastRect.sizeDelta.x;
        broadcastRect.DOAnchorPosX(endX, (-endX * 2 / 100)).OnComplete(() =>
        {
            // The text is closed before the next string is assigned, then the head is removed and
            // the next one played or the panel hidden.
            importantBroadText.Close();
            mImportantBroadInfo.Remove(mImportantBroadInfo[0]);
            ///是否队列当中有消息
            if (mImportantBroadInfo.Count >= 1)
            {
                //播放
                PlayImportantBroadEffect(mImportantBroadInfo[0]);
            }
            else
            {
                importantBroadBG.SetActive(false);
                isImpBroadPlaying = false;
            }
        }).SetEase(Ease.Linear);

    }
    /// <summary>
    /// Hides the important ticker so the headline shows alone; the important ticker's own tween and
    /// list are left running.
    /// </summary>
    public void AddGreatBroadText(object value)
    {
        if (importantBroadBG.activeSelf)
            importantBroadBG.SetActive(false);
        string str = (string)value;
        if (str == null)
            return;
        //播放
        if (!isGreatBroadPlaying)
            StartGreatBroadText(str);
    }

    public void StartGreatBroadText(string p)
    {
        isGreatBroadPlaying = true;
        PlayGreatBroadEffect(p);
    }
    /// <summary>
    /// Restarts the cycle count for every new headline.
    /// </summary>
    private void PlayGreatBroadEffect(string p)
    {
        greatBroadBG.SetActive(true);

        greatBroadText.text = p;

        greatBoardIndex = 0;

        PlayTween();
    }

    /// <summary>
    /// Each cycle fades alpha to 0.5 over 0.5 s and back to 1 over 0.5 s, then calls itself, so
    /// three cycles take about 3 seconds before the headline hides.
    /// </summary>
    private void PlayTween()
    {
        //循环3次后清空播放
        if (greatBoardIndex >= 3)
        {
            isGreatBroadPlaying = false;
            greatBroadBG.SetActive(false);
            return;
        }

        Color firstColor = new Color(greatBroadText.color.r, greatBroadText.color.g, greatBroadText.color.b, 0.5f);
        Color secondColor = new Color(greatBroadText.color.r, greatBroadText.color.g, greatBroadText.color.b, 1f);

        greatBroadText.DOColor(firstColor, 0.5f).OnComplete(() =>
        {
            greatBroadText.DOColor(secondColor, 0.5f).OnComplete(PlayTween).OnUpdate(() =>
            {
                // Keeps any alpha embedded in the text in step with the tweened color: alpha
                // scaled to 0–255 (0.5 gives 127) and converted by LabelTool.Decimal2Hexadecimal.
                greatBroadText.text = UtilTools.ReplaceAlphaString(greatBroadText.text, LabelTool.Decimal2Hexadecimal((int)(greatBroadText.color.a * 255)));
            });

        }).OnUpdate(() =>
        {
            greatBroadText.text = UtilTools.ReplaceAlphaString(greatBroadText.text, LabelTool.Decimal2Hexadecimal((int)(greatBroadText.color.a * 255)));
        });
        greatBoardIndex++;
    }
    /// <summary>
    /// System tips and game tips have separate queues and timers; the system queue is drained every
    /// 0.3 s and the game queue every 0.6 s, one prompt per tick.
    /// </summary>
    public void AddSystemText(object value, bool isSystem = true)
    {
        PromptType str = (PromptType)value;
        if (str == null)
            return;

        if (isSystem)
        {
            // A prompt already waiting in the queue is not added a second time.
            if (mSystemTipQueue.Contains(str) == false)
                mSystemTipQueue.Enqueue(str);
            // The repeating timer is started only when absent; the check methods destroy it once
            // their queue is empty, so the next prompt restarts it.
            if (!TimerManager.IsHaveTimer("SystemTextSystemTipRepeat"))
                TimerManager.AddTimerRepeat("SystemTextSystemTipRepeat", 0.3f, CheckSystemTextQueue);
        }
        else
        {
            if (mGameTipQueue.Contains(str) == false)
                mGameTipQueue.Enqueue(str);
            if (!TimerManager.IsHaveTimer("SystemTextGameTipRepeat"))
                TimerManager.AddTimerRepeat("SystemTextGameTipRepeat", 0.6f, CheckGameTextQueue);
        }
    }

    void CheckSystemTextQueue(params object[] args)
    {
        if (mSystemTipQueue.Count <= 0)
        {
            TimerManager.Destroy("SystemTextSystemTipRepeat");
        }
        else
        {
            PlaySystemTextEffect(mSystemTipQueue.Dequeue(), true);
        }
    }

    void CheckGameTextQueue(params object[] args)
    {
        if (mGameTipQueue.Count <= 0)
        {
            TimerManager.Destroy("SystemTextGameTipRepeat");
        }
        else
        {
            PlaySystemTextEffect(mGameTipQueue.Dequeue(), false);
        }
    }

    /// <summary>
    /// When the tip pool does not exist the dequeued prompt is dropped without being shown.
    /// </summary>
    void PlaySystemTextEffect(PromptType p, bool isSystem)
    {
        GameObject go = null;

        if (PoolManagerUtils.HasPool(PoolManagerUtils.PoolKey.Prefab_SystemTextTip))
        {
            go = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_SystemTextTip);
            go.SetActive(true);
            RectTransform goRect = go.GetComponent<RectTransform>();
            Text lblText = go.GetComponentInChildren<Text>();

            if (isSystem)
            {
                go.transform.AttachTo(systemTextLoaction);
            }
            else
            {
                go.transform.AttachTo(gameTextLocation);
            }

            lblText.text = TextManager.GetString(p.content);
            MyCurve curve = go.GetComponent<MyCurve>();
            // Rises by the offset and over the time set on the object's MyCurve, eased by its
            // curve, then returns to the pool.
            goRect.DOLocalMoveY(goRect.localPosition.y + curve.OffSet.y, curve.time).SetEase(curve.positionCurve).OnComplete(() =>
            {
                PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_SystemTextTip, go);
            });
        }
    }

    /// <summary>
    /// Each call shows its notice immediately as a new stacked item; nothing is queued or
    /// deduplicated.
    /// </summary>
    public void AddBroadText(object value, string effectID = "", BroadcastType type = BroadcastType.Normal)
    {
        string content = (string)value;
        if (content == null)
            return;

        BroadcastInfo infoValue = new BroadcastInfo();
        infoValue.content = content;
        infoValue.type = type;
        infoValue.effectStr = effectID;
        PlayBroadTextEffect(infoValue);
    }
    void PlayBroadTextEffect(BroadcastInfo info)
    {
        broadBG.SetActive(true);
        string contentStr = string.Empty;
        int endTime = 0;
        GameObject obj = GameObject.Instantiate(broadItem);
        UGUISprite redSprite = obj.FindChild<UGUISprite>("AnounceTip/BroadcastIcon");
        // Normal shows the text for 2 seconds with the icon hidden; RedPacket shows for 4 seconds
        // with a clickable icon; any other type leaves the text empty and a delay of 0.
        switch (info.type)
        {
            case BroadcastType.Normal:
                {
                    redSprite.gameObject.SetActive(false);
                    endTime = 2;
                    contentStr = info.content;
                }
                break;
            case BroadcastType.RedPacket:
                {
                    redSprite.gameObject.SetActive(true);
                    redSprite.spriteName = GameConfigManager.GetStrVal("RedPacketIconName");
                    redSprite.GetComponent<RectTransform>().pivot = new Vector2(1, 0.5f);
                    endTime = 4;
                    // For content "2:Hello" the label shows "Hello" and the icon opens red packet
                    // tab 2; text after a second ':' is not shown.
                    string[] contents = info.content.Split(':');
                    contentStr = contents[1];
                    BindButton(redSprite.GetComponent<Button>(), () =>
                    {
                        // Switches the open red packet panel to the tab, or creates the panel with
                        // that tab when none is open.
                        if (UIManager.HasPanel<RedPacketPanel>())
                        {
                            UIManager.GetPanelScript<RedPacketPanel>().OpenTab(
                                          (SendRPType)UtilTools.IntParse(contents[0]));
                        }else
                        {
                            UIManager.CreatePanel<RedPacketPanel>(true,(SendRPType)UtilTools.IntParse(contents[0]));
                        }
                    },UIBase.ButtonAniType.shake);
                }
                break;
        }
        // An empty effect ID is ignored by AddEffect.
        AddEffect(info.effectStr);
        obj.transform.AttachTo(broadBG.transform);
        obj.FindChild<Text>("AnounceTip").text = contentStr;
        obj.SetActive(true);

        // The delay timer destroys only this item; the stack background hides once its last child
        // is gone.
        TimerManager.AddDelayTimer(string.Format("BroadKey{0}", boardIndex), endTime, (args) =>
        {
            GameObject.DestroyImmediate(obj);
            if (broadBG.transform.childCount == 0)
            {
                broadBG.SetActive(false);
            }
        });
        boardIndex++;
    }

    /// <summary>
    /// A position equal to the zero vector, including the default, means leave the position
    /// unchanged, so an effect cannot be moved to exactly zero through this parameter.
    /// </summary>
    public void AddEffect(string effectID, Vector3 pos = new Vector3())
    {
        if (string.IsNullOrEmpty(effectID)) return;

        if (dicEffects.ContainsKey(effectID))
        {
            if (pos != new Vector3())
                dicEffects[effectID].transform.localPosition = pos;
            dicEffects[effectID].SetActive(true);
        }
        else
        {
            // The effect is added to the dictionary only when the load callback runs; a second
            // call with the same ID before then starts another load, whose result is discarded.
            UtilTools.InstantiateUIEffect(effectLocation, effectID, Vector3.one, Vector3.zero,
            UIFlag, go =>
            {
                // The existing entry wins and the newly loaded copy is destroyed, so each ID maps
                // to one instance.
                if (dicEffects.ContainsKey(effectID))
                {
                    DestroyUtils.GameDestory(go);
                    return;
                }
                if (pos != new Vector3())
                    go.transform.localPosition = pos;
                go.SetActive(true);
                dicEffects.Add(effectID, go);
            });
        }

    }
    /// <summary>
    /// A null value is ignored; anything else must be a string or the cast throws.
    /// </summary>
    public static void AddSysText(object value)
    {
        SystemText instance = UIManager.GetPanelScript<SystemText>();
        if (instance == null)
            return;
        if (value == null)
            return;
        string pass = (string)value;
        instance.AddSysFuncText(pass);
    }
    private void AddSysFuncText(string value)
    {
        PlaySysFuncEffect(value);
    }
    /// <summary>
    /// Same stacking and 2 second lifetime as a Normal broadcast notice, in a separate container.
    /// </summary>
    private void PlaySysFuncEffect(string p)
    {
        sysFuncBG.SetActive(true);
        GameObject obj = GameObject.Instantiate(sysFuncItem);
        obj.FindChild<Text>("AnounceTip").text = p;
        obj.transform.AttachTo(sysFuncBG.transform);
        obj.SetActive(true);
        TimerManager.AddDelayTimer(string.Format("BroadKey{0}", boardIndex), 2, (args) =>
        {
            GameObject.DestroyImmediate(obj);
            if (sysFuncBG.transform.childCount == 0)
            {
                sysFuncBG.SetActive(false);
            }
        });
        boardIndex++;
    }
    public static void AddSpeaker(SpeakerInfo info)
    {
        SystemText instance = UIManager.GetPanelScript<SystemText>();
        if (instance == null)
            return;
        instance.AddSpeakerText(info);
    }
    /// <summary>
    /// Repeats the same SpeakerInfo object only once in the queue; the 1 second timer does the
    /// playing.
    /// </summary>
    void AddSpeakerText(SpeakerInfo info)
    {
        if (!mSpeakerQueue.Contains(info))
        {
            mSpeakerQueue.Enqueue(info);
        }
        if (!TimerManager.IsHaveTimer("SpeakerRepeat"))
            TimerManager.AddTimerRepeat("SpeakerRepeat", 1f, CheckSpeakerQueue);
    }
    void CheckSpeakerQueue(params object[] args)
    {
        // While a Gmcc line is on screen the tick does nothing; any other current line can be
        // replaced by the next one after a tick.
        if (curPlaySpeakInfo != null && curPlaySpeakInfo.type == SpeakerType.Gmcc)
            return;
        if (mSpeakerQueue.Count <= 0)
        {
            TimerManager.Destroy("SpeakerRepeat");
        }
        else
        {
            SpeakerInfo info = mSpeakerQueue.Dequeue();
            string str = info.text;
            // A line with empty text is dequeued and discarded without changing the current line.
            if (!string.IsNullOrEmpty(str))
            {
                curPlaySpeakInfo = info;
                ShowSpeaker(str);
            }
        }
    }
    void ShowSpeaker(string content)
    {
        speakerBG.SetActive(true);
        speakerText.text = content;
        // Killing the old tween stops its completion from running, so the previous line never
        // clears curPlaySpeakInfo.
        speakerText.rectTransform.DOKill();
        speakerText.rectTransform.anchoredPosition = orgSpeakerVector2;
        // The scroll starts 0.1 s later through StartShowSpeaker.
        TimerManager.AddDelayTimer("SystemTextDelaySpeaker", 0.1f, StartShowSpeaker);
    }

    void StartShowSpeaker(params object[] args)
    {
        Vector2 startPos = broadcastBG.GetComponent<RectTransform>().sizeDelta;
        startPos.x = startPos.x / 2;
        startPos.y = 0;

        float endX = -startPos.x - speakerText.rectTransform.sizeDelta.x;
        // Scrolls for a fixed 15 seconds regardless of text length, then hides the speaker and
        // frees the queue for the next line.
        speakerText.rectTransform.DOAnchorPosX(endX, 15f).OnComplete(() =>
        {
            speakerBG.SetActive(false);
            curPlaySpeakInfo = null;
        }).SetEase(Ease.Linear);
    }
    /// <summary>
    /// When 10 or more labels are waiting, all but the first two are returned to the pool: with 10
    /// entries, indices 9 down to 2 go, leaving 2, and the new label makes 3.
    /// </summary>
    public void AddPropChanged(string propName, long toValue)
    {
        if (mFightNumList.Count >= 10)
        {
            for (int i = mFightNumList.Count - 1; i > 1; i--)
            {
                PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_SystemTextProp, mFightNumList[i]);
                mFightNumList.RemoveAt(i);
            }
        }

        GameObject tempFightObj = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_SystemTextProp);
        tempFightObj.transform.AttachTo(transform);
        tempFightObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 205);
        tempFightObj.GetComponent<CanvasGroup>().alpha = 1;
        // The label stays hidden until PropChangedTween reaches it.
        tempFightObj.SetActive(false);


        // Positive values get a leading plus and one color; zero and negative values use the other
        // color with no sign added.
        if (toValue > 0)
        {
            tempFightObj.transform.gameObject
                .FindChild<Text>("PropName").text = string.Format("<color=#6FD34DFF>+{0}</color>", TextManager.GetString(propName));
            tempFightObj.transform.gameObject
                .FindChild<Text>("Text").text = string.Format("<color=#6FD34DFF>+{0}</color>", toValue);
        }
        else
        {
            tempFightObj.transform.gameObject
                .FindChild<Text>("PropName").text = string.Format("<color=#DC2C10FF>{0}</color>", TextManager.GetString(propName));
            tempFightObj.transform.gameObject
                .FindChild<Text>("Text").text = string.Format("<color=#DC2C10FF>{0}</color>", toValue);
        }
        mFightNumList.Add(tempFightObj);
        // Only a label added to an empty list starts the chain, after a 1 second wait; later
        // labels are picked up by PropChangedTween as it advances.
        if (mFightNumList.Count == 1)
        {
            //第一次需要等待一下在移动
            TimerManager.AddDelayTimer("PropChangedDelay", 1f, (args) =>
            {
                PropChangedTween();
            });

        }
    }
    /// <summary>
    /// Shows the head label, moves it up to y 350 over 1 s and fades it over 1.5 s; after 0.5 s the
    /// head is removed from the list and the next label starts, so labels are staggered by half a
    /// second.
    /// </summary>
    void PropChangedTween()
    {
        // With no labels left, the combat power background is hidden unless the change text is
        // still tweening.
        if (mFightNumList.Count == 0)
        {
            if (!DOTween.IsTweening(mlblFightAdd))
                mFightBg.SetActive(false);
        }
        else
        {
            GameObject tempFightObj = mFightNumList[0];
            mFightNumList[0].SetActive(true);
            RectTransform rect = mFightNumList[0].GetComponent<RectTransform>();
            CanvasGroup group = mFightNumList[0].GetComponent<CanvasGroup>();
            //拖尾动画
            rect.DOAnchorPosY(350, 1);
            group.DOFade(0, 1.5f).OnComplete(() =>
            {
                // The label is returned to the pool only when its fade ends, after it has already
                // left the list.
                PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_SystemTextProp, tempFightObj);
            });
            //进队列动作
            TimerManager.AddDelayTimer(fightIndex.ToString(), 0.5f, (args) =>
            {
                mFightNumList.RemoveAt(0);
                PropChangedTween();
            });
            fightIndex++;
        }
    }
    /// <summary>
    /// Fades the change label's alpha to 0 over 2 seconds, then hides the background if no property
    /// labels remain.
    /// </summary>
    void TweenFightNumAdd()
    {
        mlblFightAdd.gameObject.SetActive(true);
        Color col = mlblFightAdd.color;
        mlblFightAdd.DOColor(new Color(col.r, col.g, col.b, 0), 2).OnComplete(() =>
        {
            if (mFightNumList.Count == 0)
            {
                mFightBg.SetActive(false);
            }
        });
    }
    /// <summary>
    /// With vars null the system string is used as is; otherwise it is formatted with FormatEx.
    /// </summary>
    public static void ShowNoneSystemText(string content, params object[] vars)
    {
        if (vars != null)
            ShowNoneSystemText(TextManager.GetSysString(content).FormatEx(vars), true);
        else
            ShowNoneSystemText(TextManager.GetSysString(content), true);
    }

    public static void ShowNoneSystemText(string content, bool isSystem = true)
    {
        var instance = UIManager.GetPanelScript<SystemText>();
        if (instance == null)
            return;
        // Prompt objects come from a shared object pool and every field set here overwrites what a
        // previous use left.
        PromptType prompt = PoolManagerUtils.PopObject<PromptType>(PoolManagerUtils.PoolKey.Object_PromptType);
        prompt.top = false;
        prompt.content = content;
        prompt.style = PromptType.Style.NONE;
        instance.AddSystemText(prompt, isSystem);
    }

    /// <summary>
    /// Creates the panel if needed, then runs CallShowFlowString on it with content, anchor and
    /// offset.
    /// </summary>
    public static void ShowFlowString(string content, RectTransform startPos, float offsetY = 0)
    {
        if (!UIManager.HasPanel<SystemText>())
            UIManager.CreatePanel<SystemText>();
        UIManager.CallPanelFunc<SystemText>(CallShowFlowString, content, startPos, offsetY);
    }

    static void CallShowFlowString(PanelLogic view, params object[] args)
    {
        // Exactly three arguments are required, in the order content, anchor, offset; null or
        // empty content shows nothing.
        if(args != null && args.Length == 3)
        {
            string content = args[0] as string;
            if (content == null || content == string.Empty)
            {
                return;
            }
            RectTransform startPos = args[1] as RectTransform;
            float offsetY = (float)args[2];
            GameObject tempFlowObj = null;
            if(PoolManagerUtils.HasPool(PoolManagerUtils.PoolKey.Prefab_SystemTextFlow))
            {
                tempFlowObj = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_SystemTextFlow);
                tempFlowObj.SetActive(true);
                RectTransform goRect = tempFlowObj.GetComponent<RectTransform>();
                Text lblText = tempFlowObj.GetComponentInChildren<Text>();
                // The label is parented to the anchor, snapped to its world position, then raised
                // by offsetY in local space.
                goRect.AttachTo(startPos);
                lblText.text = content;
                goRect.position = startPos.position;
                goRect.localPosition += new Vector3(0, offsetY, 0);
                // Width fits the text with 20 units of padding; height is fixed at 30.
                goRect.sizeDelta = new Vector2(lblText.preferredWidth + 20, 30);
                MyCurve curve = tempFlowObj.GetComponent<MyCurve>();
                goRect.DOLocalMoveY(goRect.localPosition.y + curve.OffSet.y, curve.time).SetEase(curve.positionCurve).OnComplete(() =>
                {
                    PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_SystemTextFlow, tempFlowObj);
                    // When the label finishes, the whole panel is hidden, not just the label.
                    view.HideSelf();
                });
            }
        }
    }
    public static void ShowMsgTips(string strContent, PromptType.Style style = PromptType.Style.OK)
    {
        var instance = UIManager.GetPanelScript<SystemText>();
        if (instance == null)
            return;
        PromptType prompt = PoolManagerUtils.PopObject<PromptType>(PoolManagerUtils.PoolKey.Object_PromptType);
        prompt.top = false;
        prompt.content = strContent;
        prompt.style = style;
        instance.AddSystemText(prompt);
    }

    /// <summary>
    /// Both values are scaled by UIHelp.UIShowPowerTimes before display; equal inputs show nothing.
    /// </summary>
    public static void ShowBattleAbility(int fromNum, int toNum)
    {
        if (fromNum == toNum) return;
        var instance = UIManager.GetPanelScript<SystemText>();
        if (instance == null)
            return;
        fromNum *= UIHelp.UIShowPowerTimes;
        toNum *= UIHelp.UIShowPowerTimes;
        PromptType prompt = PoolManagerUtils.PopObject<PromptType>(PoolManagerUtils.PoolKey.Object_PromptType);
        // Old and new values travel in minValue and maxValue; content holds their sum.
        prompt.content = (fromNum + toNum).ToString();
        prompt.minValue = fromNum;
        prompt.maxValue = toNum;
        if (!instance.mFightQueue.Contains(prompt))
        {
            instance.mFightQueue.Enqueue(prompt);
        }
        if (!instance.isFightPlaying)
            instance.CheckFightQueue();
    }

    /// <summary>
    /// Plays the next queued change, if any; called both from ShowBattleAbility and from each
    /// readout's completion.
    /// </summary>
    public void CheckFightQueue()
    {
        if (mFightQueue.Count <= 0)
        {
            TimerManager.Destroy("SystemTextSystemTipRepeat");
        }
        else
        {
            PlayBattleAbilityEffect(mFightQueue.Dequeue());
        }
    }
    void PlayBattleAbilityEffect(PromptType p)
    {
        isFightPlaying = true;
        mFightBg.SetActive(true);
        // A rise shows the difference with the up arrow and floats the label up 20 units; a drop
        // shows it with the down arrow and floats it down 20. For 100 to 150, the label shows 50
        // and rises over 0.8 s.
        if (p.minValue < p.maxValue)
        {
            mlblFightAdd.text = string.Format("<color=#fffff3>{0}</color>", (p.maxValue - p.minValue));
            mlblFightAdd.gameObject.SetActive(true);
            fightUpArrow.gameObject.SetActive(true);
            fightDownArrow.gameObject.SetActive(false);
            mlblFightAdd.transform.localPosition = new Vector3(mlblFightAdd.transform.localPosition.x, 0, 0);
            mlblFightAdd.transform.DOKill();
            mlblFightAdd.transform.DOLocalMoveY(20, 0.8f).OnComplete(() =>
            {
                mlblFightAdd.gameObject.SetActive(false);
            }).SetEase(Ease.InExpo);
        }
        else if (p.minValue > p.maxValue)
        {
            mlblFightAdd.text = string.Format("<color=#DC2C10FF>{0}</color>", (p.minValue - p.maxValue));
            mlblFightAdd.gameObject.SetActive(true);
            fightUpArrow.gameObject.SetActive(false);
            fightDownArrow.gameObject.SetActive(true);
            mlblFightAdd.transform.localPosition = new Vector3(mlblFightAdd.transform.localPosition.x, 0, 0);
            mlblFightAdd.transform.DOKill();
            mlblFightAdd.transform.DOLocalMoveY(-20, 0.8f).OnComplete(() =>
            {
                mlblFightAdd.gameObject.SetActive(false);
            }).SetEase(Ease.InExpo);
        }
        else
            return;

        // Only one counter tween runs at a time; the previous one is killed before the new count
        // starts.
        DG.Tweening.DOTween.Kill(fightTweener);
        int tempValue = p.minValue;
        // Counts the displayed number from the old value to the new over 1 second with cubic
        // ease-in, then hides the readout, clears the flag and plays the next queued change.
        fightTweener = DOTween.To(() => tempValue, x => tempValue = x, p.maxValue, 1).SetEase(Ease.InCubic).OnUpdate(() =>
                      {
                          mlblFight.text = tempValue.ToString();
                      }).OnComplete(() =>
                      {
                          mFightBg.SetActive(false);
                          isFightPlaying = false;
                          CheckFightQueue();
                      });
    }

    public static void ShowBattleProp(string propName, long toValue)
    {
    }
    public static void ShowVoiceTip(bool b)
    {
        var instance = UIManager.GetPanelScript<SystemText>();
        if (instance == null)
            return;
        instance.ShowVoiceTips(b);
    }

    /// <summary>
    /// Showing restarts a 14 second slider from 0 to 1 with a countdown label; hiding kills the
    /// slider tween so its completion never runs.
    /// </summary>
    private void ShowVoiceTips(bool b)
    {
        voiceTip.SetActive(b);
        if (b)
        {
            sliderVoiceTime.DOKill();
            sliderVoiceTime.value = 0;
            long lastTime = UtilTools.GetTotleSeconds();
            sliderVoiceTime.DOValue(1, 14).OnUpdate(()=>
            {
                if (textVoiceTimeDown != null)
                {
                    // Remaining seconds are 15 minus whole seconds elapsed since the tip opened,
                    // as reported by UtilTools.GetTotleSeconds.
                    textVoiceTimeDown.text = (15 - (UtilTools.GetTotleSeconds() - lastTime)).ToString();
                }
            }).OnComplete(() =>
            {
				// When the slider fills, the tip hides itself and, if the voice module is ready,
				// ends the talk.
				ShowVoiceTips(false);
				if (GVoiceModule.GVoiceModuleInited)
				{
                    Instance.Get<GVoiceModule>().EndTalk(false);
				}
            }).SetEase(Ease.Linear);
        }
        else
        {
            sliderVoiceTime.DOKill();
        }
    }
}
