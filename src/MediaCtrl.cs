using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Plays the full-screen movies (cutscene videos from StreamingAssets) and holds the scene's main
/// audio listener. There is no video output here, so a movie ends on the next frame: its start
/// and end callbacks run as after a played movie.
/// </summary>
public class MediaCtrl : MonoBehaviour
{
    public AudioListener mainAudioListener;

    public void StartPlayMdeia(string name, Action onStart, Action onEnd, bool bClickSkip)
    {
        LogSystem.Log("[MediaCtrl] play ", name);
        StartCoroutine(PlayMedia(onStart, onEnd));
    }

    private IEnumerator PlayMedia(Action onStart, Action onEnd)
    {
        if (onStart != null)
            onStart();
        yield return null;
        if (onEnd != null)
            onEnd();
    }
}
