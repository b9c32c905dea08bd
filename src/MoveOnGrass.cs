/*
 * Adds turbulence to the main scene's detail renderer at this object's position as it moves.
 */
using UnityEngine;
using GameplayCenter;
using GameplayCenter.Base;
using GameplayCenter.Script;

public class MoveOnGrass : MonoBehaviour {
    
    public float radius = 2.0f;
    public float strength = 35.0f;

    private Vector3 lastPos = Vector3.zero;
    // Update is called once per frame
    void Update ()
    {
        if (GameScene.mainScene == null || GameScene.mainScene.detailRenderer == null || DetailRenderer.dynamicDetail == false)
            return;

        Vector3 pos = this.transform.position;

        // 0.01 compares squared distance, so turbulence is added only after moving more than 0.1
        // units; lastPos starts at the origin, so an object placed elsewhere adds turbulence on
        // its first valid frame.
        if ((this.lastPos - pos).sqrMagnitude > 0.01f)
        {
            GameScene.mainScene.detailRenderer.AddTurbulence(pos, radius, strength);
            this.lastPos = pos;
        }
    }
}
