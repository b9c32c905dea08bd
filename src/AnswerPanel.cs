/*
 * Shows a four-option question loaded from a template by id, lets the player pick one option with
 * toggles, and sends either the chosen answer or a give-up message. OnInit caches the child
 * widgets and binds Confirm and Cancel. SetAnswerInfo must run after init. It fills the texts,
 * sizes the background, binds the toggles and starts a countdown timer keyed by the panel's name,
 * which OnClose destroys. The selected option's raw answer key is kept in `answer`. Both sending
 * paths then call continue_to_escort on the role.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnswerPanel : PanelLogic
{



    private Text questionTitle;
    private Text selectedA;
    private Text selectedB;
    private Text selectedC;
    private Text selectedD;

    /// <summary>
    /// Holds the answer key of the option last turned on, not its display text. It stays empty
    /// until a toggle is selected, and Confirm sends nothing while it is empty.
    /// </summary>
    private string answer;
    private int currentQuestion;
    private Answer_FunctionTypes currentType;

    private Toggle toggleA;
    private Toggle toggleB;
    private Toggle toggleC;
    private Toggle toggleD;

    private Text countDown;

	private GameObject earningsIncrease;
	private RectTransform bg;

    public AnswerPanel()
        : base("AnswerPanel")
    {

    }

    protected override void OnInit()
    {
        // Starts empty so the panel cannot be confirmed before an option is picked.
        answer = string.Empty;

		earningsIncrease = FindChild("EarningsIncrease");

		bg = FindChild<RectTransform>("BG");

        currentType = Answer_FunctionTypes.ANSWER_FUNCTION_TPYE_NONE;

        questionTitle = FindChild<Text>("QuestionTitle");
        selectedA = FindChild<Text>("AText");
        selectedB = FindChild<Text>("BText");
        selectedC = FindChild<Text>("CText");
        selectedD = FindChild<Text>("DText");

        toggleA = FindChild<Toggle>("A");
        toggleB = FindChild<Toggle>("B");
        toggleC = FindChild<Toggle>("C");
        toggleD = FindChild<Toggle>("D");

        countDown = FindChild<Text>("CountDown");

        BindButton("Confirm", Confirm, ButtonAniType.shake,false,false,118);
        BindButton("Cancel", () =>
        {
            // The give-up message is only sent from Forgive, which runs as this prompt's callback.
            SystemPrompt.ShowMsgBox("SystemPrompt_UI00031", TextManager.GetUIString("AnswerPanel_Forgive"), PromptType.Style.CANCEL_OK, Forgive);
		}, ButtonAniType.shake, false, false, 118);
    }

    protected override void OnOpen(object[] showParams)
    {

    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        // The countdown was registered under the panel name in SetAnswerInfo, so destroying by
        // that name stops it when the panel closes.
        TimerManager.Destroy(name);
    }

    public void SetAnswerInfo(Answer_FunctionTypes type, int question, int time)
    {
        currentType = type;
        currentQuestion = question;
        countDown.text = time.ToString();

		// Escort questions show the extra earnings row, so the background grows from 400 to 450 in
		// height to make room.
		if (currentType == Answer_FunctionTypes.ANSWER_FUNCTION_TPYE_ESCORT) {
			earningsIncrease.SetActive (true);
			bg.sizeDelta = new Vector2 (600, 450);
		} else {
			earningsIncrease.SetActive (false);
			bg.sizeDelta = new Vector2 (600, 400);
		}

        // `question` is a template id. Each field of `data` is a key: AnswerManager turns it into
        // display text, while the raw key is what gets sent.
        Answer data = TemplateManager.GetTemplateData<AnswerData>().GetTemplate(question);

        questionTitle.text = AnswerManager.GetAnswerString(data.question);
        selectedA.text = AnswerManager.GetAnswerString(data.answer_a);
        selectedB.text = AnswerManager.GetAnswerString(data.answer_b);
        selectedC.text = AnswerManager.GetAnswerString(data.answer_c);
        selectedD.text = AnswerManager.GetAnswerString(data.answer_d);


        // Each handler ignores the turn-off event, so `answer` keeps whichever option was turned
        // on last.
        BindToggle(toggleA, (selected) =>
         {
             if (selected)
             {
                 answer = data.answer_a;
             }
         });

        BindToggle(toggleB, (selected) =>
         {
             if (selected)
             {
                 answer = data.answer_b;
             }
         });

        BindToggle(toggleC, (selected) =>
         {
             if (selected)
             {
                 answer = data.answer_c;
             }
         });

        BindToggle(toggleD, (selected) =>
        {
            if (selected)
            {
                answer = data.answer_d;
            }
        });

        // Each tick replaces the plain starting number with a bracketed count.
        TimerManager.AddTimerCount(name, time, OnCountDownHandler);
    }




    void OnCountDownHandler(int count, params object[] args)
    {
        // A count of zero or less leaves the previous text in place.
        if (countDown != null && count > 0)
        {
            countDown.text = UtilTools.StringBuilder("(", count, ")");
        }
    }

    private void Confirm()
    {
        if (string.IsNullOrEmpty(answer))
        {
            return;
        }
        // Code 1 marks an answer and carries the type, question id and chosen key. Forgive sends
        // code 2 with only the type.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_ANSWER, 1, (int)currentType, currentQuestion, answer);
        ObjectManager.mRole.continue_to_escort();
    }

    private void Forgive(PromptType data)
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_ANSWER, 2, (int)currentType);
        HideSelf();
        ObjectManager.mRole.continue_to_escort();
    }

}
