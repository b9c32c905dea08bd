using System.Collections.Generic;

/// <summary>
/// Reusable lists: Get hands out an empty list, Recycle clears it and keeps it for the next Get.
/// </summary>
public static class ListPool<T>
{
    private static readonly Stack<List<T>> ms_Pool = new Stack<List<T>>();

    public static List<T> Get()
    {
        return ms_Pool.Count > 0 ? ms_Pool.Pop() : new List<T>();
    }

    public static void Recycle(List<T> list)
    {
        if (list == null)
            return;
        list.Clear();
        ms_Pool.Push(list);
    }
}
