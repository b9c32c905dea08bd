// Stand-in for LoopScrollRect (UGUI extension, UnityEngine.UI): a ScrollRect whose cells come from the caller's spawn callback and are filled by index.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    /// <summary>
    /// Every one of totalCount cells exists under content (no virtualisation): cell i is made by
    /// the spawn callback, filled through fill(cell, i, refresh) and handed back through
    /// despawn(cell, i) when it is no longer needed.
    /// </summary>
    public class LoopScrollRect : ScrollRect
    {
        public int totalCount;

        Action<GameObject, int, bool> fill;
        Action<Transform, int> despawn;
        Func<GameObject> spawn;
        readonly List<GameObject> cells = new List<GameObject>();

        /// <summary>Drops any earlier cells and builds count new ones.</summary>
        public void Start(int count, Action<GameObject, int, bool> fillCallback,
            Action<Transform, int> despawnCallback, Func<GameObject> spawnCallback)
        {
            ClearCells();
            fill = fillCallback;
            despawn = despawnCallback;
            spawn = spawnCallback;
            totalCount = count;
            Sync(false);
        }

        /// <summary>Brings the number of cells to totalCount and fills every cell again.</summary>
        public void RefreshData()
        {
            Sync(true);
        }

        /// <summary>Hands every cell back and sets totalCount to 0; the callbacks stay.</summary>
        public void ClearCells()
        {
            for (int i = cells.Count - 1; i >= 0; i--) Return(cells[i], i);
            cells.Clear();
            totalCount = 0;
        }

        /// <summary>As ClearCells, and forgets the callbacks.</summary>
        public void Clear()
        {
            ClearCells();
            fill = null;
            despawn = null;
            spawn = null;
        }

        void Sync(bool refresh)
        {
            Transform parent = content != null ? content : transform;
            int count = Math.Max(totalCount, 0);
            while (cells.Count > count)
            {
                int last = cells.Count - 1;
                Return(cells[last], last);
                cells.RemoveAt(last);
            }
            for (int i = 0; i < count; i++)
            {
                bool isNew = i >= cells.Count;
                if (isNew)
                {
                    GameObject cell = spawn != null ? spawn() : null;
                    if (cell == null) return;
                    cell.transform.SetParent(parent, false);
                    cell.SetActive(true);
                    cells.Add(cell);
                }
                cells[i].transform.SetSiblingIndex(i);
                if (fill != null) fill(cells[i], i, refresh && !isNew);
            }
        }

        void Return(GameObject cell, int index)
        {
            if (cell == null) return;
            if (despawn != null) despawn(cell.transform, index);
            else Destroy(cell);
        }
    }

    public class LoopVerticalScrollRect : LoopScrollRect
    {
    }

    public class LoopHorizontalScrollRect : LoopScrollRect
    {
    }
}
