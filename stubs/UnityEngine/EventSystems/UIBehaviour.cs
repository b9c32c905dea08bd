// Stand-in for the Unity engine: UnityEngine.EventSystems.UIBehaviour, base of the UI components.
namespace UnityEngine.EventSystems
{
    /// <summary>MonoBehaviour whose messages are protected virtual so UI subclasses can override them.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }

        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }
}
