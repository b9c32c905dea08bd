/*
 * Animates the colour alpha of an object's mesh renderers over one second by swapping their
 * materials for replacement copies. StartAlphaTween checks the first renderer's first shared
 * material against the listed shaders. It then builds the original and replacement arrays for each
 * renderer once through InitData, installs the replacements and starts the timer. Update drives
 * UpdateShineEff each frame until the time runs out. Then the callback fires and EndAlphaTween
 * puts the original shared materials back. Replacements created here carry a fixed name, so
 * DestroyDissolveMats destroys only those.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SetAlphaForStaticUnit : MonoBehaviour
{
  public enum FadeType
  {
    None,
    FadeIn,
    FadeOut,
  }

  private const string DiffuseShaderName = "Miteto/Diffuse";
  private const string SpecularLightShaderName = "Miteto/Specular Light";
  private const string ReplaceDiffuseShaderName = "Miteto/Transparent/Diffuse";
  private const string CutoutShaderName = "Miteto/Transparent/Cutout/Diffuse";
  private const string ReplaceCutoutShaderName = "Miteto/Transparent/Cutout/Diffuse";
  private float m_curAlpha = 1.2f;

  //动画标记
  private float m_alhpaTime;
  private float m_alphaTimeMax = 1f;
  private bool m_bUpdate;

  private float m_alphaValue;

  public FadeType m_lastType = FadeType.None;
  private float m_toAlpha = 1.2f;

  private Action callback = null;

  /// <summary>
  /// Renderers are fetched once, inactive children included, and reused; both dictionaries are
  /// keyed by these renderer instances.
  /// </summary>
  private MeshRenderer[] renders = null;

  private Dictionary<Renderer, Material[]> shareMats = null;
  private Dictionary<Renderer, Material[]> dissolveMats = null;
  void Update()
  {
    if (m_bUpdate)
    {
      UpdateShineEff(Time.deltaTime);
    }
  }

  void OnDestroy()
  {
    EndAlphaTween();
    DestroyDissolveMats();
    renders = null;
    if (shareMats != null)
      shareMats.Clear();
  }

  public void StartAlphaTween(FadeType type, Action Callback = null)
  {
    if (this.renders == null)
    {
      renders = this.gameObject.GetComponentsInChildren<MeshRenderer>(true);
    }
    Material[] sharedMaterials = null;
    if (renders != null && renders.Length > 0)
    {
      sharedMaterials = renders[0].sharedMaterials;
    }

    // With no renderer, or when the first renderer's first shared material uses none of the listed
    // shaders, the callback runs at once and no tween starts. Only that one slot is checked.
    if (renders == null || renders.Length < 1 ||
        renders[0] == null || sharedMaterials == null
        || sharedMaterials[0] == null
        || (sharedMaterials[0].shader.name != DiffuseShaderName
            && sharedMaterials[0].shader.name != CutoutShaderName
            && sharedMaterials[0].shader.name != SpecularLightShaderName
            && sharedMaterials[0].shader.name != ReplaceDiffuseShaderName
            && sharedMaterials[0].shader.name != ReplaceCutoutShaderName))
    {
      if (Callback != null)
      {
        Callback();
      }

      return;
    }

    // InitData fills both dictionaries only on its first successful call; later tweens reuse the
    // same arrays.
    InitData();

    if (dissolveMats == null || shareMats == null)
    {
      if (Callback != null)
      {
        Callback();
      }

      return;
    }

    for (int i = 0; i < renders.Length; i++)
    {
      // Slots whose shader matched nothing keep their original material object in the installed
      // array.
      renders[i].materials = dissolveMats[renders[i]];
    }

    // FadeIn animates alpha from 1 down to 0 and FadeOut from 0 up to 1; any other type keeps the
    // previous values.
    switch (type)
    {
      case FadeType.FadeIn:
        m_alphaTimeMax = 1f;
        m_curAlpha = 1f;
        m_toAlpha = 0f;
        break;
      case FadeType.FadeOut:
        m_alphaTimeMax = 1f;
        m_curAlpha = 0f;
        m_toAlpha = 1f;
        break;
    }

    m_alhpaTime = 0;
    m_lastType = type;
    callback = Callback;
    // The starting alpha is applied right away, before the first Update tick.
    SetAlphaInternal(m_curAlpha);
    m_bUpdate = true;
  }

  /// <summary>
  /// Stops the timer and restores the original shared materials; it returns unchanged if InitData
  /// never built the dictionaries. The callback is cleared without being invoked, so destroying the
  /// object mid-tween drops it.
  /// </summary>
  void EndAlphaTween()
  {
    if (renders == null)
      return;
    if (dissolveMats == null || shareMats == null)
      return;
    m_bUpdate = false;
    m_alhpaTime = 0;
    m_alphaValue = 0;
    callback = null;

    for (int i = 0; i < renders.Length; i++)
    {
      renders[i].materials = shareMats[renders[i]];
    }
  }


  /// <summary>
  /// Writes only the alpha of each material's _Color and keeps RGB. Renderers are enabled for any
  /// type, but alpha is written only for FadeIn and FadeOut.
  /// </summary>
  private void SetAlphaInternal(float a)
  {
    for (int i = 0; i < renders.Length; i++)
    {
      Renderer mr = renders[i];
      mr.enabled = true;
      switch (m_lastType)
      {
        case FadeType.FadeIn:
        case FadeType.FadeOut:
        {
          var materials = mr.materials;
          var color = Color.black;
          for (int j = 0; j < materials.Length; j++)
          {
            color = materials[j].GetColor("_Color");
            color.a = a;
            materials[j].SetColor("_Color", color);
          }
        }
          break;
      }
    }
  }

  private void UpdateShineEff(float delta)
  {
    m_alhpaTime += delta;
    // Example for FadeIn: after 0.25 s, v = 0.25 and alpha = 1 - 0.25 = 0.75. On the last frame v
    // can pass 1 (e.g. 1.02 gives -0.02) just before the originals are restored.
    var v = m_alhpaTime / m_alphaTimeMax;
    m_alphaValue = m_toAlpha >= m_curAlpha ? v : (1f - v);
    SetAlphaInternal(m_alphaValue);
    if (m_alhpaTime >= m_alphaTimeMax)
    {
      // The callback runs before EndAlphaTween, while the replacement materials are still on the
      // renderers.
      if (callback != null)
      {
        callback();
      }

      EndAlphaTween();
    }
  }

  private void InitData()
  {
    if (renders != null && shareMats == null && dissolveMats == null)
    {
      shareMats = new Dictionary<Renderer, Material[]>();
      dissolveMats = new Dictionary<Renderer, Material[]>();
      for (int i = 0; i < renders.Length; i++)
      {
        Renderer renderer = renders[i];
        Material[] mat = renderer.sharedMaterials;
        int length = mat.Length;
        if (mat != null)
        {
          Material[] mats = new Material[length];
          // nameStr lives outside the slot loop, so once one slot matches, later slots with other
          // shaders also get a copy built with the last matched shader name.
          var nameStr = string.Empty;
          for (int j = 0; j < length; j++)
          {
            if (mat[j] == null)
            {
              continue;
            }

            // Cutout maps to the cutout shader; Diffuse and Specular Light map to the transparent
            // diffuse shader. Anything else leaves nameStr as it was, so a leading unmatched slot
            // keeps its original material.
            if (mat[j].shader.name == CutoutShaderName)
            {
              nameStr = CutoutShaderName;
            }
            else if (mat[j].shader.name == DiffuseShaderName || mat[j].shader.name == SpecularLightShaderName)
            {
              nameStr = ReplaceDiffuseShaderName;
            }

            if (string.IsNullOrEmpty(nameStr))
            {
              mats[j] = mat[j];
            }
            else
            {
              Material dissolveMat = new Material(CookShaders.Find(nameStr));
              // This name tags materials made here, so DestroyDissolveMats destroys them but never
              // the shared originals sitting in the same arrays.
              dissolveMat.name = "DissolveMat";
              dissolveMat.SetTexture("_MainTex", mat[j].GetTexture("_MainTex"));
              dissolveMat.SetColor("_Color", mat[j].GetColor("_Color"));
              mats[j] = dissolveMat;
            }
          }

          dissolveMats.Add(renderer, mats);
          shareMats.Add(renderer, mat);
        }
      }
    }
  }

  private void DestroyDissolveMats()
  {
    if (dissolveMats != null && dissolveMats.Count > 0)
    {
      foreach (var item in dissolveMats)
      {
        var disMat = item.Value;
        if (disMat != null && disMat.Length > 0)
        {
          for (int i = 0; i < disMat.Length; i++)
          {
            if (disMat[i] != null && disMat[i].name == "DissolveMat")
            {
              DestroyImmediate(disMat[i]);
            }
          }
        }
      }
      // The dictionary is set to null, so a later InitData would not rebuild while shareMats is
      // still non-null.
      dissolveMats.Clear();
      dissolveMats = null;
    }
  }
}
