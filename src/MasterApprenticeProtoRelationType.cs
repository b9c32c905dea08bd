/// <summary>Master/apprentice relation kinds.</summary>
public enum MasterApprenticeProtoRelationType
{
    /// <summary>
    /// Zero is what an unset field of this type reads as.
    /// </summary>
    RELATION_NONE = 0,
    RELATION_ROAD_MASTER = 1,
    RELATION_ROAD_APPRENTCE = 2,
}
