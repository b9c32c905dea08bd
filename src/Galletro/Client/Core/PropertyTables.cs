/*
 * Holds one shared list of property descriptors, reached through Instance, with a string stored
 * beside it; Initilize sets both together. ServerDataHelper.LoadProperty looks descriptors up by
 * the index it reads from the stream.
 */
using System.Collections.Generic;

namespace Galletro.Client.Core
{
    class PropertyTables
    {
        public PropertyTables() { }

        static PropertyTables ms_Instance = new PropertyTables();
        public static PropertyTables Instance() { return ms_Instance; }

        string m_propMd5;
        List<PropData> m_PropList;
        public void Initilize(string propMd5, List<PropData> propList)
        {
            m_propMd5 = propMd5;
            m_PropList = propList;
        }

        public string GetMd5() { return m_propMd5; }
        public List<PropData> GetPropTables()
        {
            return m_PropList;
        }

        /// <summary>
        /// Fails, leaving prop untouched, before Initilize or when nIndex is outside 0..Count-1;
        /// with 5 entries, index 5 fails.
        /// </summary>
        public bool GetPropByIndex(int nIndex, ref PropData prop)
        {
            if (null == m_PropList || nIndex < 0 || nIndex >= m_PropList.Count) return false;
            prop = m_PropList[nIndex];
            return true;
        }
    }
}
