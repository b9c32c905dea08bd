/*
 * Keeps red dot markers for one panel type. RedPointData maps each key to a slot in a parallel
 * list of RedPointStrcut entries, and each entry asks its delegate whether a dot object under its
 * parent should be visible. Dot objects are popped from and pushed back to the pool named by
 * RedPointManage.redPointPath. UpdateShow on the container re-evaluates every entry in slot order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 小红点数据结构
/// </summary>
public class RedPointData
{
    /// <summary>
    /// Maps a key to its slot in datas. The slot is the key count at insertion time, so both
    /// collections must grow and clear together.
    /// </summary>
    public Dictionary<string, int> list = new Dictionary<string, int>();
    private List<RedPointStrcut> datas = new List<RedPointStrcut>();

    public void Add(PanelLogic panel, string key, Vector3 offset, RedPointManage.ShowRedRoint v, GameObject target = null, object[] vars = null)
    {
        int index = 0;
        // Re-adding an existing key overwrites that entry's delegate, parent, arguments and offset
        // in place, but not its panel or key, and does not redraw. A new key builds an entry,
        // which evaluates its delegate at once.
        if (list.TryGetValue(key,out index))
        {
            datas[index].needShow = v;
            datas[index].parent = target;
            datas[index].vars = vars;
            datas[index].offset = offset;
        }
        else
        {
            list.Add(key, list.Count);
            datas.Add(new RedPointStrcut(panel , offset, target, v, vars));
        }
    }

    /// <summary>
    /// 删除一个项
    /// </summary>
    public void Remove(string key)
    {
        int index = 0;
        // Releasing keeps the key and its slot, so a later Add with the same key refills the
        // emptied entry instead of appending. Until then UpdateShow skips the entry because its
        // delegate is null.
        if(list.TryGetValue(key, out index))
        {
            datas[index].Release();
        }
    }

    /// <summary>
    /// Returns every entry's dot to the pool and forgets all keys, so slot numbering restarts at
    /// zero.
    /// </summary>
    public void Clear()
    {
        list.Clear();
        for (int i = 0; i < datas.Count; i++)
        {
            datas[i].Release();
        }
        datas.Clear();
    }

    /// <summary>
    /// 刷新小红点
    /// </summary>
    public void UpdateShow()
    {
        for (int i = 0; i < datas.Count; i++)
        {
            datas[i].UpdateShow();
        }
    }
}

/// <summary>
/// 小红点数据
/// </summary>
public class RedPointStrcut
{
    /// <summary>
    /// Set from the parent object's name; the container indexes entries by its own key instead.
    /// </summary>
    public string key;
    public GameObject parent;
    public Vector3 offset;
    public GameObject redObj;
    public RedPointManage.ShowRedRoint needShow;
    public object[] vars;
    private bool isAdding;

    /// <summary>
    /// target must be non-null because its name and components are read here. The offset's z is
    /// forced to 0, and the delegate is evaluated immediately.
    /// </summary>
    public RedPointStrcut(PanelLogic panel, Vector3 redOffSet, GameObject target, RedPointManage.ShowRedRoint needShow, object[] vars = null)
    {
        this.key = target.name;
        this.parent = target;
        var rect = parent.GetComponent<RectTransform>();
        this.offset = redOffSet;
        this.offset.z = 0;
        this.needShow = needShow;
        this.vars = vars;
        UpdateShow();
    }

    public void Release()
    {
        // Only an entry that holds a dot returns one to the pool. Clearing needShow makes later
        // UpdateShow calls return early.
        if (redObj != null)
            PoolManagerUtils.PushPrefab(RedPointManage.redPointPath, redObj);
        parent = null;
        redObj = null;
        needShow = null;
        vars = null;
    }

    public void SetOffset(Vector3 offset)
    {
        this.offset = offset;
    }


    public void UpdateShow()
    {
        if (needShow == null)
        {
            return;
        }

        // The stored array is passed as the params argument itself, so the delegate may receive
        // null.
        if (needShow(vars))
        {
            if (parent == null)
            {
                return;
            }

            if (redObj == null)
            {
                // A child already named redPoint is reused before a new dot is popped from the
                // pool.
                var old = parent.transform.FindChild("redPoint");
                if(old != null)
                {
                    redObj = old.gameObject;
                }
                else
                {
                    redObj = PoolManagerUtils.PopPrefab(RedPointManage.redPointPath);
                    redObj.transform.SetParent(parent.transform);
                    redObj.SetActive(true);
                    var rect = redObj.GetComponent<RectTransform>();
                    rect.localScale = Vector3.one;
                    rect.anchorMin = rect.anchorMax = new Vector2(1, 1);
                    // Anchored to the parent's top-right corner, shifted 5 units left and down,
                    // plus offset. For example, offset (10, 0, 0) gives (5, -5, 0).
                    rect.anchoredPosition3D = new Vector3(-5, -5, 0) + offset;
                }
            
            }
            // Re-shows a dot that was reused or hidden by an earlier false result.
            if (redObj != null && redObj.activeSelf == false)
            {
                redObj.SetActive(true);
            }
        }
        else
        {
            // A false result only hides the dot; it stays parented and cached for the next true
            // result.
            if (redObj != null && redObj.activeSelf == true)
            {
                redObj.SetActive(false);
            }
        }

    }
}
