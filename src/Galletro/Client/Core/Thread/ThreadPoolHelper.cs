/*
 * Runs work items either on the thread that calls Process or on a pool of background threads,
 * through one shared static instance. Items are first posted to locked staging queues; each
 * Process call moves staged main items into a private queue and runs them, then moves staged
 * worker items into the worker queue, releasing the semaphore once per item so one waiting thread
 * wakes for each. An item that returns false is posted again and only runs after a later Process
 * call.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Galletro.Client.Logic;

namespace Galletro.Client.Core.Thread
{
    public class ThreadPoolHelper
    {
        /// <summary>
        /// Returning true means the item is finished; false asks for it to be run again on the same
        /// side.
        /// </summary>
        public delegate bool WorkItem();

        private volatile bool m_bRunning;

        /// <summary>
        /// Its count tracks queued worker items plus the wake-ups Release adds; each worker blocks
        /// on it before trying a dequeue.
        /// </summary>
        private Semaphore m_seamp = new Semaphore(0, int.MaxValue); /* 任务数量信号量 */
        private System.Threading.Thread[] m_pThreads; /* 线程池中的线程数组 */

        private int m_nThreadCount = 1;

        /// <summary>
        /// 主线程运行队列，处理网络、渲染、游戏逻辑等工作
        /// </summary>
        private Queue<ThreadPoolHelper.WorkItem> m_mainThreadQuque = new Queue<WorkItem>();
        /// <summary>
        /// Filled from any thread but only drained inside Process, so items posted while Process
        /// runs wait for the next call.
        /// </summary>
        private TLockQueue<ThreadPoolHelper.WorkItem> m_preMainQueue = new TLockQueue<ThreadPoolHelper.WorkItem>();

        /// <summary>
        /// 工作线程运行队列
        /// </summary>
        private TLockQueue<ThreadPoolHelper.WorkItem> m_workerQueue = new  TLockQueue<ThreadPoolHelper.WorkItem>();
        private TLockQueue<ThreadPoolHelper.WorkItem> m_preWorkerQueue = new  TLockQueue<ThreadPoolHelper.WorkItem>(); 

        /// <summary>
        /// 构建一个工作队列，初始化所有工作线程， 创建同步队列
        /// </summary>
        /// <param name="nThreadCount">工作线程数量</param>
        /// <returns>是否成功</returns>
        public bool Initialize(int nThreadCount)
        {
            // 检查是否已经被初始化 或 线程数量小于1
            if (m_bRunning || nThreadCount < 1)
            {
                return false;
            }
            m_bRunning = true;
            m_nThreadCount = nThreadCount;

            // 创建工作队列使用的线程
            m_pThreads = new System.Threading.Thread[nThreadCount];
            for (int nIndex = 0; nIndex < nThreadCount; ++nIndex)
            {
                m_pThreads[nIndex] = new System.Threading.Thread(WorkRun);
                m_pThreads[nIndex].IsBackground = true;
                m_pThreads[nIndex].Start();
            }
            return true;
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Release(bool bIsGrace = false)
        {
            if (bIsGrace)
            {
                int nTotalWaitTime = 0;
                // A graceful release polls every 100 ms, for up to 30 seconds, until the worker
                // queue is empty; items still in the worker staging queue are not checked.
                while (m_workerQueue.Size() > 0)
                {
                    System.Threading.Thread.Sleep(100);
                    nTotalWaitTime += 100;
                    if(nTotalWaitTime >= 1000 * 30)
                        break;
                }
            }

            // 通知线程退出， 清空线程池中的线程
            m_bRunning = false;

            // One release per thread lets each blocked WaitOne return, so that thread's loop sees
            // m_bRunning false and exits.
            for (int nIndex = 0; nIndex < m_nThreadCount; ++nIndex)
            {
                // 唤醒所有工作线程，线程从run函数退出
                m_seamp.Release();
            }
            
            for (int nIndex = 0; nIndex < m_nThreadCount; ++nIndex)
            {
                // 线程池中线程退出
                m_pThreads[nIndex].Join(100);
            }
            m_pThreads = null;
        }

        /// <summary>
        /// 投递一项工作(主循环运行)
        /// </summary>
        /// <param name="item"> 添加进来的 可运行的 “函数指针” </param>
        public void RunInMainThread(WorkItem item)
        {
            m_preMainQueue.Enqueue(item);
        }

        public void RunInWorkThread(WorkItem item, bool bNextFrame = true)
        {
            if(bNextFrame)
                m_preWorkerQueue.Enqueue(item);
            else
            {
                m_workerQueue.Enqueue(item);
                // 唤醒一个工作线程
                m_seamp.Release();
            }
        }

        public void Process()
        {
            WorkItem item = null;
            // Moving the staged items first fixes the set run in this call; items re-posted below
            // land back in the staging queue and wait for the next call.
            while (m_preMainQueue.Dequeue(ref item))
            {
                m_mainThreadQuque.Enqueue(item);
            }
            
            while (m_mainThreadQuque.Count > 0)
            {
                item = m_mainThreadQuque.Dequeue();
                // A null item ends this pass early, leaving any later items in the queue for the
                // next call.
                if (item == null)
                    break;

                if (!item())
                {
                    RunInMainThread(item);
                }
            }

            while (m_preWorkerQueue.Dequeue(ref item))
            {
                m_workerQueue.Enqueue(item);
                // 唤醒一个工作线程
                m_seamp.Release();
            }
        }

        private void WorkRun()
        {
			while (m_bRunning)
            {
                try
                {
                    bool bRecv = m_seamp.WaitOne();
					if (!bRecv)
					{
						//超时则跳过该循环
						continue;
					}
                }
                catch (Exception e)
                {
                    // The exception is logged by an item posted to the main thread rather than
                    // from this worker thread.
                    RunInMainThread(() =>
                    {
                        Instance.Get<Logic.Game>().TraceLog(2, e.ToString());
                        return true;
                    });
                    continue;
                }
				
                WorkItem item = null;
                if (m_workerQueue.Dequeue(ref item))
                {
                    if (!item())
                    {
                        // Re-posts with the default next-frame flag, so the retry reaches a worker
                        // only after the next Process call.
                        RunInWorkThread(item);
                    }
                }
            }
        }

		private static ThreadPoolHelper ms_pInstance = new ThreadPoolHelper();
        public static ThreadPoolHelper GetInstance()
        {
            return ms_pInstance;
        }
    }
}
