/*
 * Invokes OnHurtExit on every update once the state is past half its normalized time, not just
 * once, and again on exit. Entry only resets animator speed to 1.
 */
using UnityEngine;
public class HurtBehaviour : StateMachineBehaviour
{
    public HurtState OnHurtExit;
    public delegate void HurtState();
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateEnter(animator, stateInfo, layerIndex);
        animator.speed = 1;
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // At 0.6 and beyond, the callback runs each frame.
        if (stateInfo.normalizedTime > 0.5f)
        {
            if (OnHurtExit != null)
            {
                OnHurtExit();
            }
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (OnHurtExit != null)
        {
            OnHurtExit();
        }
    }
}
