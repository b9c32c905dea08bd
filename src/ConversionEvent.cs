/*
 * Captures the full screen into a texture and sets it as _MainTex on the first material of a child
 * MeshRenderer.
 */
using System.Collections;
using UnityEngine;

public class ConversionEvent : MonoBehaviour
{
    public void OnConversionStart()
    {
        StartCoroutine(CaptureScreenshot());
    }

    IEnumerator CaptureScreenshot()
    {
        Texture2D screenShot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        // ReadPixels needs the finished frame, so reading waits for end of frame.
        yield return new WaitForEndOfFrame();

        screenShot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        screenShot.Apply();

        MeshRenderer ran = GetComponentInChildren<MeshRenderer>(true);
        ran.materials[0].SetTexture("_MainTex", screenShot);
    }
}
