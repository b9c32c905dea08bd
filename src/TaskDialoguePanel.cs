using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Galletro.Client.Core;
using Galletro.Client.Core.Interface;
using Galletro.Client.Logic;
using Galletro.Core;
using Galletro.Definition;
using Galletro.Item;

public class TaskDialoguePanel : PanelLogic
{
    #region 变量
    public const string Name = "TaskDialoguePanel";

    Text m_nameLabelL;
    Text m_nameLabelR;
    Text m_dialogueLabel;
    Text tipLabel;
    Button btnSkip;
    DialogueTpl m_curDialogue;
    Dialogue m_dialogue;
    Button clickBackGround;
    GameObject option;
    Transform optionParent;
    // 底部界面根节点，用于做动画
    private RectTransform mtrnsBottomRoot; 
    // 底部界面根节点，用于做动画
    private RectTransform mtrnsBottomContent; 
    int talkIndex;
    IGameSceneObject mPlayer;
    string m_playerName;
    private float m_fTimeCounter;
    public GameObject mModelParent;
    RectTransform rightContentAnchor;
    RectTransform leftPicAnchor;
    bool bClickEvent = false;
    GameObject introduction;
    Text nickName;
    Text NPCName;
    Text NPCName2;
    GameObject cameraPoint;
    bool UpdateCam = false;
    FirstPersonCameraControl CameraControl;
    private string npc1ID;
    public GameObject npc1;
    GameObject npc2;
    bool hasPlayed;
    bool trueHide = false;
    Dictionary<string, string> replaceText;
    List<GameObject> options;
    GameObject introduceInfo;
    GameObject dialog;
    bool taskAuto = false;

    static Vector3 cameraStartPos;
    static Vector3 cameraStartEulerAngles;

    char[] nickNames;
    int nickNamesCount;
    char[] NPCNames;
    int NPCNamesCount;

    Talk currentSentence;

    #endregion

    #region 初始化
    public TaskDialoguePanel() : base(Name)
    {
        isSound = false;
    }

    protected override void OnInit()
    {
        UpdateCam = false;
        trueHide = false;
        taskAuto = false;
        options = new List<GameObject>();
        replaceText = new Dictionary<string, string>();

        CameraControl = Instance.Get<FirstPersonCameraControl>();

        cameraPoint = GetChild("CameraPoint");
        introduceInfo = GetChild("IntroduceInfo");
        dialog = GetChild("Dialog");

        // DialogTextReplace is read as comma-separated key:value pairs; a repeated key makes
        // Dictionary.Add throw, and a pair with no ':' fails on prefixSuf[1].
        string replacestr = GameConfigManager.GetConfigDataById("DialogTextReplace");
        if (replacestr != null)
        {
            string[] prefixSufStr = replacestr.Split(',');
            string[] prefixSuf = null;
            for (int index = 0; index < prefixSufStr.Length; ++index)
            {
                prefixSuf = prefixSufStr[index].Split(':');
                replaceText.Add(prefixSuf[0], prefixSuf[1]);
            }
        }


        optionParent = FindChild<Transform>("Options");
        option = GetChild("Option");
        rightContentAnchor = FindChild<RectTransform>("Bottom/right");
        leftPicAnchor = FindChild<RectTransform>("Bottom/picLeft");
        introduction = GetChild("Introduction");
        nickName = FindChild<Text>("NickName");
        NPCName = FindChild<Text>("NPCName");
        NPCName2 = FindChild<Text>("NPCName2");
        m_nameLabelL = FindChild<Text>("Bottom/BottomContent/Name_BgL/Text_nameL");
        m_nameLabelR = FindChild<Text>("Bottom/BottomContent/Name_BgR/Text_nameR");
        m_dialogueLabel = FindChild<Text>("Bottom/BottomContent/Text_dialogue");
        tipLabel = FindChild<Text>("Top/Text_tip");
        clickBackGround = FindChild<Button>("Button");
        mtrnsBottomRoot = FindChild<RectTransform>("Bottom");
        mtrnsBottomContent = FindChild<RectTransform>("Bottom/BottomContent");
        mModelParent = FindChild<GameObject>("Bottom/Model3d");
        btnSkip = FindChild<Button>("SkipBtn");
        
        BindButton(btnSkip, EndDialogue, ButtonAniType.shake, true, 0);
        BindButton(clickBackGround, ()=> {  NextSentence(ref talkIndex);   }, ButtonAniType.shake, true, 0);

        // The player name defaults to "Player" in case the query leaves the reference unchanged.
        mPlayer = Instance.Get<Galletro.Client.Logic.Game>().GetCore().GetCurrentPlayer();
        m_playerName = "Player";
        mPlayer.QueryPropWideStr("Name", ref m_playerName);

        // A scene change ends the dialogue so the camera and callback are not left hanging.
        GameSceneManager.mSceneChanged.AppendCalls(OnSceneChange);
        
    }

