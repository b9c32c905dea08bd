/// <summary>Task states in the master/apprentice task list.</summary>
public enum ETaskState
{
    TASKSTATE_NONE = 0,
    TASKSTATE_ACCEPT,
    TASKSTATE_SUBMIT,
}
