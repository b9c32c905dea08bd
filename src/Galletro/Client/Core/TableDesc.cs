/*
 * Describes a table's shape as a name plus an ordered list of column types, and builds rows from
 * that description. Column indexes outside the list read as VT_NONE, and writes to them return
 * false. NewRow takes a VarList from VarList.GetVarList and adds one entry per column, built from
 * its type. FreeRow calls Collect on such a row when it is done.
 */
using System;
using System.Collections.Generic;
using Galletro.Client.Core.Util;

namespace Galletro.Client.Core
{
    internal class TableDesc
    {
        String m_strName                    = string.Empty;
        List<VarType> m_colTypes            = new List<VarType>();

        public TableDesc ()
	    {
	    }

        public void SetName (String name)
        {
            m_strName = name;
        }

        public String GetName ()
        {
            return m_strName;
        }

        public void ResizeCols (int nSize)
        {
            // A negative size is treated as zero, so ResizeCols(-3) removes every column.
            if (nSize < 0)
            {
                nSize = 0;
            }

            if (m_colTypes.Count > nSize)
            {
                int index = m_colTypes.Count - 1;

                // Trims from the end; for example, going from 5 to 2 columns removes indexes 4, 3,
                // then 2, with index always equal to Count - 1.
                while (m_colTypes.Count > nSize)
                {
                    m_colTypes.RemoveAt(index);
                    index--;
                }
            }
            else
            {
                while (m_colTypes.Count < nSize)
                {
                    // New columns start untyped until SetColType assigns them.
                    m_colTypes.Add(VarType.VT_NONE);
                }
            }
        }

        public bool SetColType (int nIndex, VarType nType)
        {
            if (m_colTypes.Count > nIndex && nIndex >= 0)
            {
                m_colTypes[nIndex] = nType;
                return true;
            }

            return false;
        }

        public VarType GetColType (int nIndex)
        {
            if (m_colTypes.Count > nIndex && nIndex >= 0)
            {
                return m_colTypes[nIndex];
            }

            return VarType.VT_NONE;
        }

        public int GetCols ()
        {
            return m_colTypes.Count;
        }

        public VarList NewRow ()
        {
            VarList ret  = VarList.GetVarList();

            // Entries follow column order, so entry i corresponds to GetColType(i).
            for (int i = 0; i < m_colTypes.Count; ++i)
            {
                ret.Add(m_colTypes[i]);
            }

            return ret;
        }

        public void FreeRow (VarList row)
        {
            row.Collect();
        }
    }
}
