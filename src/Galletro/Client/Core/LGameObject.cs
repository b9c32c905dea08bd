/*
 * Holds one game object's state as named properties and named tables, and reports changes to an
 * optional IGameObjectDataListener. Properties are stored as GameProp entries wrapping VarData,
 * and every typed property setter and getter goes through SetProp or QueryProp. Tables added with
 * AddTable get this object as their Listener, so their row and value events come back through the
 * ITableDataListener handlers and are passed on with this object attached. Each notification,
 * direct or forwarded, is sent only while the listener is enabled and not null. The typed table
 * accessors find the table by name and return a failure value when it is missing.
 */
namespace Galletro.Client.Core
{
    using System;
    using System.Text;
    using Client.Core.Util;
    using System.Security.Cryptography;
    using System.Collections.Generic;

    public class LGameObject : ITableDataListener, IGameObject
    {
        /// <summary>
        /// Starts empty; SetIdent accepts only non-empty values, so once set it can be changed but
        /// never cleared back to empty.
        /// </summary>
        private string m_strIdent = string.Empty;                       //对象唯一标识
        /// <summary>
        /// May stay null, in which case every notification step is skipped.
        /// </summary>
        private IGameObjectDataListener m_dataListener = null;                 // 监听数据变化

        /// <summary>
        /// Tables keyed by name; AddTable overwrites an existing entry with the same name.
        /// </summary>
        private Dictionary<string, GameTable> m_tables = new Dictionary<string, GameTable>();
        /// <summary>
        /// Property values keyed by name; each write stores a new GameProp rather than updating the
        /// old one.
        /// </summary>
        private Dictionary<string, GameProp> m_props = new Dictionary<string, GameProp>();

        /// <summary>
        /// Only set and read through SetObjId and GetObjId; this class never derives it.
        /// </summary>
        private ObjectID m_perID;

        /// <summary>
        /// Checked before every notification; while false, changes still apply but their events are
        /// dropped, not queued.
        /// </summary>
        private bool m_bEnableDataListener = true;
        /// <summary>
        /// Backing value for SetHash and GetHash; this class never computes it.
        /// </summary>
        private uint m_nHasValue;

        public LGameObject()
        {
        }

        /// <summary>
        /// Detaches and empties every table but keeps the table entries and all properties, so
        /// GetTable still returns the emptied tables afterwards.
        /// </summary>
        public void Reset()
        {
            foreach (KeyValuePair<string, GameTable> pair in this.m_tables)
            {
                if (pair.Value != null)
                {
                    // Listener is cleared before Clear runs, so the table no longer points at this
                    // object while it is emptied.
                    pair.Value.Listener = null;
                    pair.Value.Clear();
                }
            }
        }

