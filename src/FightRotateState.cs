/*
 * Turns the character to face its combat target during the window after a skill cast, in the same
 * way FightMoveState follows one. Enter records the start time and the current yaw in radians.
 * DoAction re-acquires a target, storing the finder's result in target.flag, and re-schedules
 * FIGHTROTATE until machine.skillCastTimer elapses, then returns to the finding state.
 * RotateToTarget turns locally and only reports the new facing to the server after a large enough
 * turn.
 */
using UnityEngine;

public class FightRotateState : HangUpState
{
    private float delay;
    /// <summary>
    /// Last facing reported to the server, in radians, used to suppress small turn updates.
    /// </summary>
    private float deg;

    public FightRotateState(HangUpMachine mac) : base(mac) { }

    public override void Enter(HangUpMachine.HangUPType state)
    {
        if (state == HangUpMachine.HangUPType.FIGHTING)
        {
            delay = Time.realtimeSinceStartup;
            if (ObjectManager.mRole != null)
            {
                // Initialised here so the first RotateToTarget compares against the facing at
                // entry rather than zero.
                deg = MathUtils.DegToRad(ObjectManager.mRole.mVisualTrans.rotation.eulerAngles.y);
            }
        }
    }

    public override bool DoAction()
    {
        float timePass = Time.realtimeSinceStartup - delay;
        if (timePass >= machine.skillCastTimer)
        {
            machine.SetCurState(machine.GetHangupFindingState());
        }
        else
        {
            float attackDis = HangUpManager.Skill.SkillAttackDistance(machine.target.skillID);
            if (machine.GetHangupFindingState() == HangUpMachine.HangUPType.FINDING_NPC)
            {
                // This FindTarget overload takes only the skill's attack distance, and its return
                // value becomes the flag tested below.
                machine.target.flag = HangUpManager.Finding.FindTarget(attackDis, CGameObject.OBJECT_TYPES_ENUM.TYPE_NPC, ref machine.target.target);
            }
            else
            {
                machine.target.flag = HangUpManager.Finding.FindTarget(attackDis, CGameObject.OBJECT_TYPES_ENUM.TYPE_PLAYER, ref machine.target.target);
                if (machine.target.Null)
                {
                    machine.target.flag = HangUpManager.Finding.FindTarget(attackDis, CGameObject.OBJECT_TYPES_ENUM.TYPE_NPC, ref machine.target.target);
                }
            }

            if (!machine.target.Null)
            {
                if (machine.target.flag == 1)
                {
                    // Rotation happens only for flag 1; otherwise the state simply retries after
                    // 0.1, with or without a target.
                    RotateToTarget();
                    machine.SetCurState(HangUpMachine.HangUPType.FIGHTROTATE);
                }
                else
                {
                    machine.SetCurState(HangUpMachine.HangUPType.FIGHTROTATE, 0.1f);
                }
            }
            else
            {
                machine.SetCurState(HangUpMachine.HangUPType.FIGHTROTATE, 0.1f);
            }
        }
        return true;
    }

    public override void Exit()
    {
        
    }

    private void RotateToTarget()
    {
        if (ObjectManager.mRole == null)
            return;

        ObjectManager.mRole.mDynamicUnit.LookAt(machine.target.target.Position);
        float dig = MathUtils.DegToRad(ObjectManager.mRole.mVisualTrans.rotation.eulerAngles.y);
        // Changes of 0.5 radians or less are not sent. Example: deg 0.2 and new yaw 0.9 give 0.7,
        // so a stop packet carrying 0.9 is sent and deg becomes 0.9.
        if (System.Math.Abs(deg - dig) > 0.5f)
        {
            GameCommand.RequstStop(ObjectManager.mRole.Position.x, ObjectManager.mRole.Position.y, ObjectManager.mRole.Position.z, dig);
            deg = dig;
        }
    }
}
