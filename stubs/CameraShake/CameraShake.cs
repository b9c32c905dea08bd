// Stand-in for the CameraShake script: keeps the shake settings and times each shake, calling back when it ends; nothing moves on screen.
using System;
using System.Collections;
using UnityEngine;

public class CameraShake : MonoBehaviour
{
    /// <summary>The most recently created CameraShake.</summary>
    public static CameraShake instance;

    public int numberOfShakes = 2;
    public Vector3 shakeAmount = Vector3.one;
    public Vector3 rotationAmount = Vector3.one;
    public float distance = 0.1f;
    public float speed = 50f;
    public float decay = 0.2f;
    public float guiShakeModifier = 1f;
    public bool multiplyByTimeScale = true;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    /// <summary>Shakes with the given settings through the current instance; the callback runs when it ends.</summary>
    public static void Shake(int numberOfShakes, Vector3 shakeAmount, Vector3 rotationAmount, float distance,
        float speed, float decay, float guiShakeModifier, bool multiplyByTimeScale, Action callback = null)
    {
        if (instance != null) instance.Run(numberOfShakes, distance, speed, multiplyByTimeScale, callback);
        else if (callback != null) callback();
    }

    /// <summary>Shakes with this component's own settings.</summary>
    public void DoShake()
    {
        Run(numberOfShakes, distance, speed, multiplyByTimeScale, null);
    }

    /// <summary>The GUI would shake with the next shake; there is no GUI drawing in the stand-in.</summary>
    public void DoBeginShakeGUILayout()
    {
    }

    void Run(int shakes, float dist, float spd, bool scaled, Action callback)
    {
        if (isActiveAndEnabled) StartCoroutine(ShakeRoutine(shakes, dist, spd, scaled, callback));
        else if (callback != null) callback();
    }

    // Each shake travels out and back over distance at speed.
    IEnumerator ShakeRoutine(int shakes, float dist, float spd, bool scaled, Action callback)
    {
        float seconds = spd > 0f ? Mathf.Max(shakes, 0) * 2f * dist / spd : 0f;
        if (scaled)
        {
            yield return new WaitForSeconds(seconds);
        }
        else
        {
            float end = Time.realtimeSinceStartup + seconds;
            while (Time.realtimeSinceStartup < end) yield return null;
        }
        if (callback != null) callback();
    }
}
