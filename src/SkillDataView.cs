/*
 * Mirrors the player skill view into skillInfoDic, keyed by each object's Config value, and keeps
 * only skills that ObjectManager.mRole.IsMainRoleSkill accepts. After RegistViewCallback, view
 * events update that cache and fire callback lists: unlock when a skill is first cached, add when
 * its template index is below 5, modify on any property change of a cached skill, and remove
 * before a skill leaves the cache. OnChangedScene rebuilds the cache from the live view for a role
 * of level 1 or lower, replaying remove and then unlock and add notifications.
 */
using Galletro.Client.Core.Util;
using System.Collections.Generic;
using Galletro.Client.Logic;
using FENVETEC.Framework;
using System;
using DG.Tweening;
using Galletro.Client.Core;
using Galletro.Client.Data;
using Galletro;
using Galletro.Client.Core.Event;

public class SkillDataViewObjectItem
{
    public string skillID;
    public int level;
 
    public Skill skillTpl;

    public SkillDataViewObjectItem()
    {
    }

    /// <summary>
    /// True only for a real level increase. Level 3 with lv 4 gives true, lv 3 gives false, and
    /// either value at 0 gives false.
    /// </summary>
    public bool Upgrade(int lv)
    {
        if (level == 0 || lv == 0)
        {
            return false;
        }

        if (lv > level)
        {
            return true;
        }

        return false;
    }
}

public class SkillDataView : DataViewListener
{
    /// <summary>
    /// Keyed by Config. An entry exists only for skills accepted as main-role skills.
    /// </summary>
    public Dictionary<string, SkillDataViewObjectItem> skillInfoDic = new Dictionary<string, SkillDataViewObjectItem>();
    public UserDelegate skillUnLockCallBack = new UserDelegate();

    private UserDelegate skillModifyCallBack = new UserDelegate(); 
    private UserDelegate skillRemoveCallBack = new UserDelegate();
    private UserDelegate skillAddCallBack = new UserDelegate();

    public SkillDataView()
    {
    }

    public void RegistSkillAddCallBack(UserDelegate.OnCallBack callBack)
    {
        if (callBack != null)
        {
            skillAddCallBack.AppendCalls(callBack);
        }
    }

    public void UnRegistSkillAddCallBack(UserDelegate.OnCallBack callBack)
    {
        if (callBack != null)
        {
            skillAddCallBack.ClearCalls();
        }
    }

    public void RegistSkillUnLockCallBack(UserDelegate.OnCallBack callBack)
    {
        if (callBack != null)
        {
            skillUnLockCallBack.AppendCalls(callBack);
        }
    }

    public void UnRegistSkillUnLockCallBack(UserDelegate.OnCallBack callBack)
    {
        if (callBack != null)
        {
            skillUnLockCallBack.ClearCalls();
        }
    }

    public void RegistSkillModifyCallBack(UserDelegate.OnCallBack callBack)
    {
        if (callBack != null)
        {
            skillModifyCallBack.AppendCalls(callBack);
        }
    }

    public void UnRegistSkillModifyCallBack(UserDelegate.OnCallBack callBack)
    {
        if (callBack != null)
        {
            skillModifyCallBack.ClearCalls();
        }
    }


    public void RegistSkillRemoveCallBack(UserDelegate.OnCallBack callBack)
    {
        if (callBack != null)
        {
            skillRemoveCallBack.AppendCalls(callBack);
        }
    }

    public void UnRegistSkillRemoveCallBack(UserDelegate.OnCallBack callBack)
    {
        if (callBack != null)
        {
            skillRemoveCallBack.ClearCalls();
        }
    }


    public void RegistViewCallback()
    {
        Instance.Get<ViewSystem>().RegistViewCallback(((int)ViewType.VIEW_PLAYER_SKILL).ToString(), this);
    }

    public void UnRegistViewCallback()
    {
        Instance.Get<ViewSystem>().UnRegistViewCallback(((int)ViewType.VIEW_PLAYER_SKILL).ToString(), this);
    }

    public void OnChangedScene()
    {
        // Only a role at level 1 or below is rebuilt; higher-level roles keep the cache as it is.
        if (ObjectManager.mRole.mLevel > 1)
        {
            return;
        }
        // Every cached skill is reported as removed before the cache is emptied, so listeners can
        // drop whatever they built for it.
        foreach (var item in skillInfoDic)
        {
            if (skillRemoveCallBack != null)
            {
                skillRemoveCallBack.ExecuteCalls(item.Value);
            }

        }
        skillInfoDic.Clear();

        var view = Instance.Get<Game>().GetCore().GetView(((int)ViewType.VIEW_PLAYER_SKILL).ToString());
        if (view != null)
        {
            var viewObjList = view.GetObjectList();
            for (int i = 0; i < viewObjList.Count; i++)
            {
                // Rebuilding through on_view_addObject fires the unlock and add callbacks again
                // for each skill found.
                on_view_addObject(((int)ViewType.VIEW_PLAYER_SKILL).ToString(), viewObjList[i].GetIdent());
            }
        }
    }

