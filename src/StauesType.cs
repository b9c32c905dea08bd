/// <summary>Server states of the server list: a state from StateNew up to (not including) StateStop can be entered.</summary>
public enum StauesType
{
    StateNew = 0,
    StateStop = 3,
}
