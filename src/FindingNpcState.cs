/*
 * Searches for an NPC target using the configured sight, finding and attack distances. It goes to
 * SKILL when one is found and to PICKUP when none is.
 */
using UnityEngine;

public class FindingNpcState : HangUpState
{
    public FindingNpcState(HangUpMachine mac) : base(mac) { }

    public override void Enter(HangUpMachine.HangUPType state)
    {
    }

    public override bool DoAction()
    {
        HangUpManager.Finding.FindTarget(HangUpManager.setting.OutSightDis, HangUpManager.setting.FindingDis, HangUpManager.setting.AttackDis, CGameObject.OBJECT_TYPES_ENUM.TYPE_NPC, ref machine.target.target);

        if (machine.target.Null)
        {
            machine.SetCurState(HangUpMachine.HangUPType.PICKUP);
        }
        else
        {
            machine.SetCurState(HangUpMachine.HangUPType.SKILL);
        }

        return true;
    }

    public override void Exit()
    {
    }
}
