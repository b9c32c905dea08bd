/*
 * Drives one scene card in a selection list. OnOpen reads a SecretCloneItemParam and builds the
 * card in one of two states. With no record, it shows a locked overlay, a condition message naming
 * the required task and zero stars. With a record, it shows remaining times, stars from maxScore,
 * the enter button and, until first pass is set, a reward button. The enter button opens
 * SecretCloneEnterPanel. The reward button opens SecretCloneFirstAwardPanel and passes this card,
 * so that panel can call SetAwardBtnState after a claim. OnRefresh updates only the times text.
 */
using UnityEngine;
using UnityEngine.UI;

public class SecretCloneItem : SubPanelLogic
{
    private Image m_bg;
    private Image m_bgLock;

    private Text m_itemTitle;
    private Text m_itemTimes;
    private Text m_labDesc;
    private Button m_enter;
    private Button m_award;
    private GameObject[] stars;
    private string m_condition;
    GameObject giftRedPoint;
    Text textLimitLevel;

    protected override void OnInit()
    {
        this.m_bg = gameObject.FindChild<Image>("Image");
        this.m_bgLock = gameObject.FindChild<Image>("BGLock");
        textLimitLevel = this.m_bgLock.gameObject.FindChild<Text>("Limit");
        this.m_itemTitle = GetText("labTitle");
        this.m_itemTimes = GetText("labTimes");
        this.m_labDesc = GetText("labDesc");
        this.m_enter = GetButton("BtnEnter");
        this.m_award = GetButton("BtnFirstPassAward");
        // Three star objects in order. ShowStar lights a prefix of them.
        this.stars = new GameObject[3];
        stars[0] = this.gameObject.FindChild("Stars/Star1");
        stars[1] = this.gameObject.FindChild("Stars/Star2");
        stars[2] = this.gameObject.FindChild("Stars/Star3");
        giftRedPoint = this.gameObject.FindChild("BtnFirstPassAward/RedPoint");
    }

    protected override void OnOpen(params object[] showParams)
    {
        // A default param is used when none is passed.
        SecretCloneItemParam param = new SecretCloneItemParam();

        if (showParams.Length > 0)
        {
            param = (SecretCloneItemParam)showParams[0];
        }

        CloneSceneRecordItem data = param.data;
        SecretItemTpl uiData = param.uiData;
        // Title and description keys are "SecretStory_{chapter}_{scene}_1" and "_2". For example,
        // chapter 2 and scene 5 give "SecretStory_2_5_1".
        this.m_itemTitle.text = TextManager.GetUIString(UtilTools.StringBuilder("SecretStory_", uiData.MixedCloneChapter, "_", uiData.SceneID, "_1"));
        this.m_labDesc.text = TextManager.GetUIString(UtilTools.StringBuilder("SecretStory_", uiData.MixedCloneChapter, "_", uiData.SceneID, "_2"));
        BindImage(this.m_bg, UtilTools.StringBuilder(ResourceDefine.UITexPath, "Secret/", uiData.Photo));

        if (data == null)//未开启
        {
            m_itemTimes.text = string.Empty;
            this.m_award.gameObject.SetActive(false);

            // The required task depends on nation. NeedTask_JH is used when Nation is 1, and
            // NeedTask_CT otherwise.
            int needTaskId = ObjectManager.mRole.Nation == 1 ? uiData.NeedTask_JH : uiData.NeedTask_CT;

            Task task = TemplateManager.GetTemplateData<TaskData>().GetTemplate(needTaskId);

            string taskName = TaskManager.GetString(task.Title);

            // The message holds the task name and MinLevel, and the enter button shows it instead
            // of opening the scene.
            m_condition = string.Format(TextManager.GetUIString("SecretCloneSelectPanel_ItemIntro"), taskName, uiData.MinLevel);
            if (uiData.MinLevel <= 1000)
            {
                BindButton(this.m_enter, () =>
                {
                    SystemText.ShowNoneSystemText(m_condition);
                }, UIBase.ButtonAniType.none);
            }
            this.m_bgLock.gameObject.SetActive(true);

            BindText(this.textLimitLevel, string.Format(TextManager.GetUIString("SecretPanel_LevelLimit"),
            TaskManager.GetString(task.Title)));

            this.ShowStar(0);
        }
        else
        {
            // Shows lastTimes and maxTimes through the localized format. OnRefresh rewrites the
            // same text.
            m_itemTimes.text = string.Format(TextManager.GetUIString("SectetCloneSelectPanel_Num"), data.lastTimes, data.maxTimes);
            this.m_enter.interactable = true;
            if (uiData.MinLevel <= 1000)
            {
                BindButton(this.m_enter, () =>
                {
                    this.SelectItem(uiData, data);
                }, UIBase.ButtonAniType.none);
            }
            this.m_bgLock.gameObject.SetActive(false);

            this.ShowStar(data.maxScore);

            giftRedPoint.SetActive(param.showGiftRed);
            if (data.IsFirstPass == false)
            {
                this.m_award.gameObject.SetActive(true);

                // The award button's animator runs only at a best score of exactly 3. The button
                // is shown for any score while IsFirstPass is false.
                if (data.maxScore == 3)
                {
                    this.m_award.GetComponent<Animator>().enabled = true;
                }
                else
                {
                    this.m_award.GetComponent<Animator>().enabled = false;
                }

                BindButton(this.m_award, () =>
                {
                    // Passes the template, the record and this card, in the order that
                    // SecretCloneFirstAwardPanel.OnOpen reads them.
                    UIManager.CreatePanel<SecretCloneFirstAwardPanel>(true, uiData, data, (this));
                }, UIBase.ButtonAniType.none);
            }
            else
            {
                this.m_award.gameObject.SetActive(false);
            }
        }
        gameObject.SetActive(true);//默认激活

    }

