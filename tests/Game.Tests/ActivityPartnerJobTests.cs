// The daily activity, secret dungeon, field boss, quiz and hang-up jobs through the game's own panels and handlers, on GameHarness.
using Galletro.Client.Core;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection(GameHarness.Collection)]
public class ActivityPartnerJobTests
{
    public ActivityPartnerJobTests() { GameHarness.Shared.CreateRoleAndEnter("JobsG1"); }

    [Fact]
    public void FieldBossPopupAsksForTheBossAndShowsIt()
    {
        Assert.True(Job.Sends(() => UIManager.CreatePanel<BossPopPanel>(true, "B1"), "[string \"B1\"]"));
        // SC_SUBMSG_QUERY_GROW_BOSS: boss id, level.
        Job.Receive(CMsgHeader.CLIENT_MSG_BOSS_CONDITION, 2, "B1", 5);
        GameObject panel = UIManager.GetPanelScript<BossPopPanel>().gameObject;
        Assert.Equal("12345", panel.FindChild<Text>("Root/BG/FightStr/Value").text);
        Job.Close<BossPopPanel>();
    }

    [Fact]
    public void QuizQuestionIsAnsweredFromThePanel()
    {
        // Escort 1 started from the HUD: the role walks to the escort NPC and asks for it (ESCORT 2).
        GameHarness.Click(Job.UI + "PlayerMainPanel/escort");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<EscortPanel>() && GameHarness.TextAt(Job.UI + "EscortPanel/QC0/Money") == "500", 5, 5));
        GameHarness.Click(Job.UI + "EscortPanel/Lv0");
        GameHarness.Click(Job.UI + "EscortPanel/QC0/ConfirmBtn");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<SystemPrompt>(), 3, 5));
        Assert.True(Job.Sends(() => GameHarness.Click(Job.UI + "SystemPrompt/sure"), "CLIENT_CUSTOMMSG_ESCORT(265) [int 2, int 1]"));
        // The default world's ANSWER_QUEST_REPLY 1, countdown (1 = task question): question 7, 30 seconds.
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<AnswerPanel>(), 3, 5));
        Assert.Equal("Q7", GameHarness.TextAt(Job.UI + "AnswerPanel/QuestionTitle"));
        // Confirmed with no answer chosen: nothing goes out.
        Assert.False(Job.Sends(() => GameHarness.Click(Job.UI + "AnswerPanel/Confirm"), "CLIENT_CUSTOMMSG_ANSWER(256)"));
        GameHarness.Click(Job.UI + "AnswerPanel/B");
        Assert.True(Job.Sends(() => GameHarness.Click(Job.UI + "AnswerPanel/Confirm"), "CLIENT_CUSTOMMSG_ANSWER(256) [int 1, int 1, int 7, string \"Q7B\"]"));
        // The default world's next question (8) follows the answer.
        Assert.True(GameHarness.StepUntil(() => GameHarness.TextAt(Job.UI + "AnswerPanel/QuestionTitle") == "Q8", 3, 5));
        GameHarness.Click(Job.UI + "AnswerPanel/C");
        // One answer is on: C turned B off.
        Assert.False(GameHarness.Find(Job.UI + "AnswerPanel/B").GetComponent<Toggle>().isOn);
        Assert.True(GameHarness.Find(Job.UI + "AnswerPanel/C").GetComponent<Toggle>().isOn);
        Assert.True(Job.Sends(() => GameHarness.Click(Job.UI + "AnswerPanel/Confirm"), "CLIENT_CUSTOMMSG_ANSWER(256) [int 1, int 1, int 8, string \"Q8C\"]"));
        // The default world's answer ends the round (ANSWER_QUEST_REPLY 2): the panel closes. (TaskNpcJobTests gives a question up.)
        Assert.True(GameHarness.StepUntil(() => !GameHarness.IsOpen<AnswerPanel>(), 3, 5));
    }

    [Fact]
    public void AutoPlayButtonStartsAndStopsTheHangUpMachine()
    {
        Assert.False(GameHarness.Find(Job.UI + "PlayerMainPanel/hangUpingBtn").activeSelf);
        // The machine hunts the world's monster in the job's finding range and casts the job's skill (skillbase skillList, in the hang-up list) at it.
        Assert.True(Job.Sends(() => GameHarness.Click(Job.UI + "PlayerMainPanel/hangUpBtn"), "CLIENT_CUSTOMMSG_USE_SKILL(701) [string \"11101\""));
        Assert.True(HangUpManager.Hangup);
        GameHarness.Click(Job.UI + "PlayerMainPanel/hangUpingBtn");
        Assert.False(HangUpManager.Hangup);
        Assert.Equal(HangUpMachine.HangUPType.NULL, HangUpManager.Machine.cur_state);
        Assert.False(Job.Sends(() => { }, "USE_SKILL(701)"));
    }
}
