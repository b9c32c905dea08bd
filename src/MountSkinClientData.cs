/*
 * Looks up mount skin display rows by skin ID, returning null for an unknown ID, and hands out the
 * full array of rows from GetAll. Init adds nothing to the base loading.
 */
using static LogSystem;
using System.Xml.Serialization;
using UnityEngine;


public class MountSkinClientData : TemplateDict<string,MountSkinClientTpl>
{
    public override void Init()
    {
        base.Init();

    }

    public MountSkinClientTpl GetMountSkinClient(string skinID)
    {
        if (HasTemplate(skinID))
            return GetTemplate(skinID);
        return null;
    }

    public MountSkinClientTpl[] GetMountSkinClients()
    {
        return GetAll();
    }

}
