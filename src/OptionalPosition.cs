/*
 * Marks one spawn position of a squad in the editor and draws it as a wire sphere, white for elite
 * and green otherwise. It expects to sit under a squad that sits under a legion, because it reads
 * the legion's createType and radii from its grandparent. For elite markers in legions of
 * createType 1, it also draws the legion's red outer and yellow inner ranges around itself.
 */
using UnityEngine;

public class OptionalPosition : MonoBehaviour
{
    private const float m_Theta = 0.1f;
    public bool isElite;
    internal static OptionalPosition create()
    {
        var gameObj = new GameObject("Optional Postioner");

        var script = gameObj.AddComponent<OptionalPosition>();
        return script;
    }

    void OnDrawGizmos()
    {
        // Throws if the marker has no grandparent. The component found here is only used when
        // isElite is set.
        var parent = transform.parent.parent.GetComponent<NpcEditorMonsterLegion>();

        Color tempColor = Gizmos.color;
        Matrix4x4 temp = Gizmos.matrix;
        Gizmos.matrix = this.transform.localToWorldMatrix;

        if (isElite && parent.createType == 1)
        {
            Gizmos.color = Color.red;
            drawCircle(parent.maxScope);
            Gizmos.color = Color.yellow;
            drawCircle(parent.minScope);
        }

		// The matrix is restored before the sphere is drawn, so the sphere uses the world
		// position.
		Gizmos.matrix = temp;

		if (isElite) {
			Gizmos.color = Color.white;
		} else {
			Gizmos.color = Color.green;
		}

        Gizmos.DrawWireSphere(transform.position, 1);

        Gizmos.color = tempColor;
    }

    void drawCircle(float outterRadius)
    {
        Vector3 previousPosition = Vector3.zero;
        Vector3 firstPosition = Vector3.zero;

        for (float theta = 0; theta < Mathf.PI * 2; theta += m_Theta)
        {
            float x = outterRadius * Mathf.Cos(theta);
            float z = outterRadius * Mathf.Sin(theta);
            Vector3 currentPosition = new Vector3(x, 0, z);

            if (theta == 0)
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
}
