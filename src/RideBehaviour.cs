using UnityEngine;

/// <summary>
/// Calls animatorUpdate on entering and on every update; animatorEnter is never called here.
/// </summary>
public class RideBehaviour : StateMachineBehaviour
{
    public AnimatorUpdate animatorUpdate;
    public AnimatorEnter animatorEnter;
    // OnStateEnter is called before OnStateEnter is called on any state inside this state machine
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (animatorUpdate != null)
        {
            animatorUpdate();
        }
    }

    // OnStateUpdate is called before OnStateUpdate is called on any state inside this state machine
    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (animatorUpdate != null)
        {
            animatorUpdate();
        }
    }
}
