/*
 * Reports the state's exit to the assigned callback, always passing true.
 */
using System;
using UnityEngine;

public class MarkAnimBehaviour : StateMachineBehaviour
{
    public Action<bool> OnStateExitCallback;

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (OnStateExitCallback != null)
        {
            OnStateExitCallback(true);
        }
    }
}
