/*
 * Keeps baptise result rows in a flat list, with the same two-column layout and removal-by-book-id
 * rule as MysticalBookBaptiseRecordData. Here mysticalBookResultChangedCallBack runs after both an
 * added row and a removed row, while a clear or record removal only empties the list.
 */
using System.Collections.Generic;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;

public class MysticalBookBaptiseResultRecordData : RecordData<int, MysticalBookBaptiseRecordItem>
{ 

    public UserDelegate mysticalBookResultChangedCallBack = new UserDelegate();

    public List<MysticalBookBaptiseRecordItem> bookBaptiseList = new List<MysticalBookBaptiseRecordItem>();
    public MysticalBookBaptiseResultRecordData()
    {

    }

    public override int GetCols()
    {
        return MysticalBookBaptiseRecordItem.GetFieldCount();
    }

    /// <summary>
    /// The row position is the key; book lookups scan bookBaptiseList.
    /// </summary>
    public override int GetKey(GameTable table, int nRow)
    {
        return nRow;
    }

    public override void OnRecordNewRow(CGameObject obj, GameTable table, int nRow)
    {
        MysticalBookBaptiseRecordItem item;
        item = new MysticalBookBaptiseRecordItem();
        // A short row still reaches the list, because the LoadRowData result is not checked.
        this.LoadRowData(ref item, table, nRow);
        this.bookBaptiseList.Add(item);
        if (mysticalBookResultChangedCallBack != null)
        {
            mysticalBookResultChangedCallBack.ExecuteCalls();
        }
    }

    public override void OnRecordValueChanged(CGameObject obj, GameTable table, int nRow, int nCol)
    {
        base.OnRecordValueChanged(obj, table, nRow, nCol);
    }

    public override void OnRecordRemovRow(CGameObject obj, GameTable table, int nRow)
    {
        // All entries sharing the removed row's book id leave the list before listeners are told.
        int bookID = 0;
        table.GetInt(nRow, 0, ref bookID);
        RemoveBookItem(bookID);
        if (mysticalBookResultChangedCallBack != null)
        {
            mysticalBookResultChangedCallBack.ExecuteCalls();
        }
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
        // Two passes avoid changing bookBaptiseList while foreach walks it, which would throw.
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


    /// <summary>
    /// Builds a new list of entries for one book id, empty when none match.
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

}
