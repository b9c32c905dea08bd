/*
 * Holds payment rows keyed by their position in the table, each read as seven columns: order id,
 * two date strings, product id, items, rewards and amount. IsFirstPay scans the stored rows for a
 * product id.
 */
using Galletro.Client.Core;

using Galletro.Client.Core.Util;
public sealed class PayRecordData : RecordData<int, PayRecordData.PayRecordItem>
{
	public struct PayRecordItem
	{
		public RecordItem Values;

		public string OrderId
		{
			get
			{
				// Each property reads its column by position from the attached row; the column
				// order here must match the table.
				return Galletro.Client.Core.Util.VarListHelper.GetString(Values.m_pValues, 0, string.Empty);
			}
		}

		public string CDateStr
		{
			get
			{
				return Galletro.Client.Core.Util.VarListHelper.GetString(Values.m_pValues, 1, string.Empty);
			}
		}

		public string UDateStr
		{
			get
			{
				return Galletro.Client.Core.Util.VarListHelper.GetString(Values.m_pValues, 2, string.Empty);
			}
		}

		public string ProductId
		{
			get
			{
				return Galletro.Client.Core.Util.VarListHelper.GetString(Values.m_pValues, 3, string.Empty);
			}
		}

		public string Items
		{
			get
			{
				return Galletro.Client.Core.Util.VarListHelper.GetString(Values.m_pValues, 4, string.Empty);
			}
		}

		public string Rewards
		{
			get
			{
				return Galletro.Client.Core.Util.VarListHelper.GetString(Values.m_pValues, 5, string.Empty);
			}
		}

		public float Amount
		{
			get
			{
				return Galletro.Client.Core.Util.VarListHelper.GetFloat(Values.m_pValues, 6, 0f);
			}
		}

		/// <summary>
		/// Seven columns, indexes 0 through 6, as read by the properties above.
		/// </summary>
		public static int GetFieldCount()
		{
			return 7;
		}
	}

	/// <summary>
	/// Returns true only when no stored row has this product id; string.Equals(string) compares
	/// ordinally and is case-sensitive.
	/// </summary>
	public bool IsFirstPay(string itemId)
	{
		foreach (System.Collections.Generic.KeyValuePair<int, PayRecordData.PayRecordItem> item in datas)
		{
			PayRecordData.PayRecordItem value = item.Value;
			if (value.ProductId.Equals(itemId))
			{
				return false;
			}
		}
		return true;
	}

	public override void OnRecordNewRow(CGameObject obj, GameTable table, int nRow)
	{
		base.OnRecordNewRow(obj, table, nRow);
	}

	public override void OnRecordValueChanged(CGameObject obj, GameTable table, int nRow, int nCol)
	{
		base.OnRecordValueChanged(obj, table, nRow, nCol);
	}

	public override int GetCols()
	{
		return PayRecordItem.GetFieldCount();
	}

	/// <summary>
	/// The key is the row position rather than a column value, so the base ignores a new row whose
	/// position is already stored.
	/// </summary>
	public override int GetKey(GameTable table, int nRow)
	{
		return nRow;
	}

	/// <summary>
	/// Rows that are missing or shorter than seven values are rejected and not stored.
	/// </summary>
	public override bool LoadRowData(ref PayRecordItem item, GameTable table, int nRow)
	{
		item = new PayRecordItem();
		Galletro.Client.Core.Util.VarList row = table.GetRow(nRow);
		item.Values.Attach(row);
		if (row == null || row.GetCount() < GetCols())
		{
			return false;
		}
		return true;
	}
}
