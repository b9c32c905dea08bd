/*
 * Picks a skill for the current target based on 2D distance and decides whether to fight or close
 * in first. With no target, the cleared target goes back to finding. When the role cannot attack
 * inside a safe area, DoAction returns false and keeps the target. When the role cannot attack
 * elsewhere, the target is dropped and finding resumes. A chosen skill leads to FIGHTING when the
 * reachable point lies within the skill's range, and to MOVE otherwise.
 */
using UnityEngine;

public class SkillState : HangUpState
{
    public SkillState(HangUpMachine mac) : base(mac) { }

    public override bool DoAction()
    {
        if (machine.target.Null)
        {
            machine.target.target = null;
            machine.SetCurState(machine.GetHangupFindingState());
            return true;
        }

        if (!ObjectManager.mRole.CanAttack || !ObjectManager.mRole.CanUseSkill)
        {
            if (ObjectManager.mRole.CheckSafeArea(ObjectManager.mRole.Position))
            {
                LogSystem.LogWarning("Hangup.SkillState, player in SafeArea now!!");
                return false;
            }
            else
            {
                LogSystem.LogWarning("Hangup.SkillState, you can not attack now!!");
                machine.target.target = null;
                machine.SetCurState(machine.GetHangupFindingState());
                return true;
            }
        }

        float dist = MathUtils.Distance2D(ObjectManager.mRole.Position, machine.target.target.Position);

        // Silenced roles are limited to what GetSimpleNor_Skill returns for the distance.
        if (ObjectManager.mRole.miSilent == 1)
            machine.target.skillID = HangUpManager.Skill.GetSimpleNor_Skill(dist, false);
        else
            machine.target.skillID = HangUpManager.Skill.GetSkill(dist);

        if (string.IsNullOrEmpty(machine.target.skillID))
        {
            // Clearing bFindItem makes MoveState take its target branch instead of walking to an
            // old item position.
            machine.target.bFindItem = false;
            machine.SetCurState(HangUpMachine.HangUPType.MOVE);
            return true;
        }

        float attackDist = HangUpManager.Skill.SkillAttackDistance(machine.target.skillID);
        bool blockedMove, blockedTurn;
        // Checks the point TryMove can actually reach, not the raw target position, so a blocked
        // approach counts as out of range.
        Vector3 targetPos = ObjectManager.mRole.mDynamicUnit.TryMove(machine.target.target.Position, out blockedMove, out blockedTurn);
        if (MathUtils.Distance2DLessEqual(targetPos, machine.target.target.Position, attackDist))
        {
            machine.SetCurState(HangUpMachine.HangUPType.FIGHTING);
            return true;
        }
        else
        {
            machine.target.bFindItem = false;
            machine.SetCurState(HangUpMachine.HangUPType.MOVE);
            return true;
        }
    }
}
