/*
 * Calls callAction once the state passes 90% of its normalized time, with bStopCheck keeping that
 * to one call per entry. It calls it again on exit without that guard, so a full play-through
 * reaches it twice.
 */
using UnityEngine;
using System;

public class DeadBehaviour : StateMachineBehaviour
{
    bool bStopCheck;
    public Action callAction;

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateEnter(animator, stateInfo, layerIndex);
        // Cleared on each entry so the 90% call can fire again.
        bStopCheck = false;
        animator.speed = 1;
    }

    override public void OnStateUpdate(Animator animator,AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateUpdate(animator, stateInfo, layerIndex);

        if (!bStopCheck && stateInfo.normalizedTime > 0.9f && callAction != null)
        {
            bStopCheck = true;            
            callAction();
        }
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateExit(animator, stateInfo, layerIndex);

        if (callAction != null)
        {
            callAction();
        }
    }
}
