/*
 * Sets up the editor shell in Init. It adds the command, drop-converter and property-editor
 * plugins, and registers the annotation-driven hierarchy, listing and property interfaces for all
 * DOM types. It also registers the Help About command and the viewer image, and hooks property
 * errors. Help About is the only command it handles: it shows embedded about text through the help
 * dialog service. Property errors are shown to the user in a message box.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;

using Pridaren.Controls.PropertyEditing;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;

using SceneEditor;
using SceneEditor.Properties;
using Resources = SceneEditor.Properties.Resources;

namespace EditorShell
{
	public class EditorShell : CommandPlugin, ICommandClient
	{

		private ICommandService m_commandService = null;

		protected override bool Init(PluginDictionary plugins)
        {
			// These plugins are added to the dictionary before base.Init runs.
			plugins.Add(new SceneAddCommands());
			plugins.Add(new SceneEditCommands());
			plugins.Add(new SceneFileCommands());
			plugins.Add(new StandardLockCommands());
			plugins.Add(new StandardSelectionCommands());
			plugins.Add(new PathDropConverter());
			plugins.Add(new TypeDropConverter());
			plugins.Add(new DomPropertyEditor());

			// Register DomHierarchical for supporting IDH
			DomInterfaceRegistry.RegisterInterface<AnnotationHierarchical>(DomComplexType.BaseOfAllTypes);

			// Register DomListable for supporting IDH
			DomInterfaceRegistry.RegisterInterface<AnnotationListable>(DomComplexType.BaseOfAllTypes);
            
            // Register DomProperties for supporting properties 
			DomInterfaceRegistry.RegisterInterface<AnnotationProperties>(DomComplexType.BaseOfAllTypes);

			// The command service must already be in the dictionary, because RegisterCommand is
			// called on it directly.
			m_commandService = plugins.GetPlugin<ICommandService>();
			// Registering with this object as the client routes Help_About back to CanDoCommand
			// and DoCommand below.
			m_commandService.RegisterCommand(StandardCommand.Help_About, CommandVisibility.Menu, this);
            
			// register all images globaly at the start of the application

			IImageService imageService = plugins.GetPlugin<IImageService>();
            imageService.RegisterImage("PS3Viewer", (Image)Resources.PS3Viewer, (Image)Resources.PS3Viewer, (Image)Resources.PS3Viewer);

            PropertyUtils.PropertyError += new EventHandler<PropertyErrorEventArgs>(PropertyUtils_PropertyError);

			return base.Init(plugins);
		}

		private void PropertyUtils_PropertyError(object sender, PropertyErrorEventArgs e)
		{
			// The inner exception's message is shown when there is one, otherwise the exception's
			// own message; the event is then marked as cancelled.
			if (e.Exception.InnerException != null)
			{
				MessageBox.Show(e.Exception.InnerException.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			else
			{
				MessageBox.Show(e.Exception.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			e.Cancel = true;
		}

		protected override void OnAfterInitialization(PluginDictionary plugins)
		{
		}

		public override bool CanDoCommand(object commandTag)
		{
			bool result = false;
			// Only StandardCommand.Help_About is enabled; any other tag, including one that is not
			// a StandardCommand, returns false.
			if (commandTag is StandardCommand)
			{
				StandardCommand sc = (StandardCommand)commandTag;
				if (sc == StandardCommand.Help_About)
				{
					return true;
				}
			}
			return result;
		}
        
		public override void DoCommand(object commandTag)
		{
			if (commandTag is StandardCommand)
			{
				DomDocument document = DomDocument.ActiveDocument;
				StandardCommand sc = (StandardCommand)commandTag;
				switch (sc)
				{
					case StandardCommand.Help_About:
						ShowHelpAbout();
						break;
				}
			}
        }

		public override void UpdateCommand(object commandTag, CommandState state)
		{
		}

		private void ShowHelpAbout()
		{
			System.Windows.Forms.RichTextBox textBox = new RichTextBox();
			textBox.BorderStyle = BorderStyle.None;
			textBox.ReadOnly = true;

			// Load the about text from the embedded resource
            System.IO.Stream resource = Assembly.GetExecutingAssembly().GetManifestResourceStream("SceneEditor.Resources.about.rtf");
			// If the resource is not found, the text box stays empty and the dialog still opens.
			if (resource != null)
			{
				textBox.LoadFile(resource, RichTextBoxStreamType.RichText);
			}

			string helpUrl = "http://editor-help.example";

			IHelpDialogService helpDialogService = this.Plugins.GetPlugin<IHelpDialogService>();
			// The executing assembly's short name is passed as the first argument, together with
			// the help link and the about text box.
			helpDialogService.ShowHelpAbout(Assembly.GetExecutingAssembly().GetName().Name.ToString(), helpUrl, textBox);
		}
	}
}
