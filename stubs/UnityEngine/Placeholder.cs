// Stand-in for the Unity engine: namespace placeholder until the engine types are written.
namespace UnityEngine { }
