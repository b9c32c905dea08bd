/*
 * Returns the unlock row keyed by the given skill ID, or null when no such row exists.
 */
using static LogSystem;
using System.Xml.Serialization;
using UnityEngine;


public class MountSkillUnlockData : TemplateDict<string,MountSkillUnlock>
{
    public MountSkillUnlock GetMountSkillUnlockConfig(string id)
    {
        if (HasTemplate(id))
            return GetTemplate(id);
        return null;
    }
}
