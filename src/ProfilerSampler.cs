/*
 * Holds static switches and a stack of samples for profiling. The nested ProfilerSample records a
 * name and, when asked, takes a snapshot of memory figures from the Profiler at construction.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;

public class ProfilerSampler
{
    public static bool enable = true;
    public static bool enableFormatString = false;

    private static Stack<ProfilerSample> sampleStack = new Stack<ProfilerSample>();

    public static void BeginSample(string name, bool logMemory)
    {
    }

    public static void BeginSample(string formatName, bool logMono, params object[] args)
    {
    }

    public static void EndSample()
    {
    }

    internal class ProfilerSample
    {
        public string name;
        public bool logMono;
        public uint totalAllocatedMemory;
        public uint monoUsedSize;
        public uint monoHeapSize;

        /// <summary>
        /// Only when logMono is true are total allocated memory and Mono used and heap sizes read;
        /// otherwise all three fields stay 0.
        /// </summary>
        public ProfilerSample(string name, bool logMono)
        {
            this.name = name;
            this.logMono = logMono;
            if (logMono)
            {
                totalAllocatedMemory = Profiler.GetTotalAllocatedMemory();
                monoUsedSize = Profiler.GetMonoUsedSize();
                monoHeapSize = Profiler.GetMonoHeapSize();
            }
        }
    }
}
