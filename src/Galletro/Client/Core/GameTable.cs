/*
 * Stores a two-dimensional table: a TableDesc holds the name, column count and the VarType of each
 * column, and each row is a VarList kept in order in a list. Rows are created through the
 * descriptor's NewRow when inserted and handed back through FreeRow when deleted or cleared. Cells
 * can be read and written two ways: the generic SetValue and GetValue pair, which picks a case by
 * VarType, and typed getters and setters that call the matching VarList method directly.
 * Successful inserts, deletes, clears and writes are reported to the optional Listener. Most
 * failures are logged and come back as false or -1 rather than as exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galletro.Client.Core.Util;

namespace Galletro.Client.Core
{
    /*! \file GameTable.cs 
     *  \brief 实现2DTable的数据结构，用于客户端的表格化数据模式
     *  \version 1.0
     */

    /*! \class GameTable
    *  \brief 客户端的表格化数据模式
    *  使用TableDesc，实现了二维表格的数据结构，可以动态地修改列数，可以动态地修改行数
    */
    public class GameTable
    {
        /// <summary>
        /// Holds the name, the column count and each column's type, and creates and frees row
        /// VarLists. GameTable never resizes rows already in m_rows when the column count changes,
        /// so a row's own cell count can differ from GetColCount. That is why SetValue, GetValue
        /// and FindRow check each row's length again.
        /// </summary>
        private TableDesc m_tableDesc = new TableDesc();
        /// <summary>
        /// A row's position in this list is its row index, so inserting or deleting a row shifts
        /// the index of every later row by one.
        /// </summary>
        private List<VarList> m_rows = new List<VarList>();

        /// <summary>
        /// Only the column count is set here; the name and the column types come from the TableDesc
        /// until SetName and SetColType are called.
        /// </summary>
        public GameTable(int nCols)
        {
            m_tableDesc.ResizeCols(nCols);
        }

        /// <summary>
        /// An optional observer. Every notification below is guarded by a null check, so leaving it
        /// unset turns callbacks off. Calls happen synchronously inside the mutating method: after
        /// InsertRow, Clear and the setters have changed the data, but before DeleteRow removes its
        /// row.
        /// </summary>
        public ITableDataListener Listener
        {
            get;
            set;
        }

        /// <summary>
        /// 设置Table的名字
        /// </summary>
        /// <param name="name">名字</param>
        public void SetName(string name)
        {
            m_tableDesc.SetName(name);
        }

        /// <summary>
        /// 得到Table的名字
        /// </summary>
        /// <returns>string to the name of table</returns>
        public string GetName()
        {
            return m_tableDesc.GetName();
        }

        /// <summary>
        /// 改变Table的列数
        /// </summary>
        /// <param name="nCount">列数</param>
        public void SetColCount(int nCount)
        {
            // Only the descriptor is resized. Rows already in the table are not touched here, so
            // their cell count can differ from GetColCount afterwards.
            m_tableDesc.ResizeCols(nCount);
        }

        /// <summary>
        /// 检查Table的列数
        /// </summary>
        /// <returns>返回一共有多少列</returns>
        public int GetColCount()
        {
            return m_tableDesc.GetCols();
        }

        /// <summary>
        /// 设置某一列的数据类型
        /// </summary>
        /// <param name="index">列index</param>
        /// <param name="type">类型，VarList 里的 Data 类型</param>
        public bool SetColType(int index, VarType type)
        {
            // Passes through the descriptor's result, so false means TableDesc refused the index
            // or type. No row is touched, and no stored value is converted.
            return m_tableDesc.SetColType(index, type);
        }

        /// <summary>
        /// 得到某一列的数据类型
        /// </summary>
        /// <param name="col">列index</param>
        /// <returns>类型，VarList 里的 Data 类型</returns>
        public VarType GetColType(int col)
        {
            return m_tableDesc.GetColType(col);
        }

        /// <summary>
        /// 得到一共有多少行
        /// </summary>
        /// <returns>行数</returns>
        public int GetRowCount()
        {
            return m_rows.Count;
        }

        /// <summary>
        /// 得到RowIndex的数据
        /// </summary>
        /// <param name="rowIndex">行号</param>
        /// <returns>返回一行数据</returns>
        public VarList GetRow(int rowIndex)
        {
            // An out-of-range index, including a negative one, gives null instead of throwing. The
            // returned VarList is the row object held in m_rows, so writing through it skips the
            // Listener.
            if (rowIndex < m_rows.Count && rowIndex >= 0)
                return m_rows[rowIndex];
            else
                return null;
        }

        /// <summary>
        /// 新加一行，rowIndex足够大的时候就是末尾了
        /// </summary>
        /// <param name="rowIndex">索引</param>
        /// <returns>This is an integer value.</returns>
        public int InsertRow(int rowIndex)
        {
            try
            {
                int nCount = m_rows.Count;
                // The row is taken from the descriptor before its position is settled, so every
                // successful insert uses a fresh VarList from NewRow.
                VarList varRow = m_tableDesc.NewRow();
                // Any index at or past the current count appends. For example, with 3 rows,
                // InsertRow(10) adds the row at index 3 and returns 3, and the Listener receives
                // that corrected index.
                if (rowIndex >= nCount)
                {
                    rowIndex = m_rows.Count;
                    m_rows.Add(varRow);
                }
                else
                {
                    // Otherwise the new row takes rowIndex and every later row moves down one. For
                    // example, with 3 rows, InsertRow(1) moves old rows 1 and 2 to indexes 2 and
                    // 3. A negative index makes List.Insert throw ArgumentOutOfRangeException, and
                    // the catch turns that into -1.
                    m_rows.Insert(rowIndex, varRow);
                }

                // The Listener is told only after the row is in place, so the callback can read
                // the new row at rowIndex.
                if (Listener != null)
                    Listener.OnTableNewRow(this, rowIndex);
            }
            catch (Exception e)
            {
                // Every exception is logged at error level and reported as -1, including one
                // thrown by the Listener after the row was already added.
                SysLogHelper.OnLog((int)LogLevelDef.emLogLevel_Error, e.ToString());
                return -1;
            }
            // This is the row's actual position, which differs from the argument when the argument
            // was past the end.
            return rowIndex;
        }

        /// <summary>
        /// 删除一行
        /// </summary>
        /// <param name="rowIndex">索引</param>
        /// <returns>TRUE/FALSE</returns>
        public bool DeleteRow(int rowIndex)
        {
            try
            {
                // An index at or past the end fails quietly: it returns false and writes no log
                // entry.
                if (rowIndex >= m_rows.Count)
                {
                    return false;
                }

				// The Listener is called while the row is still in the list and before its VarList
				// is freed, so the callback can still read the row's values at rowIndex.
				if (Listener != null)
					Listener.OnTableRemovRow(this, rowIndex);
				VarList varRow = m_rows[rowIndex];
				// The row goes back to the descriptor, the counterpart of NewRow in InsertRow.
				// Removing it then moves every later row up one index.
				m_tableDesc.FreeRow(varRow);
				m_rows.RemoveAt(rowIndex);
            }
            catch (Exception e)
            {
                // Failures are logged with the row index, the table name and the exception, and
                // reported as false.
                SysLogHelper.OnLog((int)LogLevelDef.emLogLevel_Error, string.Format("delete row:{0} table:{1} exp:{2}", rowIndex, GetName(), e.ToString()));
                return false;
            }
            return true;
        }

        /// <summary>
        /// 清除整个Table的数据
        /// </summary>
        public void Clear()
        {
            try
            {
                // Every row is handed back to the descriptor before the list is emptied, the same
                // as DeleteRow does. No callback is sent for each row here, only the single
                // OnTableClear below.
                for(int i = 0;i < m_rows.Count;++i)
                {
                    VarList varRow = m_rows[i];
                    m_tableDesc.FreeRow(varRow);
                }
                m_rows.Clear();

                // This is sent once, when the table is already empty, so the Listener sees a row
                // count of zero.
                if (Listener != null)
                    Listener.OnTableClear(this);
            }
            catch (Exception e)
            {
                // Exceptions are only logged. Clear returns nothing, so a caller cannot tell
                // whether every row was freed.
                SysLogHelper.OnLog((int)LogLevelDef.emLogLevel_Error, e.ToString());
            }
        }

        /// <summary>
        /// 从begRow行开始，查找第一个nCol列的值，和key值相等的那一行
        /// 需要确保begRow事先已经用assert检查过了
        /// 如果找到了，返回那一行
        /// </summary>
        /// <param name="nCol">索引 nCol </param>
        /// <param name="key">key 值</param>
        /// <param name="begRow">开始行</param>
        /// <param name="ignoreCase">大小写忽略</param>
        /// <returns>行，没有找到返回-1</returns>
        public int FindRow(int nCol, VarData key, int begRow, bool ignoreCase)
        {
            // A column index past the descriptor's count is logged as a warning and reported as
            // not found.
            if (nCol >= GetColCount())
            {
                SysLogHelper.OnLog((int)LogLevelDef.emLogLevel_Warning, string.Format("param nCol greater col count[table:{0} count:{1} param col:{2}]",
                                                                                                    GetName(), GetColCount(), nCol));
                return (-1);
            }

            int nRowCount = GetRowCount();
            // A begRow equal to the row count passes this check, but the loop below then runs zero
            // times, so both cases give -1. begRow itself is searched: to continue after a match
            // at row r, pass r + 1.
            if (begRow > nRowCount)
                return (-1);

            // The comparison follows the column's declared type, not the key's own type. The key
            // is read through the getter for that column type; for example, a VT_INT32 column
            // compares against key.GetInt32().
            VarType type = GetColType(nCol);
            // Types outside the open range between VT_NONE and VT_COUNT are logged and rejected
            // before any row is scanned.
            if (type <= VarType.VT_NONE || type >= VarType.VT_COUNT)
            {
                SysLogHelper.OnLog((int)LogLevelDef.emLogLevel_Warning, string.Format("param nCol type error[table:{0} type:{1} param col:{2}]",
                                                                                                    GetName(), (int)type, nCol));
                return (-1);
            }

            // A linear scan that returns the first matching row. Later duplicates are found only
            // by searching again from a larger begRow.
            for (int i = begRow; i < nRowCount; ++i)
            {
                VarList varRow = m_rows[i];
                // A row with no cell at nCol ends the whole search with -1; it does not skip to
                // the next row.
                if (nCol >= varRow.GetCount())
                {
                    SysLogHelper.OnLog((int)LogLevelDef.emLogLevel_Warning, string.Format("param nCol greater col count[table:{0} count:{1} param col:{2}]",
                                                                                                    GetName(), GetColCount(), nCol));
                    return (-1);
                }
                switch (type)
                {
                    case VarType.VT_BOOL:
                        {
                            if (varRow.GetBool(nCol) == key.GetBool())
                                return (i);
                        }
                        break;
                    case VarType.VT_INT32:
                        {
                            if (varRow.GetInt32(nCol) == key.GetInt32())
                                return (i);
                        }
                        break;
                    case VarType.VT_INT64:
                        {
                            if (varRow.GetInt64(nCol) == key.GetInt64())
                                return (i);
                        }
                        break;
                    case VarType.VT_F32:
                        {
                            // Floats and doubles are matched with the FloatEqual and DoubleEqual
                            // helpers instead of ==, so a match follows those helpers' rule.
                            if (varRow.GetFloat(nCol).FloatEqual(key.GetFloat()))
                                return (i);
                        }
                        break;
                    case VarType.VT_F64:
                        {
                            if (varRow.GetDouble(nCol).DoubleEqual(key.GetDouble()))
                                return (i);
                        }
                        break;
                    case VarType.VT_STRING:
                        {
                            // ignoreCase chooses between ordinal and ordinal case-insensitive
                            // comparison, so no culture rules apply. For example, "Sword" matches
                            // "sword" only when ignoreCase is true. The flag matters only for the
                            // two string cases.
                            if (string.Compare(varRow.GetString(nCol), key.GetString(), ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) == 0)
                                return (i);
                        }
                        break;
                    case VarType.VT_WIDESTR:
                        {
                            if (string.Compare(varRow.GetWideStr(nCol), key.GetWideStr(), ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) == 0)
                                return (i);
                        }
                        break;
                    case VarType.VT_OBJECT:
                        {
                            // The ObjectID read from the cell is compared with Equals against the
                            // key's ObjectID.
                            if (varRow.GetObject(nCol).Equals(key.GetObject()))
                                return (i);
                        }
                        break;
                    case VarType.VT_DATA:
                        {
                            // A VT_DATA column is compared by reading the cell as user data and
                            // comparing its bytes with the key's user data.
                            byte[] cellData = varRow.GetUserData(nCol);
                            byte[] keyData = key.GetUserData();
                            // Both arrays must be non-null and hold the same bytes in the same
                            // order. A null cell never matches, even when the key's data is null
                            // too.
                            if (cellData != null && keyData != null && cellData.SequenceEqual(keyData))
                                return (i);
                        }
                        break;
                }
            }

            // -1 is the one not-found value for every failure path, so a caller cannot tell a bad
            // column or a short row from a search with no match.
            return (-1);
        }

        /// <summary>
        /// 设置指定行列的值，用Data封装
        /// </summary>
        /// <param name="row">行索引</param>
        /// <param name="col">列索引</param>
        /// <param name="value">值</param>
        /// <returns>TRUE/FALSE</returns>
        public bool SetValue(int row, int col, VarData value)
        {
            try
            {
                // Both indexes, including negative ones, are checked against the table's row count
                // and the descriptor's column count.
                if (row >= GetRowCount() || col >= GetColCount() || row < 0 || col < 0)
                {
                    SysLogHelper.OnLog((int)LogLevelDef.emLogLevel_Warning, string.Format("param nCol greater col count or row greater row count[table:{0} rows:{1} cols:{2} param row:{3} param col:{4}]",
                        GetName(), GetRowCount(), GetColCount(), row, col));
                    return false;
                }

                VarList varRow = m_rows[row];
                // The row itself may hold fewer cells than the descriptor reports. That case fails
                // with a debug-level log, not a warning like the range check above.
                if (col >= varRow.GetCount())
                {
                    SysLogHelper.OnLog((int)LogLevelDef.emLogLevel_Debug, string.Format("row has cols:{0} param row:{1} param col:{2} table:{3}", varRow.GetCount(), row, col, GetName()));
                    return (false);
                }

                bool bSet = true;
                // The case is chosen by the type carried in value, not by GetColType(col). Whether
                // a cell of another declared type accepts the write is up to the VarList setter,
                // and a false from that setter ends the call below.
                switch (value.Type)
                {
                case VarType.VT_BOOL:
                    {
                        bSet = varRow.SetBool(col, value.GetBool());
                    }
                    break;
                case VarType.VT_INT32:
                    {
                        bSet = varRow.SetInt(col, value.GetInt32());
                    }
                    break;
                case VarType.VT_INT64:
                    {
                        bSet = varRow.SetInt64(col, value.GetInt64());
                    }
                    break;
                case VarType.VT_F32:
                    {
                        bSet = varRow.SetFloat(col, value.GetFloat());
                    }
                    break;
                case VarType.VT_F64:
                    {
                        bSet = varRow.SetDouble(col, value.GetDouble());
                    }
                    break;
                case VarType.VT_STRING:
                    {
                        bSet = varRow.SetString(col, value.GetString());
                    }
                    break;
                case VarType.VT_WIDESTR:
                    {
                        bSet = varRow.SetWideStr(col, value.GetWideStr());
                    }
                    break;
                case VarType.VT_OBJECT:
                    {
                        bSet = varRow.SetObject(col, value.GetObject());
                    }
                    break;
                case VarType.VT_DATA:
                    {
                        bSet = varRow.SetUserData(col, value.GetUserData());
                    }
                    break;
                // VarData types with no case here, VT_NONE among them, are logged at debug level
                // and fail without touching the row.
                default:
                    SysLogHelper.OnLog((int)LogLevelDef.emLogLevel_Debug, string.Format("typer error type:{0} param row:{1} param col:{2} table:{3}", (int)value.Type, row, col, GetName()));
                    return (false);
                }

                // A refused write returns false without calling the Listener, so listeners see
                // only writes that VarList reported as stored.
                if (!bSet)
                    return false;

                if (Listener != null)
                    Listener.OnTableValueChanged(this, row, col);

                return true;
            }
            catch(Exception e)
            {
                // Exceptions from the row or from the Listener are logged with the table, row and
                // column, and reported as false.
                SysLogHelper.OnLog((int)LogLevelDef.emLogLevel_Error, string.Format("table:{0} param row:{1} param col:{2} ex:{3}", GetName(), row, col, e.ToString()));
                return false;
            }
        }

        /// <summary>
        /// 得到一个值Data
        /// </summary>
        /// <param name="row">行索引</param>
        /// <param name="col">列索引</param>
        /// <param name="result">返回值</param>
        /// <returns>TRUE/FALSE</returns>
        public bool GetValue(int row, int col, ref VarData result)
        {
            // Here the range check sits outside the try, unlike in SetValue, but it has the same
            // effect: a warning and false.
            if ((row < 0) || (col < 0) || row >= GetRowCount() || col >= GetColCount())
            {
                SysLogHelper.OnLog((int)LogLevelDef.emLogLevel_Warning, string.Format("param nCol greater col count or row greater row count[table:{0} rows:{1} cols:{2} param row:{3} param col:{4}]",
                                                                                                    GetName(), GetRowCount(), GetColCount(), row, col));
                return (false);
            }

            try
            {
                VarList varRow = m_rows[row];
                if (col >= varRow.GetCount())
                {
                    SysLogHelper.OnLog((int)LogLevelDef.emLogLevel_Debug, string.Format("row has cols:{0} param row:{1} param col:{2} table:{3}", varRow.GetCount(), row, col, GetName()));
                    return (false);
                }

                // The read follows the column's declared type, and result is filled through its
                // setter for that same type. On every false path, result keeps whatever it held
                // before.
                switch (GetColType(col))
                {
                    case VarType.VT_BOOL:
                        {
                            bool r = varRow.GetBool(col);
                            result.SetBool(r);
                        }
                        break;
                    case VarType.VT_INT32:
                        {
                            int r = varRow.GetInt32(col);
                            result.SetInt32(r);
                        }
                        break;
                    case VarType.VT_INT64:
                        {
                            long r = varRow.GetInt64(col);
                            result.SetInt64(r);
                        }
                        break;
                    case VarType.VT_F32:
                        {
                            float r = varRow.GetFloat(col);
                            result.SetFloat(r);
                        }
                        break;
                    case VarType.VT_F64:
                        {
                            double r = varRow.GetDouble(col);
                            result.SetDouble(r);
                        }
                        break;
                    case VarType.VT_STRING:
                        {
                            string r = varRow.GetString(col);
                            result.SetString(r);
                        }
                        break;
                    case VarType.VT_WIDESTR:
                        {
                            string r = varRow.GetWideStr(col);
                            result.SetWideStr(r);
                        }
                        break;
                    case VarType.VT_OBJECT:
                        {
                            ObjectID r = varRow.GetObject(col);
                            // An ObjectID whose IsNull() is true counts as a failed read. So a
                            // false here can mean an empty cell, not only bad indexes, whereas
                            // GetObject returns the same ObjectID as a success.
                            if (r.IsNull())
                            {
                                SysLogHelper.OnLog((int)LogLevelDef.emLogLevel_Warning, string.Format("table get value col error(object is null)[param row:{0} param col:{1} table:{2}]",
                                                                                                    row, col, GetName()));
                                return (false);
                            }

                            result.SetObject(r);
                        }
                        break;
                    case VarType.VT_DATA:
                        {
                            byte[] r = varRow.GetUserData(col);
                            // Null user data and zero-length user data both count as a failed read
                            // with a warning, and result is left unchanged.
                            if (r == null || r.Length == 0)
                            {
                                SysLogHelper.OnLog((int)LogLevelDef.emLogLevel_Warning, string.Format("table get value col error(user data is null)[param row:{0} param col:{1} table:{2}]",
                                                                                                    row, col, GetName()));
                                return false;
                            }

                            result.SetUserData(r);
                        }
                        break;
                    // Column types with no case here are logged at debug level and fail.
                    default:
                        SysLogHelper.OnLog((int)LogLevelDef.emLogLevel_Debug, string.Format("typer error type:{0} param row:{1} param col:{2} table:{3}", (int)GetColType(col), row, col, GetName()));
                        return (false);
                }
            }
            catch (Exception e)
            {
                SysLogHelper.OnLog((int)LogLevelDef.emLogLevel_Error, string.Format("table:{0} param row:{1} param col:{2} ex:{3}", GetName(), row, col, e.ToString()));
                return false;
            }

            return true;
        }

        /// <summary>
        /// 得到一个值Int
        /// </summary>
        /// <param name="row">行索引</param>
        /// <param name="col">列索引</param>
        /// <param name="iValue">返回值</param>
        /// <returns>This is a bool value.</returns>
        public bool GetInt(int row, int col, ref int iValue)
        {
            // The typed getters skip both the row's cell-count check and the declared column type,
            // and read straight through the VarList accessor. What a type mismatch gives back is
            // decided by VarList. Any exception from the read is logged and turned into false.
            if ((row < 0) || (col < 0) || row >= GetRowCount() || col >= GetColCount())
            {
                SysLogHelper.OnLog((int)LogLevelDef.emLogLevel_Warning, string.Format("param nCol greater col count or row greater row count[table:{0} rows:{1} cols:{2} param row:{3} param col:{4}]",
                                                                                                    GetName(), GetRowCount(), GetColCount(), row, col));
                return (false);
            }

            try
            {
                VarList varRow = m_rows[row];
                // iValue is assigned only when the read returns normally. On every false path, the
                // caller's variable keeps its earlier value, which holds for all the typed
                // getters.
                iValue = varRow.GetInt32(col);

                return true;
            }
            catch (Exception e)
            {
                SysLogHelper.OnLog((int)LogLevelDef.emLogLevel_Error, string.Format("table:{0} param row:{1} param col:{2} ex:{3}", GetName(), row, col, e.ToString()));
            }
            return (false);
        }

        /// <summary>
        /// 得到一个值Float
        /// </summary>
        /// <param name="row">行索引</param>
        /// <param name="col">列索引</param>
        /// <param name="fValue">返回值</param>
        /// <returns>This is a bool value.</returns>
        public bool GetFloat(int row, int col, ref float fValue)
        {
            // This follows the same steps as GetInt, reading through VarList.GetFloat with no type
            // check and no row-length check.
            if ((row < 0) || (col < 0) || row >= GetRowCount() || col >= GetColCount())
            {
                SysLogHelper.OnLog((int)LogLevelDef.emLogLevel_Warning, string.Format("param nCol greater col count or row greater row count[table:{0} rows:{1} cols:{2} param row:{3} param col:{4}]",
                                                                                                    GetName(), GetRowCount(), GetColCount(), row, col));
                return (false);
            }

            try
            {
                VarList varRow = m_rows[row];
                fValue = varRow.GetFloat(col);

                return true;
            }
            catch (Exception e)
            {
                SysLogHelper.OnLog((int)LogLevelDef.emLogLevel_Error, string.Format("table:{0} param row:{1} param col:{2} ex:{3}", GetName(), row, col, e.ToString()));
            }
            return (false);
        }

        /// <summary>
        /// 得到一个值Double
        /// </summary>
        /// <param name="row">行索引</param>
        /// <param name="col">列索引</param>
        /// <param name="dValue">返回值</param>
        /// <returns>This is a bool value.</returns>
        public bool GetDouble(int row, int col, ref double dValue)
        {
            // This follows the same steps as GetInt, reading through VarList.GetDouble.
            if ((row < 0) || (col < 0) || row >= GetRowCount() || col >= GetColCount())
            {
                SysLogHelper.OnLog((int)LogLevelDef.emLogLevel_Warning, string.Format("param nCol greater col count or row greater row count[table:{0} rows:{1} cols:{2} param row:{3} param col:{4}]",
                                                                                                    GetName(), GetRowCount(), GetColCount(), row, col));
                return (false);
            }

            try
            {
                VarList varRow = m_rows[row];
                dValue = varRow.GetDouble(col);

                return true;
            }
            catch (Exception e)
            {
                SysLogHelper.OnLog((int)LogLevelDef.emLogLevel_Error, string.Format("table:{0} param row:{1} param col:{2} ex:{3}", GetName(), row, col, e.ToString()));
            }
            return (false);
        }

        /// <summary>
        /// 得到一个值Bool
        /// </summary>
        /// <param name="row">行索引</param>
        /// <param name="col">列索引</param>
        /// <returns>This is a bool value.</returns>
        public bool GetBool(int row, int col, ref bool bValue)
        {
            // This follows the same steps as GetInt, reading through VarList.GetBool.
            if ((row < 0) || (col < 0) || row >= GetRowCount() || col >= GetColCount())
            {
                SysLogHelper.OnLog((int)LogLevelDef.emLogLevel_Warning, string.Format("param nCol greater col count or row greater row count[table:{0} rows:{1} cols:{2} param row:{3} param col:{4}]",
                                                                                                    GetName(), GetRowCount(), GetColCount(), row, col));
                return (false);
            }

            try
            {
                VarList varRow = m_rows[row];
                bValue = varRow.GetBool(col);

                return true;
            }
            catch (Exception e)
            {
                SysLogHelper.OnLog((int)LogLevelDef.emLogLevel_Error, string.Format("table:{0} param row:{1} param col:{2} ex:{3}", GetName(), row, col, e.ToString()));
            }
            return (false);
        }

        /// <summary>
        /// 得到一个值Int64
        /// </summary>
        /// <param name="row">行索引</param>
        /// <param name="col">列索引</param>
        /// <param name="lValue">返回值</param>
        /// <returns>TRUE/FALSE</returns>
        public bool GetInt64(int row, int col, ref long lValue)
        {
            // This follows the same steps as GetInt, reading through VarList.GetInt64.
            if ((row < 0) || (col < 0) || row >= GetRowCount() || col >= GetColCount())
            {
                SysLogHelper.OnLog((int)LogLevelDef.emLogLevel_Warning, string.Format("param nCol greater col count or row greater row count[table:{0} rows:{1} cols:{2} param row:{3} param col:{4}]",
                                                                                                    GetName(), GetRowCount(), GetColCount(), row, col));
                return (false);
            }

            try
            {
                VarList varRow = m_rows[row];
                lValue = varRow.GetInt64(col);

                return true;
            }
            catch (Exception e)
            {
                SysLogHelper.OnLog((int)LogLevelDef.emLogLevel_Error, string.Format("table:{0} param row:{1} param col:{2} ex:{3}", GetName(), row, col, e.ToString()));
            }
            return (false);
        }

        /// <summary>
        /// 得到一个值String
        /// </summary>
        /// <param name="row">行索引</param>
        /// <param name="col">列索引</param>
        /// <param name="strValue">返回值</param>
        /// <returns>TRUE/FALSE</returns>
        public bool GetString(int row, int col, ref string strValue)
        {
            // strValue receives whatever VarList.GetString returns, and this method does not test
            // that value for null.
            if ((row < 0) || (col < 0) || row >= GetRowCount() || col >= GetColCount())
            {
                SysLogHelper.OnLog((int)LogLevelDef.emLogLevel_Warning, string.Format("param nCol greater col count or row greater row count[table:{0} rows:{1} cols:{2} param row:{3} param col:{4}]",
                                                                                                    GetName(), GetRowCount(), GetColCount(), row, col));
                return (false);
            }

            try
            {
                VarList varRow = m_rows[row];
                strValue = varRow.GetString(col);

                return true;
            }
            catch (Exception e)
            {
                SysLogHelper.OnLog((int)LogLevelDef.emLogLevel_Error, string.Format("table:{0} param row:{1} param col:{2} ex:{3}", GetName(), row, col, e.ToString()));
            }
            return (false);
        }

        /// <summary>
        /// 得到一个值WideStr
        /// </summary>
        /// <param name="row">行索引</param>
        /// <param name="col">列索引</param>
        /// <param name="strValue">返回值</param>
        /// <returns>TRUE/FALSE</returns>
        public bool GetWideStr(int row, int col, ref string strValue)
        {
            // This reads through VarList.GetWideStr, the accessor that GetValue and FindRow use
            // for VT_WIDESTR columns, and not GetString.
            if ((row < 0) || (col < 0) || row >= GetRowCount() || col >= GetColCount())
            {
                SysLogHelper.OnLog((int)LogLevelDef.emLogLevel_Warning, string.Format("param nCol greater col count or row greater row count[table:{0} rows:{1} cols:{2} param row:{3} param col:{4}]",
                                                                                                    GetName(), GetRowCount(), GetColCount(), row, col));
                return (false);
            }

            try
            {
                VarList varRow = m_rows[row];
                strValue = varRow.GetWideStr(col);

                return true;
            }
            catch (Exception e)
            {
                SysLogHelper.OnLog((int)LogLevelDef.emLogLevel_Error, string.Format("table:{0} param row:{1} param col:{2} ex:{3}", GetName(), row, col, e.ToString()));
            }
            return (false);
        }

        /// <summary>
        /// 得到一个值OBJECT
        /// </summary>
        /// <param name="row">行索引</param>
        /// <param name="col">列索引</param>
        /// <param name="oValue">返回值</param>
        /// <returns>TRUE/FALSE</returns>
        public bool GetObject(int row, int col, ref ObjectID oValue)
        {
            // Unlike GetValue, this returns true even for an ObjectID whose IsNull() is true.
            // Callers that need a real object must test IsNull() themselves.
            if ((row < 0) || (col < 0) || row >= GetRowCount() || col >= GetColCount())
            {
                SysLogHelper.OnLog((int)LogLevelDef.emLogLevel_Warning, string.Format("param nCol greater col count or row greater row count[table:{0} rows:{1} cols:{2} param row:{3} param col:{4}]",
                                                                                                    GetName(), GetRowCount(), GetColCount(), row, col));
                return (false);
            }

            try
            {
                VarList varRow = m_rows[row];
                oValue = varRow.GetObject(col);
                return true;
            }
            catch (Exception e)
            {
                SysLogHelper.OnLog((int)LogLevelDef.emLogLevel_Error, string.Format("table:{0} param row:{1} param col:{2} ex:{3}", GetName(), row, col, e.ToString()));
            }
            return (false);
        }

        /// <summary>
        /// 设置一个INT型数值
        /// </summary>
        /// <param name="row">行索引</param>
        /// <param name="col">列索引</param>
        /// <param name="iValue">要设的值</param>
        /// <returns>TRUE/FALSE</returns>
        public bool SetInt(int row, int col, int iValue)
        {
            // The typed setters all work the same way: a range check, a direct VarList write, and
            // a Listener call only when the write reports success. Old and new values are not
            // compared, so every successful write notifies the Listener.
            if ((row < 0) || (col < 0) || row >= GetRowCount() || col >= GetColCount())
            {
                SysLogHelper.OnLog((int)LogLevelDef.emLogLevel_Warning, string.Format("param nCol greater col count or row greater row count[table:{0} rows:{1} cols:{2} param row:{3} param col:{4}]",
                                                                                                    GetName(), GetRowCount(), GetColCount(), row, col));
                return (false);
            }

            try
            {
                VarList varRow = m_rows[row];
                // The row's own cell count is not checked here, unlike in SetValue, so a column
                // beyond it is left to VarList.SetInt.
                if (varRow.SetInt(col, iValue))
                {
                    if (Listener != null)
                        Listener.OnTableValueChanged(this, row, col);
                    return true;
                }
            }
            catch (Exception e)
            {
                SysLogHelper.OnLog((int)LogLevelDef.emLogLevel_Error, string.Format("table:{0} param row:{1} param col:{2} ex:{3}", GetName(), row, col, e.ToString()));
            }

            // This is reached both when VarList refuses the write and after a logged exception, so
            // the caller sees false either way.
            return false;
        }

        /// <summary>
        /// 设置一个Float型数值
        /// </summary>
        /// <param name="row">行索引</param>
        /// <param name="col">列索引</param>
        /// <param name="fValue">要设的值</param>
        /// <returns>TRUE/FALSE</returns>
        public bool SetFloat(int row, int col, float fValue)
        {
            // This follows the same steps as SetInt, writing through VarList.SetFloat with no
            // FloatEqual comparison against the old value.
            if ((row < 0) || (col < 0) || row >= GetRowCount() || col >= GetColCount())
            {
                SysLogHelper.OnLog((int)LogLevelDef.emLogLevel_Warning, string.Format("param nCol greater col count or row greater row count[table:{0} rows:{1} cols:{2} param row:{3} param col:{4}]",
                                                                                                    GetName(), GetRowCount(), GetColCount(), row, col));
                return (false);
            }
            try
            {
                VarList varRow = m_rows[row];
                if (varRow.SetFloat(col, fValue))
                {
                    if (Listener != null)
                        Listener.OnTableValueChanged(this, row, col);
                    return true;
                }
            }
            catch (Exception e)
            {
                SysLogHelper.OnLog((int)LogLevelDef.emLogLevel_Error, string.Format("table:{0} param row:{1} param col:{2} ex:{3}", GetName(), row, col, e.ToString()));
            }

            return false;
        }

        /// <summary>
        /// 设置一个Double型数值
        /// </summary>
        /// <param name="row">行索引</param>
        /// <param name="col">列索引</param>
        /// <param name="dValue">要设的值</param>
        /// <returns>TRUE/FALSE</returns>
        public bool SetDouble(int row, int col, double dValue)
        {
            // This follows the same steps as SetInt, writing through VarList.SetDouble.
            if ((row < 0) || (col < 0) || row >= GetRowCount() || col >= GetColCount())
            {
                SysLogHelper.OnLog((int)LogLevelDef.emLogLevel_Warning, string.Format("param nCol greater col count or row greater row count[table:{0} rows:{1} cols:{2} param row:{3} param col:{4}]",
                                                                                                    GetName(), GetRowCount(), GetColCount(), row, col));
                return (false);
            }

            try
            {
                VarList varRow = m_rows[row];
                if (varRow.SetDouble(col, dValue))
                {
                    if (Listener != null)
                        Listener.OnTableValueChanged(this, row, col);
                    return true;
                }
            }
            catch (Exception e)
            {
                SysLogHelper.OnLog((int)LogLevelDef.emLogLevel_Error, string.Format("table:{0} param row:{1} param col:{2} ex:{3}", GetName(), row, col, e.ToString()));
            }

            return false;
        }

        /// <summary>
        /// 设置一个Bool型数值
        /// </summary>
        /// <param name="row">行索引</param>
        /// <param name="col">列索引</param>
        /// <param name="bValue">要设的值</param>
        /// <returns>TRUE/FALSE</returns>
        public bool SetBool(int row, int col, bool bValue)
        {
            // This follows the same steps as SetInt, writing through VarList.SetBool.
            if ((row < 0) || (col < 0) || row >= GetRowCount() || col >= GetColCount())
            {
                SysLogHelper.OnLog((int)LogLevelDef.emLogLevel_Warning, string.Format("param nCol greater col count or row greater row count[table:{0} rows:{1} cols:{2} param row:{3} param col:{4}]",
                                                                                                    GetName(), GetRowCount(), GetColCount(), row, col));
                return (false);
            }

            try
            {
                VarList varRow = m_rows[row];
                if (varRow.SetBool(col, bValue))
                {
                    if (Listener != null)
                        Listener.OnTableValueChanged(this, row, col);
                    return true;
                }
            }
            catch (Exception e)
            {
                SysLogHelper.OnLog((int)LogLevelDef.emLogLevel_Error, string.Format("table:{0} param row:{1} param col:{2} ex:{3}", GetName(), row, col, e.ToString()));
            }

            return false;
        }

        /// <summary>
        /// 设置一个Long型数值
        /// </summary>
        /// <param name="row">行索引</param>
        /// <param name="col">列索引</param>
        /// <param name="lValue">要设的值</param>
        /// <returns>TRUE/FALSE</returns>
        public bool SetInt64(int row, int col, long lValue)
        {
            // This follows the same steps as SetInt, writing through VarList.SetInt64.
            if ((row < 0) || (col < 0) || row >= GetRowCount() || col >= GetColCount())
            {
                SysLogHelper.OnLog((int)LogLevelDef.emLogLevel_Warning, string.Format("param nCol greater col count or row greater row count[table:{0} rows:{1} cols:{2} param row:{3} param col:{4}]",
                                                                                                    GetName(), GetRowCount(), GetColCount(), row, col));
                return (false);
            }

            try
            {
                VarList varRow = m_rows[row];
                if (varRow.SetInt64(col, lValue))
                {
                    if (Listener != null)
                        Listener.OnTableValueChanged(this, row, col);
                    return true;
                }
            }
            catch (Exception e)
            {
                SysLogHelper.OnLog((int)LogLevelDef.emLogLevel_Error, string.Format("table:{0} param row:{1} param col:{2} ex:{3}", GetName(), row, col, e.ToString()));
            }

            return false;
        }

        /// <summary>
        /// 设置一个String型数值
        /// </summary>
        /// <param name="row">行索引</param>
        /// <param name="col">列索引</param>
        /// <param name="strValue">要设的值</param>
        /// <returns>TRUE/FALSE</returns>
        public bool SetString(int row, int col, string strValue)
        {
            // strValue is passed to VarList.SetString as given, null included; whether it is
            // stored is decided by VarList.
            if ((row < 0) || (col < 0) || row >= GetRowCount() || col >= GetColCount())
            {
                SysLogHelper.OnLog((int)LogLevelDef.emLogLevel_Warning, string.Format("param nCol greater col count or row greater row count[table:{0} rows:{1} cols:{2} param row:{3} param col:{4}]",
                                                                                                    GetName(), GetRowCount(), GetColCount(), row, col));
                return (false);
            }

            try
            {
                VarList varRow = m_rows[row];
                if (varRow.SetString(col, strValue))
                {
                    if (Listener != null)
                        Listener.OnTableValueChanged(this, row, col);
                    return true;
                }
            }
            catch (Exception e)
            {
                SysLogHelper.OnLog((int)LogLevelDef.emLogLevel_Error, string.Format("table:{0} param row:{1} param col:{2} ex:{3}", GetName(), row, col, e.ToString()));
            }

            return false;
        }

        /// <summary>
        /// 设置一个WideStr型数值
        /// </summary>
        /// <param name="row">行索引</param>
        /// <param name="col">列索引</param>
        /// <param name="strValue">要设的值</param>
        /// <returns>TRUE/FALSE</returns>
        public bool SetWideStr(int row, int col, string strValue)
        {
            // This writes through VarList.SetWideStr, the same writer SetValue uses for VT_WIDESTR
            // values.
            if ((row < 0) || (col < 0) || row >= GetRowCount() || col >= GetColCount())
            {
                SysLogHelper.OnLog((int)LogLevelDef.emLogLevel_Warning, string.Format("param nCol greater col count or row greater row count[table:{0} rows:{1} cols:{2} param row:{3} param col:{4}]",
                                                                                                    GetName(), GetRowCount(), GetColCount(), row, col));
                return (false);
            }
            try
            {
                VarList varRow = m_rows[row];
                if (varRow.SetWideStr(col, strValue))
                {
                    if (Listener != null)
                        Listener.OnTableValueChanged(this, row, col);
                    return true;
                }
            }
            catch (Exception e)
            {
                SysLogHelper.OnLog((int)LogLevelDef.emLogLevel_Error, string.Format("table:{0} param row:{1} param col:{2} ex:{3}", GetName(), row, col, e.ToString()));
            }

            return false;
        }


        /// <summary>
        /// 设置一个Object型数值
        /// </summary>
        /// <param name="row">行索引</param>
        /// <param name="col">列索引</param>
        /// <param name="oValue">要设的值</param>
        /// <returns>TRUE/FALSE</returns>
        public bool SetObject(int row, int col, ObjectID oValue)
        {
            // An ObjectID whose IsNull() is true is written like any other. GetValue then treats
            // that cell as a failed read, while GetObject returns it as a success.
            if ((row < 0) || (col < 0) || row >= GetRowCount() || col >= GetColCount())
            {
                SysLogHelper.OnLog((int)LogLevelDef.emLogLevel_Warning, string.Format("param nCol greater col count or row greater row count[table:{0} rows:{1} cols:{2} param row:{3} param col:{4}]",
                                                                                                    GetName(), GetRowCount(), GetColCount(), row, col));
                return (false);
            }

            try
            {
                VarList varRow = m_rows[row];
                if (varRow.SetObject(col, oValue))
                {
                    if (Listener != null)
                        Listener.OnTableValueChanged(this, row, col);
                    return true;
                }
            }
            catch (Exception e)
            {
                SysLogHelper.OnLog((int)LogLevelDef.emLogLevel_Error, string.Format("table:{0} param row:{1} param col:{2} ex:{3}", GetName(), row, col, e.ToString()));
            }
            return false;
        }
    }
}
