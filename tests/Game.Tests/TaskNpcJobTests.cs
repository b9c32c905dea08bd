// The task and NPC jobs (issues 15, 16) the user's way on GameHarness: the HUD's task track and
// task panel, the walk to the world's NPC (Npc1001 of world.json), its dialogue and the task stage panel.
using UnityEngine.UI;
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
    }

    [Fact]
    public void TaskPanelListsTheBranchTaskWhoseTalkWithTheNpcIsReported()
    {
        GameHarness.Click(UI + "PlayerMainPanel/task");
        WaitFor(() => GameHarness.IsOpen<TaskPanel>(), "TaskPanel");
        Assert.Equal("Task1001_Title", GameHarness.TextAt(UI + "TaskPanel/SelectedTaskTitle"));
        GameHarness.Click(UI + "TaskPanel/BranchBtn");
        Assert.Equal("Task2001_Title", GameHarness.TextAt(UI + "TaskPanel/SelectedTaskTitle"));
        // Branch task 2001 at stage 2: talk to Npc1001; the end of the talk goes to the server.
        GameHarness.Click(UI + "TaskPanel/GotoBtn");
        WaitFor(() => GameHarness.IsOpen<TaskDialoguePanel>(), "the NPC's dialogue");
        Assert.Contains("Dialog2001_1", Line());
        JobWire.Sends("CLIENT_CUSTOMMSG_QUEST_MSG(801) [int 13, int 2001, string \"Npc1001\"]", TalkThrough);
        Assert.False(GameHarness.IsOpen<TaskPanel>());
    }
}
