/*
 * Loads function-NPC placements from XML and builds an index from scene number to the rows placed
 * in that scene. Each row has position values x, y and z, an ay value, an id string and a scene
 * number, and is keyed by No. SceneFuncNpcData.Init fills funcNpcForScene from the inherited data
 * array, and GetSceneFuncNpcList answers lookups from that index. Init must run before any lookup
 * returns rows.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

[Serializable]
[XmlType("Property")]
public class TplSceneFuncNpc : ITemplate<int>
{
    [XmlAttribute("No")]
    public int No
    {
        get { return _No;}
        set { this._No = value; }
    }
    
    [XmlAttribute("x")]
    public float x
    {
        get { return _x;}
        set { this._x = value; }
    }
    
    [XmlAttribute("y")]
    public float y
    {
        get { return _y;}
        set { this._y = value; }
    }
    
    [XmlAttribute("z")]
    public float z
    {
        get { return _z;}
        set { this._z = value; }
    }
    
    [XmlAttribute("ay")]
    public float ay
    {
        get { return _ay;}
        set { this._ay = value; }
    }
    
    [XmlAttribute("id")]
    public string id
    {
        get { return _id;}
        set { this._id = value; }
    }
    
    [XmlAttribute("SceneID")]
    public int SceneID
    {
        get { return _SceneID;}
        set { this._SceneID = value; }
    }
    
	
	public int GetKey()
	{
		return No;
	}
	
	public void Init()
	{
	}
    
	[UnityEngine.SerializeField] private int _No;
	[UnityEngine.SerializeField] private float _x;
	[UnityEngine.SerializeField] private float _y;
	[UnityEngine.SerializeField] private float _z;
	[UnityEngine.SerializeField] private float _ay;
	[UnityEngine.SerializeField] private string _id;
	[UnityEngine.SerializeField] private int _SceneID;
}
public class SceneFuncNpcData : TemplateDict<int, TplSceneFuncNpc>
{
    /// <summary>
    /// Built by Init. Until Init runs it is null, and every lookup returns null.
    /// </summary>
    public Dictionary<int, List<TplSceneFuncNpc>> funcNpcForScene;

    /// <summary>
    /// This override does not call base.Init.
    /// </summary>
    public override void Init()
    {
        // Reusing an existing dictionary lets Init run again without losing entries. Contains then
        // skips rows already listed, comparing by reference because the row class does not
        // override Equals.
        if (funcNpcForScene == null)
        {
            funcNpcForScene = new Dictionary<int, List<TplSceneFuncNpc>>();
        }

        for (int i = 0; i < data.Length; ++i)
        {
            List<TplSceneFuncNpc> npcList = null;
            // Example: rows No 1 and No 2 in scene 5 and row No 3 in scene 7 give {5: [1, 2], 7:
            // [3]}, with each list in data order.
            if (funcNpcForScene.TryGetValue(data[i].SceneID, out npcList))
            {
                if (!npcList.Contains(data[i]))
                {
                    npcList.Add(data[i]);
                }
            }
            else
            {
                npcList = new List<TplSceneFuncNpc>();
                npcList.Add(data[i]);
                funcNpcForScene.Add(data[i].SceneID, npcList);
            }
        }
    }

    public List<TplSceneFuncNpc> GetSceneFuncNpcList(int sceneID)
    {
        if (funcNpcForScene == null)
        {
            return null;
        }

        List<TplSceneFuncNpc> npcList = null;
        if (!funcNpcForScene.TryGetValue(sceneID, out npcList))
        {
            return null;
        }

        // The stored list itself is returned, so any change a caller makes to it changes the
        // index.
        return npcList;
    }
}
