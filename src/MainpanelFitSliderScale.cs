/*
 * Copies the target's local scale onto this object every frame, skipping frames with no target.
 */
using UnityEngine;

public class MainpanelFitSliderScale : MonoBehaviour {
    public GameObject target;

    void Update() {
        if (this.target == null) {
            return;
        }
        this.transform.localScale = target.transform.localScale;
    }

}
