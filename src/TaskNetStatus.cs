/// <summary>
/// Task status as the server sends it in task record rows: 1, 3, 5 running and 2, 4 finished
/// (TaskRecordData); ENDED is the terminal state after those.
/// </summary>
public enum TaskNetStatus
{
    ENDED = 6,
}
