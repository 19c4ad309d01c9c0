/*
 * Orders list view items by the text of one sub-item for the ListView's custom sort. The form
 * registers one Type per column through AddColumnType and changes Column on header clicks. Compare
 * looks up the active column's type to choose text or numeric comparison, then flips the sign when
 * the owning list's Sorting is not Ascending.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Collections.Generic;

namespace HomeTable
{
    class HomeTableEntryComparer : IComparer
    {
        protected ListView m_Owner;
        protected int m_iColumn;
        /// <summary>
        /// Indexed by list column position; an active column past the registered count makes the
        /// lookup in Compare throw.
        /// </summary>
        protected List<Type> columnTypes = new List<Type>();
        
        public HomeTableEntryComparer(ListView Owner, int iColumn)
        {
            m_Owner = Owner;
            m_iColumn = iColumn;
        }
        public static bool IsDecimal(string theValue)
        {
            try
            {
                Convert.ToDouble(theValue);
                return true;
            }
            catch
            {
                return false;
            }
        }
        public void AddColumnType(Type columnType)
        {
            columnTypes.Add(columnType);
        }
        public int Compare(Object x, Object y)
        {
            Type cellDataType = columnTypes[m_iColumn];

            string strX = ((ListViewItem)x).SubItems[m_iColumn].Text;
            string strY = ((ListViewItem)y).SubItems[m_iColumn].Text;            

            int iResult = 0;
            if(cellDataType == typeof(string))
            {
                // Text order compares character by character, so "10" sorts before "9".
                iResult = string.Compare(strX, strY);
            }
            else if (cellDataType == typeof(int))
            {
                // Values are compared numerically, so "3" sorts before "10", unlike text. Equal
                // values give 0; empty or non-numeric cells sort before numbers.
                double dX = IsDecimal(strX) ? Convert.ToDouble(strX) : double.MinValue;
                double dY = IsDecimal(strY) ? Convert.ToDouble(strY) : double.MinValue;
                iResult = dX.CompareTo(dY);
            }
            else
            {
                // Any other registered type leaves rows in their relative order as equal.
                iResult = 0;
            }
            // If m_Owner.Sorting is set to Descending, return -iResult.
            // Otherwise, return iResult.
            return (m_Owner.Sorting == SortOrder.Ascending) ? iResult : -iResult;
        }
        public int Column { get { return m_iColumn; } set { m_iColumn = value; } }
    }
}
