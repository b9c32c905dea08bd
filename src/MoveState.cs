/*
 * Moves the role one step and then waits for the estimated travel time before returning to the
 * finding state. With bFindItem set it walks to the stored item position. Otherwise it walks to a
 * stand-off point near the current target. A blocked TryMove, a missing target or position, or a
 * role unable to move makes DoAction return false.
 */
using UnityEngine;

public class MoveState : HangUpState
{
    public MoveState(HangUpMachine mac) : base(mac) { }

    public override bool DoAction()
    {
        if (machine.target.bFindItem)
        {
            // Vector3NULL marks that no item position has been stored.
            if (Config.Vector3NULL == machine.target.position)
                return false;

            if (ObjectManager.mRole != null && ObjectManager.mRole.mDead != 1 && ObjectManager.mRole.mCantMove != 1 && ObjectManager.mRole.RoleJoyControl)
            {
                bool blockedMove, blockedTurn;
                // The adjusted TryMove point replaces the stored position, so later code uses the
                // reachable spot.
                machine.target.position = ObjectManager.mRole.mDynamicUnit.TryMove(machine.target.position, out blockedMove, out blockedTurn);

                if (blockedMove || blockedTurn)
                    return false;

                ObjectManager.mRole.BreakAutoMove();
                ObjectManager.mRole.mDynamicUnit.Move(machine.target.position, ObjectManager.mRole.mfMoveSpeed);
                GameCommand.RequstMove(1, ObjectManager.mRole.Position.x, ObjectManager.mRole.Position.z, machine.target.position.x, machine.target.position.z, ObjectManager.mRole.Position.y);

                float fDist = MathUtils.Distance2D(ObjectManager.mRole.Position, machine.target.position);
                // Wait time equals distance over speed; example: 6 units at speed 3 waits 2
                // seconds.
                float delay = fDist / ObjectManager.mRole.mfMoveSpeed;
                machine.SetCurState(machine.GetHangupFindingState(), delay, false);
                return true;
            }
            else
            {
                if (ObjectManager.mRole == null)
                    LogSystem.LogWarning("Hangup.MoveState, ObjectManager.mRole == null");
                else
                    LogSystem.LogWarning("Hangup.MoveState, Dead = ", ObjectManager.mRole.mDead, " CantMove = ", ObjectManager.mRole.mCantMove, " RoleJoyControl = ", ObjectManager.mRole.RoleJoyControl);
                return false;
            }
        }
        else
        {
            if (!machine.target.Null)
            {
                if (ObjectManager.mRole != null && ObjectManager.mRole.mDead != 1 && ObjectManager.mRole.mCantMove != 1 && ObjectManager.mRole.RoleJoyControl)
                {
                    float dist = MathUtils.Distance2D(ObjectManager.mRole.Position, machine.target.target.Position);
                    // Flag 0 keeps the tighter AttackDis, and any other flag value uses MaxAttack.
                    float maxDist = machine.target.flag == 0 ? HangUpManager.setting.AttackDis : HangUpManager.setting.MaxAttack;

                    // dir points from the target back toward the role, so the stand-off point lies
                    // on the role's side.
                    Vector3 dir = ObjectManager.mRole.Position - machine.target.target.Position;
                    float needMove = dist - maxDist;
                    // Example with maxDist 3: from 10 units away, needMove is 7 and exceeds 2, so
                    // the stop point is 3 from the target; from 4 units away, needMove is 1, so
                    // the stop point is 1.5 from the target.
                    Vector3 pos = machine.target.target.Position + dir.normalized * (needMove > 2f ? maxDist : maxDist * 0.5f);

                    bool blockedMove, blockedTurn;
                    pos = ObjectManager.mRole.mDynamicUnit.TryMove(pos, out blockedMove, out blockedTurn);

                    if (blockedMove || blockedTurn)
                        return false;

                    // Distance is measured before Move, from the role's current position to the
                    // destination.
                    float fDist = MathUtils.Distance2D(ObjectManager.mRole.Position, pos);
                    ObjectManager.mRole.BreakAutoMove();
                    ObjectManager.mRole.mDynamicUnit.Move(pos, ObjectManager.mRole.mfMoveSpeed);
                    GameCommand.RequstMove(1, ObjectManager.mRole.Position.x, ObjectManager.mRole.Position.z, pos.x, pos.z, ObjectManager.mRole.Position.y);

                    float delay = fDist / ObjectManager.mRole.mfMoveSpeed;
                    machine.SetCurState(machine.GetHangupFindingState(), delay, false);
                    return true;
                }
                else
                {
                    if (ObjectManager.mRole == null)
                        LogSystem.LogWarning("Hangup.MoveState, ObjectManager.mRole == null");
                    else
                        LogSystem.LogWarning("Hangup.MoveState, Dead = ", ObjectManager.mRole.mDead, " CantMove = ", ObjectManager.mRole.mCantMove, " RoleJoyControl = ", ObjectManager.mRole.RoleJoyControl);
                    return false;
                }
            }
            else
                return false;
        }
    }
}
