using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Windows.Forms.Design;

using Pridaren.Dom.Editors.Internal;
using Sce.Atf;
using Home.Object;
using Home.Object.Search;


namespace SceneEditor.Controls
{
    // A type editor that lets the user pick an object uuid from an object browser filtered by metadata
    internal class ObjectBrowserUITypeEditor : UITypeEditor, IAnnotatedParams
    {
        // Fields
        private ObjectBrowser m_browser;
        private string m_filter;
        private Uuid m_uuid;
        private IWindowsFormsEditorService m_editorService;

        // The browser drops down under the row (EditValue shows it through DropDownControl)
        public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        // Method to edit the value
        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // A value that is null or not parseable as a Uuid leaves uuid null, so the browser
            // opens with nothing selected.
            Uuid uuid = null;
            try
            {
                if (value != null)
                {
                    uuid = new Uuid(value.ToString());
                }
            }
            catch (FormatException)
            {
                uuid = null;
            }

            // Assumes the host supplies a drop-down service; if it does not, the call on
            // m_editorService below throws.
            m_editorService = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            List<SearchFilter> filters = new List<SearchFilter>();
            filters.Add(new MetadataSearchFilter(m_filter));
            // A fresh browser is built on each edit, so every open gets a new handler and the
            // current filter.
            m_browser = new ObjectBrowser(filters);
            m_uuid = uuid;
            // m_uuid keeps the starting value so the handler below can ignore selecting the item
            // that was already chosen.
            m_browser.SelectedObjectUuid = m_uuid;
            m_browser.BrowserList.SelectedIndexChanged += BrowserList_SelectedIndexChanged;
            m_editorService.DropDownControl(m_browser);

            // DropDownControl blocks until the drop-down closes, so this reads the final
            // selection.
            value = m_browser.SelectedObjectUuid;

            if (value != null)
            {
                return value.ToString();
            }
            else
            {
                // No selection yields an empty string rather than null.
                return "";
            }
        }

        // handles the SelectedIndexChanged event when the dropdown is dropped down
        private void BrowserList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Closes only when the selection changes to a different non-null object, so
            // reselecting the current one keeps the list open.
            if (m_browser.SelectedObjectUuid != null && !m_browser.SelectedObjectUuid.Equals(m_uuid))
            {
                m_editorService.CloseDropDown();
                m_uuid = m_browser.SelectedObjectUuid;
            }
        }

        // Initializes the editor with the parameters
        public void Initialize(string[] parameters)
        {
            // Only the first parameter is used, as the metadata filter; with none, m_filter stays
            // unset.
            if (parameters.Length > 0)
            {
                m_filter = parameters[0];
            }
        }
    }
}
