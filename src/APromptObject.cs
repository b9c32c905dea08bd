/*
 * Each prompt clones a template object under the template's parent and records a real-time start
 * point. Subclasses fill it through Set. The owner polls Remove, which hides the clone and runs
 * the RemoveBefore hook once the duration has elapsed. Dispose destroys the clone.
 */
using UnityEngine;
using Object = UnityEngine.Object;

public abstract class APromptObject : IPromptObject
{
    protected GameObject go;
    protected float duration;
    /// <summary>
    /// Start time in real seconds, compared with point + duration in Remove.
    /// </summary>
    protected float point;
    public abstract void Set(object strObj, Vector3 v1, Vector3 v2, int flag = 0);
    public APromptObject(GameObject _go,float _duration)
    {
        if (_go == null)
        {
            // With no template, duration and point stay 0, so Remove reports expiry as soon as any
            // real time has passed.
            return;
        }

        go = CacheObjects.Instantiate(_go, default(Vector3), default(Quaternion)) as GameObject;
        if (go != null)
        {
            go.transform.parent = _go.transform.parent;
            // Reparenting keeps the world transform, so the local scale is reset to one
            // afterwards.
            go.transform.localScale = Vector3.one;
        }

        duration = _duration;
        // realtimeSinceStartup ignores Time.timeScale, so prompts expire on wall-clock time even
        // while the game is slowed or paused.
        point = Time.realtimeSinceStartup;
    }

    public bool Remove()
    {
        // Example: point 10 and duration 3 give expiry once the clock passes 13.
        if (point + duration < Time.realtimeSinceStartup)
        {
            if (go != null)
            {
                go.SetActive(false);
            }
            // The hook runs after the clone is hidden and before Remove returns true.
            this.RemoveBefore();
            return true;
        }
        return false;
    }

    protected virtual void RemoveBefore()
    {

    }

    public virtual void Dispose()
    {
        if (go != null)
        {
            DestroyUtils.GameDestory(go, false);
            // Nulling the field makes a second Dispose do nothing and makes Remove skip the hide.
            go = null;
        }
    }
}
