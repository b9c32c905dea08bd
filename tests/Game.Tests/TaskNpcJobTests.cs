// The task and NPC jobs the user's way on GameHarness: the HUD's task track and
// task panel, the walk to the world's NPC (Npc1001 of world.json), its dialogue and the task stage panel.
using Galletro.Client.Core;
using Galletro.Client.Core.Util;
using UnityEngine.UI;
using System.Linq;
using Xunit;

[Collection(GameHarness.Collection)]
public class TaskNpcJobTests
{
    const string UI = "UIRoot/UICamera/";
    const string Dialogue = UI + "TaskDialoguePanel/";

    public TaskNpcJobTests() { GameHarness.Shared.CreateRoleAndEnter("TskNpc"); }

    static void WaitFor(System.Func<bool> done, string what)
        => Assert.True(GameHarness.StepUntil(done, 15, 2), "timed out waiting for: " + what);

    /// <summary>Clicks the dialogue on, line by line, until it closes.</summary>
    static void TalkThrough()
    {
        for (int i = 0; i < 5 && GameHarness.IsOpen<TaskDialoguePanel>(); i++)
        {
            GameHarness.Click(Dialogue + "Button");
            GameHarness.StepUntil(() => false, 0.2, 2);
        }
        Assert.False(GameHarness.IsOpen<TaskDialoguePanel>());
    }

    static string Line() => GameHarness.TextAt(Dialogue + "Bottom/right/BottomContent/Text_dialogue");

    [Fact]
    public void HudMainTaskLeadsToTheNpcWhoseDialogueOffersTheTaskToAccept()
    {
        // QuestRecord: main task 1001 at stage 1 (locked): its NPC's accept dialogue, then the stage panel.
        Assert.Contains("Task1001_Title", GameHarness.TextAt(UI + "PlayerMainPanel/MainTask/Text"));
        GameHarness.Click(UI + "PlayerMainPanel/MainTask");
        WaitFor(() => GameHarness.IsOpen<TaskDialoguePanel>(), "the NPC's dialogue");
        Assert.Contains("Dialog1001A_1", Line());
        GameHarness.Click(Dialogue + "Button");
        Assert.Contains("Dialog1001A_2", Line());
        TalkThrough();
        WaitFor(() => GameHarness.IsOpen<TaskStagePanel>(), "the task stage panel");
        Assert.Equal("Task1001_Title", GameHarness.TextAt(UI + "TaskStagePanel/TaskTitle"));
        // Its award (Award1001: two Item9001).
        Assert.Equal("2", GameHarness.Find(UI + "TaskStagePanel/Awards").transform.GetChild(0).Find("ItemCount").GetComponent<Text>().text);
        JobWire.Sends("CLIENT_CUSTOMMSG_QUEST_MSG(801) [int 4, int 1001]", () => GameHarness.Click(UI + "TaskStagePanel/AcceptBtn"));
        WaitFor(() => !GameHarness.IsOpen<TaskStagePanel>(), "the stage panel to close");
        // The world's answer (QuestRecord 1001 at stage 2, active): the HUD's row now leads to the task's talk.
        WaitFor(() => ObjectManager.mRole.taskRecordData.GetTaskById(1001).taskStage == (int)TaskStages.TASK_STAGE_ACTIVE, "the task accepted");
        GameHarness.Click(UI + "PlayerMainPanel/MainTask");
        WaitFor(() => GameHarness.IsOpen<TaskDialoguePanel>(), "the task's talk");
        Assert.Contains("Dialog1001_1", Line());
        TalkThrough();
    }

