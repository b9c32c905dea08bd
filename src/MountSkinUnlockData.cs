/*
 * Returns the unlock conditions keyed by the given skin ID (the SkinID attribute), or null when no
 * row has that key.
 */
using static LogSystem;
using System.Xml.Serialization;
using UnityEngine;


public class MountSkinUnlockData : TemplateDict<string, MountSkinUnlockTpl>
{
    public MountSkinUnlockTpl GetUnlockSkin(string skinId)
    {
        if (HasTemplate(skinId))
            return GetTemplate(skinId);
        return null;
    }

    
}
