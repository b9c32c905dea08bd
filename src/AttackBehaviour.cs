/*
 * Drives the animator's playback speed from an AnimationCurve while this state plays. Each update
 * samples the curve at the state's normalized time. Speed returns to 1 once one full pass is
 * reached, or when sampling is off. Entry re-arms sampling, and StopEvaluateSpeed lets outside
 * code switch it.
 */
using UnityEngine;
using UnityEngine.Experimental.Director;
public class AttackBehaviour : StateMachineBehaviour
{
    public AnimationCurve ac;
    public float speed;
    bool bEvaluate;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.speed = 1;
        bEvaluate = true;
    }


    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, AnimatorControllerPlayable controller)
    {
        if (ac != null && bEvaluate)
        {
            // Example: a curve value of 2 at time 0.5 plays that moment at double speed.
            if (stateInfo.normalizedTime >= 1)
            {
                animator.speed = 1;
                bEvaluate = false;
                return;
            }
            speed = ac.Evaluate(stateInfo.normalizedTime);
            animator.speed = speed;
        }
        else
        {
            animator.speed = 1;
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, AnimatorControllerPlayable controller)
    {
        animator.speed = 1;
    }

    public void StopEvaluateSpeed(bool val)
    {
        bEvaluate = val;
    }
}
