/*
 * Runs a publish/subscribe channel for each event type. Each closed Events<T> keeps its own static
 * listener list, and Fire calls those listeners in order right away. FireAsync instead queues the
 * call on EventAsyncHelper, so it happens only when something calls EventAsyncHelper.OnUpdate.
 * Listeners can be removed during a Fire because RemoveListener only nulls the slot and Fire
 * compacts it later.
 */
using System;
using System.Collections.Generic;

namespace Galletro.Client.Core
{
    public class BaseEvent : IReleaseAble
    {
        public virtual void Release()
        {
        }
    }

    public static class Events<T> where T : BaseEvent
    {
        /// <summary>
        /// Duplicates are allowed, so a listener added twice is called twice per Fire.
        /// </summary>
        static private List<Action<T>> ms_listeners = new List<Action<T>>();

        static public void Fire(T command)
        {
            // Count is re-read on every pass, so a listener added by another listener during this
            // Fire is also called in this Fire. i advances only past a live slot, because RemoveAt
            // shifts the next entry into position i.
            for (int i = 0; i < ms_listeners.Count; )
            {
                var action = ms_listeners[i];
                if (action != null)
                {
                    try
                    {
                        action(command);
                    }
                    catch (Exception e)
                    {
                        // A failing listener is logged and the remaining listeners still run.
                        LogSystem.LogError(e.Message);
                    }
                    i++;
                }
                else
                {
                    ms_listeners.RemoveAt(i);
                }
            }
        }
        static public void FireAsync(T command)
        {
            EventAsyncHelper.Push(() =>
                {
                    Fire(command);
                });
        }
        static public void AddListener(Action<T> listener)
        {
            ms_listeners.Add(listener);
        }

        static public void RemoveListener(Action<T> listener)
        {
            for (int i = 0; i < ms_listeners.Count; ++i)
            {
                if (ms_listeners[i] == listener)
                {
                    // Nulling the slot instead of removing it keeps indices stable for a Fire that
                    // may be looping; Fire drops the slot when it reaches it. Only the first match
                    // is cleared.
                    ms_listeners[i] = null;
                    break;
                }
            }
        }
    }
	
    public static class EventAsyncHelper
    {
        private static List<Action> ms_actForwards;

        static EventAsyncHelper()
        {
            ms_actForwards = new List<Action>();
        }

        public static void OnUpdate()
        {
            // Count is re-read, so actions pushed by an action during this loop also run now;
            // Clear then empties the whole queue.
            for (var i = 0; i < ms_actForwards.Count; ++i)
            {
                try
                {
                    ms_actForwards[i]();
                }
                catch(Exception e)
                {
                    LogSystem.LogError(e);
                }
            }
            ms_actForwards.Clear();
        }

        public static void Push(Action act)
        {
            ms_actForwards.Add(act);
        }
    }

}
