/*
 * Moves this RectTransform along a circle of radius r each frame, following the slider value.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderEffFitter : MonoBehaviour
{
    public Slider slider;
    public float r;
    private RectTransform eff;
    public bool isShanBi;

    void Awake()
    {
        eff = transform as RectTransform;
    }

    Vector2 temp = new Vector2(1,1);
	void Update () 
    {
        if (slider == null || eff == null)
            return;

        // With isShanBi, values 0 to 1 sweep a quarter arc from (0, r) to (-r, 0), offset by (45,
        // -45). Otherwise the path is a full clockwise turn from (0, r); for example, 0.25 gives
        // (r, 0).
        if (isShanBi)
        {
            temp.x = -Mathf.Sin(Mathf.PI * 0.5f * slider.value);
            temp.y = Mathf.Cos(Mathf.PI * 0.5f * slider.value);
            eff.anchoredPosition = new Vector2((temp * r).x + 45, (temp * r).y - 45);
        }
        else
        {
            temp.x = Mathf.Sin(Mathf.PI * 2 * slider.value);
            temp.y = Mathf.Cos(Mathf.PI * 2 * slider.value);
            eff.anchoredPosition = temp * r;
        }
	}
}
