/*
 * Keeps the player's buffs that are shown on the UI, fed by callbacks from the buffer view once
 * RegistViewCallback has been called. When an object is added, its Config, LifeTime and AddTime
 * are read and its client template is looked up. The entry is stored under its view index only if
 * a template exists and IfShowOnUI is non-zero. It then plays the buff's effect and raises
 * mBuffAdd. A changed AddTime replays the effect and raises mBuffChange, and removal raises
 * mBuffRemove and destroys the effect. Each effect also has a countdown timer that removes it when
 * the count reaches zero.
 */
using UnityEngine;
using System.Collections.Generic;
using Galletro.Client.Logic.Data;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;
using Galletro.Client.Logic;
using Galletro.Client.Logic.Input;
using Galletro.Client.Helpers;
public class BufferDataViewObjectItem
{
    //BUFF ID
    public string bufferID;
    //当前表格位置
    public int objIndex;
    //生命周期
    public int miLifeTime;
    //产生时间
    public long mlAddTime;
    
    public BufferClinet bufferClient;

    public int buffLevel;
    /// <summary>
    /// Remaining time, found by taking the current server ticks from AddTime plus LifeTime and
    /// dividing by 1000; e.g. (10000 + 30000 - 25000) / 1000 = 15. The result goes negative once
    /// the lifetime has passed.
    /// </summary>
    public float remianTime
    {
        get
        {
            long curTime = UtilTools.ServerNowTicks();
            float time = (mlAddTime + miLifeTime - curTime) / 1000f;
            return time;
        }
    }
}
/// <summary>
/// 存放人物BUFF
/// </summary>
public class BufferDataView : DataViewListener
{
    private static Dictionary<string, int> sBuffWithTransTypeTable;
    private static Dictionary<string, int> sBuffWithSpeedRateTable;
    /// <summary>
    /// Keyed by the view object index string, and holds only buffs that have a client template with
    /// IfShowOnUI non-zero.
    /// </summary>
    public Dictionary<string, BufferDataViewObjectItem> buffDataViewObjectItems = new Dictionary<string, BufferDataViewObjectItem>();
    public UserDelegate mBuffChange = new UserDelegate();               //数据有变化的时候通知
    public UserDelegate mBuffAdd = new UserDelegate();                  //BUFF添加的时候通知
    public UserDelegate mBuffRemove = new UserDelegate();               //BUFF移除的时候通知
    /// <summary>
    /// Holds the companion effect name played with "EBuff_Buff01_1", so that DestroyBuffEffect can
    /// remove it later; one field is shared by all buffs.
    /// </summary>
    private string tempBuffID = string.Empty;
    /// <summary>
    /// The view id is the VIEW_BUFFER enum value as a string; UnRegistViewCallback must use the
    /// same key.
    /// </summary>
    public void RegistViewCallback()
    {
        Instance.Get<ViewSystem>().RegistViewCallback(((int)Galletro.CommonDefined.GameViewID.VIEW_BUFFER).ToString(), this);
    }
    
    public void UnRegistViewCallback()
    {
        Instance.Get<ViewSystem>().UnRegistViewCallback(((int)Galletro.CommonDefined.GameViewID.VIEW_BUFFER).ToString(), this);
    }

    public override void on_create_view(string view_id, int capacity)
    {
        
    }

    /// <summary>
    /// Compares the template ID of each stored entry, not the view's bufferID, so buffs hidden from
    /// the UI never match.
    /// </summary>
    public bool IsContainerDebuff(string id)
    {
        foreach (var item in buffDataViewObjectItems)
        {
            if (item.Value.bufferClient.ID.Equals(id))
            {
                return true;
            }
        }
        return false;
    }

