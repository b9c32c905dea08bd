/*
 * Declares the client's object model: an object holds named, typed properties and named tables of
 * rows and columns, and carries a string ident, an ObjectID and a UInt32 hash. A single
 * IGameObjectDataListener per object receives property and table events, behind an on/off switch.
 * A container keeps objects by string ident and is itself an object. A view is such a container
 * with a capacity, and a view object records its owning view as an int id.
 */
using System;
using System.Collections.Generic;
using Galletro.Client.Core.Util;
namespace Galletro.Client.Core
{
    /// <summary>
    /// One value per kind of object modelled here and in the scene interfaces: plain object, view
    /// item, scene and view, numbered 0 to 3.
    /// </summary>
    public enum EmObjectFlag
    {
        EM_FLAG_OBJECT = 0,
        EM_FLAG_VIEW_OBJECT = 1,
        EM_FLAG_SCENE = 2,
        EM_FLAG_VIEW = 3,
    }
    public interface IGameObject
    {
        /// <summary>
        /// Untyped setter taking a VarData; the typed SetProp calls below take plain C# values
        /// instead.
        /// </summary>
        bool SetProp(string name, VarData val);
		/// <summary>
		/// Reports the VarType of a named property, so a caller can pick the matching typed query.
		/// </summary>
		VarType GetPropType(string name);
        bool FindProp(string name);
        VarData QueryProp(string name);
        /// <summary>
        /// Each typed query returns a bool and passes the value back through a ref argument, which
        /// C# requires to be assigned before the call.
        /// </summary>
        bool QueryPropBool(string strName, ref bool bResult);
        bool QueryPropInt(string strName, ref int iResult);
        bool QueryPropInt64(string strName, ref long iResult);
        bool QueryPropFloat(string strName, ref float fResult);
        bool QueryPropDouble(string strName, ref double dResult);
        bool QueryPropString(string strName, ref string strResult);
        /// <summary>
        /// String and WideStr both use C# string, yet they are separate kinds in VarType (VT_STRING
        /// and VT_WIDESTR).
        /// </summary>
        bool QueryPropWideStr(string strName, ref string strResult);
        bool QueryPropObject(string strName, ref ObjectID oResult);
        bool SetPropBool(string strName, bool bValue);
        bool SetPropInt(string strName, int iValue);
        bool SetPropInt64(string strName, long iValue);
        bool SetPropFloat(string strName, float fValue);
        bool SetPropDouble(string strName, double dValue);
        bool SetPropString(string strName, string strValue);
        bool SetPropWideStr(string strName, string strValue);
        bool SetPropObject(string strName, ObjectID oValue);
        /// <summary>
        /// Both dictionaries are keyed by the property or table name.
        /// </summary>
        Dictionary<string, GameProp> GetGameProps();
        Dictionary<string, GameTable> GetGameTables();
        
		// 获取属性列表
		int GetPropList(ref VarList result);
        int GetPropCount();
        
        
        // 记录操作
        // 表操作
        bool AddTable(string name, GameTable record);
        GameTable GetTable(string name);
        int GetTableCols(string name);
        int GetTableRows(string name);
        bool FindTable(string name);
        VarType GetTableColType(string name, int col);
        /// <summary>
        /// Both row searches take a column, a VarData key and the row to begin at, and return an
        /// int row.
        /// </summary>
        int FindTableRowCI(string name, int col, VarData key, int begRow);
        int FindTableRow(string name, int col, VarData key, int begRow);

        VarData QueryTableData(string name, int row, int col);
        bool QueryTableBool(string name, int row, int col, ref bool bResult);
        bool QueryTableInt(string name, int row, int col, ref int iResult);
        bool QueryTableInt64(string name, int row, int col, ref Int64 lResult);
        bool QueryTableFloat(string name, int row, int col, ref float fResult);
        bool QueryTableDouble(string name, int row, int col, ref double dResult);
        bool QueryTableString(string name, int row, int col, ref string strResult);
        bool QueryTableWideStr(string name, int row, int col, ref string strResult);
        bool QueryTableObject(string name, int row, int col, ref ObjectID oResult);

