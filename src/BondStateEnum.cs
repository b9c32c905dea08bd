/// <summary>Whether a partner bond has been obtained.</summary>
public enum BondStateEnum
{
    NotGet = 0,
    Get = 1,
}
