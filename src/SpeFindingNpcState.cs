/*
 * Looks up an NPC position within the finding distance and, when found, stores it for SpeMoveState
 * and schedules SPE_MOVE after Move_Timer. It returns false when Vector3NULL comes back.
 */
using UnityEngine;

public class SpeFindingNpcState : HangUpState
{
    public SpeFindingNpcState(HangUpMachine mac) : base(mac) { }

    public override bool DoAction()
    {
        machine.target.position = HangUpManager.Finding.GetTargetPosition(HangUpManager.setting.FindingDis, CGameObject.OBJECT_TYPES_ENUM.TYPE_NPC);
        if (Config.Vector3NULL != machine.target.position)
        {
            machine.SetCurState(HangUpMachine.HangUPType.SPE_MOVE, HangUpManager.setting.Move_Timer);
            return true;
        }
        else
            return false;
    }
}
