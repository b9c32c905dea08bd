using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class SetAlpha : MonoBehaviour
{
  public enum FadeType
  {
    None,
    FadeIn,
    FadeOut,
  }

  private const string overlayShaderName = "Custom/CharacterOverlay";
  private const string dissolveShaderName = "Custom/CharacterDissolve";
  public Texture2D m_noiseTex;
  private float m_curAlpha = 1.2f;

  //动画标记
  private float m_alhpaTime;
  private readonly float m_alphaTimeMax = 1.2f;
  private bool m_bUpdate;

  private float m_alphaValue;

  public FadeType m_lastType = FadeType.None;
  private float m_toAlpha = 1.2f;
  public Color overLayColor = new Color32(38, 109, 248, 255);
  public bool needOverlay;

  private Action callback = null;

  private Renderer[] renders = null;

  private Dictionary<string, Material[]> shareMats = null;

  private Dictionary<string, Material[]> dissolveMats = null;

  private void Update()
  {
    if (m_bUpdate)
    {
      UpdateShineEff(Time.deltaTime);
    }
  }

  void OnDisable()
  {
    if (callback != null && m_bUpdate)
    {
      Action cb = callback;
      EndAlphaTween(needOverlay);
      if (cb != null)
      {
        cb();
      }
    }
  }

  void OnDestroy()
  {
    EndAlphaTween(false);
    DestroyDissolveMats();
    renders = null;
    if (shareMats != null)
      shareMats.Clear();
    shareMats = null;
  }

  public void AddOverlayEffect(bool needOverlay)
  {
    this.m_lastType = FadeType.None;
    EndAlphaTween(needOverlay);
  }

  public void StartAlphaTween(FadeType type, Renderer[] renders, bool needOverlay = false,
      Action Callback = null)
  {
    if (renders == null)
    {
      return;
    }

    this.renders = renders;
    this.needOverlay = needOverlay;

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
      if (i >= dissolveMats.Count || renders[i] == null)
      {
        if (Callback != null)
        {
          Callback();
        }

        return;
      }

      renders[i].materials = dissolveMats[renders[i].name];
    }

    switch (type)
    {
      case FadeType.FadeIn:
        m_curAlpha = 1f;
        m_toAlpha = 0f;
        break;
      case FadeType.FadeOut:
        m_curAlpha = 0f;
        m_toAlpha = 1f;
        break;
    }

    m_alhpaTime = 0;
    m_lastType = type;
    callback = Callback;
    SetAlphaInternal(m_curAlpha);
    m_bUpdate = true;
  }

  /// <param name="needOverlay">染色需求</param>
  private void EndAlphaTween(bool needOverlay)
  {
    InitData();
    if (dissolveMats == null || shareMats == null)
      return;
    if (m_lastType == FadeType.FadeOut)
    {
      this.gameObject.SetActive(false);
    }

    m_bUpdate = false;
    m_alhpaTime = 0;
    m_alphaValue = m_toAlpha;
    callback = null;

#if UNITY_EDITOR
    SetAlphaInternal(m_alphaValue);
#endif
    if (renders == null)
      return;
    for (int i = 0; i < renders.Length; i++)
    {
      if (needOverlay)
      {
        if (renders[i] == null)
          continue;
        int matCount = shareMats[renders[i].name].Length + 1;
        Material mat = new Material(CookShaders.Find(overlayShaderName));
        if (mat.HasProperty("_TransparentColor"))
          mat.SetColor("_TransparentColor", overLayColor);
        Material[] allMat = new Material[matCount];
        for (int j = 0; j < matCount; j++)
        {
          if (j < shareMats[renders[i].name].Length)
            allMat[j] = shareMats[renders[i].name][j];
          else
            allMat[j] = mat;
        }
        renders[i].materials = allMat;
      }
      else
      {
        renders[i].materials = shareMats[renders[i].name];
      }
    }
  }

  private void SetAlphaInternal(float a)
  {
    if (renders == null)
    {
      this.renders = GetComponentsInChildren<SkinnedMeshRenderer>(true);
    }

    for (int i = 0; i < renders.Length; i++)
    {
      Renderer mr = renders[i];
      if (mr != null)
      {
        mr.enabled = true;
        switch (m_lastType)
        {
          case FadeType.FadeIn:
          case FadeType.FadeOut:
          {
            var materials = mr.materials;
            for (int j = 0; j < materials.Length; j++)
            {
              materials[j].SetFloat("_Amount", a);
            }
          }
            break;
        }
      }
    }
  }

  private void UpdateShineEff(float delta)
  {
    m_alhpaTime += delta;
    var v = m_alhpaTime / m_alphaTimeMax;
    m_alphaValue = m_toAlpha >= m_curAlpha ? v : 1f - v;
    SetAlphaInternal(m_alphaValue);
    if (m_alhpaTime >= m_alphaTimeMax)
    {
      m_bUpdate = false;
      if (callback != null)
      {
        callback();
      }

      EndAlphaTween(needOverlay);
    }
  }

  private void InitData()
  {
    if (this.renders == null)
    {
      this.renders = GetComponentsInChildren<SkinnedMeshRenderer>(true);
    }

    if (renders != null && shareMats == null && dissolveMats == null)
    {
      shareMats = new Dictionary<string, Material[]>();
      dissolveMats = new Dictionary<string, Material[]>();
      for (int i = 0; i < renders.Length; i++)
      {
        Renderer renderer = renders[i];
        if (renderer != null)
        {
          Material[] mat = renderer.sharedMaterials;
          int length = mat.Length;
          if (mat != null)
          {
            Material[] mats = new Material[length];
            for (int j = 0; j < length; j++)
            {
              if (mat[j] == null)
              {
                continue;
              }

              Material dissolveMat = new Material(CookShaders.Find(dissolveShaderName));
              dissolveMat.SetColor("_Color", mat[j].GetColor("_Color"));
              dissolveMat.SetTexture("_MainTex", mat[j].GetTexture("_MainTex"));
              if (dissolveMat.HasProperty("_SpecColor") && mat[j].HasProperty("_SpecColor"))
                dissolveMat.SetColor("_SpecColor", mat[j].GetColor("_SpecColor"));
              if (dissolveMat.HasProperty("_Shininess") && mat[j].HasProperty("_Shininess"))
                dissolveMat.SetFloat("_Shininess", mat[j].GetFloat("_Shininess"));
              ResourceManagerEx.LoadRes("Textures/Shader/Noise01", args =>
              {
                m_noiseTex = ((Texture2D)args[0]);
                dissolveMat.SetTexture("_NoiseTex", m_noiseTex);

              }, LoadedWeight.High, TYPERES.ETE_TEXTURE2D_TGA);
              mats[j] = dissolveMat;
            }

            if (!dissolveMats.ContainsKey(renderer.name))
              dissolveMats.Add(renderer.name, mats);
            if (!shareMats.ContainsKey(renderer.name))
              shareMats.Add(renderer.name, mat);
          }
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
            if (disMat[i] != null)
            {
              DestroyImmediate(disMat[i]);
            }
          }
        }
      }

      dissolveMats.Clear();
      dissolveMats = null;
    }
  }
}
