/*
 * Looks up door links between scenes, where each record carries doors naming a source scene, a
 * target scene and a position. GetWorldBossScene lists, in ascending order, the source scenes of
 * doors leading into a given scene, and GetScenePos returns the position of the first door that
 * matches a source and target pair.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CrossSceneInfoData : TemplateDict<string, CrossSceneInfo>
{
    List<int> sceneIDList = new List<int>();

    public CrossSceneInfoData() { }

    public override void Init()
    {
        base.Init();
    }

    public List<int> GetWorldBossScene(int sceneID)
    {
        // This clears and returns one shared list, so a result from an earlier call changes when
        // this runs again.
        sceneIDList.Clear();
        for (int i = 0; i < GetAll().Length; i++)
        {
            for (int j = 0; j < GetAll()[i].Doors.Count; j++)
            {
                Door door = GetAll()[i].Doors[j];
                if (int.Parse(door.ToSceneID) == sceneID)
                {
                    sceneIDList.Add(int.Parse(door.SceneID));
                }
            }
        }

        sceneIDList.Sort(delegate(int x, int y) { return x.CompareTo(y); });

        return sceneIDList;
    }

    public Vector3 GetScenePos(string sceneId, string toSceneId)
    {
        for (int i = 0; i < GetAll().Length; i++)
        {
            for (int j = 0; j < GetAll()[i].Doors.Count; j++)
            {
                Door door = GetAll()[i].Doors[j];
                if (door.SceneID.Equals(sceneId) && door.ToSceneID.Equals(toSceneId))
                {
                    return door.Position;
                }
            }
        }
        // Returns Vector3.zero when no door matches both IDs.
        return Vector3.zero;
    }

}
