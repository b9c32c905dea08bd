/*
 * Tracks per-award reward states for dynamic activities, keyed by "activityId_awardId" built from
 * columns 0 and 1. It combines these states with the activity configuration in
 * MessageHandler.welfareDic to work out award states and red-dot flags. Changes to column 2, the
 * state, notify callbacks registered through RegistStateChangedCallBack with the row key.
 * GetBtnState scans every key of one activity and reports 1 as soon as one award qualifies, and
 * ShowCumulatePay builds on it for activity 8 together with the role's total pay.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;

public class DynamicActivityRecordData : RecordData<string, DynamicActivityRecordItem>
{
	// Row state values; 3 is the claimable state that GetBtnState looks for.
	public enum ActivityState { COULD_NOT_GET = 1, HAD_GETTED = 2, CAN_GET = 3 }

	/// <summary>
	/// Private, so subscribers go through the Regist/UnRegist pair; callbacks receive the composite
	/// row key as their argument.
	/// </summary>
	private UserDelegate StateChangedCallBack = new UserDelegate();
	public DynamicActivityRecordData() {
    }

	public void RegistStateChangedCallBack(UserDelegate.OnCallBack callback){
		StateChangedCallBack.AppendCalls(callback);
    }
	public void UnRegistStateChangedCallBack (UserDelegate.OnCallBack callback){
        StateChangedCallBack.RemoveCalls(callback);
    }

    public override int GetCols()
    {
        return DynamicActivityRecordItem.GetFieldCount();
    }

    /// <summary>
    /// 主键ID = 活动ID_奖励ID
    /// </summary>
    public override string GetKey(GameTable table, int nRow)
    {
        int id = 0;
        table.GetInt(nRow, 0, ref id);
        int awardID = 0;
        table.GetInt(nRow, 1, ref awardID);
       // Example: activity 8 and award 3 give the key "8_3". GetAwardState and GetBtnState rebuild
       // keys in this same format.
       return UtilTools.StringBuilder(id, "_", awardID);
    }

    public override void OnRecordNewRow(CGameObject obj, GameTable table, int nRow)
    {
        base.OnRecordNewRow(obj, table, nRow);
    }

    public override void OnRecordValueChanged(CGameObject obj, GameTable table, int nRow, int nCol)
    {
        base.OnRecordValueChanged(obj, table, nRow, nCol);
        // Column 2 holds the state, so only state changes are broadcast.
        if (nCol == 2)
        {
			StateChangedCallBack.ExecuteCalls(GetKey(table,nRow));
        }
    }

    public override bool LoadRowData(ref DynamicActivityRecordItem item, GameTable table, int nRow)
    {
        item = new DynamicActivityRecordItem();
        var ptr = table.GetRow(nRow);
        item.Values.Attach(ptr);
        if (ptr == null || ptr.GetCount() < GetCols())
            return false;
        return true;
    }

	/// <summary>
	/// 根据活动ID和奖励ID获取奖励状态
	/// </summary>
	/// <returns>奖励状态</returns>
	/// <param name="acID">活动ID</param>
	/// <param name="awardID">奖励ID</param>
	public int GetAwardState(int acID,int awardID)
	{
		// Returns 0 when the activity has no configuration entry or no row for that award;
		// otherwise it returns the stored state, e.g. 3 for claimable.
		if (MessageHandler.welfareDic.ContainsKey(acID)) {
			var key = UtilTools.StringBuilder(acID,"_",awardID);
			if (datas.ContainsKey(key)) {
				var info = datas[key];
				return info.state;
			} else {
				return 0;
			}
		} else {
			return 0;
		}
	}
    /// <summary>
    /// 根据活动ID和奖励ID获取活动奖励配置
    /// </summary>
    /// <param name="id">活动类型</param>
    /// <param name="awardID">奖励ID</param>

    private WelfareAward GetAwardByID(int id ,int awardID)
    {
        if (MessageHandler.welfareDic.ContainsKey(id))
        {
            // Linear search of the activity's configured award list; null when either the activity
            // or the award ID is not configured.
            for (int i = 0; i < MessageHandler.welfareDic[id].awardList.Count; i++)
            {
                if (MessageHandler.welfareDic[id].awardList[i].ID == awardID)
                    return MessageHandler.welfareDic[id].awardList[i];
            }
        }
        return null;
    }
    /// <summary>
    /// 是否到达可充值上限  活动配置数据
    /// </summary>
    public bool ShowCumulatePay()
    {
        var info = GetBtnState(8);
        // True while the role's total pay is below the MaxPay config value. It is also true once
        // the cap is reached if GetBtnState(8) reports a qualifying award.
        if (ObjectManager.mRole.TotalPay < GameConfigManager.GetIntVal("MaxPay")|| info == 1)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 活动类型
    /// </summary>
    /// <param name="acID">活动类型</param>
    public int GetBtnState(int acID)
    {
        List<string> keys = datas.Keys.ToList();
        List<int> ids = new List<int>();
        for (int i = 0; i < keys.Count; i++)
        {
            // The trailing underscore stops activity 8 from matching keys such as "80_1".
            if (keys[i].StartsWith(UtilTools.StringBuilder(acID,"_")))
            {
                // Takes the award ID after the underscore, e.g. "8_3" gives 3.
                ids.Add(int.Parse( keys[i].Split('_')[1]));
                
            }
        }
        // Returns 1 on the first award that qualifies for a red dot, 0 if none does.
        for (int i = 0; i < ids.Count; i++)
        {
            var key = UtilTools.StringBuilder(acID, "_", ids[i]);
            if (datas.ContainsKey(key))
            {
                var info = datas[key];
                // Limited-purchase awards (totalNum > 0) qualify only while surplusNum is above 0
                // and state is 3. Awards with no config or no limit qualify whenever state is 3.
                var award = GetAwardByID(acID, ids[i]);
                //活动限购
                if (award != null && award.totalNum>0)
                {
                    //未购买完且字段为3的红点处理
                    if (award.surplusNum>0&&info.state == 3)
                    {
                        return 1;
                    }
                }
                else{
                    //非限购活动天数奖励的红点处理字段为3
                    if (info.state == 3)
                    {
                        return 1;
                    }
                }
            }
        }
        return 0;
    }
}
