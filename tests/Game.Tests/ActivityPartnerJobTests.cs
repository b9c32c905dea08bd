// The daily activity, secret dungeon, field boss, quiz and hang-up jobs (JOBS.md 3.9, 3.12) through the game's own panels and handlers, on GameHarness.
using Galletro.Client.Core;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection(GameHarness.Collection)]
public class ActivityPartnerJobTests
{
    public ActivityPartnerJobTests() { GameHarness.Shared.CreateRoleAndEnter("JobsG1"); }

    [Fact]
    public void SecretSweepResultIsShownAndSweepsAgain()
    {
        // SECRET_SCENE_SWEEP: scene, money, exp, real money, VIP times, item count.
        Job.Receive(CMsgHeader.CLIENT_MSG_SECRET_HANDLE, (int)MessageDefine.SecretSecondMsg.SECRET_SCENE_SWEEP, 9001, 300L, 400L, 0, 0, 0);
        Assert.True(GameHarness.IsOpen<SecretSweepPanel>());
        GameObject panel = UIManager.GetPanelScript<SecretSweepPanel>().gameObject;
        Assert.Contains("300", panel.FindChild<Text>("AllPanel/Content/ScrollView/Viewport/Content/template/Intro/labMoney").text);
        Assert.True(Job.Sends(() => GameHarness.Click(Job.UI + "SecretSweepPanel/BtnSweep"), "CLIENT_CUSTOMMSG_QUERY_SCENE(218) [int 6, int 9001]"));
        Job.Close<SecretSweepPanel>();
    }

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
        // ANSWER_QUEST_REPLY 1, countdown (1 = task question): question 7, 30 seconds.
        Job.Receive(CMsgHeader.CLIENT_MSG_ANSWER_QUEST_REPLY, 1, 1, 7, 30);
        Assert.True(GameHarness.IsOpen<AnswerPanel>());
        GameHarness.Click(Job.UI + "AnswerPanel/B");
        Assert.True(Job.Sends(() => GameHarness.Click(Job.UI + "AnswerPanel/Confirm"), "CLIENT_CUSTOMMSG_ANSWER(256) [int 1, int 1, int 7, string \"Q7B\"]"));
        Job.Close<AnswerPanel>();
    }

    [Fact]
    public void AutoPlayButtonStartsAndStopsTheHangUpMachine()
    {
        GameHarness.Click(Job.UI + "PlayerMainPanel/hangUpBtn");
        Assert.True(HangUpManager.Hangup);
        // In an ordinary scene the machine hunts players, then NPCs, in the job's finding range; with none about it idles.
        Assert.Contains(HangUpManager.Machine.cur_state, new[] { HangUpMachine.HangUPType.FINDING_OBJECT, HangUpMachine.HangUPType.IDLE });
        GameHarness.Click(Job.UI + "PlayerMainPanel/hangUpingBtn");
        Assert.False(HangUpManager.Hangup);
        Assert.Equal(HangUpMachine.HangUPType.NULL, HangUpManager.Machine.cur_state);
    }
}
