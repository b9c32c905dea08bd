/*
 * Checks how SequenceStage switches stages, using a Probe stage that logs each Enter, Update and
 * Exit it gets. A replacement does nothing until the next Update. At that Update the old stage
 * exits and the new one enters and updates. A null replacement only exits the current stage.
 */
using System.Collections.Generic;
using Galletro.Client.Logic;
using Xunit;

public class LoginStageTests
{
    /// <summary>
    /// Records every stage call as "enter", "update" or "exit" plus its name, so the test can check
    /// the exact order of calls.
    /// </summary>
    class Probe : LogicStage
    {
        readonly string name; readonly List<string> log;
        public Probe(string name, List<string> log) { this.name = name; this.log = log; }
        public override void Enter() { log.Add("enter " + name); }
        public override void Exit() { log.Add("exit " + name); }
        public override void Update(int nTick) { log.Add("update " + name); }
    }

    [Fact]
    public void SequenceSwitchesOnTheNextUpdateAndOnlyTheLastReplacementRuns()
    {
        var log = new List<string>();
        var seq = new SequenceStage();
        seq.ReplaceStage(new Probe("web", log));
        // ReplaceStage alone starts nothing: the log stays empty until Update runs.
        Assert.Empty(log);
        seq.Update(0);
        seq.ReplaceStage(new Probe("skipped", log));
        // "skipped" is replaced before any Update, so it never enters, updates or exits.
        seq.ReplaceStage(new Probe("game", log));
        seq.Update(0);
        // Null ends the sequence: the next Update only exits "game".
        seq.ReplaceStage(null);
        seq.Update(0);
        Assert.Equal(new[] { "enter web", "update web", "exit web", "enter game", "update game", "exit game" }, log);
    }
}
