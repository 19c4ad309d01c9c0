using System.Windows.Forms;

using Home.Object;



namespace Home.ObjectEditor.Commands
{
	/// <summary>
	/// Undoable command that adds an override to a resource through ResourceOverrideForm and then
	/// shows the override panel for that resource. Undo deletes the override through
	/// DeleteResourceOverride without asking for confirmation. It hides the panel only once the
	/// resource has no overrides left.
	/// </summary>
	class AddResourceOverride : ObjectEditorCommand
	{
		private ObjectResource m_selectedResource;
		ResourceOverride m_newOverride = null;

		public AddResourceOverride( ObjectResource selectedResource )
			: base( ApplicationLocalisation.Instance.GetPhrase( "AddResourceOverride" ) )
		{
			this.m_selectedResource = selectedResource;
		}

		public override void Do()
		{
			if ( m_selectedResource != null )
			{
				if ( m_newOverride == null )
				{
					// The "as" cast hands the form null when the selected resource is not an
					// ObjectLocalResource.
					var form = new ResourceOverrideForm( m_selectedResource as ObjectLocalResource );
					form.StartPosition = FormStartPosition.CenterParent;
					DialogResult result = form.ShowDialog();
					if ( result == DialogResult.OK )
					{
						// On this path Do does not call AddResourceOverride itself. It records
						// form.LatestOverride and takes success from HasOverrides. The redo branch
						// below does add the stored override.
						m_newOverride = form.LatestOverride;
						m_success = m_selectedResource.HasOverrides;
					}
				}
				else
				{
					m_selectedResource.AddResourceOverride( m_newOverride );
					m_success = m_selectedResource.HasOverrides;
				}

				// Shows the override panel; the property container stays beside it.
				if ( m_success )
				{
					ObjectEditorControlHost.GetControl<ResourceOverrideControl>().Resource = m_selectedResource as ObjectLocalResource;
					ObjectEditorControlHost.ShowControl<ResourceOverrideControl>();
				}
			}
		}

		public override void Undo()
		{
			if ( m_selectedResource != null && m_newOverride != null )
			{
				// The hard cast here throws if the resource is not an ObjectLocalResource; false
				// turns off the confirmation prompt.
				var command = new DeleteResourceOverride( (ObjectLocalResource)m_selectedResource, m_newOverride, false );
				command.Do();

				if ( !m_selectedResource.HasOverrides )
				{
					ObjectEditorControlHost.GetControl<ResourceOverrideControl>().Resource = null;
					ObjectEditorControlHost.ShowControl<PropertyContainer>();
					ObjectEditorControlHost.HideControl<ResourceOverrideControl>();
				}
			}
			m_success = false;
		}
	}
}
