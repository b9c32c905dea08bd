/*
 * Keeps a global table of property-change callbacks, keyed first by an object's ident and then by
 * property name. BindProp registers a callback without duplicates and by default calls it once
 * right away with the object's scene data. CallBackProp later runs every callback for an ident and
 * property. UnBindProp, UnBindAllProp and OnRemoveObject remove entries. The table is static, so
 * bindings stay in it until one of these methods or Clear removes them.
 */
using System.Collections.Generic;
using Galletro.Client.Core;

/// <summary>
/// 属性同步管理，游戏中很多GameObject属性有相互影响，用回调的方法来相互通知
/// 因为很多游戏对象属性可能存在嵌套关系。调用回调就存在比较急的问题。
/// 所以 采用全局 调用方式，这样就存在 脚本发生变化的时候，必须重新绑定一次变换。
/// </summary>
public class BindPropManager
{
    //<脚本id, <属性名, 脚本执行函数列表>>  ，用来保存 统一的回调。脚本发生改变的时候，重新绑定下。
    private static Dictionary<string, Dictionary<string, List<BindCallBackDelelage>>> callBackTable = new Dictionary<string, Dictionary<string, List<BindCallBackDelelage>>>();

    public static void Clear()
    {
        callBackTable.Clear();
    }

    /// <summary>
    /// mObj 注册  属性-- 找本地属性 绑定
    /// </summary>
    public static bool BindProp(CGameObject mObj, string prop, BindCallBackDelelage callback, bool FirstCall=true)
    {
        // A missing object, callback or property name is logged and reported as false without
        // touching the table.
        if (mObj == null || callback == null || string.IsNullOrEmpty(prop))
        {
             //这部分是在代码错误，不允许泄露 的
            LogSystem.Log("error:", mObj, "|",callback, "|",  prop);
            return false;
        }
        BindProp(mObj.mstrIdent, prop, callback, FirstCall, mObj.mDataObject);
        return true;
    }

    public static bool BindProp(CGameObject mObj, BindCallBackDelelage callback, string prop)
    {

        return true;
    }

    /// <summary>
    /// 脚本id，属性绑定 函数
    /// </summary>
    public static void BindProp(string strIdent, string prop, BindCallBackDelelage callback, bool FirstCall, IGameSceneObject sceneObj)
    {
        Dictionary<string, List<BindCallBackDelelage>> dicCallBack;
        // The inner dictionary and list are created on the first binding for an ident or property;
        // later bindings append to the existing list.
        if (callBackTable.TryGetValue(strIdent, out dicCallBack))
        {
            List<BindCallBackDelelage> callbacks;
            if (dicCallBack.TryGetValue(prop, out callbacks))
            {
                if (!callbacks.Contains(callback))
                {
                    callbacks.Add(callback);
                }
            }
            else
            {
                callbacks = new List<BindCallBackDelelage>();
                callbacks.Add(callback);
                dicCallBack.Add(prop, callbacks);
            }
        }
        else
        {
            dicCallBack = new Dictionary<string, List<BindCallBackDelelage>>();
            List<BindCallBackDelelage> callbacks = new List<BindCallBackDelelage>();
            callbacks.Add(callback);

            dicCallBack.Add(prop, callbacks);
            callBackTable[strIdent] = dicCallBack;
        }

        //设置脚本 先执行一次 callback
        if (FirstCall && callback != null)
        {
            callback(sceneObj);
        }
    }
    
    /// <summary>
    /// 对象属性解绑 
    /// </summary>
    public static bool UnBindProp(CGameObject mObj, string prop, BindCallBackDelelage callback)
    {
        if (mObj == null)
        {
            return false;
        }
        return UnBindProp(mObj.mstrIdent, prop, callback);
    }

    /// <summary>
    /// 解绑所有注册过的协成回调
    /// </summary>
    public static void UnBindAllProp(string strIdent)
    {
        Dictionary<string, List<BindCallBackDelelage>> dicCallBack;
        if (callBackTable.TryGetValue(strIdent, out dicCallBack))
        {
            dicCallBack.Clear();
            callBackTable.Remove(strIdent);
        }
    }

    //脚本id，属性绑定 函数，指定id与method解绑, 属性 和 method唯一确定一个
    private static bool UnBindProp(string strIdent, string prop, BindCallBackDelelage callback)
    {
        Dictionary<string, List<BindCallBackDelelage>> dicCallBack;
        List<BindCallBackDelelage> callbacks;
        if (callBackTable.TryGetValue(strIdent, out dicCallBack) &&
            dicCallBack.TryGetValue(prop, out callbacks) &&
            callbacks.Contains(callback))
        {
            callbacks.Remove(callback);
            // Empty lists and empty ident entries are pruned, so IsHaveBind turns false once the
            // last callback of an ident is removed.
            if (callbacks.Count == 0)
            {
                dicCallBack.Remove(prop);
                if (dicCallBack.Count == 0)
                {
                    callBackTable.Remove(strIdent);
                }
            }
            return true;
        }
        return false;
    }

    public static void CallBackProp(CGameObject mObj, string prop)
    {
        if (mObj == null)
        {
            LogSystem.Log("CallBackProp: mObj is null");
            return;
        }
        CallBackProp(mObj.mstrIdent, prop, mObj.mDataObject);
    }

    /// <summary>
    /// 属性变化 执行回调
    /// </summary>
    public static void CallBackProp(string strIdent, string prop)
    {
        // Without an explicit scene object, the object is looked up by ident through the game core
        // before dispatch.
        CallBackProp(strIdent, prop, Instance.Get<Galletro.Client.Logic.Game>().GetCore().GetSceneObject(strIdent));
    }

    public static void CallBackProp(string strIdent, string prop, IGameSceneObject sceneObj)
    {
        Dictionary<string, List<BindCallBackDelelage>> dicCallBack;
        List<BindCallBackDelelage> callbacks;
        if (callBackTable.TryGetValue(strIdent, out dicCallBack) &&
            dicCallBack.TryGetValue(prop, out callbacks))
        {
            // The count is read once before the loop, so callbacks appended to this list during
            // dispatch are not run in this pass; null entries are skipped.
            for (int i = 0, len = callbacks.Count; i < len; i++)
            {
                if (callbacks[i] != null)
                {
                    callbacks[i](sceneObj);
                }
            }
        }
    }

    public static bool IsHaveBind(string strIdent)
    {
        return callBackTable.ContainsKey(strIdent);
    }

    public static void OnRemoveObject(string strIdent)
    {
        // Same effect as UnBindAllProp: all bindings of the ident are dropped.
        if (callBackTable.ContainsKey(strIdent))
        {
            callBackTable.Remove(strIdent);
        }
    }
}
