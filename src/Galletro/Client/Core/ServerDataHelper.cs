/*
 * Decodes server data from a LoadArchive into game objects: property updates, new table rows,
 * single table cells and argument lists. Property values and table cells carry no type tag in the
 * stream; their type comes from PropertyTables or RecordTables descriptors and is read by
 * InnerParsePropValue using the SVT codes. LoadVarList instead reads a VarType byte before each
 * value. The descriptor tables must be initialized before these calls, or the lookups fail. Errors
 * are logged through SysLogHelper and reported as false or a short count, and earlier writes stay
 * in place.
 */
using Galletro.Client.Core.Util;

namespace Galletro.Client.Core
{
    public static class ServerDataHelper
    {
        /// <summary>
        /// Log levels passed to SysLogHelper.OnLog: caught exceptions use 1, failed reads or writes
        /// use 2.
        /// </summary>
        const int LOG_EXCEPTION = 1;
        const int LOG_FAILURE = 2;

        /// <summary>
        /// Server value type codes shared by property descriptors and record column types; each one
        /// selects the read width in InnerParsePropValue and the column VarType in AddObjectTable.
        /// </summary>
        const int SVT_BYTE = 1;
        const int SVT_WORD = 2;
        const int SVT_DWORD = 3;
        const int SVT_QWORD = 4;
        const int SVT_FLOAT = 5;
        const int SVT_DOUBLE = 6;
        const int SVT_STRING = 7;
        const int SVT_WIDESTR = 8;
        const int SVT_OBJECT = 9;