    public override void on_view_addObject(string view_id, string obj_index)
    {
        // The base call attaches the property listener, without which on_view_object_prop_changed
        // never fires for this object.
        base.on_view_addObject(view_id, obj_index);
        IGameObject obj = Instance.Get<Game>().GetCore().GetView(view_id).GetObject(obj_index);
        BufferDataViewObjectItem data = new BufferDataViewObjectItem();
        // int.Parse throws if the index string is not numeric.
        data.objIndex = int.Parse(obj_index);
        obj.QueryPropString("Config", ref data.bufferID);
        obj.QueryPropInt("LifeTime", ref data.miLifeTime);
        obj.QueryPropInt64("AddTime", ref data.mlAddTime);
       
        BufferClinet buff = TemplateManager.GetTemplateData<BufferClientData>().GetTemplate(data.bufferID);
        // A buff with no client template is logged and never stored, so its later property changes
        // and removal are ignored.
        if (buff == null)
        {
            LogSystem.LogWarning(new object[]{"zalrebex！！！ 客户端缺少该buff的配置  buffID:" + data.bufferID});
            return;
        }

        if (buff.IfShowOnUI == 0)
            return;

        data.bufferClient = buff;
        // A repeated index keeps the stored entry, and the freshly read values are discarded, but
        // the effect is still replayed and mBuffAdd raised with the stored entry.
        if (!buffDataViewObjectItems.ContainsKey(obj_index))
        {
            buffDataViewObjectItems.Add(obj_index, data);
        }
        else
            data = buffDataViewObjectItems[obj_index];

        PlayBuffEffect(data, data.bufferClient.Resource);
        if (mBuffAdd != null)
            mBuffAdd.ExecuteCalls(data);
          
    }

    public override void on_delete_view(string view_id)
    {
        base.on_delete_view(view_id);
        buffDataViewObjectItems.Clear();
    }

    public override void on_view_removeObject(string view_id, string obj_index)
    {
        BufferDataViewObjectItem data;
        // Only stored entries notify; mBuffRemove runs before the effect is destroyed and the
        // entry removed, so listeners still find it in the dictionary.
        if (buffDataViewObjectItems.TryGetValue(obj_index, out data))
        {
            if (data.bufferClient == null)
                return;

            if (data.bufferClient.IfShowOnUI == 0)
                return;

            if (mBuffRemove != null)
                mBuffRemove.ExecuteCalls(data);

            DestroyBuffEffect(data.bufferClient.Resource);
            buffDataViewObjectItems.Remove(obj_index);
            
        }
       
    }

    public override void on_view_object_prop_changed(IGameObject obj, string strName, VarData value)
    {
        // The object's ident is used as the dictionary key, so only objects that were stored by
        // on_view_addObject under that same string are handled.
        if (!buffDataViewObjectItems.ContainsKey(obj.GetIdent()))
            return;
        
        BufferDataViewObjectItem data = buffDataViewObjectItems[obj.GetIdent()];

        if (data.bufferClient == null)
            return;

        if (data.bufferClient.IfShowOnUI == 0)
            return;

        long time = 0;
        
        // Config and LifeTime only update the stored fields; only a different AddTime restarts the
        // effect timer and notifies, so a LifeTime change alone does not reset the countdown.
        switch (strName)
        {
            case "Config":
                obj.QueryPropString("Config", ref data.bufferID);
                break;
            case "LifeTime":
                obj.QueryPropInt("LifeTime", ref data.miLifeTime);
                break;
            case "AddTime":
                obj.QueryPropInt64("AddTime", ref time);
                if (time != data.mlAddTime)
                {
                    data.mlAddTime = time;
                    PlayBuffEffect(data, data.bufferClient.Resource);
                    if (mBuffChange != null)
                        mBuffChange.ExecuteCalls(data);
                }
                
                break;
        }
    }
    /// <summary>
    /// 播放buff特效
    /// </summary>
    /// <param name="data"></param>
    /// <param name="resID"></param>
    public void PlayBuffEffect(BufferDataViewObjectItem data,string resID)
    {
        // Nothing is played or timed until UtilTools.SynTimer is true.
        if (!UtilTools.SynTimer)
            return;

        // The timer name is the template ID plus "effect", so replaying a buff replaces its
        // countdown with one built from the current remaining time.
        if (TimerManager.IsHaveTimer(data.bufferClient.ID + "effect"))
        {
            TimerManager.Destroy(data.bufferClient.ID + "effect");
        }
        // resID is passed as the timer argument so that BufferCountDown knows which effect to
        // remove.
        TimerManager.AddTimerCount(data.bufferClient.ID + "effect", data.remianTime,new TimerManager.TimerManagerCountHandler(BufferCountDown),resID);
        if(!string.IsNullOrEmpty(resID))
        {
            // This resource also plays a second effect, and its name is kept in tempBuffID for
            // removal.
            if (resID.Equals("EBuff_Buff01_1"))
            {
                tempBuffID = "EBuff_Buff01_2";
                //播放站在身上的buff
                Instance.Get<EffectControl>().PlayEffect(tempBuffID, ObjectManager.mRole, -1, 1, 0);
            }
           
            // For "EBuff_Buff05", the spawned effect starts hidden while the role is playing an
            // animation tagged IdleTag.
            Instance.Get<EffectControl>().PlayEffect(resID, ObjectManager.mRole, -1, 1, 0, delegate(GameObject obj){
                if (resID == "EBuff_Buff05")
                {
                    if (ObjectManager.mRole.ap.IsPlayingAnimTag("IdleTag"))
                    {
                        obj.SetActive(false);
                    }
                    else
                        obj.SetActive(true);
                }
            });
        }
    }

