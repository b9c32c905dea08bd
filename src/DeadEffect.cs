/*
 * Toggles a grayscale post effect on the main camera, using a ramp texture and shader that Init
 * fetches. Open attaches the effect component, or reuses an existing one, and enables it; Closed
 * disables it; Clear drops the resources and destroys the component. Open does nothing until the
 * texture, the shader and a main camera are all available.
 */
using UnityEngine;

public class DeadEffect
{
    private Texture tex;
    private Shader shader;
    private Camera mainCamera;
    private FXMakerGrayscaleEffect effect;

    private string path = "Textures/Effect/dead";
    private string shaderName = "Miteto/PostEffect";

    public DeadEffect()
    {
    }

    public void Init()
    {
        // tex is set only when the load callback gets non-null arguments; until then every Open
        // returns early.
        ResourceManagerEx.LoadRes(path, delegate (object[] args) {
            if (args != null)
            {
                tex = args[0] as Texture;
            }
        }, LoadedWeight.Low, TYPERES.ETE_TEXTURE2D_JPG);
        shader = CookShaders.Find(shaderName);
    }

    public void Open()
    {
        // The camera is looked up only while none is cached, so the first camera found stays in
        // use.
        if (mainCamera == null)
        {
            mainCamera = Camera.main;
        }
        if (mainCamera == null)
        {
            return;
        }
        if (tex == null)
        {
            return;
        }
        if (shader == null)
        {
            return;
        }
        if (effect == null)
        {
            // A component already on the camera is reused before a new one is added, which avoids
            // adding a second copy.
            effect = mainCamera.GetComponent<FXMakerGrayscaleEffect>();
            if (effect == null)
            {
                effect = mainCamera.gameObject.AddComponent<FXMakerGrayscaleEffect>();
            }
        }
        if (effect == null)
        {
            return;
        }
        effect.textureRamp = tex;
        effect.shader = shader;
        if (!effect.enabled)
            effect.enabled = true;
    }

    public void Closed()
    {
        // Closed can only find an existing component if Open has already cached a camera.
        if (effect == null && mainCamera != null)
        {
            effect = mainCamera.GetComponent<FXMakerGrayscaleEffect>();
        }
        if (effect == null)
        {
            return;
        }
        if (effect.enabled)
            effect.enabled = false;
    }

    public void Clear()
    {
        if (tex != null)
        {
            tex = null;
        }
        if (shader != null)
        {
            shader = null;
        }
        if (effect != null)
        {
            // After the component is destroyed, a later Open would add a fresh one, but only once
            // Init has loaded the texture and shader again.
            DestroyUtils.GameDestory(effect);
            effect = null;
        }
    }
}