        bool SetTableBool(string name, int row, int col, bool bValue);
        bool SetTableInt(string name, int row, int col, int iValue);
        bool SetTableInt64(string name, int row, int col, Int64 lValue);
        bool SetTableFloat(string name, int row, int col, float fValue);
        bool SetTableDouble(string name, int row, int col, double dValue);
        bool SetTableString(string name, int row, int col, string strValue);
        bool SetTableWideStr(string name, int row, int col, string strValue);
        bool SetTableObject(string name, int row, int col, ObjectID oValue);
        void GetTableList(ref VarList result);

        /// <summary>
        /// Three identities: the string ident, the ObjectID and a UInt32 hash, each with its own
        /// getter and setter.
        /// </summary>
        string GetIdent();
        void SetIdent(string value);
        ObjectID GetObjId();
        void SetObjId(ObjectID id);
        UInt32 GetHash();
        void SetHash(UInt32 hash);

        /// <summary>
        /// SetDataListener holds one listener; EnableDataListener and IsEnableDataListener set and
        /// read a separate on/off switch.
        /// </summary>
        void SetDataListener(IGameObjectDataListener listener);
        IGameObjectDataListener GetDataListener();
        void EnableDataListener(bool bEnable);
        bool IsEnableDataListener();
    }

    /// <summary>
    /// Property events carry the object, the property name and the VarData value; adding a property
    /// and changing its value are separate calls.
    /// </summary>
    public interface IGamePropDataListener
    {
        void OnPropAdd(IGameObject obj, string strName, VarData value);
        void OnPropValueChanged(IGameObject obj, string strName, VarData value);
    }

    /// <summary>
    /// Table events carry the owning object and the GameTable, plus the row, and the column too
    /// where a single cell is meant.
    /// </summary>
    public interface IGameTableDataListener
    {
        void OnTableAdd(IGameObject obj, GameTable table);
        void OnTableNewRow(IGameObject obj, GameTable table, int nRow);
        void OnTableRemovRow(IGameObject obj, GameTable table, int nRow);
        void OnTableValueChanged(IGameObject obj, GameTable table, int nRow, int nCol);
        void OnTableClear(IGameObject obj, GameTable table);
        /// <summary>
        /// Receives only the table name, not a GameTable.
        /// </summary>
        void OnTableRemoved(IGameObject obj, string strName);
    }

    /// <summary>
    /// Joins the property and table listener contracts; this is the type SetDataListener accepts.
    /// </summary>
    public interface IGameObjectDataListener: IGamePropDataListener, IGameTableDataListener
    {
    }

    /// <summary>
    /// Holds objects under string idents and is an IGameObject itself, so it has its own properties
    /// and tables.
    /// </summary>
    public interface IGameObjectContainer: 
        IGameObject
    {
        bool FindObject(string ident);
        bool AddObject(string ident, IGameObject obj);
        bool RemoveObject(string ident);
        IGameObject GetObject(string ident);
        void ClearObjects();
        void GetObjectKeys(ref VarList result);
        /// <summary>
        /// The callback receives each ident with its object and returns a bool.
        /// </summary>
        void Foreach( Func<string,IGameObject,bool> prep);
        List<IGameObject> GetObjectList();
        int ObjectCount();
		/**
		@brief 交换对象，对象必须在容器
		*/
        bool SwapIdent(string firstIdent, string secondIdent );
    }

    /// <summary>
    /// A view is a container of objects with a capacity set through SetCapacity.
    /// </summary>
    public interface IGameView : 
        IGameObject, 
        IGameObjectContainer
    {
        void SetCapacity(int nCapacity);
        int GetCapacity();
    }

    public interface IGameViewObject : 
        IGameObject
    {
        /// <summary>
        /// The owner is stored as an int view id.
        /// </summary>
        void SetOwner(int nViewId);
        int GetOwner();
    }
}
