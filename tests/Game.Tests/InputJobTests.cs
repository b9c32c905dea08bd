// The player's hands on the keyboard or the stick (moving the role) through the game's own move control, on GameHarness.
using System.Linq;
using UnityEngine;
using Xunit;

[Collection(GameHarness.Collection)]
public class InputJobTests
{
    readonly GameHarness game = GameHarness.Shared;

    public InputJobTests() { game.CreateRoleAndEnter("Input"); }

    [Fact]
    public void HeldAxisWalksTheRoleAndTheServerHearsIt()
    {
        Vector3 start = ObjectManager.mRole.mDynamicUnit.position;
        int seen = game.ServerLog.Count;
        // RoleControl reads the axis each fixed frame: the walk (mode 1) goes out while it is held.
        GameHarness.SetAxis("Horizontal", 1f);
        try
        {
            GameHarness.StepUntil(() => false, 0.5, 5);
        }
        finally
        {
            GameHarness.SetAxis("Horizontal", 0f);
        }
        Assert.Contains(game.ServerLog.Skip(seen), l => l.Contains("<- RequestMove(11) mode=1"));
        // Let go: the stop (mode 0) where the role stands, away from where it started.
        Assert.True(GameHarness.StepUntil(() => game.ServerLog.Skip(seen).Any(l => l.Contains("<- RequestMove(11) mode=0")), 3, 5));
        Assert.True(Vector3.Distance(start, ObjectManager.mRole.mDynamicUnit.position) > 1f);
    }
}
