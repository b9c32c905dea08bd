/*
 * Searches for a player target first and falls back to NPCs. It moves on to SKILL when either
 * search finds one and returns false when both come up empty.
 */
using UnityEngine;

public class FindingObjectState : HangUpState
{
    public FindingObjectState(HangUpMachine mac) : base(mac) { }

    public override bool DoAction()
    {
        HangUpManager.Finding.FindTarget(HangUpManager.setting.OutSightDis, HangUpManager.setting.FindingDis, HangUpManager.setting.AttackDis, CGameObject.OBJECT_TYPES_ENUM.TYPE_PLAYER, ref machine.target.target);

        if (machine.target.Null)
        {
            HangUpManager.Finding.FindTarget(HangUpManager.setting.OutSightDis, HangUpManager.setting.FindingDis, HangUpManager.setting.AttackDis, CGameObject.OBJECT_TYPES_ENUM.TYPE_NPC, ref machine.target.target);
            if (machine.target.Null)
            {
                return false;
            }
        }

        machine.SetCurState(HangUpMachine.HangUPType.SKILL);

        return true;
    }
}
