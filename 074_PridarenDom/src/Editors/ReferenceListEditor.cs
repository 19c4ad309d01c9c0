/*
 * Edits a reference value through a drop-down list of the objects in the edited object's
 * DomCollection. EditValue walks the whole tree breadth-first from the root. It keeps each object
 * that CanReference allows and labels it with its INameable name, or its Id if it has none.
 * Picking an entry fires the selection handler, which closes the drop-down through the editor
 * service stored in the shared field. EditValue then turns the chosen label into a DomUri.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using Pridaren.Dom.Editors.Internal;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;

namespace Pridaren.Dom.Editors
{
    /// <summary>
    /// ReferenceListEditor type editor class for DomUri values</summary>
    public class ReferenceListEditor : UITypeEditor
    {
        public ReferenceListEditor()
        {
        }
        /// <summary>
        /// Overrides the UITypeEditor's GetEditStyle method</summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        /// <summary>
        /// Overrides the UITypeEditor's EditValue method</summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Kept in the field so listBox_SelectedIndexChanged can close the drop-down; if the
            // provider lacks this service, the value is returned unchanged.
            m_editorService = provider.GetService(typeof(IWindowsFormsEditorService))
                as IWindowsFormsEditorService;

            DomObject domRef = context.Instance as DomObject;
            DomCollection domCollection = null;
            if (domRef != null)
            {
                domCollection = domRef.Collection;
            }
            if (m_editorService != null && domCollection != null)
            {
                var listBox = new ListBox();

                // The root itself is enqueued too, so it is also a candidate when CanReference
                // allows it.
                Queue<DomObject> queue = new Queue<DomObject>();
                queue.Enqueue(domCollection.RootDomObject);
                while (queue.Count > 0)
                {
                    var domObject = queue.Dequeue();
                    if (CanReference(domRef, domObject))
                    {
                        string id = domObject.Id;


                        // The label shown here is what later becomes the reference fragment, so a
                        // name takes precedence over the Id.
                        var namedObj = domObject.CreateInterface<INameable>();
                        if (namedObj != null)
                            id = namedObj.Name;

                        listBox.Items.Add(id);
                    }
                    foreach (var child in domObject.Children)
                    {
                        queue.Enqueue(child);
                    }
                }
                
                float dblBoxWidth;
                float longestString = 0;
                using (var g = listBox.CreateGraphics())
                {
                    foreach (string s in listBox.Items)
                    {
                        dblBoxWidth = g.MeasureString(s, listBox.Font).Width;
                        longestString = Math.Max(longestString, dblBoxWidth);
                    }

                    // For example, 10 items of height 13 give 130; if that exceeds the box height
                    // minus 4, a vertical scrollbar will appear, so its width is added.
                    float workingHeight = listBox.Items.Count * listBox.ItemHeight;

                    if (workingHeight > (listBox.Height - 4))
                    {
                        longestString += SystemInformation.VerticalScrollBarWidth;
                    }

                    if (longestString > listBox.Width)
                    {
                        // Widens only when the longest label plus any scrollbar exceeds the
                        // current width; the extra 6 pixels are padding.
                        listBox.Width = (int)longestString + 6;
                    }
                }

                listBox.SelectedIndexChanged += new EventHandler(listBox_SelectedIndexChanged);
                // DropDownControl returns once the drop-down closes, which the handler triggers on
                // the first selection change.
                m_editorService.DropDownControl(listBox);

                var index = listBox.SelectedIndex;
                // SelectedIndex is -1 when the drop-down was dismissed without a choice, leaving
                // the incoming value as the result.
                if (index >= 0)
                {
                    // A label of "Clip1" yields the DomUri "#Clip1".
                    var result = new DomUri("#" + listBox.Items[index].ToString());
                    value = result;
                }
            }
            return value;
        }

        protected virtual bool CanReference(DomObject domRefOwner, DomObject domObject)
        {
            // An owner without IDomObjectReference places no constraint, so every visited object
            // is listed.
            var refConstraint = domRefOwner.CreateInterface<IDomObjectReference>();
            return refConstraint == null || refConstraint.CanReference(domObject);
        }

        private void listBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_editorService.CloseDropDown();
        }

        private IWindowsFormsEditorService m_editorService;
    }
}
