/*
 * On each idle entry, resets speed to 1 and runs the enter callback, or sends InitAnimState to the
 * animator's object when none is assigned. It then clears every trigger and sets every bool
 * parameter false, so no earlier input carries over. Updates forward to the update callback.
 */
using UnityEngine;
public class IdleBehaviour : StateMachineBehaviour
{
    public AnimatorEnter OnAnimatorIdleEnter;
    public AnimatorUpdate OnAnimatorIdleUpdate;

    private AnimatorControllerParameter[] parameters;
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateEnter(animator, stateInfo, layerIndex);
        animator.speed = 1;

        if (OnAnimatorIdleEnter == null)
        {
            animator.SendMessage("InitAnimState",SendMessageOptions.DontRequireReceiver);
        }
        
        if (OnAnimatorIdleEnter != null) OnAnimatorIdleEnter();

        // Read once and cached for later entries; float and int parameters are left untouched.
        if (parameters == null)
            parameters = animator.parameters;

        foreach(var param in parameters)
        {
            if(param.type == AnimatorControllerParameterType.Trigger)
            {
                animator.ResetTrigger(param.nameHash);
            }
            else if(param.type == AnimatorControllerParameterType.Bool)
            {
                animator.SetBool(param.nameHash, false);
            }
        }             
    }

    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateUpdate(animator, stateInfo, layerIndex);
        if (OnAnimatorIdleUpdate != null) OnAnimatorIdleUpdate();
    }
}
