/*
 * Holds the machine in SLEEP while the role is missing, has no role control or is moving. It waits
 * Sleep_Timer between checks, or the remaining skill time while a skill is still running. Once
 * clear, it schedules the finding state with no wait and the true flag, and then calls
 * ChangeFindRoadState(1).
 */
using UnityEngine;

public class SleepState : HangUpState
{
    public SleepState(HangUpMachine mac) : base(mac) { }

    public override bool DoAction()
    {
        if (ObjectManager.mRole == null)
        {
            LogSystem.LogWarning("Hangup.SleepState, ObjectManager.mRole == null ");
            machine.SetCurState(HangUpMachine.HangUPType.SLEEP, HangUpManager.setting.Sleep_Timer, false);
            return true;
        }

        if (ObjectManager.mRole.mRoleControl == null)
        {
            machine.SetCurState(HangUpMachine.HangUPType.SLEEP, HangUpManager.setting.Sleep_Timer, false);
            return true;
        }

        if (ObjectManager.mRole.mMoveState)
        {
            machine.SetCurState(HangUpMachine.HangUPType.SLEEP, HangUpManager.setting.Sleep_Timer, false);
            return true;
        }

        // Waits exactly RestOfSkillTime instead of polling, so finding resumes when the skill
        // ends.
        if (ObjectManager.mRole.RestOfSkillTime > 0)
        {
            machine.SetCurState(HangUpMachine.HangUPType.SLEEP, ObjectManager.mRole.RestOfSkillTime, false);
            return true;
        }

        machine.SetCurState(machine.GetHangupFindingState(), 0f, true);
        ObjectManager.mRole.ChangeFindRoadState(1);
        return true;
    }
}
