/*
 * Looks up a skill level config by its combined skill-and-level key, and returns null when the key
 * is absent instead of failing.
 */
using static LogSystem;
using System.Xml.Serialization;
using UnityEngine;


public class MountSkillConfigData : TemplateDict<string, MountSkillConfig>
{
    public MountSkillConfig GetMountSkillConfig(string id)
    {
        if (HasTemplate(id))
            return GetTemplate(id);
        return null;
    }
}
