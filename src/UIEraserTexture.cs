using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A cover picture that the player rubs away by dragging over it (scratch mini game). The cover
/// is kept as a grid of cells; a drag clears the cells under the brush.
/// </summary>
public class UIEraserTexture : MonoBehaviour, IPointerDownHandler, IDragHandler
{
    const int Cells = 32;
    const float BrushRadius = 2.5f;

    bool[] mCleared = new bool[Cells * Cells];
    int mClearedCount;

    /// <summary>Puts the whole cover back.</summary>
    public void Init()
    {
        mCleared = new bool[Cells * Cells];
        mClearedCount = 0;
    }

    /// <summary>Share of the cover rubbed transparent, 0..1.</summary>
    public float GetTransparentPercent()
    {
        return (float)mClearedCount / (Cells * Cells);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        Erase(eventData.position);
    }

    public void OnDrag(PointerEventData eventData)
    {
        Erase(eventData.position);
    }

    void Erase(Vector2 screenPos)
    {
        RectTransform rt = transform as RectTransform;
        if (rt == null)
            return;
        Vector2 local;
        if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, screenPos, null, out local))
            return;
        Rect r = rt.rect;
        if (r.width <= 0f || r.height <= 0f)
            return;
        float cx = (local.x - r.xMin) / r.width * Cells;
        float cy = (local.y - r.yMin) / r.height * Cells;
        for (int y = Mathf.FloorToInt(cy - BrushRadius); y <= Mathf.CeilToInt(cy + BrushRadius); y++)
        {
            for (int x = Mathf.FloorToInt(cx - BrushRadius); x <= Mathf.CeilToInt(cx + BrushRadius); x++)
            {
                if (x < 0 || y < 0 || x >= Cells || y >= Cells)
                    continue;
                float dx = x + 0.5f - cx, dy = y + 0.5f - cy;
                if (dx * dx + dy * dy > BrushRadius * BrushRadius || mCleared[y * Cells + x])
                    continue;
                mCleared[y * Cells + x] = true;
                mClearedCount++;
            }
        }
    }
}
