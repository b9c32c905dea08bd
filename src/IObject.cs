/// <summary>A pooled data object (see PoolManagerUtils).</summary>
public interface IObject
{
}