        /// <summary>
        /// Inserts or replaces a property and picks the notification by whether the name was
        /// already present: a new name fires OnPropAdd, an existing one fires OnPropValueChanged.
        /// Returns false for a null or empty name or when anything throws; the exception is logged
        /// with type 1, which SysLogHelper writes as an error.
        /// </summary>
        public bool SetProp(string name, VarData val)
        {
            try 
            {
                if (string.IsNullOrEmpty(name) || m_props == null)
                {
                    return false;
                }

                // A fresh GameProp is built on every write and replaces any earlier one under the
                // same name.
                GameProp prop = new GameProp(val);

                if (m_props.ContainsKey(name) == false)
                {
                    m_props.Add(name, prop);
                    if (name == "UpgradeFeeding")
                    {
                        LogSystem.Log("set prop:" + name);
                    }


                    if (m_bEnableDataListener && m_dataListener != null)
                    {
                        m_dataListener.OnPropAdd(this, name, prop.PropValue);
                    }

                }
                else
                {
                    m_props[name] = prop;

                    if (m_bEnableDataListener && m_dataListener != null)
                    {
                        m_dataListener.OnPropValueChanged(this, name, prop.PropValue);
                    }
                }
            }
            catch (Exception e)
            {
                SysLogHelper.OnLog(1, e.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns VT_NONE both for an empty name and for an unknown property, so this value alone
        /// can't tell the two apart.
        /// </summary>
        public VarType GetPropType( string name) 
        {
            VarType type = VarType.VT_NONE;

            if (string.IsNullOrEmpty(name))
            {
                return type;
            }

            try
            {
                GameProp prop;
                if (m_props.TryGetValue(name, out prop))
                {
                    type = prop.ValueType;
                }
            }
            catch (Exception e)
            {
                SysLogHelper.OnLog(1, e.ToString());
            }

            return type;
        }

        public bool FindProp(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }

            try
            {
                return m_props.ContainsKey(name);
            }
            catch (Exception e)
            {
                SysLogHelper.OnLog(1, e.ToString());
            }

            return false;
        }

        /// <summary>
        /// Returns the stored VarData itself, or null for an empty name, a missing property or a
        /// thrown exception.
        /// </summary>
        public VarData QueryProp( string name)
        {
            try
            {
                if (string.IsNullOrEmpty(name) == false)
                {
                    GameProp prop;
                    if (m_props.TryGetValue(name, out prop))
                    {
                        return prop.PropValue;
                    }
                }
            }
            catch(Exception e)
            {
                SysLogHelper.OnLog(1, e.ToString());
            }

            return null;
        }

        /// <summary>
        /// Writes bResult only when the property exists and its value is not null by IsNull;
        /// otherwise it returns false and leaves bResult as it was, so callers should preset a
        /// default. Each QueryProp helper below follows the same rule.
        /// </summary>
        public bool QueryPropBool(string strName, ref bool bResult)
        {
            VarData vData = QueryProp(strName);
            if (vData != null && !vData.IsNull())
            {
                bResult = vData.GetBool();

                return true;
            }

            return false;
        }

        public bool QueryPropInt(string strName, ref int iResult)
        {
            VarData vData = QueryProp(strName);
            if (vData != null && !vData.IsNull())
            {
                iResult = vData.GetInt32();

                return true;
            }

            return false;
        }

        public bool QueryPropInt64(string strName, ref long lResult)
        {
            VarData vData = QueryProp(strName);
            if (vData != null && !vData.IsNull())
            {
                lResult = vData.GetInt64();

                return true;
            }

            return false;
        }

        public bool QueryPropFloat(string strName, ref float fResult)
        {
            VarData vData = QueryProp(strName);
            if (vData != null && !vData.IsNull())
            {
                fResult = vData.GetFloat();

                return true;
            }

            return false;
        }

        public bool QueryPropDouble(string strName, ref double dResult)
        {
            VarData vData = QueryProp(strName);
            if (vData != null && !vData.IsNull())
            {
                dResult = vData.GetDouble();

                return true;
            }

            return false;
        }

        public bool QueryPropString(string strName, ref string strResult)
        {
            VarData vData = QueryProp(strName);
            if (vData != null && !vData.IsNull())
            {
                strResult = vData.GetString();

                return true;
            }

            return false;
        }

        public bool QueryPropWideStr(string strName, ref string strResult)
        {

            VarData vData = QueryProp(strName);
            if (vData != null && !vData.IsNull())
            {
                strResult = vData.GetString();

                return true;
            }

            return false;
        }

        public bool QueryPropObject(string strName, ref ObjectID oResult)
        {
            VarData vData = QueryProp(strName);
            if (vData != null && !vData.IsNull())
            {
                oResult = vData.GetObject();

                return true;
            }

            return false;
        }


        /// <summary>
        /// Returns the live dictionary, not a copy; changes made through it bypass SetProp and
        /// raise no notifications.
        /// </summary>
        public Dictionary<string, GameProp> GetGameProps()
        {
            return m_props;
        }

        /// <summary>
        /// Returns the live table dictionary; tables added through it don't get this object as
        /// Listener and raise no OnTableAdd.
        /// </summary>
        public Dictionary<string, GameTable> GetGameTables()
        {
            return m_tables;
        }

        /// <summary>
        /// Each typed setter tags the value with its VarType and goes through SetProp, so the name
        /// check and notifications are the same as for SetProp.
        /// </summary>
        public bool SetPropBool(string strName, bool bValue)
        {

            VarData val = new VarData(VarType.VT_BOOL, bValue);
            return SetProp(strName, val);
        }

        public bool SetPropInt(string strName, int iValue)
        {
            VarData val = new VarData(VarType.VT_INT32, iValue);
            return SetProp(strName, val);
        }

        public bool SetPropInt64(string strName, long lValue)
        {
            VarData val = new VarData(VarType.VT_INT64, lValue);
            return SetProp(strName, val);
        }

        /// <summary>
        /// Floats are tagged VT_F32 and doubles, below, VT_F64.
        /// </summary>
        public bool SetPropFloat(string strName, float fValue)
        {
            VarData val = new VarData(VarType.VT_F32, fValue);
            return SetProp(strName, val);
        }

        public bool SetPropDouble(string strName, double dValue)
        {
            VarData val = new VarData(VarType.VT_F64, dValue);
            return SetProp(strName, val);
        }

        public bool SetPropString(string strName, string strValue)
        {
            VarData val = new VarData(VarType.VT_STRING, strValue);
            return SetProp(strName, val);
        }

        public bool SetPropWideStr(string strName, string strValue)
        {

            VarData val = new VarData(VarType.VT_WIDESTR, strValue);
            return SetProp(strName, val);
        }

        public bool SetPropObject(string strName, ObjectID oValue)
        {
            VarData val = new VarData(VarType.VT_OBJECT, oValue);
            return SetProp(strName, val);
        }

        /// <summary>
        /// Appends property names to result and returns result's total count, which includes
        /// anything result held before the call: a list with 2 entries plus 3 properties gives 5.
        /// </summary>
        public int GetPropList(ref VarList result)
        {
            foreach (KeyValuePair<string, GameProp > pair in this.m_props)
            {
                string name = pair.Key;

                // SetProp never stores an empty name, but the dictionary is also reachable through
                // GetGameProps.
                if (string.IsNullOrEmpty(name) == false)
                {
                    result.AddString(name);
                }
            }

            return result.GetCount();
        }

        public int GetPropCount()
        {
            return m_props.Count;
        }

        /// <summary>
        /// Stores the table under name, replacing any table already there, and makes this object
        /// its Listener so the table's events reach the handlers at the end of this class.
        /// OnTableAdd fires for a replacement as well as for a new name. Returns false for an empty
        /// name, a null table or an exception.
        /// </summary>
        public bool AddTable(string name, GameTable record)
        {
            try
            {
                if (string.IsNullOrEmpty(name) || record == null)
                {
                    return false;
                }

                if ( m_tables.ContainsKey( name ) )
                {
                    m_tables[name] = record;
                }
                else
                {
                    m_tables.Add(name, record);
                }

                // Without this the table's row and value events would never reach m_dataListener.
                record.Listener = this;

                if (m_bEnableDataListener && m_dataListener != null)
                {
                    m_dataListener.OnTableAdd(this, record);
                }
            }
            catch (Exception e)
            {
                SysLogHelper.OnLog(1, e.ToString());
                return false;
            }

            return true;

        }

        /// <summary>
        /// Returns null for an empty name or an unknown table; every name-based table accessor
        /// below looks its table up through here.
        /// </summary>
        public GameTable GetTable(string name)
        {
            try
            {
                if (string.IsNullOrEmpty(name))
                {
                    return null;
                }

                GameTable tmp = null;
                if (!m_tables.TryGetValue(name, out tmp))
                {
                    return null;
                }
                return tmp;
            }
            catch (Exception e)
            {
                SysLogHelper.OnLog(1, e.ToString());
            }

            return null;
        }

        /// <summary>
        /// Returns 0 for a missing table, the same as for a table with no columns; GetTableRows
        /// below does the same for rows.
        /// </summary>
        public int GetTableCols(string name)
        {
            GameTable xTable = GetTable(name);
            if (xTable == null)
            {
                return 0;
            }

            return xTable.GetColCount();
        }

        public int GetTableRows(string name)
        {
            GameTable xTable = GetTable(name);
            if (xTable == null)
            {
                return 0;
            }

            return xTable.GetRowCount();
        }

        public bool FindTable(string name)
        {
            if ((name == null) || (name.Length == 0))
            {
                return false;
            }

            if (m_tables.ContainsKey(name) == false)
            {
                return false;
            }
            return true;
        }

        public VarType GetTableColType(string name, int col)
        {
            GameTable xTable = GetTable(name);
            if (xTable == null)
            {
                return VarType.VT_NONE;
            }

            return xTable.GetColType(col);
        }

        /// <summary>
        /// Passes true as FindRow's last argument where FindTableRow passes false; both return -1
        /// when the table is missing.
        /// </summary>
        public int FindTableRowCI(string name, int col, VarData key, int begRow)
        {
            GameTable xTable = GetTable(name);
            if (xTable == null)
            {
                return -1;
            }

            return xTable.FindRow(col, key, begRow, true);
        }

        public int FindTableRow(string name, int col, VarData key, int begRow)
        {
            GameTable xTable = GetTable(name);
            if (xTable == null)
            {
                return -1;
            }

            return xTable.FindRow(col, key, begRow, false);
        }

        /// <summary>
        /// val stays null when the table is missing or GetValue doesn't set it.
        /// </summary>
        public VarData QueryTableData(string name, int row, int col)
        {
            VarData val = null;

            GameTable xTable = GetTable(name);
            if (xTable != null)
            {
                xTable.GetValue(row, col, ref val);
            }

            return val;
        }

        /// <summary>
        /// Each typed table getter and setter returns false when the table is missing, otherwise
        /// whatever the table's own method returns.
        /// </summary>
        public bool QueryTableBool(string name, int row, int col, ref bool bResult)
        {
            GameTable xTable = GetTable(name);
            if (xTable != null)
            {
                return xTable.GetBool(row, col, ref bResult);
            }

            return false;
        }

        public bool QueryTableInt(string name, int row, int col, ref int iResult)
        {
            GameTable xTable = GetTable(name);
            if (xTable != null)
            {
                return xTable.GetInt(row, col, ref iResult);
            }

            return false;
        }

        public bool QueryTableInt64(string name, int row, int col, ref long lResult)
        {
            GameTable xTable = GetTable(name);
            if (xTable != null)
            {
                return xTable.GetInt64(row, col, ref lResult);
            }

            return false;
        }

        public bool QueryTableFloat(string name, int row, int col, ref float fResult)
        {
            GameTable xTable = GetTable(name);
            if (xTable != null)
            {
                return xTable.GetFloat(row, col, ref fResult);
            }

            return false;
        }

        public bool QueryTableDouble(string name, int row, int col, ref double dResult)
        {
            GameTable xTable = GetTable(name);
            if (xTable != null)
            {
                return xTable.GetDouble(row, col, ref dResult);
            }

            return false;
        }

        public bool QueryTableString(string name, int row, int col, ref string strResult)
        {

            GameTable xTable = GetTable(name);
            if (xTable != null)
            {
                return xTable.GetString(row, col, ref strResult);
            }

            return false;
        }

        public bool QueryTableWideStr(string name, int row, int col, ref string strResult)
        {

            GameTable xTable = GetTable(name);
            if (xTable != null)
            {
                return xTable.GetWideStr(row, col, ref strResult);
            }

            return false;
        }

        public bool QueryTableObject(string name, int row, int col, ref ObjectID oResult)
        {
            GameTable xTable = GetTable(name);
            if (xTable != null)
            {
                return xTable.GetObject(row, col, ref oResult);
            }

            return false;
        }

        public bool SetTableBool(string name, int row, int col, bool bValue)
        {
            GameTable xTable = GetTable(name);
            if (xTable != null)
            {
                return xTable.SetBool(row, col, bValue);
            }

            return false;
        }

        public bool SetTableInt(string name, int row, int col, int iValue)
        {
            GameTable xTable = GetTable(name);
            if (xTable != null)
            {
                return xTable.SetInt(row, col, iValue);
            }

            return false;
        }

        public bool SetTableInt64(string name, int row, int col, long lValue)
        {
            GameTable xTable = GetTable(name);
            if (xTable != null)
            {
                return xTable.SetInt64(row, col, lValue);
            }

            return false;
        }

        public bool SetTableFloat(string name, int row, int col, float fValue)
        {
            GameTable xTable = GetTable(name);
            if (xTable != null)
            {
                return xTable.SetFloat(row, col, fValue);
            }

            return false;
        }

        public bool SetTableDouble(string name, int row, int col, double dValue)
        {
            GameTable xTable = GetTable(name);
            if (xTable != null)
            {
                return xTable.SetDouble(row, col, dValue);
            }

            return false;
        }

        public bool SetTableString(string name, int row, int col, string strValue)
        {
            GameTable xTable = GetTable(name);
            if (xTable != null)
            {
                return xTable.SetString(row, col, strValue);
            }

            return false;
        }

        public bool SetTableWideStr(string name, int row, int col, string strValue)
        {
            GameTable xTable = GetTable(name);
            if (xTable != null)
            {
                return xTable.SetWideStr(row, col, strValue);
            }

            return false;
        }

        public bool SetTableObject(string name, int row, int col, ObjectID oValue)
        {
            GameTable xTable = GetTable(name);
            if (xTable != null)
            {
                return xTable.SetObject(row, col, oValue);
            }

            return false;
        }


        /// <summary>
        /// Appends table names to result without clearing it first and, unlike GetPropList, returns
        /// no count.
        /// </summary>
        public void GetTableList(ref VarList result)
        {
            foreach (KeyValuePair<string, GameTable> pair in this.m_tables)
            {
                string name = pair.Key;

                if (string.IsNullOrEmpty(name) == false)
                {
                    result.AddString(name);
                }
            }

            return;
        }


        // 对象唯一标识
        public string Ident
        {
            get { return m_strIdent; }
        }

        // 获取对象唯一标识ID
        public string GetIdent()
        {
            return m_strIdent;
        }

        // 设置对象唯一标识ID
        public void SetIdent(string value)
        {
            // A null or empty value is ignored rather than stored.
            if (value!= null && value.Length > 0)
            {
                m_strIdent = value;
            }
        }

        public void SetHash(uint value)
        {
            m_nHasValue = value;
        }

        public uint GetHash()
        {
            return m_nHasValue;
        }

        public ObjectID GetObjId()
        {
            return m_perID;
        }

        public void SetObjId( ObjectID id )
        {
            m_perID = id;
        }

        /// <summary>
        /// Replaces any earlier listener; passing null stops notifications without touching the
        /// enable flag.
        /// </summary>
        public void SetDataListener(IGameObjectDataListener listener)
        {
            this.m_dataListener = listener;
        }

        public IGameObjectDataListener GetDataListener()
        {
            return this.m_dataListener;
        }

        /// <summary>
        /// Turns every notification on or off, including table events forwarded by the handlers
        /// below; the listener itself stays set.
        /// </summary>
        public void EnableDataListener(bool bEnable)
        {
            this.m_bEnableDataListener = bEnable;
        }

        public bool IsEnableDataListener()
        {
            return this.m_bEnableDataListener;
        }

        /// <summary>
        /// Called by tables that have this object as Listener, as set in AddTable; it adds this
        /// object as the source and passes the event on under the same gate as property changes.
        /// </summary>
        public void OnTableNewRow(GameTable table, int nRow)
        {
            if ( m_bEnableDataListener && m_dataListener != null )
            {
                m_dataListener.OnTableNewRow(this, table, nRow);
            }

            return ;
        }

        public void OnTableRemovRow(GameTable table, int nRow)
        {
            if ( m_bEnableDataListener && m_dataListener != null )
            {
                m_dataListener.OnTableRemovRow(this, table, nRow);
            }

            return ;
        }


        public void OnTableValueChanged(GameTable table, int nRow, int nCol)
        {
            if ( m_bEnableDataListener && m_dataListener != null )
            {
                m_dataListener.OnTableValueChanged(this, table, nRow, nCol);
            }

            return ;
        }

        /// <summary>
        /// Forwarded the same way as the row events above.
        /// </summary>
        public void OnTableClear(GameTable table)
        {
            if ( m_bEnableDataListener && m_dataListener != null )
            {
                m_dataListener.OnTableClear(this, table);
            }

            return ;
        }


    }
};