        /// <summary>
        /// Reads nCount property entries, each an int16 index into PropertyTables followed by a
        /// value in that property's type, and applies each one with obj.SetProp. Stops at the first
        /// failed read, lookup or set and returns false; properties already set stay set. An nCount
        /// of 0 returns true without reading.
        /// </summary>
        public static bool LoadProperty(IGameObject obj, LoadArchive loadAr, int nCount, bool change)
        {
            if (null == obj || null == loadAr) return false;

            try
            {
                // One VarData is reused for every entry and overwritten before each SetProp.
                VarData key = new VarData();
                for (int i = 0; i < nCount; i++)
                {
                    int index = 0;
                    if (!loadAr.ReadInt16(ref index))
                        return false;

                    PropData prop = PropData.zero;
                    // An index missing from the table stops decoding, because the type and so the
                    // width of the value that follows is unknown.
                    if (!PropertyTables.Instance().GetPropByIndex(index, ref prop))
                        return false;

                    prop.nCount++;
                    if (!InnerParsePropValue(loadAr, prop.nType, ref key))
                        return false;

                    if (!obj.SetProp(prop.strName, key))
                        return false;
                }
            }
            catch (System.Exception e)
            {
                // An exception from the archive or the object is logged and reported as failure.
                SysLogHelper.OnLog(LOG_EXCEPTION, string.Format("load property exception:{0}", e.ToString()));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads one value whose type is given by an SVT code and stores it in key. BYTE, WORD and
        /// DWORD are all stored as Int32, so a property or column of any of those types reads back
        /// as a 32-bit int. An unknown code returns false before anything is read; a failed read
        /// also returns false, and key then keeps its previous value.
        /// </summary>
        static bool InnerParsePropValue(LoadArchive loadAr, int type, ref VarData key)
        {
            switch (type)
            {
                case SVT_BYTE:
                    {
                        int val = 0;
                        if (!loadAr.ReadInt8(ref val)) return false;
                        key.SetInt32(val); break;
                    }
                case SVT_WORD:
                    {
                        int val = 0;
                        if (!loadAr.ReadInt16(ref val)) return false;
                        key.SetInt32(val); break;
                    }
                case SVT_DWORD:
                    {
                        int val = 0;
                        if (!loadAr.ReadInt32(ref val)) return false;
                        key.SetInt32(val); break;
                    }
                case SVT_QWORD:
                    {
                        long val = 0;
                        if (!loadAr.ReadInt64(ref val)) return false;
                        key.SetInt64(val); break;
                    }
                case SVT_FLOAT:
                    {
                        float val = 0.0f;
                        if (!loadAr.ReadFloat(ref val)) return false;
                        key.SetFloat(val); break;
                    }
                case SVT_DOUBLE:
                    {
                        double val = 0.0d;
                        if (!loadAr.ReadDouble(ref val)) return false;
                        key.SetDouble(val); break;
                    }
                case SVT_STRING:
                    {
                        string val = string.Empty;
                        if (!loadAr.ReadString(ref val))
                            return false;
                        key.SetString(val);
                        break;
                    }
                case SVT_WIDESTR:
                    {
                        string val = string.Empty;
                        if (!loadAr.ReadWideStr(ref val))
                            return false;
                        key.SetWideStr(val);
                        break;
                    }
                case SVT_OBJECT:
                    {
                        ObjectID val = ObjectID.zero;
                        if (!loadAr.ReadObject(ref val))
                            return false;

                        key.SetObject(val);
                        break;
                    }
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Looks up record descriptor nRecIndex, creates the object's table from it if obj has none
        /// by that name, then loads nRows rows starting at nRow. Returns false for an unknown index
        /// or a null descriptor, when the table cannot be added, or when row loading fails.
        /// </summary>
        public static bool AddObjectTableRow(IGameObject obj, int nRecIndex, int nRow, int nRows, LoadArchive loadAr)
        {
            RecData rec = null;
            if (RecordTables.Instance().GetRecByIndex(nRecIndex, ref rec))
            {
                if (null != rec)
                {
                    // Tables are matched by name; an existing table keeps its columns and is not
                    // checked against the descriptor.
                    GameTable table = obj.GetTable(rec.strName);
                    if (null == table)
                    {
                        table = AddObjectTable(obj, rec);
                        if (null == table)
                        {
                            SysLogHelper.OnLog(LOG_FAILURE, string.Format("unknown type when add new record:{0} object:{1} failed", rec.strName, obj.GetIdent()));
                            return false;
                        }
                    }

                    return LoadRecordRow(table, loadAr, nRow, nRows, rec);
                }
            }
            return false;
        }

        /// <summary>
        /// Builds a table with data.nCols columns, maps each column's SVT code to a VarType, and
        /// registers the table on obj under data.strName. A column with an unknown code is logged
        /// and left without a type set, and the table is still added. Returns null when
        /// obj.AddTable refuses it.
        /// </summary>
        public static GameTable AddObjectTable(IGameObject obj, RecData data)
        {
            GameTable table = new GameTable(data.nCols);
            table.SetName(data.strName);
            for (int i = 0; i < data.nCols; i++)
            {
                int type = data.ColTypes[i];
                switch (type)
                {
                    // The three integer widths share VT_INT32, matching how InnerParsePropValue
                    // stores them.
                    case SVT_BYTE:
                    case SVT_WORD:
                    case SVT_DWORD:
                        table.SetColType(i, VarType.VT_INT32); break;
                    case SVT_QWORD:
                        table.SetColType(i, VarType.VT_INT64); break;
                    case SVT_FLOAT:
                        table.SetColType(i, VarType.VT_F32); break;
                    case SVT_DOUBLE:
                        table.SetColType(i, VarType.VT_F64); break;
                    case SVT_STRING:
                        table.SetColType(i, VarType.VT_STRING); break;
                    case SVT_WIDESTR:
                        table.SetColType(i, VarType.VT_WIDESTR); break;
                    case SVT_OBJECT:
                        table.SetColType(i, VarType.VT_OBJECT); break;
                    default:
                        SysLogHelper.OnLog(LOG_FAILURE, string.Format("unknown type when add new record:{0} col:{1}", data.strName, i));
                        break;
                }
            }

            if (obj.AddTable(data.strName, table))
                return table;

            return null;
        }

        /// <summary>
        /// Inserts count rows at row, row+1 and so on, and fills every column from the stream in
        /// desc's column types; row 3 with count 2 inserts rows 3 and 4. The listener is detached
        /// while a row is filled and reattached before OnTableNewRow, so it hears of each row once,
        /// after all its cells are set. Every exit path restores the listener. A count of 0 inserts
        /// nothing and returns true.
        /// </summary>
        public static bool LoadRecordRow(GameTable rec, LoadArchive loadAr,
            int row, int count, RecData desc)
        {
            var listener = rec.Listener;
            rec.Listener = null;
            try
            {
                // Negative arguments fail before any row is inserted.
                if (row < 0 || count < 0)
                {
                    rec.Listener = listener;
                    return false;
                }

                // The loop walks the table's own column count but takes each column's type from
                // desc.
                int nColCount = rec.GetColCount();
                VarData key = new VarData();
                for (int r = row; r < row + count; ++r)
                {
                    int rowIndex = rec.InsertRow(r);
                    // A failed insert stops loading; rows inserted earlier stay in the table.
                    if (-1 == rowIndex)
                    {
                        SysLogHelper.OnLog(LOG_FAILURE, string.Format("insert row failed when add new record:{0} row:{1}", rec.GetName(), r));
                        rec.Listener = listener;
                        return false;
                    }

                    for (int c = 0; c < nColCount; ++c)
                    {
                        int colType = desc.GetColType(c);
                        // A failed read leaves the stream mid-row, so loading stops and the partly
                        // filled row stays.
                        if (!InnerParsePropValue(loadAr, colType, ref key))
                        {
                            SysLogHelper.OnLog(LOG_FAILURE, string.Format("read row data failed when add new record:{0} row:{1} col:{2}", rec.GetName(), r, c));
                            rec.Listener = listener;
                            return false;
                        }

                        if (!rec.SetValue(r, c, key))
                        {
                            SysLogHelper.OnLog(LOG_FAILURE, string.Format("set row data failed when add new record:{0} row:{1} col:{2}", rec.GetName(), r, c));
                            rec.Listener = listener;
                            return false;
                        }
                    }
                    // Reattach to announce the finished row, then keep whatever listener is set
                    // after the callback, so one set during the callback is kept, and detach again
                    // for the next row.
                    rec.Listener = listener;
                    if (null != rec.Listener)
                    {
                        rec.Listener.OnTableNewRow(rec, rowIndex);
                        listener = rec.Listener;
                        rec.Listener = null;
                    }
                }
            }
            catch (System.Exception e)
            {
                SysLogHelper.OnLog(LOG_EXCEPTION, string.Format("add new record:{0} exception:{1}", rec.GetName(), e.ToString()));
                rec.Listener = listener;
                return false;
            }
            rec.Listener = listener;

            return true;
        }

        /// <summary>
        /// Applies nGridCount single-cell updates, each an int16 row, an int8 column and a value
        /// typed by desc for that column. A column at or past the table's column count returns
        /// false before its value is read. A value that cannot be stored is logged and skipped;
        /// since it has already been read, the next entry stays aligned. Updates applied earlier
        /// stay.
        /// </summary>
        public static bool LoadTableGridData(GameTable rec, int nGridCount, LoadArchive loadAr, RecData desc)
        {
            try
            {
                VarData key = new VarData();
                int nCols = rec.GetColCount();
                for (int i = 0; i < nGridCount; i++)
                {
                    int row = 0, col = 0;
                    if (!loadAr.ReadInt16(ref row))
                        return false;
                    if (!loadAr.ReadInt8(ref col))
                        return false;

                    if (nCols <= col)
                        return false;

                    int type = desc.GetColType(col);
                    if (!InnerParsePropValue(loadAr, type, ref key))
                    {
                        SysLogHelper.OnLog(LOG_FAILURE, string.Format("parse grid data error(record:{0}) ", rec.GetName()));
                        return false;
                    }

                    if (!rec.SetValue(row, col, key))
                    {
                        SysLogHelper.OnLog(LOG_FAILURE, string.Format("set value error(record:{0}) ", rec.GetName()));
                        continue;
                    }
                }
            }
            catch (System.Exception e)
            {
                SysLogHelper.OnLog(LOG_EXCEPTION, string.Format("set value error(record:{0}) exception:{1}", rec.GetName(), e.ToString()));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads up to nArgNum arguments, each an int8 VarType tag followed by its value, and
        /// appends them to varList. Reading stops at the first failed read or unknown tag. The
        /// result is always varList's count, which includes any items it held before the call, so a
        /// total below the expected one marks an early stop.
        /// </summary>
        public static int LoadVarList(LoadArchive loadAr, int nArgNum, ref VarList varList)
        {
            try
            {
                for (int i = 0; i < nArgNum; i++)
                {
                    int type = 0;
                    if (!loadAr.ReadInt8(ref type))
                        break;

                    // The tag is cast through byte, so only its low eight bits select the VarType.
                    switch ((VarType)(byte)type)
                    {
                        case VarType.VT_INT32:
                            {
                                int val = 0;
                                if (!loadAr.ReadInt32(ref val))
                                    return varList.GetCount();
                                varList.AddInt(val);
                            }
                            break;
                        case VarType.VT_INT64:
                            {
                                long val = 0;
                                if (!loadAr.ReadInt64(ref val))
                                    return varList.GetCount();
                                varList.AddInt64(val);
                            }
                            break;
                        case VarType.VT_F32:
                            {
                                float val = 0.0f;
                                if (!loadAr.ReadFloat(ref val))
                                    return varList.GetCount();
                                varList.AddFloat(val);
                            }
                            break;
                        case VarType.VT_F64:
                            {
                                double val = 0.0d;
                                if (!loadAr.ReadDouble(ref val))
                                    return varList.GetCount();
                                varList.AddDouble(val);
                            }
                            break;
                        case VarType.VT_STRING:
                            {
                                string val = string.Empty;
                                if (!loadAr.ReadString(ref val))
                                    return varList.GetCount();
                                varList.AddString(val);
                            }
                            break;
                        case VarType.VT_WIDESTR:
                            {
                                string val = string.Empty;
                                if (!loadAr.ReadWideStr(ref val))
                                    return varList.GetCount();
                                varList.AddWideStr(val);
                            }
                            break;
                        case VarType.VT_OBJECT:
                            {
                                ObjectID val = ObjectID.zero;
                                if (!loadAr.ReadObject(ref val))
                                    return varList.GetCount();
                                varList.AddObject(val);
                            }
                            break;
                        // An unknown tag ends the list, because the width of its value cannot be
                        // known.
                        default:
                            {
                                SysLogHelper.OnLog(LOG_FAILURE, string.Format("parse custom message unknown type"));
                                return varList.GetCount();
                            }
                    }
                }
            }
            catch (System.Exception e)
            {
                // The exception is logged and not rethrown; items added before it are still
                // counted.
                SysLogHelper.OnLog(LOG_EXCEPTION, string.Format("server load var list exception:{0}", e.ToString()));
            }
            return varList.GetCount();
        }
    }
}
