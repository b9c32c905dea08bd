using UnityEngine;

/// <summary>Makes the instances of a pooled unit prefab (see EffectParser, NPCParser).</summary>
public abstract class UnitParser
{
    /// <summary>Makes one instance of the prefab.</summary>
    public virtual Object Instantiate(Object prefab)
    {
        return Object.Instantiate(prefab);
    }

    /// <summary>Whether the instances are kept in a store of their own.</summary>
    public virtual bool SpecialStorage()
    {
        return false;
    }

    public abstract UnitParser Clone();
}
