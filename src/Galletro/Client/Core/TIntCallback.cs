/*
 * Keeps, for each integer id, an ordered list of callbacks with their contexts, and runs every
 * callback registered for an id when Dispatch is called with that id and an argument of type T.
 */
using System.Collections.Generic;

namespace Galletro.Client.Core
{
    public class TIntCallback<T>
    {
        public delegate void FnCallBack(int nid, T args, object context);

        protected struct CallbackInfo
        {
            public FnCallBack Callback;             // 回调
            public object Context;                  // 回调上下文 
        }

        // 回调列表
        Dictionary<int, List<CallbackInfo>> m_callbackInfos = new Dictionary<int, List<CallbackInfo>>();

        /// <summary>
        /// Appends without checking for duplicates, so registering the same callback twice makes it
        /// run twice per Dispatch; the stored context is handed back on every call.
        /// </summary>
        public void RegistListener(int nid, FnCallBack callback, object context = null) 
        {
            List<CallbackInfo> infos = null;
            if (!m_callbackInfos.TryGetValue(nid, out infos))
            {
                infos = new List<CallbackInfo>();
                m_callbackInfos.Add(nid, infos);
            }
            CallbackInfo item;
            item.Callback = callback;
            item.Context = context;
            infos.Add(item);
        }

        // 移除回调监听器
        public void RemoveListener(int nid, FnCallBack callback) 
        {
            // Removes only the first entry whose delegate equals callback, whatever its context;
            // the id's list stays in the dictionary even when it becomes empty.
            List<CallbackInfo> infos = null;
            if (m_callbackInfos.TryGetValue(nid, out infos))
            {
                for (int i = 0; i < infos.Count; i++)
                {
                    if (infos[i].Callback == callback)
                    {
                        infos.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Runs the callbacks in registration order and returns true whenever the id has a list,
        /// even an empty one left by RemoveListener; it returns false only for an id never
        /// registered.
        /// </summary>
        public bool Dispatch(int nid, T args)
        {
            List<CallbackInfo> infos = null;
            if (m_callbackInfos.TryGetValue(nid, out infos))
            {
                for (int i = 0; i < infos.Count; ++i)
                {
                    CallbackInfo listener = infos[i];
                    listener.Callback(nid, args, listener.Context);
                }
                return true;
            }
            return false;
        }
    }
}
