/*
 * Property-grid editors that let a user pick a file or folder through a modal dialog, or a
 * resource from a drop-down list. The path editors simplify the chosen path and strip a root
 * prefix so the stored value is relative. When the choice lies outside the root they warn and
 * return an empty string, except that the file editor keeps the full path when m_mustBeUnderRoot
 * is false. Cancelling a dialog returns the original value unchanged. The Build subclasses set the
 * root to the lower-cased build folder at construction.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel;

namespace Home.Object.PropertyEditing
{
    public class RelativePathEditor : UITypeEditor
    {
        /// <summary>
        /// Prefix stripped from chosen paths; while it is empty every path matches and is returned
        /// whole.
        /// </summary>
        private string m_root = "";
        protected bool m_checkFileExists = true;
        protected bool m_mustBeUnderRoot = true;

        public RelativePathEditor()
        {
        }

        /// <summary>
        /// Takes the prefix as given, without normalising it; root stripping only applies once this
        /// has been called.
        /// </summary>
        public void SetPath(string path)
        {
            m_root = path;
        }

        public override object EditValue(
            ITypeDescriptorContext context,
            IServiceProvider provider,
            object value)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Multiselect = false;
            dialog.CheckFileExists = m_checkFileExists;
            DialogResult result = dialog.ShowDialog();

            if (result == DialogResult.OK)
            {
                string path = Home.Core.PathUtils.Simplify(dialog.FileName);
                // Case-insensitive prefix test: with root c:\build\ and a simplified path of
                // C:\Build\Art\a.png, the result is Art\a.png.
                if (path.StartsWith(m_root, StringComparison.OrdinalIgnoreCase))
                {
                    path = path.Substring(m_root.Length);
                }
                else if (m_mustBeUnderRoot)
                {
                    // Outside the root and required to be under it, so the user is warned and the
                    // value is cleared instead of keeping an absolute path.
                    MessageBox.Show(ApplicationLocalisation.Instance.GetPhrase("FileNotInBuildFolder") + " " + m_root);
                    path = "";
                }

                return path;
            }

            // Dialog cancelled: the property keeps its old value.
            return value;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }
    }

    public class BuildPathEditor : RelativePathEditor
    {
        public BuildPathEditor()
        {
            // The root is the lower-cased build folder; the file editor compares
            // case-insensitively in any case.
            SetPath(ObjectManager.BuildFolder.ToLower());
        }

        /// <summary>Whether the picked file must exist, and whether one outside the build folder
        /// is refused (else its full path is kept).</summary>
        public BuildPathEditor(bool checkFileExists, bool mustBeInBuildFolder) : this()
        {
            m_checkFileExists = checkFileExists;
            m_mustBeUnderRoot = mustBeInBuildFolder;
        }
    }

    public class RelativeDirectoryEditor : UITypeEditor
    {
        private string m_root = "";

        public RelativeDirectoryEditor()
        {
        }

        public void SetPath(string path)
        {
            m_root = path;
        }

        public override object EditValue(
            ITypeDescriptorContext context,
            IServiceProvider provider,
            object value)
        {
            FolderBrowserDialog dialog = new FolderBrowserDialog();

            DialogResult result = dialog.ShowDialog();

            if (result == DialogResult.OK)
            {
                string path = Home.Core.PathUtils.Simplify(dialog.SelectedPath);
                // Only the chosen path is lower-cased here, so the root must already be lower case
                // to match, as BuildDirectoryEditor supplies; every miss is rejected because there
                // is no opt-out flag.
                if (path.ToLower().StartsWith(m_root))
                {
                    // The substring is taken from the unlowered path, so the result keeps the case
                    // the dialog returned.
                    path = path.Substring(m_root.Length);
                }
                else
                {
                    MessageBox.Show(ApplicationLocalisation.Instance.GetPhrase("FileNotInBuildFolder") + " " + m_root);
                    path = "";
                }

                return path;
            }

            return value;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }
    }

    public class BuildDirectoryEditor : RelativeDirectoryEditor
    {
        public BuildDirectoryEditor()
        {
            SetPath(ObjectManager.BuildFolder.ToLower());
        }
    }


    /// <summary>
    /// Offers ObjectManager.Instance.AllowedResources in a drop-down list and returns the item the
    /// user clicks.
    /// </summary>
    class ResourceTypeEditor : UITypeEditor
    {
        public override object EditValue(
            ITypeDescriptorContext context,
            IServiceProvider provider,
            object value)
        {
            // Kept in a field so the selection handler can close the drop-down.
            m_editorService =
                provider.GetService(typeof(IWindowsFormsEditorService))
                as IWindowsFormsEditorService;

            // Uses a ListBox as the drop-down UI.
            if (m_editorService != null)
            {
                ListBox lb = new ListBox();

                // Fill the list with the allowed resources.
                lb.Items.AddRange(ObjectManager.Instance.AllowedResources);

                lb.SelectedIndexChanged += new
                    EventHandler(ListBox_SelectedIndexChanged);

                // Blocks until the drop-down closes, either through a selection or by the user
                // dismissing it; with nothing selected the old value is returned.
                m_editorService.DropDownControl(lb);

                if (lb.SelectedItem != null)
                    return lb.SelectedItem;
            }
            return value;
        }

        public void ListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Close the drop-down.
            m_editorService.CloseDropDown();
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        private IWindowsFormsEditorService m_editorService;
    }
}
