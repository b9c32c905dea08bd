/// <summary>Kind of change reported by the data views (package, equipment, cast...) to their callbacks.</summary>
public enum UpdataType
{
    CREATE,
    DELETE,
    ADD,
    REMOVE,
    REMOVE_BEFORE,
    CHANAGE,
    PROPERTY,
    SORT,
}
