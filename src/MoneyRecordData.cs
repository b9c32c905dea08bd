/*
 * Exposes the player's currency balances from a table whose rows hold a currency type in column 1
 * and an amount in column 2. Rows are keyed by that type, so each CapitalType value addresses one
 * row. Each typed property looks up its row in datas and returns DataValue, or 0 when the row is
 * absent. Listeners register per currency through RegistMoneyCallback. When a row is added or any
 * of its values changes, the overrides let the base class handle the row first, then fetch the
 * item by key and pass its amount to every callback registered for that type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;

public sealed class MoneyRecordData : RecordData<int, MoneyRecordData.MoneyRecordItem>
{
    /// <summary>
    /// Enum values double as row keys: a row whose column 1 holds 5 is read by MHonor and sent to
    /// CAPITAL_HONOR callbacks.
    /// </summary>
    public enum CapitalType
    {
        CAPITAL_COPPER = 0,
        CAPITAL_Gold = 1,
        CAPITAL_SMELT = 2,
        CAPITAL_PUBLIC_OFFICE = 3,      // 公务任务可兑换
        CAPITAL_BATTLE_SOUL = 4,
        CAPITAL_HONOR = 5,
        CAPITAL_CHIVALRY = 6,
        CAPITAL_TRADE_SILVER = 7,
        CAPITAL_CAMPVALUE = 8,      // 阵营值
        CAPITAL_WISH = 9,
        CAPITAL_GUILD_CURRENCY = 10,            // 帮会贡献度
        CAPITAL_DIVINE_MONEY = 11,      // 神恩点
        CAPITAL_DIVINE_KEY = 12,      // 神恩抽奖钥匙
        CAPITAL_LUCKY_MONEY = 13,      // 幸运红包
    }

    public delegate void DelegateFunction(long value);
    /// <summary>
    /// One callback list per currency type stored as an int. A list is created on first
    /// registration and stays in the dictionary even after it is emptied.
    /// </summary>
    private Dictionary<int, List<DelegateFunction>> mMoneyCalbackDic = new Dictionary<int, List<DelegateFunction>>();
    public struct MoneyRecordItem
    {
        public RecordItem Values;

        /// <summary>
        /// Reads column 1 with a default of -1, matching the -1 starting value in GetKey; column 0
        /// is not exposed.
        /// </summary>
        public int m_flag
        {
            get { return VarListHelper.GetInt32(Values.m_pValues, 1, -1); }
            set { VarListHelper.SetInt32(Values.m_pValues, 1, value); }
        }

        public long DataValue
        {
            get { return VarListHelper.GetInt64(Values.m_pValues, 2, 0); ; }
            set { VarListHelper.SetInt64(Values.m_pValues, 2, value); }
        }

        /// <summary>
        /// LoadRowData needs at least three values per row because the amount sits in column 2.
        /// </summary>
        public static int GetFieldCount()
        {
            return 3;
        }
    }

    public MoneyRecordData()
    {
    }

    #region 货币属性值
    /// <summary>
    /// Every currency property follows this pattern: an absent row reads as 0, so a missing
    /// currency and a zero balance look the same.
    /// </summary>
    public long MCopper
    {
        get
        {
            MoneyRecordItem item;
            if (this.datas.TryGetValue((int)CapitalType.CAPITAL_COPPER, out item))
            {
                return item.DataValue;
            }

            return 0;
        }
    }

    public long MGold
    {
        get
        {
            MoneyRecordItem item;
            if (this.datas.TryGetValue((int)CapitalType.CAPITAL_Gold, out item))
            {
                return item.DataValue;
            }

            return 0;
        }
    }

    public long MSmelt
    {
        get
        {
            MoneyRecordItem item;
            if (this.datas.TryGetValue((int)CapitalType.CAPITAL_SMELT, out item))
            {
                return item.DataValue;
            }

            return 0;
        }
    }

    public long MArmyContrib
    {
        get
        {
            MoneyRecordItem item;
            if (this.datas.TryGetValue((int)CapitalType.CAPITAL_PUBLIC_OFFICE, out item))
            {
                return item.DataValue;
            }

            return 0;
        }
    }

    public long battleSoul
    {
        get
        {
            MoneyRecordItem item;
            if (this.datas.TryGetValue((int)CapitalType.CAPITAL_BATTLE_SOUL, out item))
            {
                return item.DataValue;
            }

            return 0;
        }
    }

    public long MHonor
    {
        get
        {
            MoneyRecordItem item;
            if (this.datas.TryGetValue((int)CapitalType.CAPITAL_HONOR, out item))
            {
                return item.DataValue;
            }

            return 0;
        }
    }

    public long MChivalry
    {
        get
        {
            MoneyRecordItem item;
            if (this.datas.TryGetValue((int)CapitalType.CAPITAL_CHIVALRY, out item))
            {
                return item.DataValue;
            }

            return 0;
        }
    }

    public long MCTradeSilver                //交易券
    {
        get
        {
            MoneyRecordItem item;
            if (this.datas.TryGetValue((int)CapitalType.CAPITAL_TRADE_SILVER, out item))
            {
                return item.DataValue;
            }

            return 0;
        }
    }
    public long MCampValue                //阵营值
    {
        get
        {
            MoneyRecordItem item;
            if (this.datas.TryGetValue((int)CapitalType.CAPITAL_CAMPVALUE, out item))
            {
                return item.DataValue;
            }

            return 0;
        }
    }

    public long MWish
    {
        get
        {
            MoneyRecordItem item;
            if (this.datas.TryGetValue((int)CapitalType.CAPITAL_WISH, out item))
            {
                return item.DataValue;
            }

            return 0;
        }
    }


    public long MGuildContribute           //帮会贡献度
    {
        get
        {
            MoneyRecordItem item;
            if (this.datas.TryGetValue((int)CapitalType.CAPITAL_GUILD_CURRENCY, out item))
            {
                return item.DataValue;
            }

            return 0;
        }
    }

    public long MDivineMoney        //神恩点
    {
        get
        {
            MoneyRecordItem item;
            if (this.datas.TryGetValue((int)CapitalType.CAPITAL_DIVINE_MONEY, out item))
            {
                return item.DataValue;
            }

            return 0;
        }
    }

    public long MDivineKey        //抽奖钥匙
    {
        get
        {
            MoneyRecordItem item;
            if (this.datas.TryGetValue((int)CapitalType.CAPITAL_DIVINE_KEY, out item))
            {
                return item.DataValue;
            }

            return 0;
        }
    }


    public long MLuckyMoney        //幸运红包
    {
        get
        {
            MoneyRecordItem item;
            if (this.datas.TryGetValue((int)CapitalType.CAPITAL_LUCKY_MONEY, out item))
            {
                return item.DataValue;
            }

            return 0;
        }
    }
    #endregion

    /// <summary>
    /// 根据货币类型查询数据
    /// </summary>
    /// <param name="capitalType"></param>
    /// <returns></returns>
    public long GetMoneyValueByType(int capitalType)
    {
        // Unknown types are logged through LogSystem and return 0, the same as a known type with
        // no row. For example, 1 returns MGold, while 42 logs an error and returns 0.
        long value = 0;
        switch (capitalType)
        {
            case (int)CapitalType.CAPITAL_COPPER: value = MCopper; break;
            case (int)CapitalType.CAPITAL_Gold: value = MGold; break;
            case (int)CapitalType.CAPITAL_SMELT: value = MSmelt; break;
            case (int)CapitalType.CAPITAL_PUBLIC_OFFICE: value = MArmyContrib; break;
            case (int)CapitalType.CAPITAL_BATTLE_SOUL: value = battleSoul; break;
            case (int)CapitalType.CAPITAL_HONOR: value = MHonor; break;
            case (int)CapitalType.CAPITAL_CHIVALRY: value = MChivalry; break;
            case (int)CapitalType.CAPITAL_TRADE_SILVER: value = MCTradeSilver; break;
            case (int)CapitalType.CAPITAL_WISH: value = MWish; break;
            case (int)CapitalType.CAPITAL_GUILD_CURRENCY: value = MGuildContribute; break;
            case (int)CapitalType.CAPITAL_CAMPVALUE: value = MCampValue; break;
            case (int)CapitalType.CAPITAL_DIVINE_MONEY: value = MDivineMoney; break;
            case (int)CapitalType.CAPITAL_DIVINE_KEY: value = MDivineKey; break;
            case (int)CapitalType.CAPITAL_LUCKY_MONEY: value = MLuckyMoney; break;
            default: LogSystem.LogErrorFormat("Cannot find the capital type:{0}", capitalType); break;
        }

        return value;
    }

    /// <summary>
    /// 根据itemID查询数据
    /// </summary>
    /// <param name="itemId"></param>
    /// <returns></returns>
    public long GetMoneyValueByItemId(string itemId)
    {
        // Starts at -1, so only the four listed IDs return a balance and any other string returns
        // -1. "CapitalSilver" reads the CAPITAL_Gold row.
        long value = -1;
        switch (itemId)
        {
            case "CapitalCopper": value = MCopper; break;
            case "CapitalSilver": value = MGold; break;
            case "CapitalSmelt": value = MSmelt; break;
            case "CapitalTradeSilver": value = MCTradeSilver; break;
        }
        return value;
    }

    #region 货币值回调
    public void RegistMoneyCallback(CapitalType type, DelegateFunction callback, bool firstCall = true)
    {
        // A null callback is ignored, so it is neither stored nor called.
        if (callback == null)
        {
            return;
        }

        List<DelegateFunction> deglist = new List<DelegateFunction>();
        if (mMoneyCalbackDic.TryGetValue((int)type, out deglist))
        {
            // Registering the same delegate again for one type adds nothing, so each listener is
            // called once per change.
            if (!deglist.Contains(callback))
            {
                deglist.Add(callback);
            }
        }
        else
        {
            deglist = new List<DelegateFunction>();
            deglist.Add(callback);
            mMoneyCalbackDic.Add((int)type, deglist);
        }

        // With firstCall left true, the callback gets the current balance at once through
        // GetMoneyValueByType, which is 0 for an absent row.
        if (firstCall)
        {
            callback(GetMoneyValueByType((int)type));
        }
    }

    public void UnRegistMoneyCallback(CapitalType type, DelegateFunction callback)
    {
        List<DelegateFunction> deglist = new List<DelegateFunction>();
        // Removes one occurrence; an unknown type or callback changes nothing.
        if (mMoneyCalbackDic.TryGetValue((int)type, out deglist) &&
            deglist.Contains(callback))
        {
            deglist.Remove(callback);
        }
    }

    private void SendCallbackFunc(int type, long value)
    {
        List<DelegateFunction> deglist = new List<DelegateFunction>();
        if (mMoneyCalbackDic.TryGetValue(type, out deglist))
        {
            // Calls listeners in registration order, re-reading Count on each pass and skipping
            // null entries.
            for (int i = 0; i < deglist.Count; i++)
            {
                if(deglist[i] != null)
                    deglist[i](value);
            }
        }
    }
    #endregion

    public override void OnRecordNewRow(CGameObject obj, GameTable table, int nRow)
    {
        // Base handling runs before the lookup, and the amount sent is the DataValue of the item
        // GetValue returns for the row's key.
        base.OnRecordNewRow(obj, table, nRow);
        int key = GetKey(table, nRow);
        MoneyRecordItem item = GetValue(key);
        SendCallbackFunc(key, item.DataValue);
    }

    public override void OnRecordValueChanged(CGameObject obj, GameTable table, int nRow, int nCol)
    {
        base.OnRecordValueChanged(obj, table, nRow, nCol);
        // Fires for a change in any column, not only the amount column. The listeners for the
        // row's current type receive its current DataValue.
        int key = GetKey(table, nRow);
        MoneyRecordItem item = GetValue(key);
        SendCallbackFunc(key, item.DataValue);
    }

    #region 父类方法重写
    public override int GetCols()
    {
        return MoneyRecordItem.GetFieldCount();
    }

    public override int GetKey(GameTable table, int nRow)
    {
        // Starts at -1, so if GetInt leaves result unchanged the key is -1, which matches no
        // CapitalType and no registered callbacks.
        int result = -1;
        table.GetInt(nRow, 1, ref result);
        return result;
    }

    public override bool LoadRowData(ref MoneyRecordItem item, GameTable table, int nRow)
    {
        item = new MoneyRecordItem();
        VarList row = table.GetRow(nRow);
        item.Values.Attach(row);
        // True only for a non-null row holding at least three values.
        return null != row && !(row.GetCount() < GetCols());
    }
    #endregion
}
