/// <summary>
/// Task action codes compared with Task.CriteriaType when a quick task row is torn down. They
/// take free codes above those of TaskType.SubType.
/// </summary>
public enum eTaskActionType
{
    CANCEL_RECORDING = 57,
    SAOTANGFUBEN = 58,
}
