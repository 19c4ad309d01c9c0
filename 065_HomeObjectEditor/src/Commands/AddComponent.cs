/*
 * Undoable command that adds the components chosen in AddComponentForm to an object. The first Do
 * shows the dialog and creates one component per selected name. "game_spawner" goes through a
 * second dialog that picks arcade or mini game. The created instances are kept in
 * m_addedComponents so that Undo can remove them and a later Do can put back the same instances.
 * m_newComponent doubles as the marker that the dialog has already run.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Home.Object;
using Pridaren.Utilities;
using Pridaren.Dom;

namespace Home.ObjectEditor.Commands
{
    /// <summary>
    /// The first Do asks which components to add. A redo re-adds the stored components without
    /// showing the dialog.
    /// </summary>
    class AddComponent : ObjectEditorCommand
    {
        private IObjectDef m_currentObject;
        /// <summary>
        /// Last component created. Once it is non-null, Do takes the redo branch and Undo acts.
        /// After a cancelled dialog, or OK with nothing selected, it stays null, so the next Do
        /// shows the dialog again.
        /// </summary>
        private ObjectComponent m_newComponent;
        private List<ObjectComponent> m_addedComponents = new List<ObjectComponent>();

        public AddComponent( IObjectDef currentObject) : base(ApplicationLocalisation.Instance.GetPhrase("AddComponent"))
        {
            this.m_currentObject = currentObject;
        }

        public override void Do()
        {
            if (m_currentObject != null)
            {
                if (m_newComponent == null)
                {
                    var form = new AddComponentForm(m_currentObject);

                    DialogResult result = form.ShowDialog();
                    if (result == DialogResult.OK)
                    {
                        foreach (string name in form.Selection)
                        {
                            m_newComponent = m_currentObject.CreateComponent(name);
                            m_addedComponents.Add(m_newComponent);
                            // Trace: choosing arcade sets key "mini_game" and exclusion
                            // "arcade_game". "mini_game" is passed to AddComponentWithExclusions,
                            // and game_type becomes "arcade". Choosing mini game passes "arcade"
                            // and writes "mini_game".
                            if (name == "game_spawner")
                            {
                                Dictionary<string, string> convert = new Dictionary<string, string>();
                                convert.Add("mini_game", "mini_game");
                                convert.Add("arcade_game", "arcade");
                                
                                // Show extra dialog box
                                AddComponentOptionsForm optionsForm = new AddComponentOptionsForm();
                                optionsForm.StartPosition = FormStartPosition.CenterParent;
                                // The dialog result is not checked; ArcadeGameSpawner is read
                                // however the form closed.
                                optionsForm.ShowDialog();
                                string exclusion = null;
                                string key = null;
                                if (optionsForm.ArcadeGameSpawner)
                                {
                                    key = "mini_game"; 
                                    exclusion = "arcade_game";
                                }
                                else
                                {
                                    key = "arcade_game"; 
                                    exclusion = "mini_game";
                                }
                                m_currentObject.AddComponentWithExclusions(m_newComponent, new []{convert[key]});
                                m_newComponent.SetValue("game_type", convert[exclusion]);
                            }
                            else
                            {
                                m_currentObject.AddComponent(m_newComponent);
                            }
                        }
                        ObjectEditorApplication.Editor.Refresh();
                        // Also set when OK was pressed with an empty selection, although nothing
                        // was added then.
                        m_success = true;
                    }
                }
                else
                {
                    // Redo path: puts back the same component instances, keeping any edits made to
                    // them.
                    foreach (ObjectComponent component in m_addedComponents)
                    {
                        m_currentObject.AddExistingComponent(component);
                    }
                    ObjectEditorApplication.Editor.Refresh();
                    m_success = true;
                }
            }
        }

        public override void Undo()
        {
            // Undo only acts after the dialog path created a component; it removes every stored
            // instance and clears the property grid when that grid was showing one of them.
            if (m_newComponent != null)
            {
                foreach (ObjectComponent component in m_addedComponents)
                {
                    m_currentObject.RemoveComponent(component);
                    if (ObjectEditorApplication.Editor.SelectedComponent == component)
                    {
                        ObjectEditorApplication.Editor.PropertyGrid.ClearSelection();
                    }
                }
                ObjectEditorApplication.Editor.Refresh();
            }
            m_success = false;
        }
    }

}
