using UnityEngine;

/// <summary>Shared yield instructions, so coroutines do not allocate a new one each time.</summary>
public static class Yielders
{
    public static readonly WaitForEndOfFrame EndOfFrame = new WaitForEndOfFrame();
}
