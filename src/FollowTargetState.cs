/*
 * Keeps the role near a follow target and hands over to NPC finding once within 10 units in 2D.
 * DoAction returns false on every path.
 */
using UnityEngine;

public class FollowTargetState : HangUpState
{
    public FollowTargetState(HangUpMachine mac) : base(mac) { }

    public override bool DoAction()
    {
        if (ObjectManager.mRole == null || ObjectManager.mRole.mDead == 1)
            return false;

        if (!MathUtils.Distance2DLessEqual(ObjectManager.mRole.Position, machine.target.followTarget.Position, 10))
        {
            // Example: a target at (0,0,0) facing +z gives a follow point of (0,0,-3), three units
            // behind it.
            Vector3 followPos = machine.target.followTarget.Position - machine.target.followTarget.Forward * 3f;
            ObjectManager.mRole.mRoleControl.AutoFindPath(followPos);
        }
        else
        {
            machine.SetCurState(HangUpMachine.HangUPType.FINDING_NPC);
        }
        return false;
    }
}
