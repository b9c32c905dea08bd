/*
 * Mirrors a tower progress table whose rows have six columns: floor, progress, state, start time,
 * end time and a first-pass flag. Column 0 is the key. GetCurFloor works out the floor the player
 * is on from the entry count and the state of the highest entry. Rows shorter than six columns are
 * refused when loaded.
 */
using Galletro.Client.Core;
using Galletro.Client.Core.Util;

namespace Galletro.Client.Logic.Data
{
    public struct TplTowerRecordItem
    {
        //数据列
        public RecordItem Values;

        /// <summary>
        /// 层数
        /// </summary>
        public int floor
        {
            get { return VarListHelper.GetInt32(Values.m_pValues, 0); }
        }

        /// <summary>
        /// 进度
        /// </summary>
        public int progress
        {
            get { return VarListHelper.GetInt32(Values.m_pValues, 1); }
        }

        /// <summary>
        /// 状态
        /// </summary>
        public int state
        {
            get { return VarListHelper.GetInt32(Values.m_pValues, 2); }
        }

        /// <summary>
        /// 攻击时间
        /// </summary>
        public long startTime
        {
            get { return VarListHelper.GetInt64(Values.m_pValues, 3); }
        }

        /// <summary>
        /// 结束时间
        /// </summary>
        public long endTime
        {
            get { return VarListHelper.GetInt64(Values.m_pValues, 4); }
        }

        /// <summary>
        /// 战斗时是否第一次
        /// </summary>
        public int isFirstPass
        {
            get { return VarListHelper.GetInt32(Values.m_pValues, 5); }
        }

        public static int GetFieldCount()
        {
            return 6;
        }
    }

    public class TowerRecordData : RecordData<int, TplTowerRecordItem>
    {
        public TowerRecordData()
        {
        }

        #region 重写table方法

        public override int GetCols()
        {
            return TplTowerRecordItem.GetFieldCount();
        }

        public override int GetKey(GameTable table, int nRow)
        {
            int key = 0;
            table.GetInt(nRow, 0, ref key);
            return key;
        }

        /// <summary>
        /// Looks up the entry whose key equals the number of entries, which is the highest floor
        /// when floors are keyed 1..n. With three entries and floor 3 Passed the result is 4; if
        /// floor 3 is not passed the result is 3; if key 3 is missing it is 4.
        /// </summary>
        public int GetCurFloor()
        {
            TplTowerRecordItem item;
            if (datas.TryGetValue(datas.Count, out item))
            {
                if (item.state != (int)TowerFloorState.Passed)
                {
                    return item.floor;
                }
                else if(item.state == (int)TowerFloorState.Passed)
                {
                    return item.floor + 1;
                }
            }
            return datas.Count + 1;
        }

        /// <summary>
        /// 从指定行解析数据
        /// </summary>
        /// <param name="item"></param>
        /// <param name="table"></param>
        /// <param name="nRow"></param>
        /// <returns></returns>
        public override bool LoadRowData(ref TplTowerRecordItem item, GameTable table, int nRow)
        {
            item = new TplTowerRecordItem();
            VarList readRow = table.GetRow(nRow);
            item.Values.Attach(readRow);

            // The row is attached to the item before the length check, so a refused item still
            // refers to it.
            if (readRow == null || readRow.GetCount() < GetCols())
            {
                return false;
            }

            return true;
        }
        #endregion
    }
}
