using System.Collections.Generic;

namespace Galletro.Client.Core
{
    /// <summary>
    /// One entry of the server's record table: the record name and the server value type of each
    /// column (ServerDataHelper: 1 byte, 2 word, 3 dword, 4 qword, 5 float, 6 double, 7 string,
    /// 8 widestr, 9 object).
    /// </summary>
    public class RecData
    {
        public string strName = string.Empty;
        public int nCols;
        public List<int> ColTypes = new List<int>();

        /// <summary>
        /// Rejects a type outside 1..9, which fails the whole record table message.
        /// </summary>
        public bool AddRecColType(int col, int type)
        {
            if (col < 0 || type < 1 || type > 9)
                return false;
            while (ColTypes.Count <= col)
                ColTypes.Add(0);
            ColTypes[col] = type;
            return true;
        }

        public int GetColType(int col)
        {
            return col >= 0 && col < ColTypes.Count ? ColTypes[col] : 0;
        }
    }
}