    [Fact]
    public void TaskPanelListsTheBranchTaskWhoseTalkWithTheNpcIsReported()
    {
        OpenTaskPanel();
        GameHarness.Click(UI + "TaskPanel/MainBtn");
        Assert.Equal("Task1001_Title", GameHarness.TextAt(UI + "TaskPanel/SelectedTaskTitle"));
        GameHarness.Click(UI + "TaskPanel/BranchBtn");
        Assert.Equal("Task2001_Title", GameHarness.TextAt(UI + "TaskPanel/SelectedTaskTitle"));
        // Branch task 2001 at stage 2: talk to Npc1001; the end of the talk goes to the server.
        GameHarness.Click(UI + "TaskPanel/GotoBtn");
        WaitFor(() => GameHarness.IsOpen<TaskDialoguePanel>(), "the NPC's dialogue");
        Assert.Contains("Dialog2001_1", Line());
        JobWire.Sends("CLIENT_CUSTOMMSG_QUEST_MSG(801) [int 13, int 2001, string \"Npc1001\"]", TalkThrough);
        Assert.False(GameHarness.IsOpen<TaskPanel>());
        // The world's answer (progress 1, stage 3: done, to hand in): the task's Go now opens its stage panel to complete it.
        WaitFor(() => ObjectManager.mRole.taskRecordData.GetTaskById(2001).taskStage == (int)TaskStages.TASK_STAGE_SUBMIT, "the talk's end answered");
        OpenTaskPanel();
        GameHarness.Click(UI + "TaskPanel/BranchBtn");
        GameHarness.Click(UI + "TaskPanel/GotoBtn");
        WaitFor(() => GameHarness.IsOpen<TaskStagePanel>(), "the task stage panel");
        Assert.Equal("Task2001_Title", GameHarness.TextAt(UI + "TaskStagePanel/TaskTitle"));
        Assert.True(GameHarness.Find(UI + "TaskStagePanel/CompleteBtn").activeSelf);
        GameHarness.StepUntil(() => false, 0.5, 2);
        GameHarness.Click(UI + "TaskStagePanel/AMCloseBtn");
        WaitFor(() => !GameHarness.IsOpen<TaskStagePanel>(), "the stage panel to close");
    }

    /// <summary>The HUD's task button; the panel selects its main tab a frame after it opens.</summary>
    static void OpenTaskPanel()
    {
        GameHarness.Click(UI + "PlayerMainPanel/task");
        WaitFor(() => GameHarness.IsOpen<TaskPanel>(), "TaskPanel");
        GameHarness.StepUntil(() => false, 0.2, 2);
    }

    static bool Sent(string line) => GameHarness.Shared.ServerLog.Any(l => l.Contains("<- Custom(10)") && l.Contains(line));

    [Fact]
    public void EscortPanelShowsTheWorldsEscortsStartsOneAndMatchesAnEscortTeam()
    {
        JobWire.Sends("CLIENT_CUSTOMMSG_ESCORT(265) [int 1, string \"\"]", () => GameHarness.Click(UI + "PlayerMainPanel/escort"));
        // The default world's CLIENT_MSG_CLIENT_ESCORT 1: counts left/total, extra left/total, then the escort ids offered (1-5).
        WaitFor(() => GameHarness.TextAt(UI + "EscortPanel/QC0/Money") == "500", "the escorts offered");
        Assert.Equal("1", GameHarness.TextAt(UI + "EscortPanel/QC0/Content/" + GameHarness.Find(UI + "EscortPanel/QC0/Content").transform.GetChild(0).name + "/ItemCount"));
        // Escort 2 wants 99 Item9001 as its token: refused before anything is sent.
        GameHarness.Click(UI + "EscortPanel/Lv1");
        GameHarness.Click(UI + "EscortPanel/QC1/ConfirmBtn");
        GameHarness.StepUntil(() => false, 0.3, 2);
        Assert.False(Sent("ESCORT(265) [int 2, int 2]"));
        // Escort 1 (no token, 500 copper deposit): confirmed, the role walks to the escort NPC, then asks for it.
        GameHarness.Click(UI + "EscortPanel/Lv0");
        GameHarness.Click(UI + "EscortPanel/QC0/ConfirmBtn");
        WaitFor(() => GameHarness.IsOpen<SystemPrompt>(), "the escort prompt");
        JobWire.Sends("CLIENT_CUSTOMMSG_ESCORT(265) [int 2, int 1]", () => WorldJobTests.Click(UIManager.GetPanelScript<SystemPrompt>().gameObject.FindChild<Button>("sure")));
        // The default world's escort question comes (ActivityPartnerJobTests answers it): given up from Cancel and its prompt.
        WaitFor(() => GameHarness.IsOpen<AnswerPanel>(), "the escort question");
        GameHarness.Click(UI + "AnswerPanel/Cancel");
        WaitFor(() => GameHarness.IsOpen<SystemPrompt>(), "the give-up prompt");
        JobWire.Sends("CLIENT_CUSTOMMSG_ANSWER(256) [int 2, int 1]", () => GameHarness.Click(UI + "SystemPrompt/sure"));
        // Matching: the default world's role is in a team, so its own team panel opens and asks for the team.
        GameHarness.Click(UI + "PlayerMainPanel/escort");
        WaitFor(() => GameHarness.IsOpen<EscortPanel>(), "EscortPanel");
        JobWire.Sends("CLIENT_CUSTOMMSG_TEAM(215) [int " + (int)TeamPanel.SubMessageId.CLIENT_CUSTOMMSG_TEAM_GET_TEAM_INFO + "]", () => GameHarness.Click(UI + "EscortPanel/MatchingBtn"));
        Assert.True(GameHarness.IsOpen<MyTeamPanel>());
        GameHarness.Click(UI + "MyTeamPanel/backBtn");
        if (GameHarness.IsOpen<EscortPanel>()) GameHarness.Click(UI + "EscortPanel/CloseBtn");
    }

