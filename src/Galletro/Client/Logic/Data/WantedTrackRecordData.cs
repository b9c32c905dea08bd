/*
 * Mirrors a one-column table of task UIDs, keyed by row position rather than by any column. Table
 * add is overridden with an empty body, so the base handling for a whole table being added does
 * not run. New rows, row removal and value changes pass straight to the base class.
 */
using Galletro.Client.Core;
using Galletro.Client.Core.Util;

namespace Galletro.Client.Logic.Data
{
    public struct WantedTrackRecordItem
    {
        //数据列
        public RecordItem Values;
        //任务UID
        public string taskUID
        {
            get { return VarListHelper.GetString(Values.m_pValues, 0); }
        }


        public static int GetFieldCount()
        {
            return 1;
        }
    }

    public sealed class WantedTrackRecordData : RecordData<int, WantedTrackRecordItem>
    {
        public WantedTrackRecordData()
        {
        }

        /// <summary>
        /// Keys are row indexes, so an entry's key follows its position in the table.
        /// </summary>
        public override int GetKey(GameTable table, int nRow)
        {
            return nRow;
        }

        public override int GetCols()
        {
            return WantedTrackRecordItem.GetFieldCount();
        }

        public override bool LoadRowData(ref WantedTrackRecordItem item, GameTable table, int nRow)
        {
            item = new WantedTrackRecordItem();
            VarList readRow = table.GetRow(nRow);
            item.Values.Attach(readRow);

            if (readRow == null || readRow.GetCount() < GetCols())
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// 重写父类方法
        /// </summary>
        public override void OnRecordAdd(CGameObject obj, GameTable table)
        {
        }


        /// <summary>
        /// 重写父类方法
        /// </summary>
        public override void OnRecordNewRow(CGameObject obj, GameTable table, int nRow)
        {
            base.OnRecordNewRow(obj, table, nRow);
        }

        /// <summary>
        /// 重写父类方法
        /// </summary>
        public override void OnRecordRemovRow(CGameObject obj, GameTable table, int nRow)
        {
            base.OnRecordRemovRow(obj, table, nRow);
        }

        /// <summary>
        /// 重写父类方法
        /// </summary>
        public override void OnRecordValueChanged(CGameObject obj, GameTable table, int nRow, int nCol)
        {
            base.OnRecordValueChanged(obj, table, nRow, nCol);
        }

    }
}
