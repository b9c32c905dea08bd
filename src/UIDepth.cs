/*
 * Applies a sorting order either to a Canvas on this object, or to every Renderer below it, and
 * runs again on each enable. A missing Canvas is added and set to override sorting. With
 * isMatchOrder and MatchCanvas set, the order is one above that canvas and is written back into
 * order.
 */
using UnityEngine;

public class UIDepth : MonoBehaviour
{
    public int order;
    public bool isUI;
    public bool isMatchOrder = false;
    public Canvas MatchCanvas;

    private void OnEnable()
    {
        Reset();
    }

    public void Reset()
    {
       if(isUI)
        {
            var canvas = GetComponent<Canvas>();
            if(canvas == null)
            {
                canvas = gameObject.AddComponent<Canvas>();
            }
            canvas.overrideSorting = true;
            if (isMatchOrder && MatchCanvas != null)
            {
                canvas.sortingOrder = MatchCanvas.sortingOrder + 1;
                // For example, a MatchCanvas at 10 gives 11 here and in order.
                order = MatchCanvas.sortingOrder + 1;
            }
            else
            {
                canvas.sortingOrder = order;
            }
        }
        else
        {
            var renderes = GetComponentsInChildren<Renderer>();
            foreach(var render in renderes)
            {
                if (isMatchOrder && MatchCanvas != null)
                {
                    render.sortingOrder = MatchCanvas.sortingOrder + 1;
                    order = MatchCanvas.sortingOrder + 1;
                }
                else
                {
                    render.sortingOrder = order;
                }
            }
        }
    }
}
