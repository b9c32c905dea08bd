using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays a frame animation: each frame is one material (UIBase.BindFrameMovie loads them into
/// <see cref="m_materials"/>), shown on the object's graphic or renderer at a fixed rate. When the
/// last frame has shown, the registered movie events run; <see cref="Finish"/> stops on the last frame.
/// </summary>
public class FrameMovie : MonoBehaviour
{
    const float FrameTime = 1f / 25f;

    public List<Material> m_materials = new List<Material>();
    public int curFrame;

    readonly Dictionary<int, Action> mEvents = new Dictionary<int, Action>();
    float mElapsed;

    /// <summary>Runs <paramref name="action"/> each time the movie reaches its end (one action per movie id).</summary>
    public void RegistMovieEvent(int movieId, Action action)
    {
        mEvents[movieId] = action;
    }

    public void Finish()
    {
        if (m_materials != null && m_materials.Count > 0)
        {
            curFrame = m_materials.Count - 1;
            ShowFrame();
        }
        enabled = false;
    }

    void Update()
    {
        if (m_materials == null || m_materials.Count == 0)
            return;
        mElapsed += Time.deltaTime;
        while (mElapsed >= FrameTime && enabled)
        {
            mElapsed -= FrameTime;
            if (curFrame >= m_materials.Count - 1)
            {
                curFrame = 0;
                foreach (Action action in new List<Action>(mEvents.Values))
                {
                    if (action != null) action();
                }
            }
            else
            {
                curFrame++;
            }
        }
        ShowFrame();
    }

    void ShowFrame()
    {
        if (curFrame < 0 || curFrame >= m_materials.Count)
            return;
        Material mat = m_materials[curFrame];
        Graphic graphic = GetComponent<Graphic>();
        if (graphic != null)
        {
            graphic.material = mat;
            return;
        }
        Renderer r = GetComponent<Renderer>();
        if (r != null)
            r.sharedMaterial = mat;
    }
}
