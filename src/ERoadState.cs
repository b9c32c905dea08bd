/// <summary>Path-finding state of the local player.</summary>
public enum ERoadState
{
    eNone = 0,
    eSceneRoad,
}
