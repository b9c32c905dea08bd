/// <summary>Mount ride up/down operation sent to the server.</summary>
public enum OpType
{
    op_Up = 0,
    op_Down = 1,
}
