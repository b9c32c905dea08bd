/*
 * Editor component for one squad inside a legion, holding its spawn settings and managing optional
 * position markers as child objects. create builds the squad under a legion transform and adds one
 * marker for each given position. Because the class runs in edit mode, Update keeps the children
 * in line with positionSpecifing every frame. It makes sure at least one marker exists while the
 * flag is set and deletes every child while it is clear.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class NpcEditorMonsterSquad : MonoBehaviour
{
    private const string TITLE = "Squad";
    private const string DESCRIPTION = "精英";
    public float refreshTime;
    public int step;
    public int limit;
    public string description;
    public string monsterID;
    public int squadID;

    /// <summary>
    /// create sets this only when positionList has at least one entry. With an empty list it stays
    /// false, and Update then removes all children.
    /// </summary>
    public bool positionSpecifing = false;

    public float Direction
    {
        get
        {
            return transform.localEulerAngles.y;
        }
    }

    public int amount;

    public int Amount
    {
        get
        {
            // Once markers exist, their count overrides the stored amount.
            if (transform.childCount == 0)
            {
                return amount;
            }
            return transform.childCount;
        }
    }

    public int getIndex()
    {
        return step;
    }
    public void setIndex(int index)
    {
        step = index;
    }

    public void setPosition(Vector3 position)
    {
        transform.position = position;
    }

    public Vector3 getPosition()
    {
        return transform.position;
    }

    public static NpcEditorMonsterSquad create(int squadID, string monsterID, int amount, float refreshTime, int step, int limit, string discription, List<Vector3> positionList, Transform transform)
    {
        var obj = new GameObject(monsterID);
        var script = obj.AddComponent<NpcEditorMonsterSquad>();

        script.squadID = squadID;
        script.monsterID = monsterID;
        script.refreshTime = refreshTime;
        script.step = step;
        script.limit = limit;
        script.description = discription;
        script.amount = amount;
        obj.transform.parent = transform;
        obj.transform.localPosition = Vector3.zero;

        foreach (var pos in positionList)
        {
            script.positionSpecifing = true;
            var add = OptionalPosition.create();
            add.transform.parent = script.transform;
            // Markers keep the squad's height and take only x and z from the given position.
            add.transform.position = new Vector3(pos.x, script.transform.position.y, pos.z);
            // A description containing the DESCRIPTION text makes each marker elite.
            if (script.description.Contains(DESCRIPTION))
            {
                add.isElite = true;
            }
        }

        return script;
    }
    void Update()
    {
        if (positionSpecifing)
        {
            // Recreates a marker at the squad's own position if the last one was deleted in the
            // editor.
            if (transform.childCount == 0)
            {
                OptionalPosition script = new GameObject("Optional Positioner") { transform = { parent = transform, localPosition = Vector3.zero } }.AddComponent<OptionalPosition>();
                if (description.Contains(DESCRIPTION))
                {
                    script.isElite = true;
                }
            }
        }
        else
        {
            // Walks backward because DestroyImmediate removes the child at once and shifts later
            // indices.
            for (int i = transform.childCount - 1; i > -1; i--)
            {
                DestroyImmediate(transform.GetChild(i).gameObject);
            }
        }
    }
}
