/*
 * Keeps a half-resolution copy of each rendered frame in one static RenderTexture, published to
 * shaders as the global "ScreenCapTexture", while passing the frame through unchanged. The texture
 * is created on the first capture. Calling GetScreenCapTexture stops further updates, so it keeps
 * the last captured frame until RenderScreenCapTexture(true) resumes capture.
 */
using UnityEngine;
using System;

public class ScreenCapturer : MonoBehaviour
{
    private static RenderTexture screenCapTexture;

    private void OnDestroy()
    {
        Clear();
    }

    public static void Clear()
    {
        if(screenCapTexture != null)
        {
            screenCapTexture.DiscardContents();
            UnityEngine.Object.Destroy(screenCapTexture);
            screenCapTexture = null;
        }
    }

    [ImageEffectOpaque]
    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        CheckScreenCap(source);

        // Copy the source Render Texture to the destination.
        Graphics.Blit(source, destination);
    }

    protected void CheckScreenCap(RenderTexture source)
    {
        if(renderScreenCap == false)
        {
            return;
        }

        if(screenCapTexture == null)
        {
            // Integer division rounds down, so a 1921x1081 source gives 960x540.
            int screenCapWidth = source.width / 2;
            int screenCapHeight = source.height / 2;

            // RGB565 stores no alpha; Default is the fallback where it is unsupported.
            if(SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.RGB565))
            {
                screenCapTexture = new RenderTexture(screenCapWidth, screenCapHeight, 0, RenderTextureFormat.RGB565);
            }
            else
            {
                screenCapTexture = new RenderTexture(screenCapWidth, screenCapHeight, 0, RenderTextureFormat.Default);
            }
            screenCapTexture.name = "ScreenCapTexture";
            Shader.SetGlobalTexture("ScreenCapTexture", screenCapTexture);
        }

        // The old contents are about to be overwritten, so they need not be preserved.
        screenCapTexture.DiscardContents();
        Graphics.Blit(source, screenCapTexture);
    }

    /// <summary>
    /// Static, so every instance and caller shares one capture switch.
    /// </summary>
    static bool renderScreenCap = true;

    public static RenderTexture GetScreenCapTexture()
    {
        RenderScreenCapTexture(false);
        return screenCapTexture;
    }

    public static void RenderScreenCapTexture(bool real)
    {
        renderScreenCap = real;
    }
}
