/*
 * Unity editor component for one monster legion. create spawns the Printer prefab from Resources,
 * names it Legion plus the id and fills in the ranges, and AddSquad attaches squad objects as its
 * children. In the Scene view, OnDrawGizmos relabels the TextMesh with the legion name and each
 * child's name and draws the ranges as flat circles around the legion. LegionID recovers the id by
 * stripping the Legion prefix from the object name, so renaming the object changes the id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NpcEditorMonsterLegion : MonoBehaviour
{
    public const string TITLE          = "Legion";
    /// <summary>
    /// Angle step, in radians, between the points of a drawn circle.
    /// </summary>
    public const float m_Theta         = 0.1f;

    //Legion属性
    public byte createType;

    public float springRange;
    public TextMesh text;
    public float maxScope;
    public float minScope;
    public byte isDestroy = 0;
    public byte sceneAction = 0;

    public void setPosition(Vector3 position)
    {
        transform.position = position;
    }
    public Vector3 getPosition()
    {
        return transform.position;
    }

    public void AddSquad(int squadID, string monsterID, int amount, float monsterRefreshTime, int step, int limit, string description, List<Vector3> positionList)
    {
        NpcEditorMonsterSquad.create(squadID, monsterID, amount, monsterRefreshTime, step, limit, description, positionList, transform);

        // This added line lasts only until OnDrawGizmos rebuilds the text from scratch.
        text.text += Environment.NewLine + monsterID;
    }

    public byte ToalStep
    {
        // The cast wraps counts above 255; for example, 256 children give 0.
        get { return (byte)transform.childCount; }
    }

    public float getTriggerRadius()
    {
        return this.springRange;
    }

    public static NpcEditorMonsterLegion create(string legionID, Vector3 legionPosition, float outterRadius, float innerRadius, float detectionRange, byte createType, byte totalsteps, byte autoDestroy, byte sceneAction)
    {
        // The as cast gives null if the loaded asset is not a GameObject. The prefab must also
        // carry a TextMesh, or text is left null.
        var obj = Instantiate(Resources.Load("Printer")) as GameObject;
        obj.name = TITLE + legionID;

        var script = obj.AddComponent<NpcEditorMonsterLegion>();
        script.maxScope = outterRadius;
        script.minScope = innerRadius;
        script.text = obj.GetComponent<TextMesh>();

        script.createType = createType;
        script.springRange = detectionRange;
        script.isDestroy = autoDestroy;
		script.sceneAction = sceneAction;
        return script;
    }

    void OnDrawGizmos()
    {
        text.text = name; //插入怪物群名字

        for (int i = 0, childCount = transform.childCount; i < childCount; i++)
        {
            text.text += Environment.NewLine + transform.GetChild(i).name;
        }

        Matrix4x4 temp = Gizmos.matrix;
        // Drawing through the local-to-world matrix makes the circles follow the legion's
        // position, rotation and scale.
        Gizmos.matrix = this.transform.localToWorldMatrix;
        Color tempColor = Gizmos.color;

        // The red outer and yellow inner rings are drawn here only for createType 0; for
        // createType 1, OptionalPosition draws them around elite markers instead.
        if (createType == 0)
        {
            Gizmos.color = Color.red;
            drawCircle(maxScope);
            Gizmos.color = Color.yellow;
            drawCircle(minScope);
        }
		
		Gizmos.color = Color.cyan; 
        drawCircle(springRange);

        Gizmos.color = tempColor;
        Gizmos.matrix = temp;

        // Drawn after the matrix is restored, so the world position is used directly.
        Gizmos.DrawWireSphere(transform.position, 1);
    }

    void drawCircle(float outterRadius)
    {
        Vector3 previousPosition = Vector3.zero;
        Vector3 firstPosition = Vector3.zero;

        // With a 0.1 step, theta runs 0, 0.1 and so on up to about 6.2, giving roughly 63 points
        // and 62 segments. The final DrawLine then closes the gap back to the first point.
        for (float theta = 0; theta < Mathf.PI * 2; theta += m_Theta)
        {
            float x = outterRadius* Mathf.Cos(theta);
            float z = outterRadius* Mathf.Sin(theta);
            Vector3 currentPosition = new Vector3(x, 0, z);

            if(theta == 0)
            {
                firstPosition = currentPosition;
            }
            else
            {
                Gizmos.DrawLine(previousPosition, currentPosition);
            }

            previousPosition = currentPosition;
        }
        Gizmos.DrawLine(firstPosition, previousPosition);
    }


    public string LegionID
    {
        get
        {
            // Assumes the name still starts with TITLE; a shorter name makes Substring throw.
            return name.Substring(TITLE.Length);
        }
    }
}
