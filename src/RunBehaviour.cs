/*
 * Forwards run-state events to callbacks. Entry fires only for an object flagged bMyRole with the
 * dust effect enabled. Update fires every frame, and exit is skipped while layer 0 reports a
 * current state named Run.
 */
using UnityEngine.Experimental.Director;
using UnityEngine;

public class RunBehaviour : StateMachineBehaviour
{
    [HideInInspector]
    public bool bMyRole;
    public AnimatorEnter animatorEnter;
    public AnimatorExit animatorExit;
    public AnimatorUpdate animatorUpdate;

    /// <summary>
    /// Defaults on; turning it off suppresses only the entry callback, not update or exit.
    /// </summary>
    [HideInInspector]
    public bool bOpenDustEff = true;//开启踩尘VFX

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateEnter(animator, stateInfo, layerIndex);
        if (!bMyRole)
            return;

        if (bOpenDustEff && animatorEnter != null)
        {
            animatorEnter();
        }
    }

    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (animatorUpdate != null)
        {
            animatorUpdate();
        }
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateExit(animator, stateInfo, layerIndex);

        if (animator.GetCurrentAnimatorStateInfo(0).IsName("Run")) { return; }

        if (animatorExit != null)
        {
            animatorExit();
        }
    }
}