    public override void on_view_addObject(string view_id, string obj_index)
    {
        base.on_view_addObject(view_id, obj_index);

        IGameObject itemObj = Instance.Get<Game>().GetCore().GetView(view_id).GetObject(obj_index);
        string strTemplateKey = string.Empty;
        itemObj.QueryPropString("Config", ref strTemplateKey);

        int level = 0;
        itemObj.QueryPropInt("Level", ref level);
     
        // A skill already in the cache only has its level updated and fires no callback.
        if (skillInfoDic.ContainsKey(strTemplateKey))
        {
            skillInfoDic[strTemplateKey].level = level;
        }
        else
        {
                if (ObjectManager.mRole.IsMainRoleSkill(strTemplateKey))
                {
                    SkillDataViewObjectItem itemInfo = new SkillDataViewObjectItem();

                    itemInfo.skillTpl = ObjectManager.mRole.GetSkillInfo(strTemplateKey);
                    itemInfo.skillID = strTemplateKey;
                    itemInfo.level = level;
                    skillInfoDic.Add(strTemplateKey, itemInfo);

                    if (skillUnLockCallBack != null)
                    {
                        skillUnLockCallBack.ExecuteCalls(itemInfo);
                    }
                    // Without a template the skill stays cached and unlocked, but add is skipped
                    // because its index cannot be checked.
                    if (itemInfo.skillTpl == null)
                        return;

                    // Template indexes below 5 trigger add: index 4 fires it, index 5 does not.
                    if (itemInfo.skillTpl.index < 5)
                    {
                        if (skillAddCallBack != null)
                        {
                            skillAddCallBack.ExecuteCalls(itemInfo);
                        }
                    }
                }
        }
    }

    public override void on_view_removeObject(string view_id, string obj_index)
    {
        // The object is read from the view because the cache is keyed by Config, not by obj_index.
        // If it can no longer be found, nothing is removed.
        IGameObject itemObj = Instance.Get<Game>().GetCore().GetView(view_id).GetObject(obj_index);

        if (itemObj == null)
        {
            return;
        }


        string strTemplateKey = string.Empty;
        if (itemObj.QueryPropString("Config", ref strTemplateKey) && skillInfoDic.ContainsKey(strTemplateKey))
        {
            if (skillRemoveCallBack != null)
            {
                // Listeners receive the cached item before it is removed.
                skillRemoveCallBack.ExecuteCalls(skillInfoDic[strTemplateKey]);
            }
            skillInfoDic.Remove(strTemplateKey);

        }
    }

    public override void on_view_object_prop_changed(IGameObject obj, string strName, VarData value)
    {
        string strTemplateKey = string.Empty;
        int level = 0;

        if (obj.QueryPropString("Config", ref strTemplateKey))
        {
            // Skills not in the cache, including those that are not main-role skills, are ignored.
            if (!skillInfoDic.ContainsKey(strTemplateKey))
            {
                return;
            }

            if (obj.QueryPropInt("Level", ref level))
            {
                skillInfoDic[strTemplateKey].level = level;
            }

          
            // Fires for any property change of a cached skill, not only Level, and passes the
            // Config key rather than the item.
            if (skillModifyCallBack != null)
            {
                skillModifyCallBack.ExecuteCalls(strTemplateKey);
            }
        }
    }

    public override void on_create_view(string view_id, int capacity)
    {
        // Cleared before base runs. PlayerMainPanel is then asked to run InitKeyCode, but only if
        // that panel exists.
        skillInfoDic.Clear();

        base.on_create_view(view_id, capacity);

        if (UIManager.HasPanel<PlayerMainPanel>())
            UIManager.CallPanelFunc<PlayerMainPanel>("InitKeyCode", null, true);
        
    }

    public override void on_delete_view(string view_id)
    {
        base.on_delete_view(view_id);

        skillInfoDic.Clear();
    }

    /// <summary>
    /// 到index天赋
    /// </summary>
    /// <returns>The skill by index.</returns>
    /// <param name="index">Index.</param>
    public SkillDataViewObjectItem GetSkillByIndex(int index)
    {
        if (skillInfoDic.Count == 0)
        {
            return null;
        }

        // Scans in dictionary order and returns the first match, skipping skills that have no
        // template.
        foreach (SkillDataViewObjectItem item in skillInfoDic.Values)
        {
            if (item.skillTpl == null)
                continue;
            if (item.skillTpl.index == index)
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// 所有天赋点数
    /// </summary>
    /// <returns>The skill level.</returns>
    public int GetSkillLevel()
    {
        int level = 0;
        foreach (SkillDataViewObjectItem item in skillInfoDic.Values)
        {
            level += item.level;

        }
        // Subtracts one from the sum: levels 1, 2 and 3 give 5, and an empty cache gives -1.
        return level - 1;
    }

    public SkillDataViewObjectItem GetSkillById(string id)
    {
        SkillDataViewObjectItem item;
        // A null id throws, as Dictionary.TryGetValue does for a null key.
        if (skillInfoDic.TryGetValue(id, out item))
        {
            return item;
        }
        return null;
    }
}
