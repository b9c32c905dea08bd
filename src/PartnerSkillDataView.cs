/*
 * Tracks partner skill levels as a map from skill id to level and tells subscribers when one
 * changes. on_create_view creates or empties the map, then add and property-change callbacks read
 * Config and Level from the object, write them into the map and call the registered UserDelegate
 * callbacks with the id and level. on_create_view has to run first because the other handlers use
 * the map without a null check. GetPartnerSkillLevel returns -1 when the id is unknown.
 */
using Galletro.Client.Core;
using System.Collections.Generic;
public class PartnerSkillDataView : DataViewListener
{
    public void RegistViewCallback()
    {
        Instance.Get<ViewSystem>().RegistViewCallback("14", this);
    }
    public void UnRegistViewCallback()
    {
        Instance.Get<ViewSystem>().UnRegistViewCallback("14", this);
    }

    /// <summary>
    /// Null until the first on_create_view; after that it is emptied rather than replaced.
    /// </summary>
    public Dictionary<string, int> partnerSkills;  //<skillID, skillLevel>
    UserDelegate onSkillInfoChangedFunc = new UserDelegate();
    public override void on_create_view(string view_id, int capacity)
    {
        base.on_create_view(view_id, capacity);
        if (partnerSkills == null)
        {
            partnerSkills = new Dictionary<string, int>();
        }
        else
        {
            partnerSkills.Clear();
        }
    }
    public override void on_view_addObject(string view_id, string obj_index)
    {
        base.on_view_addObject(view_id, obj_index);
        IGameObject vObj = Instance.Get<Galletro.Client.Logic.Game>().GetCore().GetView(view_id).GetObject(obj_index);
        string strSkillID = string.Empty;
        vObj.QueryPropString("Config", ref strSkillID);
        int iSkillLevel = 0;
        vObj.QueryPropInt("Level", ref iSkillLevel);
        // Writing by key lets a repeated add overwrite the level instead of throwing.
        if (partnerSkills.ContainsKey(strSkillID))
        {
            partnerSkills[strSkillID] = iSkillLevel;
        }
        else
        {
            partnerSkills.Add(strSkillID, iSkillLevel);
        }
        onSkillInfoChangedFunc.ExecuteCalls(strSkillID, iSkillLevel);
     }

     public override void on_view_object_prop_changed(IGameObject obj, string strName, Galletro.Client.Core.Util.VarData value)
     {
         base.on_view_object_prop_changed(obj, strName, value);
         string strSkillID = string.Empty;
         obj.QueryPropString("Config", ref strSkillID);
         int iSkillLevel = 0;
         obj.QueryPropInt("Level", ref iSkillLevel);
         if (partnerSkills.ContainsKey(strSkillID))
         {
             partnerSkills[strSkillID] = iSkillLevel;
         }
         else
         {
             partnerSkills.Add(strSkillID, iSkillLevel);
         }
         // The map is refreshed on any property change, but callbacks fire only when Config or
         // Level changed.
         if (strName == "Config" || strName == "Level")
         {
             onSkillInfoChangedFunc.ExecuteCalls(strSkillID, iSkillLevel);
         }
     }

    public void RegistOnSkillInfoChangedCallBack(UserDelegate.OnCallBack callback)
    {
        if (onSkillInfoChangedFunc != null)
        {
            onSkillInfoChangedFunc.AppendCalls(callback);
        }
    }
    public void UnRegistOnSkillInfoChangedCallBack(UserDelegate.OnCallBack callback)
    {
        if (onSkillInfoChangedFunc != null)
        {
            onSkillInfoChangedFunc.RemoveCalls(callback);
        }
    }

    /// <summary>
    /// -1 covers both a view not yet created and an unknown skill id.
    /// </summary>
    public int GetPartnerSkillLevel(string skillID)
    {
        if (partnerSkills != null)
        {
            if (partnerSkills.ContainsKey(skillID))
            {
                return partnerSkills[skillID];
            }
        }
        return -1;
    }
}
