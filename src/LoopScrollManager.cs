using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Runs a loop scroll list: the cells come from the spawn callback, are filled by index through
/// the fill callback and go back through the despawn callback (usually a pool).
/// </summary>
public static class LoopScrollManager
{
    public delegate void LoopScrollCallBack(GameObject item, int index, bool bRefresh);
    public delegate void DespawnCallBack(Transform item, int index);
    public delegate GameObject SpawnCallBack();

    /// <summary>
    /// Shows <paramref name="count"/> cells in <paramref name="scroll"/>. <paramref name="onArrowsChange"/>
    /// hears which way the list can still be scrolled; the list is never scrolled here, so it is not called.
    /// </summary>
    public static void Start(LoopScrollRect scroll, int count, LoopScrollCallBack fill, DespawnCallBack despawn, SpawnCallBack spawn, Action<MoveDirection> onArrowsChange = null)
    {
        if (scroll == null) return;
        scroll.Start(count,
            fill != null ? new Action<GameObject, int, bool>(fill) : null,
            despawn != null ? new Action<Transform, int>(despawn) : null,
            spawn != null ? new Func<GameObject>(spawn) : null);
    }

    /// <summary>Fills every cell again (and adds or returns cells to match the list's count).</summary>
    public static void RefreshData(LoopScrollRect scroll)
    {
        if (scroll != null) scroll.RefreshData();
    }

    /// <summary>Hands every cell back and forgets the callbacks.</summary>
    public static void Clear(LoopScrollRect scroll)
    {
        if (scroll != null) scroll.Clear();
    }
}
