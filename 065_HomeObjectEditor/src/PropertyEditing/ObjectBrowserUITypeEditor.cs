/*
 * Opens the object browser as a modal dialog and returns the chosen object's uuid as a string. It
 * first checks that the object has every component set by Initialize.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using Home.Object;

namespace Home.ObjectEditor.PropertyEditing
{
    /// <summary>
    /// Picks an object for a property that holds an object's uuid, through the object browser;
    /// an object that lacks one of the components the annotation names is refused.
    /// </summary>
    internal class ObjectBrowserUITypeEditor : UITypeEditor
    {
        /// <summary>
        /// With no components the check loop never runs, so any pick is accepted.
        /// </summary>
        private string[] m_components = new string[0];

        public void Initialize(string[] components)
        {
            m_components = components;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            using (ObjectBrowserDialog dialog = new ObjectBrowserDialog())
            {
                // Cancelling, or confirming with nothing selected, keeps the old value.
                if (dialog.ShowDialog() != DialogResult.OK || dialog.SelectedObjectUuid == null)
                {
                    return value;
                }
                IObjectDef picked = ObjectManager.Instance.GetObject(dialog.SelectedObjectUuid);
                foreach (string component in m_components)
                {
                    // An object the manager cannot find is refused like one that lacks the
                    // component, but only when at least one component is required.
                    if (picked == null || !picked.Components.ContainsKey(component))
                    {
                        MessageBox.Show(ApplicationLocalisation.Instance.GetPhrase("ObjectLacksComponent") + " " + component);
                        return value;
                    }
                }
                // Only a pick that passes every component check replaces the value.
                return dialog.SelectedObjectUuid.ToString();
            }
        }
    }
}
