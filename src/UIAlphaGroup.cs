/*
 * Gives every child Image one shared copy of the first Image's material, so a single _Alpha value
 * fades them all together. It also runs in edit mode.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class UIAlphaGroup : MonoBehaviour {

    public float alpha;
    private Material oriMaterial;

    private Material curMaterial;
    private Image[] imgs;

    public bool setBackMaterial = true;


	// Use this for initialization
	void Start () 
    {
        imgs = this.GetComponentsInChildren<Image>();
        for (int i = 0; i < imgs.Length; i++)
        {
            // Only the first Image's material is copied; every later Image loses its own material
            // to that copy.
            if (i == 0)
            {
                oriMaterial = imgs[i].material;
                curMaterial = Material.Instantiate(oriMaterial);
            }
            imgs[i].material = curMaterial;
        }
    }

    void Destory()
    {
        if (setBackMaterial)
        {
            for (int i = 0; i < imgs.Length; i++)
            {
                imgs[i].material = oriMaterial;
            }

            DestroyImmediate(curMaterial);
        }
    }
	
	public void ChangeAlpha()
    {
        curMaterial.SetFloat("_Alpha", alpha);
    }

    /// <summary>
    /// Unlike ChangeAlpha, this does not update the alpha field.
    /// </summary>
    public void SetAlpha(float tempA)
    {
        curMaterial.SetFloat("_Alpha", tempA);
    }

}
