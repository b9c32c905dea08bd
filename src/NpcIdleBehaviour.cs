/*
 * Times how long the NPC has idled and, once a random limit is passed, writes the elapsed time to
 * the animator's Time float every frame.
 */
using UnityEngine;

public class NpcIdleBehaviour : StateMachineBehaviour
{
    private float IdleTime = 0;
    private float ctime;
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateEnter(animator, stateInfo, layerIndex);
        ctime = 0;
        // Integer overload, so the limit is 10 to 19 seconds with the upper bound excluded; Time
        // is reset to 0 and stays there until then.
        IdleTime = UnityEngine.Random.Range(10, 20);
        animator.SetFloat("Time", ctime);
    }

    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateUpdate(animator, stateInfo, layerIndex);
        ctime += Time.deltaTime;
        if (ctime > IdleTime)
        {
            animator.SetFloat("Time", ctime);
        }
    }
}
