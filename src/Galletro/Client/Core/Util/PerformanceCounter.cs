/*
 * Times code between Start and Stop calls with a Stopwatch. Reset returns the accumulated raw
 * Stopwatch ticks, then zeroes and stops the watch.
 */
namespace Galletro.Client.Core.Util
{
    using System.Diagnostics;

    public class PerformanceCounter
    {
        Stopwatch m_watcher = new Stopwatch();

        public void Start()
        {
            m_watcher.Start();
        }

        public void Stop()
        {
            m_watcher.Stop();
        }

        public long Reset()
        {
            long elaspedTick = ElapsedTicks;
            m_watcher.Reset();
            return elaspedTick;
        }

        public long ElapsedTicks
        {
            get
            {
                // Ticks are counted at Stopwatch.Frequency per second.
                return m_watcher.ElapsedTicks;
            }
        }

    }
}
