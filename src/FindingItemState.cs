/*
 * Looks for a dropped item within the finding distance. When one is found it hands the item's
 * position to MoveState; when none is found it switches to the special finding state that matches
 * the current finding mode.
 */
using UnityEngine;

public class FindingItemState : HangUpState
{
    /// <summary>
    /// Kept across calls, so a mode chosen earlier stays in use when the current finding mode
    /// matches neither case.
    /// </summary>
    private HangUpMachine.HangUPType mode;

    public FindingItemState(HangUpMachine mac) : base(mac) { }

    public override void Enter(HangUpMachine.HangUPType state)
    {
    }

    public override bool DoAction()
    {
        ItemPickUp item = HangUpManager.Finding.FindDropItem(HangUpManager.setting.FindingDis);
        if (item == null)
        {
            HangUpMachine.HangUPType type = machine.GetHangupFindingState();
            if (type == HangUpMachine.HangUPType.FINDING_NPC)
            {
                mode = HangUpMachine.HangUPType.SPE_FINDING_NPC;
            }
            else if (type == HangUpMachine.HangUPType.FINDING_OBJECT)
            {
                mode = HangUpMachine.HangUPType.SPE_FINDING_OBJECT;
            }

            // Reached only when no mapping has ever been applied; then DoAction returns false
            // without a transition.
            if (mode == HangUpMachine.HangUPType.NULL)
            {
                return false;
            }

            machine.SetCurState(mode);
        }
        else
        {
            // bFindItem makes MoveState take its item branch and walk to target.position.
            machine.target.bFindItem = true;
            machine.target.position = item.transform.position;
            machine.SetCurState(HangUpMachine.HangUPType.MOVE);
        }

        return true;
    }

    public override void Exit()
    {
    }
}
