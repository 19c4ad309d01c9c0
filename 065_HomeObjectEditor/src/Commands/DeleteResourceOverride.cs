/*
 * Undoable removal of one override from a local resource. Do asks for confirmation unless
 * askIfSure is false, then deletes the override. It then refreshes the override panel or, when no
 * overrides remain, hides the panel and shows the property container. Undo adds the same override
 * back and shows the panel again.
 */
using System.Windows.Forms;


using Home.Object;

namespace Home.ObjectEditor.Commands
{
	class DeleteResourceOverride : ObjectEditorCommand
	{
		private ObjectLocalResource m_selectedResource;
		private ResourceOverride m_selectedResourceOverride;
		private bool m_askIfSure = true;

		public DeleteResourceOverride( ObjectLocalResource resource, ResourceOverride resourceOverride, bool askIfSure )
			: base( ApplicationLocalisation.Instance.GetPhrase( "DeleteResourceOverride" ) )
		{
			m_selectedResource = resource;
			m_selectedResourceOverride = resourceOverride;
			m_askIfSure = askIfSure;
		}

		public override void Do()
		{
			// Cancelling returns before anything changes, leaving m_success false.
			if ( m_askIfSure && MessageBox.Show( ApplicationLocalisation.Instance.GetPhrase( "AreYouSureDelete" ), "", MessageBoxButtons.OKCancel ) != DialogResult.OK )
			{
				return;
			}

			m_selectedResource.DeleteOverride( m_selectedResourceOverride );

			if ( m_selectedResource.HasOverrides )
			{
				ObjectEditorControlHost.GetControl<ResourceOverrideControl>().RefreshOverrides();
			}
			else
			{
				ObjectEditorControlHost.GetControl<ResourceOverrideControl>().Resource = null;
				ObjectEditorControlHost.HideControl<ResourceOverrideControl>();
				ObjectEditorControlHost.ShowControl<PropertyContainer>();
			}

			m_success = true;
			// Later Do calls, as redo, skip the confirmation prompt.
			m_askIfSure = false;
		}

		public override void Undo()
		{
			m_selectedResource.AddResourceOverride( m_selectedResourceOverride );

			// The panel is shown again for this resource once the restored override gives it
			// overrides.
			if ( m_selectedResource.HasOverrides )
			{
				ObjectEditorControlHost.GetControl<ResourceOverrideControl>().Resource = m_selectedResource;
				ObjectEditorControlHost.ShowControl<ResourceOverrideControl>();
			}
			m_success = false;
		}
	}
}
