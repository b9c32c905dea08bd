/*
 * Declares an int-keyed table of NationOfficialActivityTpl rows; its Init only runs the base
 * loading.
 */
using static LogSystem;
using System.Xml.Serialization;
using UnityEngine;
public class NationOfficialActivityData : TemplateDict<int, NationOfficialActivityTpl>
{
    public override void Init()
    {
        base.Init();
    }
}
