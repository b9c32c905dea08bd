/*
 * Holds a VarList row in a class form and a struct form that record items attach to and read
 * columns from; the struct can also report whether a row is attached.
 */
using System;
using UnityEngine;
using Galletro.Client.Core.Util;
using Object = UnityEngine.Object;

public class RecordItemRef
{
	protected VarList m_pValues;

	#region IUnit
	public void Attach(VarList pValues)
	{
		this.m_pValues = pValues;
	}
	
	public void Detach()
	{
		this.m_pValues = null;
	}
	#endregion
}

/// <summary>
/// Copies of this struct carry the same VarList reference, so items copied from datas read the same
/// row.
/// </summary>
public struct RecordItem
{
	public  VarList m_pValues;

	#region IUnit
	public void Attach(VarList pValues)
	{
		this.m_pValues = pValues;
	}
	
	public void Detach()
	{
		this.m_pValues = null;
	}

	public bool IsValid()
	{
        return !(null == m_pValues);
	}
	#endregion
}
