/// <summary>Boolean as the master/apprentice protocol sends it.</summary>
public enum MasterApprenticeProtoBProtoType
{
    B_PROTO_TYPE_FALSE = 0,
    B_PROTO_TYPE_TRUE = 1,
}
