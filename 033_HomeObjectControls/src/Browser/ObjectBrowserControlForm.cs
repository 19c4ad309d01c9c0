using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Home.Object.Controls.Browser
{
    // This form is here to build a legacy API for Ob^3 - This offers the same
    // functionality as inventory browser, where we can instantiate this class
    // and call ShowDialog then query the selected UUID property based on the return type
    
    // Consider this depreciated as the ObjectBrowserControl form is lightweight and easier
    // to dock into .NET Forms.
    public partial class ObjectBrowserControlForm : Form
    {
        public ObjectBrowserControlForm()
        {
            InitializeComponent();
            AbortButton.Click += new EventHandler( AbortButton_Click );
            m_ObjectBrowserControl.BrowserObjectDoubleClicked += new EventHandler( objectBrowser1_DoubleClick );
        }

        /// <summary>
        /// The button's DialogResult is Cancel, so a ShowDialog caller sees Cancel after this
        /// Close.
        /// </summary>
        void AbortButton_Click( object sender, EventArgs e )
        {
            // Abort form
            this.Close();
        }

        /// <summary>
        /// Closes with OK only when an object is selected. With no selection the double click does
        /// nothing.
        /// </summary>
        private void objectBrowser1_DoubleClick( object sender, EventArgs e )
        {
            if (SelectedObjectUuid != null)
            {
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
                this.Close();
            }
        }

        /// <summary>
        /// Reads and writes go straight to the embedded browser control.
        /// </summary>
        public Uuid SelectedObjectUuid
        {
            get { return m_ObjectBrowserControl.SelectedUuid; }
            set { m_ObjectBrowserControl.SelectedUuid = value; }
        }

        public List<Uuid> SelectedObjectUuids
        {
            get { return m_ObjectBrowserControl.SelectedUuids; }
            set { m_ObjectBrowserControl.SelectedUuids = value; }
        }
    }
}
