/*
 * Spreads callbacks over frames. AddTask queues a task. Each UpdateWork call first runs the
 * callbacks of tasks assigned on the previous call, then hands up to perFrameWorkNum queued tasks,
 * in order, to free workers. With perFrameNum 2 and five tasks, successive calls run nothing, then
 * tasks 1 and 2, then 3 and 4, then 5. Init must run first to create workers, and Release drops
 * the workers as well as the tasks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WorkerMachine<T> where T : class
{
    public delegate void WorkCallback(params object[] args);

    // 任务队列
    private List<TaskInfo> taskList;

    //工人队列
    private Queue<WorkerInfo> freeWorkerList;

    //工作中的工人队列
    private List<WorkerInfo> workList;

    // 每帧最大工作数量
    private int perFrameWorkNum;

    public class TaskInfo
    {
        public T task = null;
        public WorkCallback callback = null; // 工作回调
    }

    public class WorkerInfo
    {
        public TaskInfo taskInfo;
    }

    public WorkerMachine()
    {
        taskList = new List<TaskInfo>();
        freeWorkerList = new Queue<WorkerInfo>();
        workList = new List<WorkerInfo>();
    }

    // 初始化机器，可以同时并发的工人数
    public void Init(int perFrameNum)
    {
        // 初始化自由工人池
        perFrameWorkNum = perFrameNum;
        // Each Init call adds this many workers to those already free.
        for (int i = 0; i < perFrameWorkNum; ++i)
        {
            WorkerInfo workInfo = new WorkerInfo();
            freeWorkerList.Enqueue(workInfo);
        }
    }

    // 增加一个任务
    public void AddTask(T task, WorkCallback callback) // 添加工作
    {
        if (task == null)
        {
            return;
        }
        TaskInfo taskInfo = new TaskInfo();
        taskInfo.task = task;
        taskInfo.callback = callback;
        taskList.Add(taskInfo);
    }

    //删除一个任务
    public void DeleteTask(T task) // 删除工作
    {
        // Only tasks still waiting are searched, so one already assigned to a worker still runs.
        // The first match by Equals is removed.
        for (int i = 0; i < taskList.Count; i++)
        {
            if (taskList[i].task.Equals(task))
            {
                taskList.Remove(taskList[i]);
                break;
            }
        }
    }

    // 请在主线程中，每帧更新用
    public void UpdateWork() // 每帧分配工作
    {
        // 更新正在工作的工人
        for (int i = 0; i < workList.Count; )
        {
            WorkerInfo worker = workList[i];
            if (worker.taskInfo.callback != null)
            {
                try
                {
                    // The callback gets the task as its only argument. A thrown exception is
                    // logged, and the worker is still freed.
                    worker.taskInfo.callback(worker.taskInfo.task);
                }
                catch(System.Exception e)
                {
                    LogSystem.LogErrorFormat("[WorkerMachine] exception:{0}", e.ToString());
                }
                
            }

            freeWorkerList.Enqueue(worker); // 处理完，进入空闲队列
            workList.Remove(worker);
        }

        // 每帧分配工人
        for (int i = 0; i < perFrameWorkNum; ++i)
        {
            if (taskList.Count > 0 && freeWorkerList.Count > 0)
            {
                TaskInfo taskInfo = taskList[0];
                WorkerInfo worker = freeWorkerList.Dequeue();
                worker.taskInfo = taskInfo;
                workList.Add(worker);
                taskList.RemoveAt(0);
            }
        }
    }

    public void Release()
    {
        taskList.Clear();
        freeWorkerList.Clear();
        workList.Clear();
    }
}
