/*
 * Undoable command that picks files with an open-file dialog and adds each one as a local resource
 * of the current object. ObjectManager.GetResourceTypeForFile decides each resource's type.
 * Created resources are kept in m_newResources. While that list is empty, Do shows the dialog;
 * once it has entries, Do adds the stored instances back. Undo removes all of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Pridaren.Utilities;
using Home.Object;


namespace Home.ObjectEditor.Commands
{
    class AddLocalResource : ObjectEditorCommand
    {
        private IObjectDef m_currentObject;
        private IOutputService m_outputService;
        List<ObjectLocalResource> m_newResources = new List<ObjectLocalResource>();

        public AddLocalResource(IObjectDef currentObject, IOutputService outputService)
            : base(ApplicationLocalisation.Instance.GetPhrase("AddLocalResource"))
        {
            this.m_currentObject = currentObject;
            this.m_outputService = outputService;
        }

        public override void Do()
        {
            // Redo path: the same resource instances are added again without showing the dialog.
            if (m_newResources.Count > 0)
            {
                foreach(var res in m_newResources)
                {
                    m_currentObject.AddLocalResource(res);
                }
                ObjectEditorApplication.Editor.Refresh();
                m_success = true;
            }
            else if (m_currentObject != null)
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Title = "Add";
                openFileDialog.Multiselect = true;
                DialogResult result = openFileDialog.ShowDialog();
                if (result == DialogResult.OK)
                {
                    foreach (string fileToOpen in openFileDialog.FileNames)
                    {
                        // A rejected file stops the whole loop with break. Files before it stay
                        // added and later ones are skipped. Example: choosing A, "B c", C adds
                        // only A.
                        if (!Home.Object.Utilities.IsPathUnderBuildFolder(fileToOpen))
                        {
                            this.m_outputService.Out(MessageType.Error, ApplicationLocalisation.Instance.GetPhrase("FileNotUnderBuildFolder") + "\n");
                            break;
                        }

                        // Paths containing a space are refused in the same way, with an error
                        // message and an end to the loop.
                        if (fileToOpen.Contains(" "))
                        {
                            this.m_outputService.Out(MessageType.Error, ApplicationLocalisation.Instance.GetPhrase("ErrorResourcePathContainsWhitespace") + "\n");
                            break;
                        }

                        string type = ObjectManager.GetResourceTypeForFile(fileToOpen);
                        ObjectLocalResource res = this.m_currentObject.CreateLocalResource(type, fileToOpen);
                        // Each resource is added at once and also recorded, so that Undo and redo
                        // can work on the same instance.
                        this.m_currentObject.AddLocalResource(res);
                        m_newResources.Add(res);
                    }
                    ObjectEditorApplication.Editor.Refresh();
                    // Set even if the first file was rejected; the list then stays empty, and the
                    // next Do shows the dialog again.
                    m_success = true;
                }
            }
        }

        public override void Undo()
        {
            // Tracks whether anything was removed, so that the editor is refreshed only when
            // something changed.
            bool any = false;
            foreach (var res in m_newResources)
            {
                m_currentObject.RemoveResource(res);
                if (ObjectEditorApplication.Editor.SelectedResource == res)
                {
                    ObjectEditorApplication.Editor.PropertyGrid.ClearSelection();
                }

                any = true;
            }

            if (any)
            {
                ObjectEditorApplication.Editor.Refresh();
            }
            m_success = false;
        }
    }
}
