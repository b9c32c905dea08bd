namespace DBDATA
{
    /// <summary>Nation (camp) of an item or entry; ALL fits every nation.</summary>
    public enum NationType
    {
        ALL = 0,
    }
}