    /// <summary>
    /// Changes only the times label. Stars, buttons and lock state keep what OnOpen set, and a null
    /// record leaves the label as it is.
    /// </summary>
    protected override void OnRefresh(params object[] showParams)
    {
        SecretCloneItemParam param = new SecretCloneItemParam();

        if (showParams.Length > 0)
        {
            param = (SecretCloneItemParam)showParams[0];
        }

        var data = param.data;
        if (data != null)
        {
            m_itemTimes.text = string.Format(TextManager.GetUIString("SectetCloneSelectPanel_Num"), data.lastTimes, data.maxTimes);
        }
    }

    protected override void OnClose()
    {
        base.OnClose();

        m_bg = null;
        m_bgLock = null;
        m_itemTitle = null;
        m_itemTimes = null;
        m_labDesc = null;
        m_enter = null;
        m_award = null;
        stars = null;
        m_condition = null;
    }

    /// <summary>
    /// Lights stars whose index is below starCount. For example, 2 lights Star1 and Star2 but not
    /// Star3, and any value of 3 or more lights all three.
    /// </summary>
    private void ShowStar(int starCount)
    {
        for (int i = 0; i < stars.Length; i++)
        {
            bool isChecked = false;

            if (i < starCount)
            {
                isChecked = true;
            }
            else
            {
                isChecked = false;
            }

            stars[i].SetActive(isChecked);

        }
    }

    /// <summary>
    /// 选择副本
    /// </summary>
    private void SelectItem(SecretItemTpl uiData, CloneSceneRecordItem data)
    {
        UIManager.CreatePanel<SecretCloneEnterPanel>(true, uiData, data);
    }

    /// <summary>
    /// Called by SecretCloneFirstAwardPanel after a claim succeeds. It does nothing once OnClose
    /// has cleared m_award.
    /// </summary>
    public void SetAwardBtnState(bool real)
    {
        if (m_award != null)
        {
            m_award.gameObject.SetActive(real);
        }
    }

    /// <summary>
    /// Constructor input for a card. A null data marks a locked scene, and showGiftRed sets the red
    /// point on the reward button.
    /// </summary>
    public class SecretCloneItemParam
    {
        public CloneSceneRecordItem data;
        public SecretItemTpl uiData;
        public bool showGiftRed;
        public bool showRed;
    }
}
