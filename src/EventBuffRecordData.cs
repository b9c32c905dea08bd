/*
 * Tracks the timed double-experience event buff. Every row is stored under the single key in
 * buffKey, and the matching buff template is attached to each loaded item. When the row is added,
 * removed, or has its end time in column 1 changed, the item is forwarded to the player main panel
 * if that panel exists, so the UI can show, update or clear the buff.
 */
using UnityEngine;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;

/// <summary>
/// 升级经验buff
/// </summary>
public  struct EventBuffRecordItem
{
    public RecordItem Values;
    /// <summary>
    /// Filled by LoadRowData from the BufferClientData template looked up by buffKey, not from the
    /// row itself.
    /// </summary>
    public BufferClinet buffClient;
    /// <summary>
    /// buff类型
    /// </summary>
    public int type
    {
        get
        {
            return VarListHelper.GetInt32(Values.m_pValues, 0);
        }
        set
        {
            VarListHelper.SetInt32(Values.m_pValues, 0, value);
        }
    }

    /// <summary>
    /// buff结束时间
    /// </summary>
    public long endTime
    {
        get
        {
            return VarListHelper.GetInt64(Values.m_pValues, 1);
        }
        set
        {
            VarListHelper.SetInt64(Values.m_pValues, 1, value);
        }
    }

    public float remianTime
    {
        get
        {
            var currTime = UtilTools.tick;
            // Difference between the end time and UtilTools.tick, in whatever unit both use. For
            // example, endTime 5000 and tick 3000 give 2000, and the value goes negative once the
            // end time has passed.
            var remianTime = endTime - currTime;
            return remianTime;
        }
    }

    public static int GetFieldCount()
    {
        return 2;
    }
}

public class EventBuffRecordData : RecordData<string, EventBuffRecordItem>
{
    /// <summary>
    /// GetKey ignores the row and returns this value, so every row maps to the same key.
    /// </summary>
    public string buffKey = "Buff_DoubleEXP_001";
    public EventBuffRecordData() {
    }

    public override int GetCols() {
        return EventBuffRecordItem.GetFieldCount();
    }

    public override string GetKey(GameTable table, int nRow) {
        return buffKey;
    }

    public override void OnRecordRemovRow(CGameObject obj, GameTable table, int nRow)
    {
        EventBuffRecordItem value;
        // Read before the base removal runs, so the panel still receives the buff being removed.
        if (datas.TryGetValue(buffKey, out value))
        {
            if (UIManager.HasPanel<PlayerMainPanel>())
            {
                UIManager.GetPanelScript<PlayerMainPanel>().EventBuffRemoveCallBack(value);
            }
        }
        
            base.OnRecordRemovRow(obj, table, nRow);
    }
    public override void OnRecordNewRow(CGameObject obj, GameTable table, int nRow) {
        base.OnRecordNewRow(obj, table, nRow);
		if (UIManager.HasPanel<PlayerMainPanel>())
		{
			UIManager.GetPanelScript<PlayerMainPanel>().EventBuffAddCallBack(datas[buffKey]);
		}
    }

    public override void OnRecordValueChanged(CGameObject obj, GameTable table, int nRow, int nCol) {
        base.OnRecordValueChanged(obj, table, nRow, nCol);
		EventBuffRecordItem  value;
		// Only column 1, the end time, triggers the changed callback; type changes do not.
		if (nCol == 1 && datas.TryGetValue(buffKey, out value)) 
		{
			if (UIManager.HasPanel<PlayerMainPanel>())
			{
				UIManager.GetPanelScript<PlayerMainPanel>().EventBuffChangedCallBack(value);
			}
		}
    }

    public override bool LoadRowData(ref EventBuffRecordItem item, GameTable table, int nRow) {
        item = new EventBuffRecordItem();
        var ptr = table.GetRow(nRow);
        item.Values.Attach(ptr);
        item.buffClient = TemplateManager.GetTemplateData<BufferClientData>().GetTemplate(buffKey);
        if (ptr == null || ptr.GetCount() < GetCols()) {
            return false;
        }
        return true;
    }
}
