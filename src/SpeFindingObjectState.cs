/*
 * Looks up a player position within the finding distance, then an NPC position, and stores the
 * first hit for SpeMoveState. It schedules SPE_MOVE after Move_Timer on a hit and returns false
 * when both lookups return Vector3NULL.
 */
using UnityEngine;

public class SpeFindingObjectState : HangUpState
{
    public SpeFindingObjectState(HangUpMachine mac) : base(mac) { }

    public override bool DoAction()
    {
        machine.target.position = HangUpManager.Finding.GetTargetPosition(HangUpManager.setting.FindingDis, CGameObject.OBJECT_TYPES_ENUM.TYPE_PLAYER);
        if (Config.Vector3NULL != machine.target.position)
        {
            machine.SetCurState(HangUpMachine.HangUPType.SPE_MOVE, HangUpManager.setting.Move_Timer);
            return true;
        }
        // The stored position is overwritten here, so a missed player lookup leaves no stale value
        // behind.
        machine.target.position = HangUpManager.Finding.GetTargetPosition(HangUpManager.setting.FindingDis, CGameObject.OBJECT_TYPES_ENUM.TYPE_NPC);
        if (Config.Vector3NULL != machine.target.position)
        {
            machine.SetCurState(HangUpMachine.HangUPType.SPE_MOVE, HangUpManager.setting.Move_Timer);
            return true;
        }
        return false;
    }
}
