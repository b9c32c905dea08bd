/*
 * Mirrors a tower table in which each row holds a floor (column 0, also the key) and its state
 * (column 1). HasAward scans for any floor in the CanAward state, and GetFloorState returns 0 for
 * floors not loaded. Each value change in the table first runs the base handling, then sends the
 * changed row's floor to the award-state callbacks.
 */
using Galletro.Client.Core;
using Galletro.Client.Core.Util;

namespace Galletro.Client.Logic.Data
{
    /// <summary>
    /// Reads the columns of the attached row by position; it holds no copies of the values.
    /// </summary>
    public struct TowerPassRecordItem
    {
        //数据列
        public RecordItem Values;

        public int floor
        {
            get { return VarListHelper.GetInt32(Values.m_pValues, 0); }
        }

        public int state
        {
            get { return VarListHelper.GetInt32(Values.m_pValues, 1); }
        }

        public static int GetFieldCount()
        {
            return 2;
        }
    }

    public class TowerPassRecordData : RecordData<int, TowerPassRecordItem>
    {
        private UserDelegate awardStateCallBack = new UserDelegate();

        public TowerPassRecordData()
        {

        }
        
        public void RegistAwardStateCallBack(UserDelegate.OnCallBack callback)
        {
            // A null callback is ignored, both here and when unregistering.
            if (callback != null)
                awardStateCallBack.AppendCalls(callback);
        }

        public void UnRegistAwardStateCallBack(UserDelegate.OnCallBack callback)
        {
            if (callback != null)
                awardStateCallBack.RemoveCalls(callback);
        }

        public bool HasAward()
        {
            foreach (var pair in datas)
            {
                var item = pair.Value;
                if (item.state == (int) TowerFloorState.CanAward)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 获取层状态
        /// </summary>
        /// <param name="floor"></param>
        /// <returns></returns>
        public int GetFloorState(int floor)
        {
            TowerPassRecordItem item;
            if (datas.TryGetValue(floor, out item))
            {
                return item.state;
            }
            return 0;
        }

        #region 重写table方法
        public override int GetCols()
        {
            return TowerPassRecordItem.GetFieldCount();
        }

        public override int GetKey(GameTable table, int nRow)
        {
            int key = 0;
            table.GetInt(nRow, 0, ref key);
            return key;
        }

        public override void OnRecordValueChanged(CGameObject obj, GameTable table, int nRow, int nCol)
        {
            base.OnRecordValueChanged(obj, table, nRow, nCol);

            // Column 0 is read again from the table so that the callbacks get the floor of the
            // changed row.
            int key = 0;
            table.GetInt(nRow, 0, ref key);
            awardStateCallBack.ExecuteCalls(key);
        }

        public override bool LoadRowData(ref TowerPassRecordItem item, GameTable table, int nRow)
        {
            item = new TowerPassRecordItem();
            VarList readRow = table.GetRow(nRow);
            // The row is attached before it is checked, so a rejected item still points at it;
            // rows with fewer than two columns are refused.
            item.Values.Attach(readRow);
            
            if (readRow == null || readRow.GetCount() < GetCols())
            {
                return false;
            }
            return true;
        }
        #endregion
    }
}
