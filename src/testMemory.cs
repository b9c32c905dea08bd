/*
 * A MonoBehaviour that draws one labelled button at a fixed screen spot; clicking it does nothing.
 */
using UnityEngine;

public class testMemory : MonoBehaviour {
    private GameScene scene;
    public Vector2 target = new Vector2(3, 1);
	// Use this for initialization
	void Start ()
    {

    }
    void OnGUI()
    {
        if (GUI.Button(new Rect(20, 20, 200, 50), "path find"))
        {
        }
    }
}
