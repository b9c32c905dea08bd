/*
 * Looks up NPC client records across three template tables, the ordinary, function and trap NPC
 * tables, always in that order. GetObjectInfo searches each loaded table for a matching script and
 * id. The level and resource lookups read only from the first table whose data is loaded.
 */
using UnityEngine;

public class NPCManager
{
    /// <summary>
    /// 通过脚本调用查询NPC模型ID和资源名称
    /// </summary>
    public static NpcClientTpl GetObjectInfo(string strScript, string strResId)
    {
        // Each table's Query result is held as an NpcClientTpl, so a match from any of the three
        // comes back as that type. The result is null when no loaded table has a record with both
        // the script and the id.
        NpcClientTpl other = null;
        if (TemplateManager.GetTemplateData<NpcClientData>().data != null)
        {
            other = TemplateManager.GetTemplateData<NpcClientData>().Query(tempdata =>
            {
                if (tempdata.Script == strScript && tempdata.ID == strResId)
                {
                    return true;
                }
                return false;
            });
            if (other != null)
            {
                return other;
            }
        }
        if (TemplateManager.GetTemplateData<NpcFuncClientData>().data != null)
        {
            other = TemplateManager.GetTemplateData<NpcFuncClientData>().Query(tempdata =>
            {
                if (tempdata.Script == strScript && tempdata.ID == strResId)
                {
                    return true;
                }
                return false;
            });
            if (other != null)
            {
                return other;
            }
        }
        if (TemplateManager.GetTemplateData<NpcTrapClientData>().data != null)
        {
            other = TemplateManager.GetTemplateData<NpcTrapClientData>().Query(tempdata =>
            {
                if (tempdata.Script == strScript && tempdata.ID == strResId)
                {
                    return true;
                }
                return false;
            });

            if (other != null)
            {
                return other;
            }
        }
        return other;
    }

    public static int GetObjectLevel(string id)
    {
        // The first table with loaded data is the only one consulted, even if the id lives in a
        // later table. 0 comes back only when none of the three tables is loaded.
        if (TemplateManager.GetTemplateData<NpcClientData>().data != null)
        {
            return TemplateManager.GetTemplateData<NpcClientData>().GetTemplate(id).Level;
        }
        else if (TemplateManager.GetTemplateData<NpcFuncClientData>().data != null)
        {
            return TemplateManager.GetTemplateData<NpcFuncClientData>().GetTemplate(id).Level;
        }
        else if (TemplateManager.GetTemplateData<NpcTrapClientData>().data != null)
        {
            return TemplateManager.GetTemplateData<NpcTrapClientData>().GetTemplate(id).Level;
        }
        return 0;
    }

    public static string GetObjectResouce(string id)
    {
        // Uses the same table choice as GetObjectLevel; an empty string comes back only when no
        // table is loaded.
        if (TemplateManager.GetTemplateData<NpcClientData>().data != null)
        {
            return TemplateManager.GetTemplateData<NpcClientData>().GetTemplate(id).Resource;
        }
        else if (TemplateManager.GetTemplateData<NpcFuncClientData>().data != null)
        {
            return TemplateManager.GetTemplateData<NpcFuncClientData>().GetTemplate(id).Resource;
        }
        else if (TemplateManager.GetTemplateData<NpcTrapClientData>().data != null)
        {
            return TemplateManager.GetTemplateData<NpcTrapClientData>().GetTemplate(id).Resource;
        }
        return string.Empty;
    }

    /// <summary>
    /// Plain data holder for an NPC's item, position and npcID.
    /// </summary>
    public class CommonNpcInfo
    {
        public string item;
        public Vector3 pos;
        public float ay;
        public string npcID;
    }
}