    /// <summary>
    /// args[0] is the resource ID given in PlayBuffEffect; the effect is removed once the count
    /// drops to zero or below.
    /// </summary>
    private void BufferCountDown(int count, params object[] args)
    {
        string resID = args[0] as string;
        if (count <= 0)
        {
            DestroyBuffEffect(resID);
            
        }
    }
    
    /// <summary>
    /// Toggles the "EBuff_Buff05" effect object only while a "Buff_Move_005" buff is stored.
    /// </summary>
    public void SetMoveEffectState(bool active)
    {
        if (!IsContainMoveBuff())
            return;
        GameObject obj = EffectControl.GetEffectObjByEffectName(ObjectManager.mRole, "EBuff_Buff05");
        if (obj != null)
        {
            obj.SetActive(active);
        }
    }

    /// <summary>
    /// Matches on the view's Config value (bufferID), unlike IsContainerDebuff, which matches on
    /// the template ID.
    /// </summary>
    public bool IsContainMoveBuff()
    {
        foreach (var item in buffDataViewObjectItems)
        {
            if (item.Value.bufferID == "Buff_Move_005")
                return true;
        }

        return false;
    }
    /// <summary>
    /// 删除特效
    /// </summary>
    /// <param name="resID"></param>
    private void DestroyBuffEffect(string resID)
    {
        // For "EBuff_Buff01_1", the companion effect stored in tempBuffID is removed first and the
        // field is reset.
        if (!string.IsNullOrEmpty(resID))
        {
            if (resID.Equals("EBuff_Buff01_1"))
            {
                EffectControl.RemoveEffectGo(ObjectManager.mRole, tempBuffID,true);
                tempBuffID = string.Empty;
            }
            
            EffectControl.RemoveEffectGo(ObjectManager.mRole, resID,true);
        }
    }

    private void SetBuffSize(params object[] args)
    {
        GameObject parentGO = args[0] as GameObject;
        if (args.Length == 2)
        {
            string resID = args[1].ToString();
            if (parentGO != null)
            {
                parentGO.transform.localScale = Vector3.one;
                Instance.Get<EffectControl>().AddEffectGo(ObjectManager.mRole, resID, parentGO);
            }
        }
        else
        {
            EffectControl.DestroyEffect(parentGO);
        }
    }

    /// <summary>
    /// Returns the raw Config, LifeTime or AddTime value; for any other name, propValue is left as
    /// it was.
    /// </summary>
    public override void ReadViewObjectProperty(IGameObject obj, string propName, ref object propValue)
    {
        switch (propName)
        {
            case "Config":
                string bufferID = string.Empty;
                obj.QueryPropString("Config", ref bufferID);
                propValue = bufferID;
                break;
            case "LifeTime":
                int lifeTime = 0;
                obj.QueryPropInt("LifeTime", ref lifeTime);
                propValue = lifeTime;
                break;
            case "AddTime":
                long addTime = 0;
                obj.QueryPropInt64("AddTime", ref addTime);
                propValue = addTime;
                break;
        }
    }
}
