/*
 * Calls ae once when the state's first pass completes, with rideEnd preventing repeats. On exit it
 * calls ae only if that call has not happened yet, so each entry yields at most one call when ae
 * is set.
 */
using UnityEngine;
using UnityEngine.Experimental.Director;


public class RideUpBehaviour : StateMachineBehaviour
{
    public AnimatorExit ae;
    bool rideEnd = false;
    // OnStateExit is called before OnStateExit is called on any state inside this state machine
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, AnimatorControllerPlayable controller)
    {
        if(!rideEnd && ae != null)
        {
            ae();
        }
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateEnter(animator, stateInfo, layerIndex);
        rideEnd = false;
        if(ae == null)
        {
            // With no callback assigned, the object receives InitAnimState instead;
            // DontRequireReceiver avoids an error when nothing handles it.
            animator.SendMessage("InitAnimState", SendMessageOptions.DontRequireReceiver);
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateUpdate(animator, stateInfo, layerIndex);
        
        if (stateInfo.normalizedTime >= 1 && ae != null && !rideEnd)
        {
            ae();
            rideEnd = true;
        }
    }
}
