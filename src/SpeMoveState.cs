/*
 * Moves the role along a requested path toward target.position and stops short of it at an attack
 * distance. RequestPaths delivers the route to a callback, which trims the final point, starts
 * auto-pathing and recomputes the wait timer. With fewer than two path points, the callback falls
 * back to a direct step like MoveState's. The machine returns to the finding state after timer,
 * and DoAction returns false when the position is unset or the role cannot move.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpeMoveState : HangUpState
{
    public SpeMoveState(HangUpMachine mac) : base(mac) { }

    public override bool DoAction()
    {
        if (Config.Vector3NULL == machine.target.position)
            return false;

        if (ObjectManager.mRole != null && ObjectManager.mRole.mDead != 1 && ObjectManager.mRole.mCantMove != 1 && ObjectManager.mRole.RoleJoyControl)
        {
            if (GameSceneManager.scene != null && GameSceneManager.scene.mapPath != null)
            {
                // Default wait. It is read at the SetCurState call below, so it reflects the path
                // only if RequestPaths has run the callback by then.
                float timer = HangUpManager.setting.Move_Timer;
                try
                {
                    GameSceneManager.scene.mapPath.RequestPaths(ObjectManager.mRole.Position, machine.target.position, 1, (List<Vector3> path) =>
                    {
                        if (path.Count >= 2)
                        {
                            // dir points from the destination back along the last segment.
                            Vector3 dir = path[path.Count - 2] - path[path.Count - 1];
                            float dist = MathUtils.Distance2D(path[path.Count - 2], path[path.Count - 1]);
                            float maxDist = machine.target.flag == 0 ? HangUpManager.setting.AttackDis : HangUpManager.setting.MaxAttack;
                            if (dist > maxDist)
                            {
                                // Example with AttackDis 2 and MaxAttack 4: a final segment of 10
                                // exceeds maxDist, so the end point is replaced by one 3 units
                                // short of the destination along that segment.
                                Vector3 newPoint = path[path.Count - 1] + dir.normalized * ((HangUpManager.setting.AttackDis + HangUpManager.setting.MaxAttack) / 2f);
                                path.RemoveAt(path.Count - 1);
                                path.Add(newPoint);
                            }
                            else
                            {
                                // A short final segment is simply dropped, so the role stops at
                                // the previous waypoint.
                                path.RemoveAt(path.Count - 1);
                            }

                            float len = TotalLength(path);
                            timer = len / ObjectManager.mRole.mfMoveSpeed;
                            // Caps the wait at three times Move_Timer; example: length 30 at speed
                            // 5 gives 6, and Move_Timer 1 caps it to 3.
                            if (timer > HangUpManager.setting.Move_Timer * 3f)
                            {
                                timer = HangUpManager.setting.Move_Timer * 3f;
                            }
                            
                            try
                            {
                                ObjectManager.mRole.mRoleControl.AutoFindPath(path[path.Count - 1]);
                            }
                            catch (System.Exception e)
                            {
                                LogSystem.LogError("SpeMoveState AutoFindPath Error ", e.ToString());
                            }
                        }
                        else
                        {
                            Vector3 dir = ObjectManager.mRole.Position - machine.target.position;
                            float dist = MathUtils.Distance2D(ObjectManager.mRole.Position, machine.target.position);
                            float maxDist = machine.target.flag == 0 ? HangUpManager.setting.AttackDis : HangUpManager.setting.MaxAttack;
                            // A direct step is made only when the role is beyond maxDist;
                            // otherwise nothing moves and timer keeps its value.
                            if (dist > maxDist)
                            {
                                float needMove = dist - maxDist;
                                Vector3 pos = machine.target.position + dir.normalized * (needMove > 2f ? maxDist : maxDist * 0.5f);
                                bool blockedMove, blockedTurn;
                                pos = ObjectManager.mRole.mDynamicUnit.TryMove(pos, out blockedMove, out blockedTurn);

                                float fDist = MathUtils.Distance2D(ObjectManager.mRole.Position, pos);
                                ObjectManager.mRole.BreakAutoMove();
                                ObjectManager.mRole.mDynamicUnit.Move(pos, ObjectManager.mRole.mfMoveSpeed);
                                GameCommand.RequstMove(1, ObjectManager.mRole.Position.x, ObjectManager.mRole.Position.z, pos.x, pos.z, ObjectManager.mRole.Position.y);

                                timer = fDist / ObjectManager.mRole.mfMoveSpeed;
                            }
                        }
                    }, 8000);
                }
                catch (System.Exception e)
                {
                    LogSystem.LogError("SpeMoveState RequestPaths Error", e.ToString());
                    return false;
                }

                machine.SetCurState(machine.GetHangupFindingState(), timer, false);
                return true;
            }
            else
            {
                // Reached when the scene or its map path is missing; it logs the role's status and
                // returns false.
                if (ObjectManager.mRole == null)
                    LogSystem.LogWarning("Hangup.SpeMoveState, ObjectManager.mRole == null");
                else
                    LogSystem.LogWarning("Hangup.SpeMoveState, Dead = ", ObjectManager.mRole.mDead, " CantMove = ", ObjectManager.mRole.mCantMove, " RoleJoyControl = ", ObjectManager.mRole.RoleJoyControl);
                return false;
            }
        }
        else
            return false;
    }

    /// <summary>
    /// Sums the 2D lengths of consecutive segments, returning 0 for fewer than two points. Example:
    /// (0,0,0), (3,0,4), (3,0,10) gives 5 + 6 = 11.
    /// </summary>
    private float TotalLength(List<Vector3> path)
    {
        int pathLen = path.Count;
        float tempLen = 0;
        if (pathLen >= 2)
        {
            for (int i = 1; i < pathLen; i++)
            {
                tempLen += MathUtils.Distance2D(path[i - 1], path[i]);
            }
        }
        return tempLen;
    }
}
