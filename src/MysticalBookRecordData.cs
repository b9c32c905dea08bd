/*
 * Keeps one row per book, keyed by the book id in column 0, with the level in column 1 and a look
 * flag in column 2. An added row is processed by the base class and then mysticalBookAddCallBack
 * runs. A value change runs mysticalBookLookCallBack when column 2 changed, then passes the stored
 * item for that book to callbacks added through RegistBookItemCallBack. GetMysticalBookLevel feeds
 * the activation checks in MysticalBookActiveRecordData.GetActiveState.
 */
using Galletro.Client.Core;
using Galletro.Client.Core.Util;

public class MysticalBookItem
{
    public RecordItem Values;

    public MysticalBookItem()
    {
    
    }
    public int bookID
    {
        get
        {
            return Galletro.Client.Core.Util.VarListHelper.GetInt32(this.Values.m_pValues, 0,0);
        }
        set
        {
            Galletro.Client.Core.Util.VarListHelper.SetInt32(this.Values.m_pValues, 0, value);
        }
    }

    /// <summary>
    /// Reads column 2, although it is declared before level, which reads column 1.
    /// </summary>
    public int isLook
    {
        get
        {
            return Galletro.Client.Core.Util.VarListHelper.GetInt32(this.Values.m_pValues, 2, 0);
        }
        set
        {
            Galletro.Client.Core.Util.VarListHelper.SetInt32(this.Values.m_pValues, 2, value);
        }
    }
    public int level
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

    public static int GetFieldCount()
    {
        return 3;
    }

 }

public class MysticalBookRecordData : RecordData<int, MysticalBookItem>
{

    /// <summary>
    /// Private, so outside code subscribes only through RegistBookItemCallBack and
    /// UnRegisBookItemCallBack.
    /// </summary>
    UserDelegate BookItemCallBack = new UserDelegate();

    public UserDelegate mysticalBookLookCallBack = new UserDelegate();

    public UserDelegate mysticalBookAddCallBack = new UserDelegate();
    public MysticalBookRecordData()
    {

    }

    public void RegistBookItemCallBack(UserDelegate.OnCallBack callBack)
    {
        BookItemCallBack.AppendCalls(callBack);
    }

    public void UnRegisBookItemCallBack(UserDelegate.OnCallBack callBack)
    {
        BookItemCallBack.RemoveCalls(callBack);
    }

    public override int GetCols()
    {
        return MysticalBookItem.GetFieldCount();
    }

    public override int GetKey(GameTable table, int nRow)
    {
        int id = 0;
        table.GetInt(nRow, 0, ref id);
        return id;
    }

    public override void OnRecordNewRow(CGameObject obj, GameTable table, int nRow)
    {
        base.OnRecordNewRow(obj, table, nRow);
        mysticalBookAddCallBack.ExecuteCalls();
    }

    public override void OnRecordValueChanged(CGameObject obj, GameTable table, int nRow, int nCol)
    {
        base.OnRecordValueChanged(obj, table, nRow, nCol);
        // Only column 2 triggers the look callback; changes to other columns skip it.
        switch(nCol)
        {
            case 2:
                mysticalBookLookCallBack.ExecuteCalls();
                break;
        }

        MysticalBookItem item;
        // The item is found by re-reading the key from the changed row; when datas has no entry
        // for that book id, the item callback is not run.
        if(this.datas.TryGetValue(this.GetKey(table, nRow), out item))
        {
            BookItemCallBack.ExecuteCalls(item);
        }
    }


    public override bool LoadRowData(ref MysticalBookItem item, GameTable table, int nRow)
    {
        item = new MysticalBookItem();
        VarList Row = table.GetRow(nRow);
        item.Values.Attach(Row);
        if ((Row == null) || (Row.GetCount() < GetCols()))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns true only when none of the ids 1 to 7 has isLook equal to 1; an id absent from datas
    /// counts as not looked.
    /// </summary>
    public bool IsFirstOpenMystical()
    {
        for (int i = 1; i <= 7; i++)
        {
            if (IsLook(i))
            {
                return false;
            }
        }
        return true;
    }
    public bool IsLook(int id)
    {
        MysticalBookItem item;
        if(this.datas.TryGetValue(id, out item))
        {
            return item.isLook == 1;
        }
        return false;
       
    }

    /// <summary>
    /// Gives 0 for a book id that has no row.
    /// </summary>
    public int GetMysticalBookLevel(int id)
    {
        MysticalBookItem item;
        if (this.datas.TryGetValue(id, out item))
        {
            return item.level;
        }
        return 0;

    }
}
