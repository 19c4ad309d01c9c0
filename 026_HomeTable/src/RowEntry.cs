/*
 * Holds one table row: a navigator fixed on its input node, its list item (null until AddColumn
 * creates it), and its filter visibility.
 */
using System.Xml.XPath;
using System.Windows.Forms;

namespace HomeTable
{
    public class RowEntry
    {
        public bool m_bVisible;
        public ListViewItem m_lviRow;
        public XPathNavigator m_xpnInput;

        public RowEntry(XPathNavigator xpnInput)
        {
            m_bVisible = true;
            m_lviRow = null;
            m_xpnInput = xpnInput;
        }
    }
}
