/*
 * Returns the role to its hang-up point, or to its current target, before finding resumes. When
 * the role is more than 3 units from the point or has a target, and is not in follow mode, it
 * starts pathing unless already auto-moving, then schedules FINDING_NPC after 3. Otherwise it
 * refreshes the point from SecretPassControl when that component exists and waits Idle_Timer
 * before finding. If the role cannot move, no transition is scheduled.
 */
using UnityEngine;
using UnityEngine.Events;

public class IdleState : HangUpState
{
    public IdleState(HangUpMachine mac) : base(mac) { }

    public override bool DoAction()
    {
        if (machine.target.hangupPoint != Config.Vector3NULL)
        {
            if (ObjectManager.mRole != null && ObjectManager.mRole.mDead != 1 && ObjectManager.mRole.mCantMove != 1 && ObjectManager.mRole.RoleJoyControl)
            {
                if ((!MathUtils.Distance2DLessEqual(ObjectManager.mRole.Position, machine.target.hangupPoint, 3f) || !machine.target.Null) && !CRoleObject.followState)
                {
                    try
                    {
                        // An auto-move that is already running is not restarted, so repeated idle
                        // ticks do not keep resetting the path.
                        if (!ObjectManager.mRole.mRoleControl.mbAutoMove)
                        {
                            Vector3 dest = machine.target.Null ? machine.target.hangupPoint : machine.target.target.Position;
                            // The completion callback re-enters the finding state after
                            // Idle_Timer, independently of the FINDING_NPC schedule set just
                            // below.
                            ObjectManager.mRole.mRoleControl.AutoFindPath(dest, () =>
                           {
                               machine.SetCurState(machine.GetHangupFindingState(), HangUpManager.setting.Idle_Timer, false);
                           });
                        }
                        machine.SetCurState(HangUpMachine.HangUPType.FINDING_NPC, 3f, false);
                    }
                    catch (System.Exception e)
                    {
                        LogSystem.LogError("IdleState AutoFindPath Error", e.ToString());
                    }
                }
                else
                {
                    GameUnity gameUnity = Instance.Get<GameUnity>();
                    SecretPassControl spcComp = gameUnity.gameObject.GetComponent<SecretPassControl>();
                    if (spcComp != null)
                    {
                        machine.target.hangupPoint = spcComp.GetSecretCurrentPosition();
                    }
                    machine.SetCurState(machine.GetHangupFindingState(), HangUpManager.setting.Idle_Timer, false);
                }
            }
        }
        else
        {
            machine.SetCurState(machine.GetHangupFindingState(), HangUpManager.setting.Idle_Timer, false);
        }

        return true;
    }
}
