/*
 * Runs character mesh-combine jobs across frames with a small pool of workers, each owning a
 * reusable SkinMeshCombineData buffer set. AddTask queues a machine and callback. Update hands the
 * oldest queued task to a free worker, then on later frames keeps calling the machine's
 * OnStartCombine until its doneState reaches 2. At that point it fires the callback and returns
 * the worker, with cleared buffers, to the free queue. Init must run first, because workers are
 * created only there. A separate bounded queue holds SkinMeshInfoSet results and passes evicted
 * ones to DestroyCache.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scratch buffers lent to one task at a time; the constants 0 to 7 are indices below Length, which
/// sizes count.
/// </summary>
public class SkinMeshCombineData
{
    public const int Bone = 0;
    public const int BindPose = 1;
    public const int Weight = 2;
    public const int Tri = 3;
    public const int Vert = 4;
    public const int Norm = 5;
    public const int Tan = 6;
    public const int Uv = 7;
    public const int Length = 8;

    public Transform[] bones = new Transform[60];  // bone array for object
    public Matrix4x4[] bindPoses = new Matrix4x4[60];
    public int[] tris = new int[2000];
    public Vector3[] verts = new Vector3[2000];
    public Vector3[] norms = new Vector3[2000];
    public Vector2[] uvs = new Vector2[2000];
    public BoneWeight[] weights = new BoneWeight[2000];
    public int[] count = new int[SkinMeshCombineData.Length];
}

public class CharacterCombineControl : MonoBehaviour
{
    /// <summary>
    /// Invoked for each set evicted by UpdateCacheQue or drained by Clear; when null, those sets
    /// are simply dropped.
    /// </summary>
    public static Action<UnityEngine.Object> DestroyCache; 
    
    private int maxWorkerNum = 5;
    private List<TaskInfo> taskList = new List<TaskInfo>();
    private Queue<WorkerInfo> freeWorkerList = new Queue<WorkerInfo>();
    private List<WorkerInfo> workerList = new List<WorkerInfo>();

    private Queue<SkinMeshInfoSet> cacheQue = new Queue<SkinMeshInfoSet>(12);

    private void Awake()
    {
        Instance.Set(this);
    }

    /// <summary>
    /// maxWorkerNum is set from the argument and then overwritten with 2, so two workers, each with
    /// its own buffers, are queued as free.
    /// </summary>
    public void Init(int combineNumPerFrame)
    {
        UpdateCombineNumPerFrame(combineNumPerFrame);


        maxWorkerNum = 2;
        for (int i = 0; i < maxWorkerNum; i++)
        {
            WorkerInfo wInfo = new WorkerInfo();
            wInfo.tool = new SkinMeshCombineData();
            freeWorkerList.Enqueue(wInfo);
        }
    }

    /// <summary>
    /// Pending tasks are dropped without their callbacks; busy workers are freed back to front so
    /// removals don't shift unvisited entries.
    /// </summary>
    public void Clear()
    {
        taskList.Clear();
        for (int i = workerList.Count - 1; i >= 0; i--)
        {
            PushWorker(workerList[i]);
        }
        workerList.Clear();

        while (cacheQue.Count > 0)
        {
            SkinMeshInfoSet sMesh = cacheQue.Dequeue();
            if (DestroyCache != null)
                DestroyCache(sMesh);
        }

    }

    /// <summary>
    /// Polls busy workers by doneState: 2 fires the callback and frees the worker, 1 waits, and any
    /// other value calls StartCombine again.
    /// </summary>
    private void Update()
    {
        for (int i = 0; i < workerList.Count; i++)
        {
            WorkerInfo wInfo = workerList[i];
            if (wInfo == null || wInfo.taskInfo == null)
            {
                continue;
            }
            else if (wInfo.taskInfo.machine == null)
            {
                PushWorker(wInfo);
                // PushWorker removed this entry from workerList, so stepping back keeps the
                // following worker from being skipped.
                i--;
            }
            else if (wInfo.taskInfo.machine.doneState == 2)
            {
                if(wInfo.taskInfo.callback!=null)
                    wInfo.taskInfo.callback();
                PushWorker(wInfo);
                i--;
            }
            else if(wInfo.taskInfo.machine.doneState == 1)
            {
                continue;
            }
            else
            {
                StartCombine(wInfo);
            }
        }

        // Assignment comes after polling, so a new task's first StartCombine runs on the next
        // frame; at most one task is assigned per frame.
        if (taskList.Count > 0 && freeWorkerList.Count > 0)
        {
            TaskInfo task = taskList[0];
            WorkerInfo worker = PullWorker();
            worker.taskInfo = task;
            taskList.RemoveAt(0);
        }
    }

    public void AddTask(CharacterCombineCustom machine, WorkCallback callback)
    {
        if (machine == null)
        {
            return;
        }
        TaskInfo task = new TaskInfo();
        task.machine = machine;
        task.callback = callback;
        taskList.Add(task);
    }

    public void DeleteTask(CharacterCombineCustom machine)
    {
        for (int i = 0; i < taskList.Count; i++)
        {
            // Only the first queued task for this machine is removed; a task already on a worker
            // is untouched.
            if (taskList[i].machine.Equals(machine))
            {
                taskList.Remove(taskList[i]);
                break;
            }

        }
    }

    /// <summary>
    /// maxWorkerNum is read only by the loop in Init, so calling this later adds no workers.
    /// </summary>
    public void UpdateCombineNumPerFrame(int combineNumPerFrame)
    {
        maxWorkerNum = combineNumPerFrame;
    }

    private void StartCombine(WorkerInfo info)
    {
        if (info.taskInfo.machine == null)
        {
            return;
        }
        info.taskInfo.machine.OnStartCombine(info.tool);
    }

    /// <summary>
    /// Returns null when no worker is free; Update checks the free queue first.
    /// </summary>
    private WorkerInfo PullWorker()
    {
        if (freeWorkerList.Count <= 0)
        {
            return null;
        }
        WorkerInfo wInfo = freeWorkerList.Dequeue();
        workerList.Add(wInfo);
        return wInfo;
    }

    private void PushWorker(WorkerInfo wInfo)
    {
        if (wInfo == null || workerList.Count <= 0)
        {
            return;
        }

        // Buffers are zeroed so the next task starts from empty arrays and zero counts.
        ResetSkinMeshCombineData(wInfo.tool);
        wInfo.taskInfo = null;
        freeWorkerList.Enqueue(wInfo);
        workerList.Remove(wInfo);
    }

    private void ResetSkinMeshCombineData(SkinMeshCombineData data)
    {
        if (data == null)
        {
            return;
        }
        Array.Clear(data.bones, 0, data.bones.Length);
        Array.Clear(data.bindPoses, 0, data.bindPoses.Length);
        Array.Clear(data.tris, 0, data.tris.Length);
        Array.Clear(data.verts, 0, data.verts.Length);
        Array.Clear(data.norms, 0, data.norms.Length);
        Array.Clear(data.uvs, 0, data.uvs.Length);
        Array.Clear(data.weights, 0, data.weights.Length);
        Array.Clear(data.count, 0, data.count.Length);
    }

    public void UpdateCacheQue(SkinMeshInfoSet set)
    {
        if (set == null || cacheQue == null)
            return;

        // The queue grows to 21 sets, then holds there. At 21 sets the oldest is dequeued and
        // destroyed, leaving 20, and the new set brings it back to 21.
        if (cacheQue.Count > 20)
        {
            SkinMeshInfoSet cacheSet = cacheQue.Dequeue();
            if(DestroyCache!=null)
                DestroyCache(cacheSet);
            cacheQue.Enqueue(set);
        }
        else
        {
            cacheQue.Enqueue(set);
        }
    }


    /// <summary>
    /// Pairs a machine with the callback fired once its doneState reaches 2.
    /// </summary>
    public class TaskInfo
    {
        public CharacterCombineCustom machine;
        public WorkCallback callback;
    }

    /// <summary>
    /// taskInfo is null while the worker is free; tool stays with the worker across tasks.
    /// </summary>
    public class WorkerInfo
    {
        public TaskInfo taskInfo;
        public SkinMeshCombineData tool;
    }

    public delegate void WorkCallback();
}
