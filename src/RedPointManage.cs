/*
 * Registers red dots for UI panels, grouped by panel type name into RedPointData containers held
 * in a static dictionary. Adding waits until the shared red dot prefab is loaded and its pool is
 * created. Requests made during the load are queued and replayed in arrival order when the load
 * callback runs. Remove, clear and update act on the container that already exists for a type and
 * do nothing when there is none. RedPointHelp exposes the same operations as extension methods on
 * a panel.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// 小红点管理类
/// </summary>
public class RedPointManage
{
    /// <summary>
    /// Decides from the supplied arguments whether a dot is visible; it is evaluated on add and on
    /// each update.
    /// </summary>
    public delegate bool ShowRedRoint(params object[] vars);
    public static readonly string redPointPath = "EUI_RedPoint";
    /// <summary>
    /// Keyed by typeof(T).Name, so two panel classes with the same short name in different
    /// namespaces share one container.
    /// </summary>
    public static Dictionary<string, RedPointData> RedPiontDict = new Dictionary<string, RedPointData>();	//所有的小红点
    public static GameObject RedPrefab = null;
    /// <summary>
    /// Set when the first load starts and left true afterwards. Once the load finishes, the
    /// non-null RedPrefab check answers first.
    /// </summary>
    private static bool loading = false;
    /// <summary>
    /// Callbacks waiting for the prefab. List.Contains compares delegates by target and method, so
    /// only the identical closure instance is skipped as a duplicate.
    /// </summary>
    private static List<Action> actionList = new List<Action>();

    /// <summary>
    /// 添加红点
    /// </summary>
    public static void AddRedPoint<T>(string key, GameObject root, Vector3 offset, T panel, ShowRedRoint v, params object[] vars) where T : PanelLogic
    {
        // The registration runs now if the prefab is already loaded, otherwise later inside the
        // load callback.
        InitRedPrefab(delegate ()
        {
            RedPointData data = null;
            if (RedPiontDict.TryGetValue(typeof(T).Name, out data))
            {
                data.Add(panel, key, offset, v, root, vars);
            }
            else
            {
                data = new RedPointData();
                data.Add(panel, key, offset, v, root, vars);
                RedPiontDict.Add(typeof(T).Name, data);
            }
        });
    }

    /// <summary>
    /// 初始化预设
    /// </summary>
    static void InitRedPrefab(Action action)
    {
        if (RedPrefab != null)
        {
            if(action != null)
            {
                action();
            }
            return;
        }

        if (!actionList.Contains(action))
        {
            actionList.Add(action);
        }

        if (loading)
        {
            return;
        }

        loading = true;
        // Loads the prefab from the UI effect folder; the callback receives the loaded asset as
        // args[0].
        ResourceManagerEx.LoadRes(UtilTools.StringBuilder(ResourceDefine.UIEffectPath, redPointPath),
            delegate (object[] args)
            {
                // A clone of the loaded asset becomes the pool template, and its presence
                // short-circuits later InitRedPrefab calls.
                RedPrefab = GameObject.Instantiate(args[0] as GameObject);
                PoolManagerUtils.CreatePrefabPool(redPointPath, RedPrefab, false);
                // Queued registrations run in request order. The list is then cleared so they are
                // not replayed.
                for (int i = 0; i < actionList.Count; i++)
                {
                    if (actionList[i] != null)
                    {
                        actionList[i]();
                    }
                }
                actionList.Clear();
            },
            LoadedWeight.Low, TYPERES.ETE_PREFAB);
    }

    /// <summary>
    /// 移除红点
    /// </summary>
    public static void RemoveRedPoint<T>(string key) where T : PanelLogic
    {

        RedPointData data = null;
        if (RedPiontDict.TryGetValue(typeof(T).Name, out data))
        {
            data.Remove(key);
        }

    }

    /// <summary>
    /// 清除红点
    /// </summary>
    public static void ClearRePoint<T>() where T : PanelLogic
    {
        RedPointData data = null;
        if (RedPiontDict.TryGetValue(typeof(T).Name, out data))
        {
            data.Clear();
        }
    }

    /// <summary>
    /// 更新红点
    /// </summary>
    public static void UpdateRedPoint<T>() where T : PanelLogic
    {
        RedPointData data = null;
        if (RedPiontDict.TryGetValue(typeof(T).Name, out data))
        {
            data.UpdateShow();
        }
    }

}

/// <summary>
/// 小红点方法扩展
/// </summary>
public static class RedPointHelp
{
    /// <summary>
    /// 添加红点
    /// </summary>
    public static void AddRedPoint<T>(this T panel, string key, Vector3 offset, GameObject root, RedPointManage.ShowRedRoint v, params object[] vars) where T : PanelLogic
    {
        // T is inferred from the static type of the panel expression. Calling through a variable
        // typed PanelLogic therefore files the dot under PanelLogic, not under the concrete panel
        // class.
        RedPointManage.AddRedPoint(key, root, offset, panel, v, vars);
    }
    /// <summary>
    /// 移除红点
    /// </summary>
    public static void RemoveRedPoint<T>(this T panel, string key) where T : PanelLogic
    {
        // The lookup only hits if the static panel type here matches the one used when the dot was
        // added.
        RedPointManage.RemoveRedPoint<T>(key);
    }
    /// <summary>
    /// 清除红点
    /// </summary>
    public static void ClearRePoint<T>(this T panel) where T : PanelLogic
    {
        RedPointManage.ClearRePoint<T>();
    }

    /// <summary>
    /// 更新红点
    /// </summary>
    public static void UpdateRedPoint<T>(this T panel) where T : PanelLogic
    {
        RedPointManage.UpdateRedPoint<T>();
    }
}
