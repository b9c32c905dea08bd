/*
 * Maintains the icons drawn on the guild fight minimap and the short-lived attack and defence
 * alerts over them. OnOpen stores the map configuration and starts a repeating one-second timer
 * under the supplied key. Each OnRefresh creates or updates one icon keyed by object id, with
 * pooled instances handed out by GetMapObjectItem. ShowPrompt raises an alert for a known icon;
 * GetMapPromptItem reuses hidden alerts before taking new ones from the pool, and the timer
 * callback moves expired alerts from the shown list to the hidden list. OnClose stops the timer
 * and closes every icon in both dictionaries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
/// <summary>
/// GCFMap. 小地图
/// </summary>
public class GCFMap : SubPanelLogic {
    /// <summary> 地图参数 </summary>
    private GVGMapConfigTpl mapConfig;
    /// <summary> 查看客户端标志 </summary>
    private bool bSupportPrompt = false;
    /// <summary> 屏蔽上次时间间隔 </summary>
    private float promptLast;
    /// <summary> 物体列表 </summary>
    private DictionaryEx<string, GCFMapObjectItem> dicMapObjectItems = new DictionaryEx<string, GCFMapObjectItem>();
    /// <summary> buff列表 </summary>
    private DictionaryEx<string, GCFMapBuffItem> dicMapBuffItems = new DictionaryEx<string, GCFMapBuffItem>();
    /// <summary> 攻击报警实例 </summary>
    private List<GCFMapPromptItem> listPromptitems4Show = new List<GCFMapPromptItem>();
    /// <summary>
    /// Alerts that have expired and been deactivated, kept for reuse by GetMapPromptItem.
    /// </summary>
    private List<GCFMapPromptItem> listPromptItems4Hide = new List<GCFMapPromptItem>();
    /// <summary> 攻击实例管理时间 </summary>
    private string timeKey = string.Empty;
    protected override void OnInit() {
        base.OnInit();
    }

    protected override void OnOpen(params object[] args) {
        base.OnOpen(args);
        // Setup runs only on the first open, so a repeat open does not register the timer again.
        if (!isOpened) {
            if (args.Length != 2) {
                Hide();
            } else {
                //开启倒计时 类似gc对象池
                timeKey = args[0].ToString();
                mapConfig = args[1] as GVGMapConfigTpl;
                // Every second MapPromptObjectCollect moves expired alerts to the hidden list.
                TimerManager.AddTimerRepeat(timeKey, 1f, MapPromptObjectCollect);
            }
        }
    }

    protected override void OnRefresh(params object[] args) {
        base.OnRefresh(args);
        bool resluelt = false;
        if (args.Length < 1) {
            LogSystem.Log("GCFMap RefreshParams Error");
            Hide();
        }

        // args[0] selects the shape of the rest: a buff sends two entries, every other type six.
        GCFObjTypes type = (GCFObjTypes)args[0];

        if (type == GCFObjTypes.GVG_OBJ_TYPE_BUFF) {
            if (args.Length != 2) {
                return;
            }
            GCFBufferData buff = args[1] as GCFBufferData;
            if (buff == null) {
                return;
            }
            // Buff icons share the dictionary with other icons; if the id belongs to a non-buff
            // icon the cast yields null and the refresh is dropped.
            GCFMapBuffItem item = GetMapObjectItem(buff.objectID, buff.type, out resluelt) as GCFMapBuffItem;
            if (item == null) {
                return;
            }
            // New instances are registered and opened; existing ones only receive the new data.
            if (resluelt) {
                dicMapObjectItems[buff.objectID] = item;
                item.Open(buff);
            } else {
                item.Refresh(buff);
            }
        } else {
            if (args.Length != 6) {
                return;
            }
            // Expected order is type, object id, x, y, camp, dead flag; the casts need the boxed
            // values to be exactly float and int.
            string objectID = args[1].ToString();
            float x = (float)args[2];
            float y = (float)args[3];
            int camp = (int)args[4];
            int dead = (int)args[5];
            GCFMapObjectItem item = GetMapObjectItem(objectID, type, out resluelt);
            //阵营0 是血月标志  固定不动 屏蔽删除
            if (item != null) {
                if (resluelt) {
                    // A boss that is already dead when first seen is closed at once and never
                    // shown or kept.
                    if (dead == 1 && type == GCFObjTypes.GVG_OBJ_TYPE_BOSS) {//hp==0 或dead=1
                        item.Close();
                        dicMapObjectItems.Remove(objectID);
                        //单个boss销毁
                        return;
                    }
                    dicMapObjectItems[objectID] = item;
                    item.Open(mapConfig, x, y, camp, dead, objectID, type);
                } else {
                    item.Refresh(x, y, camp, dead);
                }
            }
        }
    }
    protected override void OnClose() {
        base.OnClose();
        // Stops the alert collection timer before the icons are released.
        TimerManager.Destroy(timeKey);
        if (dicMapObjectItems != null) {
            foreach (KeyValuePair<string, GCFMapObjectItem> pair in dicMapObjectItems) {
                pair.Value.Close();
            }
            dicMapObjectItems.Clear();
        }
        if (dicMapBuffItems != null) {
            foreach (KeyValuePair<string, GCFMapBuffItem> pair in dicMapBuffItems) {
                pair.Value.Close();
            }
            dicMapBuffItems.Clear();
        }
    }
    /// <summary>
    /// 获取地图显示对象实例 
    /// </summary>
    /// <param name="uid"></param>
    /// <param name="type">类型 门，基地，复活点 炮台 boss 小人</param>
    /// <param name="reslut"></param>
    /// <returns></returns>
    private GCFMapObjectItem GetMapObjectItem(string uid, GCFObjTypes type, out bool reslut) {
        GCFMapObjectItem item = null;
        // TryGetValue leaves item null for an unknown id, which is the signal to create one.
        dicMapObjectItems.TryGetValue(uid, out item);
        if (item == null) {
            if (type == GCFObjTypes.GVG_OBJ_TYPE_BUFF) {
                // Buff ids get the buff prefab so the cast in OnRefresh finds a GCFMapBuffItem;
                // all other types share the object prefab.
                item = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_GCFMapBuffItem).GetComponent<GCFMapObjectItem>();
            }else {
                item = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_GCFMapObjectItem).GetComponent<GCFMapObjectItem>();
            }
            // True tells the caller the item is new and still needs Open and registering.
            reslut = true;
            item.transform.AttachTo(transform);
        }else {
            reslut = false;
        }
        return item;
    }
    /// <summary>
    /// 获取攻击防守报警UI 对象
    /// </summary>
    /// <param name="type">攻击或防守</param>
    /// <param name="uid">建筑ID</param>
    /// <returns></returns>
    private GCFMapPromptItem GetMapPromptItem(GCFPromptObjType type, string uid) {
        GCFMapPromptItem item = null;
        int count = listPromptItems4Hide.Count;
        int index = -1;
        if (count > 0) {
            for (int i = 0; i < count; i++) {
                // First choice is an expired alert whose Equals matches the requested type.
                if (listPromptItems4Hide[i] != null && listPromptItems4Hide[i].Equals(type)) {
                    item = listPromptItems4Hide[i];
                    index = i;
                    break;
                }
            }
        }
        //从池子中提取出对象
        if (index < 0) {
            // With nothing to reuse, a new alert comes from the pool unless a shown alert already
            // Equals this uid, in which case item stays null and null is returned.
            bool hasItem = false;
            count = listPromptitems4Show.Count;
            for (int i = 0; i < count; i++) {
                if (listPromptitems4Show[i] != null && listPromptitems4Show[i].Equals(uid)) {
                    hasItem = true;
                    break;
                }
            }
            if (!hasItem) {
                //池子中取
                item = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_GCFMapPromptItem).GetComponent<GCFMapPromptItem>();
                item.transform.AttachTo(transform);
            }
        } else {
            // A reused alert leaves the hidden list here and rejoins the shown list below.
            listPromptItems4Hide.RemoveAt(index);
        }
        //开启并送入显示队列中
        if (item != null) {
            item.Open(promptLast, type, uid);
            listPromptitems4Show.Add(item);
        }
        return item;
    }
    /// <summary>
    /// 攻击防守报警UI 对象回收处理
    /// </summary>
    /// <param name="args"></param>
    private void MapPromptObjectCollect(params object[] args) {
        // Walks backwards so RemoveAt does not shift entries still to be checked.
        int count = listPromptitems4Show.Count;
        if (count > 0) {
            //遍历 
            for (int i = count - 1; i >= 0; i--) {
                //报警UI超时没被刷新则放入隐藏队列 并从当前显示队列中移除
                if (listPromptitems4Show[i] != null && listPromptitems4Show[i].CanHide()) {
                    listPromptItems4Hide.Add(listPromptitems4Show[i]);
                    listPromptitems4Show.RemoveAt(i);
                }
            }
        }
    }
    /// <summary>
    /// 高亮xy的对象 
    /// </summary>
    /// <param name="uid"></param>
    public void ShowPrompt(string uid) {
        if (!bSupportPrompt) {
            return;
        }
        // 高亮xy的对象 
        if(dicMapObjectItems.ContainsKey(uid)) { 
            GCFMapObjectItem item = dicMapObjectItems[uid];
            if(item != null) {
                GCFPromptObjType type = GCFPromptObjType.ATTACK;
                // An icon in the role's own camp raises a defence alert, any other camp an attack
                // alert.
                if (UtilTools.RelaSameCampByRole(item.Camp)) {
                    //与我同阵营
                    type = GCFPromptObjType.DEFENSE;
                }
                GCFMapPromptItem promptItem = GetMapPromptItem(type, uid);
                // Null means an alert for this uid is already shown; otherwise the alert is placed
                // at the icon's X and Z values.
                if (promptItem != null) {
                    promptItem.Refresh(item.X, item.Z, uid);
                }
            }
        }
    }
}
