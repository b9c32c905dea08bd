/*
 * Drives interval callbacks from an outside tick source. The owner calls Start, then passes
 * elapsed ticks to Tick, which fires a counter's OnTick whenever its accumulated time reaches its
 * interval. Adds normally wait in a pending queue and removals only flag entries, so counters can
 * be added or removed from inside an OnTick without disturbing the list being walked. Tick applies
 * both at safe points. OnBegin runs when a counter actually joins the active list, and OnEnd runs
 * when RemoveCounter is called.
 */
using System.Collections.Generic;

namespace Galletro.Client.Logic
{
    public class TimerCounter
    {
        private class CounterInfo
        {
            public ICounter Intance;
            public long Interval;
            public long Elapsed;
            public bool Removed;
        }
        private struct PendingCounter
        {
            public ICounter Intance;
            public long Interval;
        }

        private bool m_bRunning = false;
        private List<CounterInfo> m_lstCounter = new List<CounterInfo>();
        private List<PendingCounter> m_lstPending = new List<PendingCounter>();
        /// <summary>
        /// Indices of flagged entries found during the current Tick, collected in ascending order.
        /// </summary>
        private List<int> m_lstRemoved = new List<int>();

        public TimerCounter()
        {
        }

        public bool Start()
        {
            m_bRunning = true;

            return true;
        }

        public void Stop()
        {
            m_bRunning = false;

        }

        public void Tick(long nTicks)
        {
            // While stopped, pending adds are not applied and no time accrues.
            if (!m_bRunning)
                return;

            //处理悬挂中的计时器
            for (var i = 0; i < m_lstPending.Count; ++i)
            {
                var pending = m_lstPending[i];
                InnerAddCounter(pending.Intance, pending.Interval);
            }
            m_lstPending.Clear();

            //更新正在执行中的计时器
            var countLen = m_lstCounter.Count;
            // countLen is fixed before the loop, so a counter added immediately from inside an
            // OnTick is not ticked until the next Tick.
            for (var i = 0; i < countLen; ++i)
            {
                var info = m_lstCounter[i];

                if (info.Removed)
                {
                    m_lstRemoved.Add(i);
                    continue;
                }

                info.Elapsed += nTicks;

                // A counter fires at most once per Tick, and the overshoot carries over. Example:
                // with interval 1000, ticks of 1500 and then 600 give Elapsed 1500, a fire and 500
                // left, then 1100, a fire and 100 left. OnTick receives the interval, not the
                // actual time elapsed.
                if (info.Elapsed >= info.Interval)
                {
                    info.Intance.OnTick(info.Interval);
                    info.Elapsed -= info.Interval;
                }
            }

            //清除已经被移除的计时器
            for (var i = m_lstRemoved.Count - 1; i >= 0; --i)
            {
                var index = m_lstRemoved[i];
                m_lstCounter.RemoveAt(index);
            }
            m_lstRemoved.Clear();
        }

        public bool AddCounter(ICounter pCounter, long nInterval = 1000, bool bImmed = false)
        {
            if (pCounter == null)
            {
                return false;
            }

            // Only active, unflagged entries are checked, so a counter flagged for removal can be
            // added again at once.
            var info = m_lstCounter.Find(info1 => info1.Intance == pCounter && !info1.Removed);
            if (info != null)
            {
                return false;
            }

            // bImmed skips the queue and calls OnBegin now, rather than on the next running Tick.
            if (bImmed)
            {
                return InnerAddCounter(pCounter, nInterval);
            }

            var pending = new PendingCounter();
            pending.Intance = pCounter;
            pending.Interval = nInterval;
            m_lstPending.Add(pending);

            return true;
        }

        public bool RemoveCounter(ICounter pCounter)
        {
            if (pCounter == null)
            {
                return false;
            }

            m_lstPending.RemoveAll(pending => pending.Intance == pCounter);

            var info = m_lstCounter.Find(info1 => info1.Intance == pCounter && !info1.Removed);
            if (info != null)
            {
                info.Removed = true;
            }

            // OnEnd is called for any non-null counter, even one that was never added.
            pCounter.OnEnd();

            return true;
        }

        private bool InnerAddCounter(ICounter pCounter, long nInterval)
        {
            var info = new CounterInfo();
            info.Intance = pCounter;
            info.Interval = nInterval;
            info.Removed = false;
            info.Elapsed = 0;
            m_lstCounter.Add(info);

            pCounter.OnBegin();

            return true;
        }
    }
}
