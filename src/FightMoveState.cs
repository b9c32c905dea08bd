/*
 * Drives the character toward its current combat target during the window after a skill cast.
 * Enter stamps the start time, and DoAction compares elapsed real time against
 * machine.skillCastTimer, which FightState sets to the cast delay just before switching here.
 * Until that window ends, each call re-acquires a target and re-schedules FIGHTMOVE. MoveToTarget
 * issues the local move and the matching server move request. Once the window ends, control
 * returns to whichever finding state the machine reports.
 */
using UnityEngine;

public class FightMoveState : HangUpState
{
    private float delay;

    public FightMoveState(HangUpMachine mac) : base(mac) { }

    public override void Enter(HangUpMachine.HangUPType state)
    {
        // The start time is only reset when Enter receives FIGHTING; entering with any other value
        // keeps the previous timestamp.
        if (state == HangUpMachine.HangUPType.FIGHTING)
        {
            delay = Time.realtimeSinceStartup;
        }
    }

    public override bool DoAction()
    {
        // Real time is used, so timeScale changes do not stretch the window. Example:
        // skillCastTimer 0.8 and entry at 10.0; a call at 10.5 gives 0.5 and keeps following,
        // while a call at 10.8 gives 0.8 and leaves.
        float timePass = Time.realtimeSinceStartup - delay;
        if (timePass >= machine.skillCastTimer)
        {
            machine.SetCurState(machine.GetHangupFindingState());
        }
        else
        {
            // In NPC-finding mode only NPCs are searched; in any other mode players are tried
            // first, and NPCs only when no player was found.
            if (machine.GetHangupFindingState() == HangUpMachine.HangUPType.FINDING_NPC)
            {
                HangUpManager.Finding.FindTarget(HangUpManager.setting.OutSightDis, HangUpManager.setting.FindingDis, HangUpManager.setting.AttackDis, CGameObject.OBJECT_TYPES_ENUM.TYPE_NPC, ref machine.target.target);
            }
            else
            {
                HangUpManager.Finding.FindTarget(HangUpManager.setting.OutSightDis, HangUpManager.setting.FindingDis, HangUpManager.setting.AttackDis, CGameObject.OBJECT_TYPES_ENUM.TYPE_PLAYER, ref machine.target.target);
                if (machine.target.Null)
                {
                    HangUpManager.Finding.FindTarget(HangUpManager.setting.OutSightDis, HangUpManager.setting.FindingDis, HangUpManager.setting.AttackDis, CGameObject.OBJECT_TYPES_ENUM.TYPE_NPC, ref machine.target.target);
                }
            }

            if (!machine.target.Null)
            {
                // Only flag 1 triggers an actual step; any other flag value retries after 0.1, and
                // no target at all retries after 0.2.
                if (machine.target.flag == 1)
                {
                    MoveToTarget();
                    machine.SetCurState(HangUpMachine.HangUPType.FIGHTMOVE);
                }
                else
                {
                    machine.SetCurState(HangUpMachine.HangUPType.FIGHTMOVE, 0.1f);
                }
            }
            else
            {
                machine.SetCurState(HangUpMachine.HangUPType.FIGHTMOVE, 0.2f);
            }
        }
        return true;
    }

    private void MoveToTarget()
    {
        // No movement is attempted while the role is missing, dead, rooted or not under joystick
        // control.
        if (ObjectManager.mRole == null || ObjectManager.mRole.mDead == 1 || ObjectManager.mRole.mCantMove == 1 || !ObjectManager.mRole.RoleJoyControl)
            return;

        float range = HangUpManager.Skill.SkillAttackDistance(machine.target.skillID);
        float dist = MathUtils.Distance2D(ObjectManager.mRole.Position, machine.target.target.Position);
        // Nothing happens when the target is already inside the current skill's attack distance,
        // measured in 2D.
        if (dist < range)
            return;

        bool blockedMove, blockedTurn;
        // TryMove may return a point short of the target; that adjusted point is what gets moved
        // to and reported.
        Vector3 newTargetPos = ObjectManager.mRole.mDynamicUnit.TryMove(machine.target.target.Position, out blockedMove, out blockedTurn);

        // Any running auto-move is cancelled first, so the direct Move is not overridden by an
        // earlier path.
        ObjectManager.mRole.BreakAutoMove();
        ObjectManager.mRole.mDynamicUnit.Move(newTargetPos, ObjectManager.mRole.mfMoveSpeed);
        GameCommand.RequstMove(1, ObjectManager.mRole.Position.x, ObjectManager.mRole.Position.z, newTargetPos.x, newTargetPos.z, ObjectManager.mRole.Position.y);
    }
}
