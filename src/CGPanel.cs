/*
 * Runs a cutscene overlay with a skip button, letterbox borders tweened by DOTween, name tags that
 * follow characters in the scene, and a dialogue box that fades lines in one after another. Name
 * tags come from a prefab pool that OnInit builds from the PlayerName template. AddHeroInfo pops
 * one tag per name, and LateUpdate places every stored tag using the camera given to
 * SetMainCamera. StartDialogue loads a dialogue template, and NextSentence calls itself from each
 * tween's completion callback until the line list runs out.
 */
using UnityEngine;
using UnityEngine.UI;
using GameDefine;
using System.Collections.Generic;
//using Galletro.GameObject;
using Galletro.Client.Core;
using DG.Tweening;

public class CGPanel : PanelLogic
{
    public Button btnSkip;
    public RectTransform topBorder;
    public RectTransform downBorder;

    private GameObject playerName;
    private GameObject lowerContent;
    private Canvas canvas;
    private Camera mainCamera;

    private DictionaryEx<string, PlayerHeadInfoItem> heroInfos = new DictionaryEx<string, PlayerHeadInfoItem>();
    /// <summary>
    /// LateUpdate moves tags only while this is true. It is set from the first open parameter or by
    /// SetMainCamera.
    /// </summary>
    private bool bShowHead = false;

    //剧情语录
    private DialogueTpl m_curDialogue = null;
    private int talkIndex = 0;
    private Talk currentSentence;
    private Image wordBg;
    private Text lblWord;

    public CGPanel() : base("CGPanel")
    { }

    protected override void OnInit()
    {
        playerName = gameObject.FindChild("TextContent/PlayerName");
        lowerContent = gameObject.FindChild("LowerContent");
        canvas = gameObject.GetComponent<Canvas>();
        btnSkip = gameObject.FindChild<Button>("SkipBtn");
        topBorder = gameObject.FindChild<RectTransform>("TopBorder");
        downBorder = gameObject.FindChild<RectTransform>("DownBorder");
        wordBg = gameObject.FindChild<Image>("BG");
        lblWord = gameObject.FindChild<Text>("BG/Text");
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_HeadInfoName, playerName, false);
    }

    protected override void OnOpen(params object[] showParams)
    {
        if(showParams.Length > 0)
        {
            bShowHead = (bool)showParams[0];
        }
        // Skipping stops every cutscene through SequenceControl, not just this panel.
        BindButton(btnSkip, () =>
        {
            Instance.Get<SequenceControl>().StopAllCG(false);
        });
    }

    void Update()
    {
    }

    void LateUpdate()
    {
        if (bShowHead)
        {
            for (int i = 0; i < heroInfos.Keys.Count; ++i)
            {
                // Keys are read by position through mList so the loop can index them.
                var item = heroInfos[heroInfos.mList[i]];
                if (canvas != null && mainCamera != null)
                {
                    // While the camera's parent object is inactive, the tag is hidden instead of
                    // placed.
                    if (!(mainCamera.transform.parent.gameObject.activeSelf))
                    {
                        item.Hide();
                        continue;
                    }
                    item.CGUpdateName(mainCamera, canvas);
                }
            }
        }
    }

    public void TweenInBorder()
    {
        topBorder.DOAnchorPosY(-100f, 2f);
        downBorder.DOAnchorPosY(0, 2f);
    }

    public void TweenOutBorder()
    {
        btnSkip.gameObject.SetActive(false); ;
        // Only the top border's tween calls HideSelf, when it finishes after 2 seconds.
        topBorder.DOAnchorPosY(-100f, 2f).OnComplete(HideSelf);
        downBorder.DOAnchorPosY(0, 2f);
    }

    public void SetMainCamera(Camera camera)
    {
        this.mainCamera = camera;
        bShowHead = true;
    }

    public void AddHeroInfo(string name, Transform headPoint)
    {
        var bubble1 = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_HeadInfoName);

        PlayerHeadInfoItem item = bubble1.GetComponent<PlayerHeadInfoItem>();
        if (item == null)
        {
            item = bubble1.AddComponent<PlayerHeadInfoItem>();
            item.Init();
        }

        item.Open(true, name, headPoint);
        item.headPrefab.transform.AttachTo(lowerContent.transform, true);

        // A repeated name first sends the old tag back to the pool, and the new tag then takes its
        // slot, so each name keeps one visible tag.
        if (heroInfos.ContainsKey(name))
        {
            RemoveHeroInfo(name);

            heroInfos[name] = item;
        }
        else
        {
            heroInfos.Add(name, item);
        }
    }

    /// <summary>
    /// Hides the tag and pools its prefab but leaves the entry in heroInfos.
    /// </summary>
    private void RemoveHeroInfo(string strIdent)
    {
        PlayerHeadInfoItem data;
        if (heroInfos.TryGetValue(strIdent, out data))
        {
            var bubble2 = data.headPrefab;
            data.Hide();
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_HeadInfoName, bubble2);
        }
    }

    #region 剧情语录

    public void StartDialogue(Dialogue mDialogue)
    {
        m_curDialogue = TemplateManager.GetTemplateData<DialogueData>().GetTemplate(mDialogue.talkId);
        talkIndex = 0;
        // Clearing matters because each sentence is appended below whatever text the label already
        // holds.
        lblWord.text = string.Empty;
        wordBg.gameObject.SetActive(true);
        NextSentence();
    }

    void NextSentence()
    {
        if (m_curDialogue == null || m_curDialogue.TalkDataList == null) return;

        // Past the last line the dialogue box is hidden. talkIndex is reset when a new dialogue
        // starts.
        if (talkIndex >= m_curDialogue.TalkDataList.Count)
        {
            wordBg.gameObject.SetActive(false);
            return;
        }

        currentSentence = m_curDialogue.TalkDataList[talkIndex];
        if (currentSentence == null) return;
        string curWord = lblWord.text;
        string nextWord = UtilTools.StringBuilder(ObjectManager.mRole.FormatDialogueText(currentSentence, ObjectManager.mRole, new Dictionary<string, string>(), string.Empty));
        // Text without any color tag is wrapped in opaque white, so every line carries a color tag
        // before its alpha is rewritten.
        if(!nextWord.Contains("color"))
        {
            nextWord = string.Format("<color=#FFFFFFFF>{0}</color>", nextWord);
        }
        float tempValue = 0;
        string tempStr = null;
        // tempValue runs from 0 to 1 over the sentence's Time. Each update turns it into an alpha
        // byte, e.g. 0.5 gives (int)127.5 = 127, and redraws the earlier text with the faded new
        // line under it.
        DOTween.To(()=>tempValue, (value) => { tempValue = value; }, 1f,currentSentence.Time)
            .OnUpdate(()=> {
                tempStr = UtilTools.ReplaceAlphaString(nextWord, LabelTool.Decimal2Hexadecimal((int)(tempValue * 255)));
                lblWord.text = string.Format("{0}\n{1}", curWord, tempStr);
            })
            .OnComplete(() => NextSentence());
        // Advanced right after the tween is set up, so the NextSentence in the completion callback
        // reads the following line.
        talkIndex = talkIndex + 1;
    }
    #endregion
}