    [Fact]
    public void WantedPanelFromTheHudListsTheWorldsBountiesHighestFirstAndTakesALiveOne()
    {
        // The list request (OFFER_REWARD 2) goes out when the panel opens its list.
        JobWire.Sends("(264) [int 2]", () => GameHarness.Click(UI + "PlayerMainPanel/wanted"));
        // The default world's CLIENT_MSG_WANTED 1: count, then uid, target, award, start, job, colour, sex, publisher.
        string list = UI + "WantedPanel/LoopScrollView/Viewport/Content/";
        WaitFor(() => GameHarness.Find(list).transform.childCount == 2, "the bounties");
        Assert.Equal(new[] { "B", "300", "A", "100" }, new[] {
            GameHarness.TextAt(list + "wantedItem_0/Name"), GameHarness.TextAt(list + "wantedItem_0/Award/Num"),
            GameHarness.TextAt(list + "wantedItem_1/Name"), GameHarness.TextAt(list + "wantedItem_1/Award/Num") });
        // A taken bounty done by another (CLIENT_MSG_WANTED 4, result 2) and a posted one done (12) leave the shown list be.
        Job.Receive(CMsgHeader.CLIENT_MSG_WANTED, 4, 2);
        Job.Close<SystemPrompt>();
        Assert.Equal("B", GameHarness.Find(list).transform.Find("wantedItem_0/Name")?.GetComponent<Text>().text);
        Job.Receive(CMsgHeader.CLIENT_MSG_WANTED, 12, new WideStr("A"));
        Job.Close<SystemPrompt>();
        Assert.Equal("B", GameHarness.Find(list).transform.Find("wantedItem_0/Name")?.GetComponent<Text>().text);
        // A's time is out (posted at 0): its Get button takes nothing; B's is taken after the prompt.
        GameHarness.Click(list + "wantedItem_1/Get");
        Assert.False(GameHarness.IsOpen<SystemPrompt>());
        GameHarness.Click(list + "wantedItem_0/Get");
        WaitFor(() => GameHarness.IsOpen<SystemPrompt>(), "the bounty prompt");
        JobWire.Sends("(264) [int 3, string \"w2\"]", () => WorldJobTests.Click(UIManager.GetPanelScript<SystemPrompt>().gameObject.FindChild<Button>("sure")));
        // The world's answer (w2 in accept_offer_reward_rec, then CLIENT_MSG_WANTED 11, taken): B's row redrawn as taken, its Get button off.
        WaitFor(() => GameHarness.TextAt(list + "wantedItem_0#1/Get/GetText") == "WantedPanel_Get1", "the bounty taken");
        Assert.False(GameHarness.Find(list + "wantedItem_0#1/Get").GetComponent<Button>().interactable);
        // The take asks for its target's track (OFFER_REWARD 10, 5): the world's REV_TRACK_INFO (B in scene 101) and the taken bounty show on the HUD.
        WaitFor(() => GameHarness.Find(UI + "PlayerMainPanel/RewardTask").activeSelf && GameHarness.TextAt(UI + "PlayerMainPanel/RewardTask") == "101 B", "the HUD's wanted track");
        // My reward (OFFER_REWARD 5): w2 as taken, started on the world's clock at the take; its Time shows the hours left
        // (RewardRemainTime 12), and the HUD's track stays because that time is positive.
        JobWire.Sends("(264) [int 5]", () => GameHarness.Click(UI + "WantedPanel/MyReward"));
        WaitFor(() => GameHarness.Find(list).transform.Find("myRewardItem_0/Time")?.GetComponent<Text>().text == "MyWantedItem_Time_H", "the reward's time left");
        Assert.True(GameHarness.Find(UI + "PlayerMainPanel/RewardTask").activeSelf);
        // A bounty quest (7001, QuestRecord's row added then removed): the accept button asks for a new one again (QUEST_MSG 1, 7).
        GameServer.World world = GameHarness.Shared.Server.World;
        int rec = world.RecordIndex("QuestRecord");
        StoreArchive ar = StoreArchive.Load(new byte[128], 128);
        string[] row = { "7001", "1", "0", "1", "2", "0", "", "" };
        for (int i = 0; i < row.Length; i++) GameServer.World.WriteValue(ar, world.Records[rec].Value[i], row[i]);
        ObjectID role = new ObjectID(world.PlayerId.M_nIdent, world.PlayerId.M_nSerial);
        var core = (GameCore)Instance.Get<Galletro.Client.Logic.Game>().GetCore();
        core.OnRecordAddRow(0, ref role, rec, 0, 1, LoadArchive.Load(ar.GetData(), ar.GetOffset()));
        core.OnRecordDelRow(0, ref role, rec, 0);
        JobWire.Sends("QUEST_MSG(801) [int 1, int 7]", () => GameHarness.Click(UI + "WantedPanel/AcceptTask"));
        GameHarness.Click(UI + "WantedPanel/CloseBtn");
    }

