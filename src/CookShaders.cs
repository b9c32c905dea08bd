using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sits on the "ShaderCooker" prefab, which carries the game's shaders so that they are loaded
/// (cooked) once up front. Find hands out those shaders by name, falling back to Shader.Find.
/// </summary>
public class CookShaders : MonoBehaviour
{
    public static CookShaders Instance;

    public Shader[] shaders;

    readonly Dictionary<string, Shader> mShaders = new Dictionary<string, Shader>();

    /// <summary>Registers the prefab's shaders, then calls <paramref name="onFinish"/>.</summary>
    public void InitData(Action onFinish)
    {
        Instance = this;
        mShaders.Clear();
        if (shaders != null)
            foreach (Shader shader in shaders)
                if (shader != null) mShaders[shader.name] = shader;
        if (onFinish != null) onFinish();
    }

    public static Shader Find(string name)
    {
        Shader shader;
        if (Instance != null && name != null && Instance.mShaders.TryGetValue(name, out shader)) return shader;
        return Shader.Find(name);
    }
}
