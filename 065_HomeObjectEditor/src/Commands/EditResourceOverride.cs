/*
 * Edits one resource override as an undoable step. The constructor snapshots the override's
 * current values, and the first Do lets a dialog change the override in place and then snapshots
 * the result. Undo writes the first snapshot back and sets a flag, so a later Do replays the
 * second snapshot without opening the dialog again. Both paths point the resource override control
 * at the edited resource once they succeed.
 */
using System.Windows.Forms;
using Home.Object;
using Home.Localisation;

namespace Home.ObjectEditor.Commands
{
    /// <summary>
    /// Command for editing a resource of a components meta data.
    /// </summary>
    class EditResourceOverride : ObjectEditorCommand
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public EditResourceOverride(ObjectResource selectedResource, ResourceOverride selectedOverride)
            : base(ApplicationLocalisation.Instance.GetPhrase("EditResourceOverride"))
        {
            m_selectedResource = selectedResource;
            m_selectedOverride = selectedOverride;
            // The values are copied into a separate object now, before any dialog runs, so Undo
            // can still restore them after the live override has been changed.
            m_oldOverride = new ResourceOverride(selectedOverride.Locale, selectedOverride.Filename, selectedOverride.MinAge, selectedOverride.ParentalControlLevel);
        }

        /// <summary>
        /// Do the action.
        /// </summary>
        public override void Do()
        {
            // If either the resource or the override is null, Do does nothing and leaves the
            // success flag unchanged.
            if (m_selectedResource != null && m_selectedOverride != null)
            {
                // The first Do shows the dialog. After an Undo the flag is set, and Do replays the
                // stored values instead of asking the user again.
                if (!m_redoing)
                {
                    // The dialog gets the live override, not a copy, so its edits land directly on
                    // the object being edited.
                    ResourceOverrideForm form = new ResourceOverrideForm(m_selectedResource as ObjectLocalResource, m_selectedOverride);
                    form.StartPosition = FormStartPosition.CenterParent;

                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        // The copy is made from the override after the dialog closes, so it holds
                        // whatever the dialog left there. A cancelled dialog leaves this null and
                        // the success flag unset.
                        m_newOverride = new ResourceOverride(m_selectedOverride.Locale, m_selectedOverride.Filename, m_selectedOverride.MinAge, m_selectedOverride.ParentalControlLevel);
                        m_success = true;
                    }
                }
                else
                {
                    // If the first Do was cancelled, no new values exist and a redo changes
                    // nothing.
                    if (m_newOverride != null)
                    {
                        m_selectedOverride.Locale = m_newOverride.Locale;
                        m_selectedOverride.Filename = m_newOverride.Filename;
                        m_selectedOverride.MinAge = m_newOverride.MinAge;
                        m_selectedOverride.ParentalControlLevel = m_newOverride.ParentalControlLevel;
                        m_success = true;
                    }
                }

                if (m_success)
                {
                    // The control is given the resource again before it is shown, so it displays
                    // the override as it is after the edit.
                    ObjectEditorControlHost.GetControl<ResourceOverrideControl>().Resource = m_selectedResource as ObjectLocalResource;
                    ObjectEditorControlHost.ShowControl<ResourceOverrideControl>();
                }
            }
        }

        /// <summary>
        /// Undo the action.
        /// </summary>
        public override void Undo()
        {
            if (m_selectedResource != null && m_selectedOverride != null && m_oldOverride != null)
            {
                m_selectedOverride.Locale = m_oldOverride.Locale;
                m_selectedOverride.Filename = m_oldOverride.Filename;
                m_selectedOverride.MinAge = m_oldOverride.MinAge;
                m_selectedOverride.ParentalControlLevel = m_oldOverride.ParentalControlLevel;
                // This marks that the dialog has already run, so the next Do copies the stored
                // values back instead of opening the dialog.
                m_redoing = true;
                ObjectEditorControlHost.GetControl<ResourceOverrideControl>().Resource = m_selectedResource as ObjectLocalResource;
                ObjectEditorControlHost.ShowControl<ResourceOverrideControl>();
            }
            // The flag is cleared whether or not anything was restored.
            m_success = false;
        }

        /// <summary>
        /// The resource that is being edited.
        /// </summary>
        ObjectResource m_selectedResource;

        /// <summary>
        /// The old override.
        /// </summary>
        ResourceOverride m_oldOverride;

        /// <summary>
        /// The new override.
        /// </summary>
        ResourceOverride m_newOverride;

        /// <summary>
        /// The override that is being edited.
        /// </summary>
        ResourceOverride m_selectedOverride;
        /// <summary>
        /// This is false until the first Undo and true after it. It decides whether Do opens the
        /// dialog or replays the stored values.
        /// </summary>
        bool m_redoing;
    }

}
