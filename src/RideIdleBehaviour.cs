using UnityEngine;

/// <summary>
/// Calls Enter, if assigned, on entering the ride idle state.
/// </summary>
public class RideIdleBehaviour : StateMachineBehaviour
{
    public AnimatorEnter Enter;
    // OnStateEnter is called before OnStateEnter is called on any state inside this state machine
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateEnter(animator, stateInfo, layerIndex);

        if (Enter != null)
        {
            Enter();
        }
    }
}