    [Fact]
    public void SpyPanelShowsTheWorldsSpyTaskRefreshesWhatTheSilverPaysAndAcceptsIt()
    {
        // The panel asks for the spy task (QUEST_MSG 24, QUEST_TYPE_SPY) and stays hidden until the answer.
        JobWire.Sends("CLIENT_CUSTOMMSG_QUEST_MSG(801) [int 24, int 6]", () => GameHarness.Click(UI + "PlayerMainPanel/Spy"));
        // The default world's CLIENT_MSG_TASK_NEW 10: type 6, spies left, total, refresh capital type (silver) and costs (100, 2000), star 1 (task 4001).
        WaitFor(() => GameHarness.IsOpen<SpyPanel>(), "the spy task");
        // The fast refresh costs more silver than the role's 1000: refused after its prompt, the exchange offered.
        GameHarness.Click(UI + "SpyPanel/BG/TaskItem/FastRefreshBtn");
        WaitFor(() => GameHarness.IsOpen<SystemPrompt>(), "the refresh prompt");
        WorldJobTests.Click(UIManager.GetPanelScript<SystemPrompt>().gameObject.FindChild<Button>("sure"));
        GameHarness.StepUntil(() => false, 0.3, 2);
        Assert.False(Sent("QUEST_MSG(801) [int 5"));
        Job.Close<ExchangePanel>();
        GameHarness.Click(UI + "SpyPanel/BG/TaskItem/RefreshBtn");
        WaitFor(() => GameHarness.IsOpen<SystemPrompt>(), "the refresh prompt");
        Assert.Equal("Task4001_Title", GameHarness.TextAt(UI + "SpyPanel/BG/TaskItem/TaskName"));
        JobWire.Sends("CLIENT_CUSTOMMSG_QUEST_MSG(801) [int 5, int 6, int 1", () => WorldJobTests.Click(UIManager.GetPanelScript<SystemPrompt>().gameObject.FindChild<Button>("sure")));
        // The world's answer (900 silver left, CLIENT_MSG_TASK_NEW 10 at star 2): the two-star task.
        WaitFor(() => GameHarness.TextAt(UI + "SpyPanel/BG/TaskItem/TaskName") == "Task4002_Title", "the refreshed spy task");
        JobWire.Sends("CLIENT_CUSTOMMSG_QUEST_MSG(801) [int 1, int 6]", () => GameHarness.Click(UI + "SpyPanel/BG/Bottom/AcceptBtn"));
        Assert.False(GameHarness.IsOpen<SpyPanel>());
        // The world's answer (task 4002 in QuestRecord): reopened, the panel shows it under way, with no Accept.
        WaitFor(() => ObjectManager.mRole.taskRecordData.GetTaskById(4002).taskNo == 4002, "the spy task accepted");
        JobWire.Sends("CLIENT_CUSTOMMSG_QUEST_MSG(801) [int 24, int 6]", () => GameHarness.Click(UI + "PlayerMainPanel/Spy"));
        WaitFor(() => GameHarness.IsOpen<SpyPanel>(), "the spy task");
        Assert.Equal("SpyPanel_Doing", GameHarness.TextAt(UI + "SpyPanel/BG/Bottom/AcceptBtn/Text"));
        Assert.False(GameHarness.Find(UI + "SpyPanel/BG/Bottom/AcceptBtn").GetComponent<Button>().interactable);
        GameHarness.Click(UI + "SpyPanel/CloseBtn");
    }

    [Fact]
    public void NpcTalksOverItsHead()
    {
        // NpcTalk: Npc1001 says one of its lines every TalkCD (2 s) in its head item (PlayerHeadPanel).
        System.Func<string> talk = () => UnityEngine.Object.FindObjectsOfType<Text>()
            .Select(t => t.text).FirstOrDefault(t => t != null && t.StartsWith("NpcTalk_Npc1001_")) ?? string.Empty;
        Assert.True(GameHarness.StepUntil(() => talk().Length > 0, 10, 2), "no talk over the NPC");
        Assert.Contains(talk(), new[] { "NpcTalk_Npc1001_1", "NpcTalk_Npc1001_2" });
    }
}
