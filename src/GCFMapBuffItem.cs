/*
 * Minimap icon for a buff that stays visible with a countdown while it is marked dead. It reuses
 * the base item's positioning by opening it with a blank GVGMapConfigTpl and camp 0. It overrides
 * SetSurvive so a dead buff with a positive countDown stays shown and runs a counting timer keyed
 * by objectID.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// GCFMapBuffItem. 地图上的buff对象
/// </summary>
public class GCFMapBuffItem : GCFMapObjectItem {
    private Text textTime;
    private GCFBufferData buff;
    protected override void OnInit() {
        base.OnInit();
        textTime = gameObject.FindChild<Text>(string.Empty);
    }

    protected override void OnOpen(params object[] args) {
        if (!isOpened) {
            if (args.Length != 1) {
                LogSystem.Log("GCFMapBuffItem OpenParam Error");
                Hide();
            }
            // buff must be assigned before base.OnOpen, because the base open calls ObjectUpdate
            // and then this class's SetSurvive, which reads buff.countDown.
            buff = args[0] as GCFBufferData;
            gameObject.SetActive(false);
            if (buff != null) {
                base.OnOpen(new GVGMapConfigTpl(), buff.x, buff.z, 0, buff.dead, buff.objectID, GCFObjTypes.GVG_OBJ_TYPE_BUFF);
            }
        }
    }

    protected override void OnRefresh(params object[] args) {
        if (args.Length != 1) {
            LogSystem.Log("GCFMapBuffItem RefreshParam Error");
            Hide();
        }
        GCFBufferData temp = args[0] as GCFBufferData;
        BuffUpdate(temp);
    }

    protected override void OnClose() {
        base.OnClose();
        buff = null;
        // Stops the countdown under the same key SetSurvive used.
        TimerManager.Destroy(UtilTools.StringBuilder("MapBufferData", objectID));
        PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_GCFMapBuffItem, gameObject);
    }

    public void BuffUpdate(GCFBufferData nBuff) {
        buff = nBuff;
        // Camp is always 0 for buffs; only position and the dead flag change.
        base.ObjectUpdate(buff.x, buff.z, 0, buff.dead);
    }

    /// <summary>
    /// 消失和出现 根据是死亡状态
    /// </summary>
    /// <param name="nDead">0 alive 1 dead</param>
    protected override void SetSurvive(int nDead) {
        dead = nDead;
        // Unlike the base version, this runs on every update, not only when the flag changes.
        if (dead == 1) {
            gameObject.SetActive(buff.countDown > 0);
            if (buff.countDown > 0) {
                textTime.gameObject.SetActive(true);
                TimerManager.AddTimerCount(UtilTools.StringBuilder("MapBufferData", objectID), buff.countDown, RefreshCountDown);
            }
        } else {
            gameObject.SetActive(true);
            textTime.gameObject.SetActive(false);
            TimerManager.Destroy(UtilTools.StringBuilder("MapBufferData", objectID));
        }
    }

    /// <summary>
    /// Timer callback with the remaining count: positive values are formatted by
    /// ConvertSecsToMinute, and at zero the text is hidden.
    /// </summary>
    private void RefreshCountDown(int count, params object[] args) {
        if (textTime != null) {
            if (count > 0) {
                textTime.text = UtilTools.ConvertSecsToMinute(count);
            } else {
                textTime.gameObject.SetActive(false);
            }
        }
    }
}