    /// <summary>
    /// 介绍人物
    /// </summary>
    public void ShowIntroduce(string npcId)
    {
        if(npc1 != null)
        {
            npc1.GetComponent<Animator>().Play(ActionName.AC_Attack1);
        }

        introduceInfo.SetActive(true);
        // The Fight label is hidden when neither NPC table has a FightPower for this id.
        Text fight = FindChild<Text>("Fight");
        BindText("Title", TextManager.GetNameString("ShowTitle"+npcId));
        BindText("Name", TextManager.GetNameString("ShowName" + npcId));
        BindText("Skill", TextManager.GetNameString("ShowSkill" + npcId));
        BindText("History",TextManager.GetNameString("ShowHistory" + npcId));

        NpcClientTpl npcClientTpl = null;
        NpcClientData npcClientData = TemplateManager.GetTemplateData<NpcClientData>();
        // NPCs are looked up in NpcClientData first and NpcFuncClientData only as a fallback.
        if (npcClientData.HasTemplate(npcId))
        {
            npcClientTpl = npcClientData.GetTemplate(npcId);
        }
        if(npcClientTpl == null)
        {
            NpcFuncClientData npcFuncClientData = TemplateManager.GetTemplateData<NpcFuncClientData>();
            if (npcFuncClientData.HasTemplate(npcId))
            {
                npcClientTpl = npcFuncClientData.GetTemplate(npcId);
            }
        }
        if(npcClientTpl != null && !string.IsNullOrEmpty(npcClientTpl.FightPower))
        {
            BindText(fight, UtilTools.StringBuilder(TextManager.GetString("PlayerMainPanel_FightValue"), npcClientTpl.FightPower));
        }
        else
        {
            fight.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 战斗场景终止，则对话也终止
    /// </summary>
    /// <param name="args"></param>
    public void OnSceneChange(params object[] args)
    {
        EndDialogue();
    }

    /// <summary>
    /// Opening with no parameters hides the panel at once; the first parameter must be a Dialogue.
    /// </summary>
    public override void Open(params object[] showParams)
    {
        if (showParams == null || showParams.Length == 0)
        {
            HideSelf();
            return;
        }

        if(UIManager.HasPanel<TaskPanel>())
        {
            UIManager.HidePanel(UIManager.GetPanelScript<TaskPanel>());
        }
        bClickEvent = false;
        StartDialogue((Dialogue)showParams[0]);
        hasPlayed = false;
        PlayerMainPanel.CloseTakePhotoPanel();
        base.Open();
    }
    private void RecycleOptions()
    {
        if(options != null)
        {
            foreach (GameObject obj in options)
            {
                GameObject.Destroy(obj);
            }

            options.Clear();
        }
    }

    /// <summary>
    /// trueHide is set first so OnDisable knows this is a real close and does not call HideSelf
    /// again.
    /// </summary>
    protected override void OnClose(bool pushSelf)
    {
        trueHide = true;
        taskAuto = false;
        TweenOutDialogCamera();

        // After the dialogue, a CG dialogue resumes the sequence; otherwise CG visibility follows
        // whether the sequence is still playing.
        if (m_dialogue.isShowCg)
        {
            if (Instance.Get<SequenceControl>() != null)
            {
                Instance.Get<SequenceControl>().Play();
            }
        }
        else
        {
            UIManager.VisibleCG(Instance.Get<SequenceControl>().isTotlePlaying);
        }

        RecycleOptions();

        // Cancels timers registered under the panel name.
        TimerManager.Destroy(Name);
        m_nameLabelL = null;
        m_nameLabelR = null;
        m_dialogueLabel = null;
        tipLabel = null;
        clickBackGround = null;
        mModelParent = null;
        mPlayer = null;
        // Unsubscribes so a later scene change does not call EndDialogue on a closed panel.
        GameSceneManager.mSceneChanged.RemoveCalls(OnSceneChange);
    }

    /// <summary>
    /// 底部内容淡入
    /// </summary>
    private void TaskTweenIn()
    {
        // Starts the bottom panel 200 units below and slides it up over 0.5 s; TaskTweenOut snaps
        // it back to that offset without animating.
        mtrnsBottomRoot.localPosition = new Vector3(0, -200, 0);
        mtrnsBottomRoot.DOLocalMoveY(0, 0.5f);
    }

    /// <summary>
    /// 底部内容淡出
    /// </summary>
    private void TaskTweenOut()
    {
        clickBackGround.gameObject.SetActive(false);
        mtrnsBottomRoot.localPosition = new Vector3(0, -200, 0);
        introduction.SetActive(false);
    }

    /// <summary>
    /// 开启对话镜头
    /// </summary>
    private void TweenInDialogCamera(string npcId, Vector3 pos, Vector3 rot, string npcId2)
    {

        // An empty CameraPos or CameraRot in the template falls back to built-in offsets: one pair
        // for a single speaker, another when a second NPC is present.
        Vector3 ppppos = string.IsNullOrEmpty(m_curDialogue.CameraPos) ? new Vector3(-0.26f, 2.99f, 3.96f) : UtilTools.ParseVector3(m_curDialogue.CameraPos);

        Vector3 rrrrot = string.IsNullOrEmpty(m_curDialogue.CameraRot) ? new Vector3(5.86f, 180 + 9, 0) : UtilTools.ParseVector3(m_curDialogue.CameraRot);

        Vector3 ppppos2 = string.IsNullOrEmpty(m_curDialogue.CameraPos) ? new Vector3(3.369f, 3.34f, 5.056f) : UtilTools.ParseVector3(m_curDialogue.CameraPos);

        Vector3 rrrrot2 = string.IsNullOrEmpty(m_curDialogue.CameraRot) ? new Vector3(5.86005f, 231.9f, 0) : UtilTools.ParseVector3(m_curDialogue.CameraRot);

        // With npcId required by the outer check, the npcId2-only case of the inner condition
        // cannot happen here.
        if (!string.IsNullOrEmpty(npcId) && cameraPoint != null)
        {
            if(!string.IsNullOrEmpty(npcId) || !string.IsNullOrEmpty(npcId2))
            {
                if(!string.IsNullOrEmpty(npcId))
                {
                    npc1ID = npcId;

                    GameObjectUnit go;
                    // Speaking NPCs come first from taskNpcDic; only NPCs missing from it fall
                    // back to a config lookup.
                    if (SpecialCullingManager.taskNpcDic.TryGetValue(npcId, out go))
                    {
                        if(go != null)
                        {
                            npc1 = go.ins;
                        }
                    }
                    else
                    {
                        CGameObject obj = ObjectManager.FindObjectByConfig(npcId);
                        if(obj!=null&&obj.mFBX!=null)
                        {
                            npc1 = obj.mFBX;
                        }
                        
                        if (npc1 == null)
                        {
                            Debug.LogWarning("SceneFuncNpc不存在ID为" + npcId);
                        }
                    }
                    if (npc1 != null)
                    {
                        cameraPoint.transform.AttachTo(npc1.transform);

                        // With a second NPC the framing always uses the two-speaker pose, even if
                        // the caller passed an explicit pos.
                        if (!string.IsNullOrEmpty(npcId2))
                        {
                            SetCameraPos(cameraPoint.transform, ppppos2, rrrrot2);
                        }

                        if(string.IsNullOrEmpty(npcId2))
                        {
                            // Vector3.zero works as a marker for "no pose given", so a real pose
                            // at exactly the origin cannot be asked for.
                            if (pos == Vector3.zero)
                            {
                                SetCameraPos(cameraPoint.transform, ppppos, rrrrot);
                            }
                            else
                            {
                                SetCameraPos(cameraPoint.transform, pos, rot);
                            }
                        }
                        
                        cameraPoint.gameObject.SetActive(true);

                    }

                }

                if (!string.IsNullOrEmpty(npcId2))
                {
                    GameObjectUnit go;
                    if (SpecialCullingManager.taskNpcDic.TryGetValue(npcId2, out go))
                    {
                        if (go != null)
                        {
                            npc2 = go.ins;
                        }
                    }
                }

                SetLayer(true);
  
            }
        }

        
    }

    /// <summary>
    /// Saves the live camera pose into the static start pose before moving, so TweenOutDialogCamera
    /// can put the camera back. Calling it twice in one dialogue would overwrite that with the
    /// already-moved pose.
    /// </summary>
    public void SetCameraPos(Transform cam, Vector3 pos, Vector3 rot)
    {
        
        FirstPersonCameraControl cameraControl = Instance.Get<FirstPersonCameraControl>();
        
        if (cameraControl != null)
        {
            cameraControl.enabled = false;
            cameraStartPos = cameraControl.transform.position;
            cameraStartEulerAngles = cameraControl.transform.eulerAngles;
        }

        if (cam != null)
        {
            // The point is first set to the camera's world pose, then given its local offset from
            // the NPC it is attached to, and the real camera copies the resulting world pose.
            cam.position = cameraStartPos;
            cam.eulerAngles = cameraStartEulerAngles;
        }
        UpdateCam = true;
        cam.localPosition = pos;
        cam.localEulerAngles = rot;
        PlayNpcTalkSound();
        taskAuto = m_dialogue.b_TaskAuto;

        cameraControl.transform.eulerAngles = cam.eulerAngles;
        cameraControl.transform.position = cam.position;
    }


    /// <summary>
    /// 播放NPC对话音效
    /// </summary>
    private void PlayNpcTalkSound()
    {
        if (m_dialogue != null && !string.IsNullOrEmpty(m_dialogue.sound))
        {
            Instance.Get<SoundControl>().PlayObjectAudio(ObjectManager.mRole.mVisualTrans.gameObject, m_dialogue.sound, false);
        }
        else
        {
            ObjectManager.mRole.PlayNpcRandomSound(npc1ID);
        }
    }

    private void StopNpcTalkSound()
    {
        if (m_dialogue != null && !string.IsNullOrEmpty(m_dialogue.sound))
        {
            Instance.Get<SoundControl>().RecoverBGVolume();
        }
        else
        {
            if (ObjectManager.mRole != null)
            {
                ObjectManager.mRole.ShopNpcRandomSound(npc1ID);
            }
        }
    }

    /// <summary>
    /// Static so it can frame an NPC before the panel exists. It uses a temporary point with the
    /// same default offsets as CheckNPC and destroys it after copying the pose.
    /// </summary>
    public static void PlayFirstCameraTween(string npcID)
    {
        FirstPersonCameraControl cameraControl = Instance.Get<FirstPersonCameraControl>();
        cameraStartPos = cameraControl.transform.position;
        cameraStartEulerAngles = cameraControl.transform.eulerAngles;


        Vector3 ppppos = new Vector3(-0.26f, 2.99f, 3.96f);
        Vector3 rrrrot = new Vector3(5.86f, 189, 0);

        GameObjectUnit go;
        GameObject cameraPoint = new GameObject("CameraPoint");
        if (SpecialCullingManager.taskNpcDic.TryGetValue(npcID, out go))
        {
            if (go != null)
            {
                cameraPoint.transform.AttachTo(go.ins.transform);
            }

            cameraPoint.transform.localPosition = ppppos;

            cameraPoint.transform.localEulerAngles = rrrrot;

        }

        cameraControl.enabled = false;

        cameraControl.transform.position = cameraPoint.transform.position;
        cameraControl.transform.eulerAngles = cameraPoint.transform.eulerAngles;
        UnityEngine.Object.Destroy(cameraPoint);
    }

    /// <summary>
    /// 关闭对话镜头
    /// </summary>
    private void TweenOutDialogCamera(bool playerTween = false)
    {
        if(cameraPoint == null)
        {
            return;
        }
        SetLayer(false);

        if (playerTween && !m_dialogue.isShowCg)
        {
            TaskTweenOut();
            StopNpcTalkSound();
            UpdateCam = true;
            FirstPersonCameraControl cameraControl = Instance.Get<FirstPersonCameraControl>();

            if (cameraControl != null)
            {
                cameraControl.enabled = true;
            }
            // OnEndDialogue runs the quest callback and hides the panel before the camera pose is
            // restored on the next lines.
            OnEndDialogue();
            cameraControl.transform.position = cameraStartPos;
            cameraControl.transform.eulerAngles = cameraStartEulerAngles;
        }
        else
        {
            TaskTweenOut();
            cameraPoint.transform.SetParent(transform);
            OnEndDialogue();
        }
    }

    /// <summary>
    /// Shows only the speakers: their layer becomes Layer_Dialogue and the main camera hides NPC,
    /// monster, player and effect layers. Hiding puts both NPCs on Layer_Monster, not on whatever
    /// layer they had before.
    /// </summary>
    public void SetLayer(bool bShow)
    {
        if(npc1 == null)
        {
            return;
        }
        if (bShow)
        {
            if (npc2 != null && npc2.layer != GameLayer.Layer_Dialogue)
            {
                npc2.SetLayerRecursively(GameLayer.Layer_Dialogue);
            }
            npc1.SetLayerRecursively(GameLayer.Layer_Dialogue);
            if (UnityEngine.Camera.main != null)
            {
                // The default mask is merged back in first, so the bits removed after it still
                // win.
                UnityEngine.Camera.main.cullingMask |= Instance.Get<FirstPersonCameraControl>().defaultCullingMask;
                UnityEngine.Camera.main.cullingMask |= 1 << GameLayer.Layer_Dialogue;
                UnityEngine.Camera.main.cullingMask &= ~(1 << GameLayer.Layer_NPC);
                UnityEngine.Camera.main.cullingMask &= ~(1 << GameLayer.Layer_Monster);
                UnityEngine.Camera.main.cullingMask &= ~(1 << GameLayer.Layer_Player);
                UnityEngine.Camera.main.cullingMask &= ~(1 << GameLayer.Layer_Effect);
            }
        }
        else
        {
            npc1.SetLayerRecursively(GameLayer.Layer_Monster);
            if (npc2 != null)
            {
                npc2.SetLayerRecursively(GameLayer.Layer_Monster);
            }
            if (UnityEngine.Camera.main != null)
            {
                UnityEngine.Camera.main.cullingMask |= Instance.Get<FirstPersonCameraControl>().defaultCullingMask;
                UnityEngine.Camera.main.cullingMask &= ~(1 << GameLayer.Layer_Dialogue);
                UnityEngine.Camera.main.cullingMask |= 1 << GameLayer.Layer_NPC;
                UnityEngine.Camera.main.cullingMask |= 1 << GameLayer.Layer_Monster;
                UnityEngine.Camera.main.cullingMask |= 1 << GameLayer.Layer_Player;
                UnityEngine.Camera.main.cullingMask |= 1 << GameLayer.Layer_Effect;
            }
        }
    }
    #endregion

    #region 启动一条对话
    /// <summary>
    /// bClickEvent is set before any early return; OnClick ignores background clicks until it is
    /// true.
    /// </summary>
    private void StartDialogue(Dialogue mDialogue)
    {
        bClickEvent = true;

        m_dialogue = mDialogue;
        m_curDialogue = TemplateManager.GetTemplateData<DialogueData>().GetTemplate(mDialogue.talkId);
        // This tests the argument itself; a missing template row is the m_curDialogue check below.
        if (m_dialogue == null)
        {
            LogSystem.LogError("NpDialogID:" + mDialogue.talkId);
            HideSelf();
            return;
        }

        if (tipLabel != null)
        {
            tipLabel.gameObject.SetActive(!mDialogue.isShowCg);
        }

        if (btnSkip != null)
        {
            btnSkip.gameObject.SetActive(!mDialogue.b_Auto);
        }

        if (m_curDialogue == null)
        {
            LogSystem.LogError("Do Not Have This ID In dialogdata:" + mDialogue.talkId);
            EndDialogue();
            return;
        }

        clickBackGround.gameObject.SetActive(false);
        if (!mDialogue.isShowCg)
        {
            CheckNPC(mDialogue);
        }
        else
        {
            InitDialogue();
            // CG dialogues skip the NPC camera set-up and hide the camera point; the text starts
            // at once.
            cameraPoint.gameObject.SetActive(false);
        }
    }

    private void CheckNPC(Dialogue mDialogue)
    {
        if (mDialogue.npcId != null)
        {
            UIManager.HideMainCamera(false);
            if (mDialogue.needTween)
            {
                UIManager.VisibleCG(true);
                TweenInDialogCamera(mDialogue.npcId, mDialogue.npcDialogPos, mDialogue.npcDialogRot, mDialogue.npcId2);

                AfterTweenCamera();
            }
            else
            {
                npc1ID = mDialogue.npcId;

                GameObjectUnit go;
                if (SpecialCullingManager.taskNpcDic.TryGetValue(mDialogue.npcId, out go))
                {
                    if (go != null)
                    {
                        npc1 = go.ins;
                    }
                }

                if (npc1 != null)
                {
                    cameraPoint.transform.AttachTo(npc1.transform);
                }
                
                cameraPoint.transform.localPosition = new Vector3(-0.26f, 2.99f, 3.96f);
                cameraPoint.transform.localEulerAngles = new Vector3(5.86f, 189, 0);

                AfterTweenCamera();
                SetLayer(true);
                PlayNpcTalkSound();
                taskAuto = m_dialogue.b_TaskAuto;
            }
        }
    }


    /// <summary>
    /// With both a nickname and an NPC name in the template, the character card shows for 3 seconds
    /// before the lines start.
    /// </summary>
    private void AfterTweenCamera()
    {
        if (!string.IsNullOrEmpty(m_curDialogue.NickName) && !string.IsNullOrEmpty(m_curDialogue.NPCName))
        {
            ShowIntroduce(m_dialogue.npcId);

            TimerManager.AddDelayTimer("WaitInitDialogue", 3, (object[] args) => { InitDialogue(); });
        }
        else
        {
            InitDialogue();
        }

    }

    private void IntroduceNPC(string _nickName, string _NPCName)
    {
        introduction.SetActive(true);
        NPCName2.text = _NPCName;
        nickNames = _nickName.ToCharArray();
        NPCNames = _NPCName.ToCharArray();
        nickNamesCount = 0;
        NPCNamesCount = 0;
        TimerManager.AddTimerRepeat("DialogNickName", 0.12f, NameAppear);
    }

    /// <summary>
    /// Ticks every 0.12 s, first adding one character of the nickname at a time, then of the NPC
    /// name; e.g. 4 plus 3 characters take about 0.84 s. The timer stops itself when the panel is
    /// gone or both names are complete.
    /// </summary>
    private void NameAppear(object[] args)
    {
        if (!UIManager.HasPanel<TaskDialoguePanel>())
        {
            TimerManager.Destroy("DialogNickName");
            return;
        }
        if (nickNamesCount < nickNames.Length)
        {
            nickName.text += nickNames[nickNamesCount];
            nickNamesCount++;
        }
        else if (NPCNamesCount < NPCNames.Length)
        {
            NPCName.text += NPCNames[NPCNamesCount];
            NPCNamesCount++;
        }
        else
        {
            TimerManager.Destroy("DialogNickName");
        }
    }

    private void DelayDisAppear2(object[] args)
    {
        if (!UIManager.HasPanel<TaskDialoguePanel>())
        {
            return;
        }
        introduction.SetActive(false);
    }

    private void SetPanelLayer(string layerName, GameObject go)
    {
        if (go == null)
        {
            return;
        }
        go.layer = LayerMask.NameToLayer(layerName);
        if (go.transform.childCount > 0)
        {
            for (int i = 0, cnt = go.transform.childCount; i < cnt; ++i)
            {
                SetPanelLayer(layerName, go.transform.GetChild(i).gameObject);
            }
        }
    }

    #region 点击对话框（当前窗口）
    protected override void OnClick(GameObject sender, object param)
    {
        base.OnClick(sender, param);
        // Auto dialogues ignore clicks so a manual advance cannot race the timer.
        if (m_dialogue == null || m_dialogue.b_Auto)
        {
            return;
        }
        if (!bClickEvent)
        {
            return;
        }
        if (sender == clickBackGround.gameObject)
        {
            NextSentence(ref talkIndex);
        }
    }
    #endregion

    private void InitDialogue()
    {
        introduceInfo.SetActive(false);
        dialog.SetActive(true);
        if (!m_dialogue.isShowCg)
        {
            clickBackGround.gameObject.SetActive(true);
        }

        if (m_curDialogue.TalkDataList.Count == 0)
        {
            EndDialogue();
            return;
        }
        TaskTweenIn();
        talkIndex = 0;
        NextSentence(ref talkIndex);
    }

    #endregion

    #region Unity周期
  
    void FixedUpdate()
    {

        
    }

    /// <summary>
    /// Auto play counts down the current line's Time and advances when it drops below zero; b_Auto
    /// comes from the dialogue, taskAuto is set once the camera is in place.
    /// </summary>
    void Update()
    {
        if (m_dialogue != null)
        {
            if (m_dialogue.b_Auto || taskAuto)
            {
                m_fTimeCounter -= Time.deltaTime;
                if (m_fTimeCounter < 0)
                {
                    NextSentence(ref talkIndex);
                }
            }
        }
    }
    #endregion

    #region 结束对话
    /// <summary>
    /// Runs at most once per open: the skip button, the last line, a scene change and the auto
    /// timer can all reach here, and haseEnd stops a second camera restore or callback.
    /// </summary>
    private void EndDialogue()
    {
        if (haseEnd)
        {
            return;
        }
        haseEnd = true;
        bClickEvent = false;
        taskAuto = false;

        TweenOutDialogCamera(true);


        
    }

    private void OnEndDialogue(params object[] args)
    {
        if (m_dialogue != null && m_dialogue.callFunction != null)
        {
            if (m_dialogue.b_Auto)
            {
                TimerManager.Destroy(Name);
            }
            m_dialogue.callFunction();
        }

        UIManager.HidePanel(this);
    }
    #endregion

    #region 读取下一条对话
    /// <summary>
    /// Shows the line at index and then advances it, so index always points at the next line to
    /// show. Passed by ref so the option buttons and the auto timer share the same counter.
    /// </summary>
    private void NextSentence(ref int index)
    {
        if (m_curDialogue == null || m_curDialogue.TalkDataList == null)
        {
            return;
        }
        // Running past the last line is the normal way a dialogue ends; an empty TalkDataList is
        // caught earlier in InitDialogue.
        if (index >= m_curDialogue.TalkDataList.Count)
        {
            EndDialogue();
            return;
        }
        Talk sentence = m_curDialogue.TalkDataList[index];
        currentSentence = sentence;
        // currentSentence is set before this null check, so a null entry leaves the index
        // unchanged and the next click or timer tick tries the same slot again.
        if (sentence == null)
        {
            return;
        }

        if (!string.IsNullOrEmpty(sentence.Sound))
        {
            Instance.Get<SoundControl>().PlayObjectAudio(ObjectManager.mRole.mVisualTrans.gameObject, sentence.Sound, false);
        }

        // Restarts the auto-advance countdown read by Update; a Time of 0 or less makes the next
        // auto frame advance at once.
        m_fTimeCounter = sentence.Time;

        if (mtrnsBottomContent != null && rightContentAnchor != null && leftPicAnchor != null)
        {
            // Each line parents the text block to the right anchor; leftPicAnchor is only checked
            // for null.
            mtrnsBottomContent.SetParent(rightContentAnchor);
            mtrnsBottomContent.localPosition = Vector3.zero;
        }

        // A line with options stops here without advancing the index; the chosen option's button
        // raises talkIndex instead, and the background click stays hidden until then.
        if (!string.IsNullOrEmpty(sentence.Options))
        {
            optionParent.gameObject.SetActive(true);
            SetOptions(sentence);
            clickBackGround.gameObject.SetActive(false);

            StartCoroutine(WaitFit());
            return;
        }
        else
        {
            optionParent.gameObject.SetActive(false);
            clickBackGround.gameObject.SetActive(true);
        }

        if (string.IsNullOrEmpty(sentence.Name))
        {
            SetName("<color=#"+GameConfigManager.GetConfigDataById("TalkColor_Role")+">" + m_playerName + "</color>", true);
            m_dialogueLabel.text = "<color=#" + GameConfigManager.GetConfigDataById("TalkColor_Role") + ">" + ObjectManager.mRole.FormatDialogueText(sentence, ObjectManager.mRole, replaceText) + "</color>";
            
        }
        else if (sentence.Name.Equals("@Master"))
        {
            if(ObjectManager.mRole.masterApprenticeReccord.IsApprentice(ObjectManager.mRole.maDialogName))
            {
                SetName("<color=#" + GameConfigManager.GetConfigDataById("TalkColor_Role") + ">" + m_playerName + "</color>", true);
                m_dialogueLabel.text = "<color=#" + GameConfigManager.GetConfigDataById("TalkColor_Role") + ">" + ObjectManager.mRole.FormatDialogueText(sentence, ObjectManager.mRole, replaceText) + "</color>";
            }
            else
            {
                SetName("<color=#" + GameConfigManager.GetConfigDataById("TalkColor_Others") + ">" + ObjectManager.mRole.maDialogName + "</color>", false);
                m_dialogueLabel.text = "<color=#" + GameConfigManager.GetConfigDataById("TalkColor_Others") + ">" + ObjectManager.mRole.FormatDialogueText(sentence, ObjectManager.mRole, replaceText) + "</color>";
            }
            
        }
        else if (sentence.Name.Equals("@Apprentice"))
        {
            if (ObjectManager.mRole.masterApprenticeReccord.IsMyMaster(ObjectManager.mRole.maDialogName))
            {
                SetName("<color=#" + GameConfigManager.GetConfigDataById("TalkColor_Role") + ">" + m_playerName + "</color>", true);
                m_dialogueLabel.text = "<color=#" + GameConfigManager.GetConfigDataById("TalkColor_Role") + ">" + ObjectManager.mRole.FormatDialogueText(sentence, ObjectManager.mRole, replaceText) + "</color>";
            }
            else
            {
                SetName("<color=#" + GameConfigManager.GetConfigDataById("TalkColor_Others") + ">" + ObjectManager.mRole.maDialogName + "</color>", false);
                m_dialogueLabel.text = "<color=#" + GameConfigManager.GetConfigDataById("TalkColor_Others") + ">" + ObjectManager.mRole.FormatDialogueText(sentence, ObjectManager.mRole, replaceText) + "</color>";
            }
            
        }
        else
        {
            //npc角色名
            SetName("<color=#" + GameConfigManager.GetConfigDataById("TalkColor_Others") + ">" + sentence.Name + "</color>", false);
            m_dialogueLabel.text = "<color=#" + GameConfigManager.GetConfigDataById("TalkColor_Others") + ">" + ObjectManager.mRole.FormatDialogueText(sentence, ObjectManager.mRole, replaceText) + "</color>";

        }

        // Reached only when a line was shown without options.
        index++;
    }

    /// <summary>
    /// Waits one frame so the option layout has its final width; the panel then slides left by that
    /// full width and turns the buttons on only after the slide, which stops clicks during the
    /// move.
    /// </summary>
    IEnumerator WaitFit()
    {
        yield return new WaitForEndOfFrame();

        RectTransform tempRect = optionParent.transform as RectTransform;
        tempRect.DOAnchorPosX(tempRect.rect.width * -1, 0.5f).OnComplete
        (
            () =>
            {
                Button[] btns = optionParent.GetComponentsInChildren<Button>();
                for (int index = 0; index < btns.Length; ++index)
                {
                    btns[index].interactable = true;
                }
            }
        );
    }

    /// <summary>
    /// Options are split on ':', one button per part. The Nation(1-i)/Nation(i) toggle has a
    /// distinct child for each side only when i is 0 or 1; with three or more options FindChild is
    /// asked for names such as Nation-1.
    /// </summary>
    private void SetOptions(Talk sentence)
    {
        RecycleOptions();

        string[] _options = sentence.Options.Split(':');
        for (int i = 0; i < _options.Length; i++)
        {
            GameObject option_go = GameObject.Instantiate(option) as GameObject;
            options.Add(option_go);
            option_go.FindChild("Nation" + (1 - i), null).SetActive(true);
            option_go.FindChild("Nation" + i, null).SetActive(false);
            option_go.SetActive(true);
            option_go.GetComponentInChildren<Text>().text = "<color=#" + GameConfigManager.GetConfigDataById("TalkColor_Role") + ">" + ObjectManager.mRole.FormatDialogueText(null, ObjectManager.mRole, replaceText, _options[i]) + "</color>";
            // Copies i so each click handler captures its own option index and not the loop
            // variable's final value.
            int index = i;
            BindButton(option_go.GetComponent<Button>(), () =>
            {
                RectTransform tempRect = optionParent.transform as RectTransform;
                tempRect.DOAnchorPosX(tempRect.rect.width * 0, 0.5f).OnComplete
                (
                    () =>
                    {

                    }
                );
                clickBackGround.gameObject.SetActive(true);
                SetName("<color=#" + GameConfigManager.GetConfigDataById("TalkColor_Role") + ">" + m_playerName + "</color>", true);
                m_dialogueLabel.text = "<color=#" + GameConfigManager.GetConfigDataById("TalkColor_Role") + ">" + ObjectManager.mRole.FormatDialogueText(currentSentence, ObjectManager.mRole, replaceText, _options[index]) + "</color>";

                Button[] btns = optionParent.GetComponentsInChildren<Button>();
                for (int k = 0; k < btns.Length; ++k)
                {
                    btns[k].interactable = false;
                }


                // The player's choice takes the place of the options line, so moving past it here
                // keeps the next background click on the following line.
                talkIndex++;
            }, ButtonAniType.shake, true, 0);

            option_go.transform.AttachTo(optionParent);
        }
    }

    private void SetName(string name, bool isleft)
    {
        if (isleft)
        {
            m_nameLabelL.text = name;
            m_nameLabelL.transform.parent.gameObject.SetActive(true);
            m_nameLabelR.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            m_nameLabelR.text = name;
            m_nameLabelR.transform.parent.gameObject.SetActive(true);
            m_nameLabelL.transform.parent.gameObject.SetActive(false);
        }
    }
    #endregion


    /// <summary>
    /// Set by EndDialogue and read only there; nothing shown here resets it to false, so once set
    /// it stays set for later opens of this instance.
    /// </summary>
    private bool haseEnd = false;
    /// <summary>
    /// A disable that did not come through OnClose, such as a parent being turned off, still hides
    /// the panel through HideSelf.
    /// </summary>
    void OnDisable()
    {
        if(trueHide)
        {
            return;
        }
        HideSelf();
    }
}
