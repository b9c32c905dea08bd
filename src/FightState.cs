/*
 * Casts the chosen skill at the current target and decides what follows the cast. A missing skill
 * returns to finding, and a running public cooldown re-schedules FIGHTING for the remaining time.
 * A missing role or a role that cannot attack makes DoAction return false. After a cast attempt,
 * the configured per-skill delay, or 0.8 when none is positive, decides how long to wait. With
 * joystick control that wait is handed to FightMoveState through skillCastTimer.
 */
using UnityEngine;

public class FightState : HangUpState
{
    public FightState(HangUpMachine mac) : base(mac) { }

    public override void Enter(HangUpMachine.HangUPType state)
    {

    }

    public override bool DoAction()
    {
        if (string.IsNullOrEmpty(machine.target.skillID))
        {
            machine.SetCurState(machine.GetHangupFindingState());
            return true;
        }

        // leftCD is passed straight back as the wait before FIGHTING runs again.
        float leftCD = Instance.Get<SkillControl>().GetbPublicCD();
        if (leftCD > 0)
        {
            machine.SetCurState(HangUpMachine.HangUPType.FIGHTING, leftCD);
            return true;
        }

        if (ObjectManager.mRole == null)
        {
            LogSystem.LogWarning("Hangup.FightState, ObjectManager.mRole == null!!");
            return false;
        }

        if (!ObjectManager.mRole.CanAttack || !ObjectManager.mRole.CanUseSkill)
        {
            LogSystem.LogWarning("Hangup.FightState, you can not attack now!!  CanAttack = ", ObjectManager.mRole.CanAttack, "   CanUseSkill = ", ObjectManager.mRole.CanUseSkill);
            return false;
        }

        bool cast = Instance.Get<SkillControl>().HangUpCastSkill(machine.target.skillID, machine.target.target);

        // Uses the skill table value only when it is positive; zero or negative values fall back
        // to 0.8.
        float delay = HangUpManager.Skill[machine.target.skillID] > 0 ? HangUpManager.Skill[machine.target.skillID] : 0.8f;

        if (!cast)
        {
            // A failed cast goes back to finding after 0.5.
            machine.SetCurState(machine.GetHangupFindingState(), 0.5f, false);
        }
        else
        {
            if (ObjectManager.mRole.RoleJoyControl)
            {
                // skillCastTimer must be set before switching, because FightMoveState measures its
                // follow window against it.
                machine.skillCastTimer = delay;
                machine.SetCurState(HangUpMachine.HangUPType.FIGHTMOVE);
            }
            else
            {
                machine.SetCurState(machine.GetHangupFindingState(), delay, false);
                if (delay == 0f)
                {
                    LogSystem.LogError("Machine Error");
                }
            }
        }
        return true;
    }

    public override void Exit()
    {
    }
}
