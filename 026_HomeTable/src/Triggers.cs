/*
 * Applies conditional formatting and filtering to rows from trigger elements in the definition.
 * Each trigger compiles its XPath child once at construction. CheckAndApplyTrigger evaluates it
 * against a row's input node as a boolean and passes the result to the subclass. Colour and icon
 * triggers act only on true, while the filter trigger records true or false as the row's
 * visibility.
 */
using System.Xml;
using System.Xml.XPath;
using System.Windows.Forms;
using System.Drawing;

namespace HomeTable
{
    // simple base class to encapsule triggers
    public abstract class Trigger
    {
        protected XmlElement m_xeTrigger;
        /// <summary>
        /// Stays null when the XPath child fails to compile.
        /// </summary>
        protected XPathExpression m_xpeTrigger;

        protected Trigger(XmlElement xeTrigger)
        {
            m_xeTrigger = xeTrigger;
            m_xpeTrigger = null;
            ParseXPathExpression();
        }

        protected void ParseXPathExpression()
        {
            if (m_xeTrigger == null) return;

            string strXPath = XmlHelpers.GetChildValue(m_xeTrigger, "XPath");
            try
            {
                m_xpeTrigger = XPathExpression.Compile(strXPath);
            }
            catch
            {
                MessageBox.Show("Can't compile x-path trigger expression:\n" + strXPath,
                    "Trigger Error",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);                
            }
        }

        public void CheckAndApplyTrigger(ListView lvTable, RowEntry Row)
        {
            bool bApply = false;
            try
            {
                // The expression must yield a boolean, such as count(item) > 0 or @state = 'done'.
                // A string or node-set result fails the cast, shows the message and applies false.
                bApply = (bool)Row.m_xpnInput.Evaluate(m_xpeTrigger);
            }
            catch
            {
                MessageBox.Show("The x-path trigger expression doesn't evaluate to a boolean:\n" + (m_xpeTrigger != null ? m_xpeTrigger.Expression : ""), 
                    "Trigger Error",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
            ApplyTrigger(lvTable, Row, bApply);
        }

        protected abstract void ApplyTrigger(ListView lvTable, RowEntry Row, bool bApply);
    }

    // class that implements a colour trigger
    public class ColourTrigger : Trigger
    {
        public ColourTrigger(XmlElement xeTrigger) : base(xeTrigger) { }

        protected override void ApplyTrigger(ListView lvTable, RowEntry Row, bool bApply)
        {
            // Colours are read from the element each time a row matches; a Forecolour of "255 0 0"
            // gives red text, and missing children fall back to black on white.
            if (!bApply) return;

            Color cFore = XmlHelpers.GetChildColor(m_xeTrigger, "Forecolour", Color.Black);
            Color cBack = XmlHelpers.GetChildColor(m_xeTrigger, "Backcolour", Color.White);

            // Every sub-item, including index 0, gets the colours, so the whole row is tinted; the
            // row must already have its list item.
            foreach (ListViewItem.ListViewSubItem lvsi in Row.m_lviRow.SubItems)
            {
                lvsi.ForeColor = cFore;
                lvsi.BackColor = cBack;
            }
        }
    }

    // class that implements a filter trigger
    public class FilterTrigger : Trigger
    {
        public FilterTrigger(XmlElement xeTrigger) : base(xeTrigger) { }

        protected override void ApplyTrigger(ListView lvTable, RowEntry Row, bool bApply)
        {
            // False hides the row the next time m_cbFilter_SelectedIndexChanged rebuilds the list.
            Row.m_bVisible = bApply;
        }

        /// <summary>
        /// The filter combo box labels its entries through ToString, so Name is the text the user
        /// picks.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
        public string Name { get { return XmlHelpers.GetChildValue(m_xeTrigger, "Name"); } }
    }

    // Class to implement an Icon Trigger
    public class IconTrigger : Trigger
    {
        public IconTrigger(XmlElement xeTrigger) : base(xeTrigger) { }

        protected override void ApplyTrigger(ListView lvTable, RowEntry Row, bool bApply)
        {
            // The Icon path is used as given, so a relative path resolves against the process's
            // working directory.
            if (!bApply) return;

            // get the specified icon
            string strIconFile = XmlHelpers.GetChildValue(m_xeTrigger, "Icon");
            Bitmap icon = null;
            try
            {
                // The file is loaded again for each matching row; any load failure shows a message
                // and leaves the row without an icon.
                icon = (Image.FromFile(strIconFile) as Bitmap);
            }
            catch
            {
                MessageBox.Show("Can't find the specified icon:\n" + strIconFile,
                    "Icon Error",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return;
            }

            // check if the lists exist already
            if (lvTable.SmallImageList == null) lvTable.SmallImageList = new ImageList();
            // Both image lists are created on first use and shared by every icon trigger, with the
            // image added under its file path as key.
            if (lvTable.LargeImageList == null) lvTable.LargeImageList = new ImageList();

            // add the image to each of the small and large image list using strIconFile as the key
            lvTable.SmallImageList.Images.Add(strIconFile, icon);
            lvTable.LargeImageList.Images.Add(strIconFile, icon);

            // The row finds its image by this key rather than by an index, so the path used when
            // adding is also the lookup name.
            Row.m_lviRow.ImageKey = strIconFile;
        }
    }
}
