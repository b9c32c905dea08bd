/*
 * Loads monster placements per scene from XML, each giving an NPC index, an X/Z position and a
 * sprite name. Rows are keyed by scene ID joined to NPC index with an underscore.
 * BossSceneMonsterData lists every row of one scene by scanning the whole backing array, since a
 * key lookup needs the index as well.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

[System.Serializable]
[XmlTypeAttribute("Property")]
public class TplBossSceneMonster : ITemplate<string>
{
    //Key = SceneID_NpcIndex
    [XmlAttributeAttribute("NpcIndex")]
    public int NpcIndex
    {
        get { return _NpcIndex; }
        set { _NpcIndex = value; }
    }

    [XmlAttributeAttribute("PosX")]
    public float PosX
    {
        get { return _PosX; }
        set { _PosX = value; }
    }

    [XmlAttributeAttribute("PosZ")]
    public float PosZ
    {
        get { return _PosZ; }
        set { _PosZ = value; }
    }

    [XmlAttributeAttribute("SpritName")]
    public string SpritName
    {
        get { return _SpritName; }
        set { _SpritName = value; }
    } 

    [XmlAttributeAttribute("SceneID")]
    public int SceneID
    {
        get { return _SceneID; }
        set { _SceneID = value; }
    }

    [SerializeField]
    private int _NpcIndex;

    [SerializeField]
    private float _PosX;

    [SerializeField]
    private float _PosZ;

    [SerializeField]
    private string _SpritName;

    [SerializeField]
    private int _SceneID;


    public string GetKey()
    {
        // The separator keeps scene 1 with index 23 apart from scene 12 with index 3, which would
        // otherwise both join to "123".
        return TemplateUtilTools.StringBuilder(SceneID, "_", NpcIndex);
    }

    public void Init()
    {
    }
}

public class BossSceneMonsterData : TemplateDict<string, TplBossSceneMonster>
{
    /// <summary>
    /// Returns a new list on every call, holding matches in array order. The list is empty, never
    /// null, when no row has this scene ID.
    /// </summary>
    public List<TplBossSceneMonster> GetMonsterListByScene(int sceneid)
    {
        List<TplBossSceneMonster> list = new List<TplBossSceneMonster>();
        for (int i = 0; i < this.data.Length; i++)
        {
            if (this.data[i].SceneID == sceneid)
            {
                list.Add(this.data[i]);
            }
        }

        return list;
    }
}
