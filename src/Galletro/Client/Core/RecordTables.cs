/*
 * Holds one shared list of record descriptors, reached through Instance, with a string stored
 * beside it; Initilize sets both together. ServerDataHelper.AddObjectTableRow looks descriptors up
 * by record index.
 */
using System.Collections.Generic;

namespace Galletro.Client.Core
{
    class RecordTables
    {
        public RecordTables() { }

        static RecordTables ms_Instance = new RecordTables();
        public static RecordTables Instance() { return ms_Instance; }

        string m_recordMd5;
        List<RecData> m_recList;
        public void Initilize(string recMd5, List<RecData> recList)
        {
            m_recordMd5 = recMd5;
            m_recList = recList;
        }

        public string GetMd5() { return m_recordMd5; }
        public List<RecData> GetRecTables()
        {
            return m_recList;
        }

        /// <summary>
        /// Fails, leaving rec untouched, before Initilize or when nIndex is outside 0..Count-1.
        /// </summary>
        public bool GetRecByIndex(int nIndex, ref RecData rec)
        {
            if (null == m_recList || nIndex < 0 || nIndex >= m_recList.Count) return false;
            rec = m_recList[nIndex];
            return true;
        }
    }
}
