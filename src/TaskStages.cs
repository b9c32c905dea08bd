/// <summary>Task stages from the server (task record taskStage).</summary>
public enum TaskStages
{
    TASK_STAGE_NOTASK = 0,
    TASK_STAGE_LOCK = 1,
    TASK_STAGE_ACTIVE = 2,
    TASK_STAGE_SUBMIT = 3,
    TASK_STAGE_FREE_SUBMIT = 4,
    TASK_COMPLETE = 5,
    TASK_INCOMPLETE = 6,
    TASK_CANCEL = 7,
}
