/*
 * Base for mirroring a game table into a dictionary keyed by T1. The table event handlers for new
 * row, removed row, changed value and clear apply each change to datas, then notify registered
 * RecordCallbac listeners with ADD, REMOVE or UPDATE. Subclasses say how many columns a row needs,
 * how a row's key is read and how a row becomes a T2.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;

public abstract class RecordData<T1, T2> : IRecordListener
{
	protected List<RecordCallbac<T1, T2>> callbacks = new List<RecordCallbac<T1, T2>>();

	protected Dictionary<T1, T2> datas = new Dictionary<T1, T2>();
	
	// Constructor
	public RecordData()
	{
	}
	
	public bool HasKey(T1 key)
	{
		return datas.ContainsKey(key);
	}
	
	/// <summary>
	/// Returns default(T2) for an absent key; for struct items this means an item with no row
	/// attached.
	/// </summary>
	public T2 GetValue(T1 key)
	{
		T2 pValue = default(T2);
		datas.TryGetValue(key, out pValue);
		return pValue;
	}
	
	public Dictionary<T1, T2> GetData()
	{
		return datas;
	}
	
	public virtual void OnRecordAdd(CGameObject obj, GameTable table)
	{
	}
	
	/// <summary>
	/// A row is stored only when LoadRowData succeeds and its key is new; a repeated key or a
	/// failed load is dropped, and no callback fires.
	/// </summary>
	public virtual void OnRecordNewRow(CGameObject obj, GameTable table, int nRow)
	{
		T2 val = default(T2);
		if (LoadRowData(ref val, table, nRow))
		{
			T1 key = GetKey(table, nRow);
			if (!datas.ContainsKey(key))
			{
				datas.Add(key, val);
				SendCallBack(RecordMode.ADD, key, val);
			}
		}
	}

	/// <summary>
	/// The stored item is captured before removal so the REMOVE callback still receives it.
	/// </summary>
	public virtual void OnRecordRemovRow(CGameObject obj, GameTable table, int nRow)
	{
		T1 key = GetKey(table, nRow);
		if (datas.ContainsKey(key))
		{
			T2 itemData = datas[key];
			datas.Remove(key);
			SendCallBack(RecordMode.REMOVE, key, itemData);
		}
	}

	/// <summary>
	/// Sends the already stored item without reloading the row; changes to keys not in datas are
	/// ignored.
	/// </summary>
	public virtual void OnRecordValueChanged(CGameObject obj, GameTable table, int nRow, int nCol)
	{
		T1 key = GetKey(table, nRow);
		T2 value;
		if (!datas.TryGetValue(key, out value))
		{
			return;
		}
		SendCallBack(RecordMode.UPDATE, key, value);
	}
		
	/// <summary>
	/// Clearing empties datas without sending any callback.
	/// </summary>
	public virtual void OnRecordClear(CGameObject obj, GameTable table)
	{
		datas.Clear();
	}
	
	public virtual void OnRecordRemoved(CGameObject obj, string strName)
	{
		datas.Clear();
	}
	
	public virtual void OnUnRegist(CGameObject obj, string strName)
	{
	}
	
	public virtual Dictionary<T1, T2> GetAllData()
	{
		return datas; 
	}

	/// <summary>
	/// Registering the same callback twice keeps only one entry, so it is called once per event.
	/// </summary>
	public void RegistCallback(RecordCallbac<T1, T2> callback)
	{
		if (!callbacks.Contains(callback))
		{
			callbacks.Add(callback);
		}
	}


	public void UnRegistCallback(RecordCallbac<T1, T2> callback)
	{
		if (callbacks.Contains(callback))
		{
			callbacks.Remove(callback);
		}
	}


	/// <summary>
	/// Listeners run in the order they were registered, and null entries are skipped.
	/// </summary>
	protected void SendCallBack(RecordMode mode, T1 itemKey, T2 itemData)
	{
		if (callbacks != null)
		{
			for (int i = 0; i < callbacks.Count; ++i)
			{
				if (callbacks[i] != null)
				{
					callbacks[i](mode, itemKey, itemData);
				}
			}
		}
	}
	
	public abstract int GetCols();
	
	public abstract T1 GetKey(GameTable table, int nRow);
	
	public abstract bool LoadRowData(ref T2 item, GameTable table, int nRow);
}
