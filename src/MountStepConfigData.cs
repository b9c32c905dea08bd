/*
 * Indexes mount step configs by step number. When a requested step has no row, it logs an error
 * and returns null. Init and OnRowFinished only call the base class.
 */
using static LogSystem;
using System.Xml.Serialization;
using UnityEngine;


public class MountStepConfigData : TemplateDict<int,MountStepConfigTpl>
{
    public int totalSteps = 0;

    public override void Init()
    {
        base.Init();
    }
    
    public MountStepConfigTpl GetMountStepConfig(int step)
    {
        if (HasTemplate(step))
            return GetTemplate(step);
        // Callers must still handle the null that follows this log call.
        LogSystem.LogError(" Dont have MountStepConfig!  Sure this id TopLevel!   Step："+step);
        return null;
    }

    protected override void OnRowFinished(MountStepConfigTpl template)
    {
        base.OnRowFinished(template);
    }
}
