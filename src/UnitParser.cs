using UnityEngine;

/// <summary>
/// Parsers that clone a prefab and return it cast to GameObject, giving null for non-GameObject
/// prefabs. Clone makes a new parser without copying state; NPCParser also answers true to
/// SpecialStorage.
/// </summary>
public class EffectParser : UnitParser
{
    public override Object Instantiate(Object prefab)
    {
        var go = Object.Instantiate(prefab) as GameObject;

        return go;
    }

    public override UnitParser Clone()
    {
        EffectParser p = new EffectParser();

        return p;
    }
}

public class NPCParser : UnitParser
{
    public override Object Instantiate(Object prefab)
    {
        var go = Object.Instantiate(prefab) as GameObject;

        return go;
    }

    public override bool SpecialStorage()
    {
        return true;
    }

    public override UnitParser Clone()
    {
        NPCParser p = new NPCParser();

        return p;
    }
}
