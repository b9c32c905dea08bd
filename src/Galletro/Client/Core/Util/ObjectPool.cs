/*
 * Keeps recycled instances in static queues so callers can reuse objects instead of allocating
 * them. GetObject dequeues a pooled instance if there is one and otherwise builds one with new
 * T(). FreeObject queues the instance again. The plain pool returns objects in whatever state they
 * were freed. The other two pools call Initilize on every handout and Release on every return.
 */
namespace Galletro.Client.Core.Util
{
    using System.Collections.Generic;

    /// <summary>
    /// Support All Types
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class TObjectPool<T> where T : new()
    {
        /// <summary>
        /// Static fields of a generic class exist once per closed type, so each T has its own
        /// queue.
        /// </summary>
        static Queue<T> m_pools = new Queue<T>();

        public static T GetObject()
        {
            if (m_pools.Count > 0)
                return m_pools.Dequeue();

            return new T();
        }

        public static void FreeObject(T obj)
        {
            // Nothing checks whether obj is already queued. Freeing the same instance twice lets
            // two later GetObject calls return that one object.
            m_pools.Enqueue(obj);
        }
    }

    /// <summary>
    /// Support Class inherited IInitObjectByVarList
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class TObjectPoolInitVarList<T> where T : IInitObjectByVarList, new()
    {
        static Queue<T> m_pools = new Queue<T>();

        public static T GetObject(VarList data)
        {
            T t = default(T);
            if (m_pools.Count > 0)
            {
                t = m_pools.Dequeue();
            }
            else
                t = new T();

            t.Initilize(data);
            return t;
        }

        public static void FreeObject(T obj)
        {
            obj.Release();
            m_pools.Enqueue(obj);
        }
    }
    
    /// <summary>
    /// Support Class inherited IInitObject
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class TObjectPoolEx<T> where T : IInitObject, new()
    {
        static Queue<T> m_pools = new Queue<T>();

        public static T GetObject(params object[] data)
        {
            T t = default(T);
            if (m_pools.Count > 0)
            {
                t = m_pools.Dequeue();
            }
            else
                t = new T();

            t.Initilize(data);
            return t;
        }

        public static void FreeObject(T obj)
        {
            obj.Release();
            m_pools.Enqueue(obj);
        }
    }
}
