/*
 * Each frame, in the editor, looks up the unit named after this object and sets its scale, and its
 * instance's, to radius uniformly.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Npc : MonoBehaviour
{
    public string npcName = string.Empty;
    public float radius = 1;

    void Update()
    {
        var unit = GameScene.mainScene.FindUnit(gameObject.name);
        if (Application.isEditor)
        {
            unit.localScale = new Vector3(radius, radius, radius);
            if (unit.ins != null)
            {
                unit.ins.transform.localScale = new Vector3(radius, radius, radius);
            }
        }
    }
}
