// Stand-in for the Unity engine: UnityEngine.Experimental.Director (the animator playable passed to state machine behaviours).
namespace UnityEngine.Experimental.Director
{
    public class AnimatorControllerPlayable { }
}
