/*
 * Compares two ListView rows by the cell at Index, parsing numbers in the current culture and
 * comparing text case-insensitively, then negates the result for descending order.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Windows.Forms;

namespace BarTool
{
	/// <summary>Sorts list rows by one column: as numbers when both cells are numbers, else as text.</summary>
	public class LVIComparer : IComparer
	{
		public string ColumnName { get; set; }

		public int Index { get; set; }

		public SortOrder Order { get; set; }

		public int Compare(object x, object y)
		{
			string a = ((ListViewItem)x).SubItems[Index].Text;
			string b = ((ListViewItem)y).SubItems[Index].Text;
			double da, db;
			// For example "9" and "10" compare as 9 < 10, but "9" and "10a" compare as text, so
			// "10a" sorts first.
			int result = double.TryParse(a, NumberStyles.Float, CultureInfo.CurrentCulture, out da) &&
			             double.TryParse(b, NumberStyles.Float, CultureInfo.CurrentCulture, out db)
				? da.CompareTo(db)
				: string.Compare(a, b, StringComparison.CurrentCultureIgnoreCase);
			return Order == SortOrder.Descending ? -result : result;
		}
	}
}
