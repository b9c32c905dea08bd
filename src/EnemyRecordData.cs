/*
 * Defines two friend-style record tables built on FriendBaseRecordData. Enemies carry level,
 * power, online, hatred and a time column; the blacklist holds only identity columns. Each class
 * overrides ReadItemData to map its own column layout onto FriendRecordItem fields, and the base
 * uses that mapping both to load a whole row and to apply a single changed column. Both keep the
 * base key, the name in column 1, and answer name queries by scanning all stored items.
 */
using System.Linq;
using Galletro.Client.Core;




public sealed class EnemyRecordData : FriendBaseRecordData
{
    public EnemyRecordData() : base()
    {
    }

    public override int GetCols()
    {
        // Columns 0 to 11 are read, including the case 11 time field.
        return 12;
    }

    /// <summary>
    /// Called once per column. A column with no case, such as 8, returns false and leaves its field
    /// unchanged.
    /// </summary>
    protected override bool ReadItemData(FriendRecordItem row, GameTable table, int nRow, int nCol)
    {
        bool bSuccess = false;
        switch (nCol)
        {
            case 0:
                bSuccess = table.GetWideStr(nRow, nCol, ref row.id);
                break;
            case 1:
                bSuccess = table.GetWideStr(nRow, nCol, ref row.name);
                break;
            case 2:
                bSuccess = table.GetInt(nRow, nCol, ref row.level);
                break;
            case 3:
                bSuccess = table.GetInt(nRow, nCol, ref row.country);
                break;
            case 4:
                bSuccess = table.GetInt(nRow, nCol, ref row.job);
                break;
            case 5:
                bSuccess = table.GetInt(nRow, nCol, ref row.sex);
                break;
            case 6:
                bSuccess = table.GetInt(nRow, nCol, ref row.power);
                break;
            case 7:
                bSuccess = table.GetWideStr(nRow, nCol, ref row.guildname);
                break;

            // Here online, hatred and time sit in columns 9 to 11, whereas FriendRecordData reads
            // online from column 8 and lastTime from column 9.
            case 9:
                bSuccess = table.GetInt(nRow, nCol, ref row.online);
                break;

            case 10:
                bSuccess = table.GetInt(nRow, nCol, ref row.hatred);
                break;

            case 11:
                bSuccess = table.GetInt64(nRow, nCol, ref row.time);
                break;
        }

        return bSuccess;
    }

    public FriendRecordItem GetEnemyData(string name)
    {
        // Linear scan over a copy of the stored values; the name match is exact and
        // case-sensitive, and the first match wins.
        var allDatas = datas.Values.ToList();
        for (int i = 0; i < allDatas.Count; ++i)
        {
            var item = allDatas[i];
            if(item != null && item.name.Equals(name))
            {
                return item;
            }
        }

        // Null when no stored enemy has that name.
        return null;
    }
}




/// <summary>
/// Blacklist rows carry only id, name, country, job and sex, in columns 0 to 4.
/// </summary>
public sealed class BlackListRecordData : FriendBaseRecordData
{
    public BlackListRecordData() : base()
    {
    }

    public override int GetCols()
    {
        return 5;
    }

    protected override bool ReadItemData(FriendRecordItem row, GameTable table, int nRow, int nCol)
    {
        bool bSuccess = false;
        switch (nCol)
        {

            case 0:
                bSuccess = table.GetWideStr(nRow, nCol, ref row.id);
                break;
            case 1:
                bSuccess = table.GetWideStr(nRow, nCol, ref row.name);
                break;
            case 2:
                bSuccess = table.GetInt(nRow, nCol, ref row.country);
                break;
            case 3:
                bSuccess = table.GetInt(nRow, nCol, ref row.job);
                break;
            case 4:
                bSuccess = table.GetInt(nRow, nCol, ref row.sex);
                break;
        }
        return bSuccess;
    }

    /// <summary>
    /// True as soon as any stored entry's name matches exactly; false for an empty list.
    /// </summary>
    public bool IsInBlackList(string name)
    {
        var allDatas = datas.Values.ToList();
        for (int i = 0; i < allDatas.Count; ++i)
        {
            var item = allDatas[i];
            if (item != null && item.name.Equals(name))
            {
                return true;
            }
        }

        return false;
    }
}
