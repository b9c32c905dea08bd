using UnityEngine;
using UnityEngine.Experimental.Director;
/// <summary>
/// Passes state machine enter and exit on to the optional Enter and Exit delegates.
/// </summary>
public class CollectionBehaviour : StateMachineBehaviour
{
    public AnimatorEnter Enter;
	public AnimatorExit Exit;

	// OnStateEnter is called before OnStateEnter is called on any state inside this state machine
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (Enter != null)
		{
			Enter();
		}	
	}

	// OnStateExit is called before OnStateExit is called on any state inside this state machine
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (Exit != null)
		{
			Exit();
		}	    
	}	
}
