/*
 * Wraps a Queue<T> so every operation locks on that queue, letting producer and consumer threads
 * share it; Dequeue reports an empty queue through its return value instead of throwing.
 */
using System.Collections.Generic;

namespace Galletro.Client.Core.Thread
{
    public class TLockQueue<T>
    {
        private Queue<T> m_queue = new Queue<T>();

        public int Size()
        {
            int nSize = 0;
            lock (m_queue)
            {
                nSize = m_queue.Count;
            }
            return nSize;
        }

        public void Enqueue(T value)
        {
            lock (m_queue)
            {
                m_queue.Enqueue(value);
            }
        }

        /// <summary>
        /// Returns false and leaves value untouched when empty, so callers can drain with while
        /// (Dequeue(ref x)).
        /// </summary>
        public bool Dequeue(ref T value)
        {
            lock (m_queue)
            {
                if (m_queue.Count == 0)
                {
                    return false;
                }
                value = m_queue.Dequeue();
            }
            return true;
        }

        public void Clear()
        {
            lock (m_queue)
            {
                m_queue.Clear();
            }
        }
    }
}
