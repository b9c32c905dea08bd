using System;
using UnityEngine;

/// <summary>Lets scene objects play sounds; SoundControl sets the player when it starts.</summary>
public static class SceneSoundPlay
{
    /// <summary>Plays audio id on the source object (bool: CG audio); returns whether it played.</summary>
    public static Func<GameObject, string, bool, bool> PlayObjectAudio;
}
