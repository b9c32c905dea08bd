/*
 * Holds baptise rows in a flat list rather than the keyed dictionary, since one book id can own
 * several rows, each holding a book id in column 0 and a package id in column 1. A new row is
 * loaded, appended, and then mysticalBookChangedCallBack runs. A removed row drops every list
 * entry with that row's book id, and a clear or record removal empties the list.
 * GetMysticalBookAttr sums attribute values by name over the book ids in the activity template,
 * reading each package's name and number through PropManager.
 */
using System.Collections.Generic;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;

/// <summary>
/// Value type over a RecordItem; both stored properties read the attached values with a default of
/// 0.
/// </summary>
public struct MysticalBookBaptiseRecordItem
{
    public RecordItem Values;
    public int bookID
    {
        get
        {
            return Galletro.Client.Core.Util.VarListHelper.GetInt32(this.Values.m_pValues, 0, 0);
        }
        set
        {
            Galletro.Client.Core.Util.VarListHelper.SetInt32(this.Values.m_pValues, 0, value);
        }
    }
    public int packageID
    {
        get
        {
            return Galletro.Client.Core.Util.VarListHelper.GetInt32(this.Values.m_pValues, 1, 0);
        }
        set
        {
            Galletro.Client.Core.Util.VarListHelper.SetInt32(this.Values.m_pValues, 1, value);
        }
 }

    /// <summary>
    /// Looked up through PropManager on every read; nothing is cached in the struct.
    /// </summary>
    public string attrName
    {
        get
        {
            BasePackInfo baseItem = PropManager.GetBaseInfo(packageID);
            return baseItem.ValueName;
        }
    }

    public int attrValue
    {
        get
        {
            BasePackInfo baseItem = PropManager.GetBaseInfo(packageID);
            // ValueNum is text and is turned into an int by UtilTools.IntParse.
            return UtilTools.IntParse( baseItem.ValueNum);
        }
    }

    public static int GetFieldCount()
    {
        return 2;
    }
}

public class MysticalBookBaptiseRecordData : RecordData<int, MysticalBookBaptiseRecordItem>
{

    public UserDelegate mysticalBookChangedCallBack = new UserDelegate();

    public List<MysticalBookBaptiseRecordItem> bookBaptiseList = new List<MysticalBookBaptiseRecordItem>();
    public MysticalBookBaptiseRecordData()
    {

    }

    public override int GetCols()
    {
        return MysticalBookBaptiseRecordItem.GetFieldCount();
    }

    /// <summary>
    /// Keys are row positions, not book ids; lookups by book id go through bookBaptiseList instead.
    /// </summary>
    public override int GetKey(GameTable table, int nRow)
    {
        return nRow;
    }

    public override void OnRecordNewRow(CGameObject obj, GameTable table, int nRow)
    {
        MysticalBookBaptiseRecordItem item;
        item = new MysticalBookBaptiseRecordItem();
        // The LoadRowData result is ignored, so a row shorter than GetCols is still appended.
        this.LoadRowData(ref item, table, nRow);
        this.bookBaptiseList.Add(item);
        if (mysticalBookChangedCallBack != null)
        {
            mysticalBookChangedCallBack.ExecuteCalls();
        }
    }

    public override void OnRecordValueChanged(CGameObject obj, GameTable table, int nRow, int nCol)
    {
        base.OnRecordValueChanged(obj, table, nRow, nCol);
    }

    public override void OnRecordRemovRow(CGameObject obj, GameTable table, int nRow)
    {
        // The book id is read from the table row, and every list entry with that id is dropped,
        // not only the entry for this row.
        int bookID = 0;
        table.GetInt(nRow, 0, ref bookID);
        RemoveBookItem(bookID);
    }

    public override void OnRecordClear(CGameObject obj, GameTable table)
    {
        bookBaptiseList.Clear();
    }
    public override void OnRecordRemoved(CGameObject obj, string strName)
    {
        bookBaptiseList.Clear();
    }

    private void RemoveBookItem(int id)
    {
        // Matches are gathered first and removed afterwards, because removing from a List during
        // foreach throws InvalidOperationException.
        List<MysticalBookBaptiseRecordItem> removeList = new List<MysticalBookBaptiseRecordItem>();
        foreach (MysticalBookBaptiseRecordItem item in bookBaptiseList)
        {
            if (item.bookID == id)
            {
                removeList.Add(item);
            }
        }

        for (int i = 0; i < removeList.Count; i++)
        {
            bookBaptiseList.Remove(removeList[i]);
        }

    }
    public override bool LoadRowData(ref MysticalBookBaptiseRecordItem item, GameTable table, int nRow)
    {
        item = new MysticalBookBaptiseRecordItem();
        VarList Row = table.GetRow(nRow);
        item.Values.Attach(Row);
        if ((Row == null) || (Row.GetCount() < GetCols()))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns a new list each call, empty when no entry has that book id.
    /// </summary>
    public List<MysticalBookBaptiseRecordItem> GetMysticalBookBaptiseData(int id)
    {
        List<MysticalBookBaptiseRecordItem> list = new List<MysticalBookBaptiseRecordItem>();
        for (int i = 0; i < this.bookBaptiseList.Count; i++)
        {
            if (this.bookBaptiseList[i].bookID == id)
            {
                list.Add(this.bookBaptiseList[i]);
            }
        }
        return list;
    }

    /// <summary>
    /// Only ids that are keys of MysticalBookActivityDic are counted. Example: if book 1 holds a
    /// package naming "atk" with 10 and book 2 one naming "atk" with 5, the result maps "atk" to
    /// 15.
    /// </summary>
    public Dictionary<string, int> GetMysticalBookAttr()
    {
        Dictionary<string, int> list = new Dictionary<string, int>();
        foreach (KeyValuePair<int, List<TplMysticalBookActivity>> item in TemplateManager.GetTemplateData<MysticalBookActivityData>().MysticalBookActivityDic)
        {
            List<MysticalBookBaptiseRecordItem> attributes = GetMysticalBookBaptiseData(item.Key);
            for (int i = 0; i < attributes.Count; i++)
            {
                if (list.ContainsKey(attributes[i].attrName))
                {
                    list[attributes[i].attrName] = list[attributes[i].attrName] + attributes[i].attrValue;
                }
                else
                {
                    list[attributes[i].attrName] = attributes[i].attrValue;
                }
            }
        }
        return list;
    }
}
