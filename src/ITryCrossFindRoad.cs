/// <summary>A path search that can go on across scenes (it continues after a scene change).</summary>
public interface ITryCrossFindRoad
{
    void TryCrossFindRoad();
}
