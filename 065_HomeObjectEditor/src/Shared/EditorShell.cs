/*
 * Application shell plugin. Its Init adds the editor's command and drop-converter plugins,
 * registers three annotation interfaces on the base of all DOM types, registers the Help command
 * in the menu with itself as handler, and subscribes to property errors before handing over to the
 * base Init. Help is the only command it reports as available, and running it opens an About box
 * built from an embedded rich text resource. Property errors are shown in a message box, and the
 * event is then marked cancelled.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Pridaren.Editors.Services;
using Pridaren.Dom.Editors;
using Pridaren.Dom;
using Pridaren.Editors.Plugins;
using Pridaren.Utilities;
using Pridaren.Controls.PropertyEditing;
using Sce.Atf;
using System.IO;
using Home.ObjectEditor.Commands;
using Home.ObjectEditor;

namespace Shared
{
    public class EditorShell : CommandPlugin, ICommandClient
    {
        /// <summary>
        /// Defaults to the executing assembly's name; AboutBoxTitle can replace it before Help is
        /// shown.
        /// </summary>
        private string m_title = Assembly.GetExecutingAssembly().GetName().Name.ToString();
        public string AboutBoxTitle { get => m_title; set => m_title = value; }

        ICommandService m_commandService;

        protected override bool Init(PluginDictionary plugins)
        {
            plugins.Add(new StandardAddCommands());
            plugins.Add(new ObjectStdEditCommands());
            plugins.Add(new StandardLockCommands());
            plugins.Add(new StandardSelectionCommands());
            plugins.Add(new ObjectEditorFileCommands());
            plugins.Add(new ObjectCommands());
            plugins.Add(new PathDropConverter());
            plugins.Add(new TypeDropConverter());

            DomInterfaceRegistry.RegisterInterface<AnnotationHierarchical>(DomComplexType.BaseOfAllTypes);
            DomInterfaceRegistry.RegisterInterface<AnnotationListable>(DomComplexType.BaseOfAllTypes);
            DomInterfaceRegistry.RegisterInterface<AnnotationProperties>(DomComplexType.BaseOfAllTypes);

            // The command service is looked up in the same plugin dictionary that was passed in.
            m_commandService = plugins.GetPlugin<ICommandService>();
            m_commandService.RegisterCommand(StandardCommand.Help, CommandVisibility.Menu, this);

            PropertyUtils.PropertyError += new EventHandler<PropertyErrorEventArgs>(PropertyUtils_PropertyError);
            return base.Init(plugins);
        }

        public override bool CanDoCommand(object commandTag)
        {
            // Only the Help standard command is available; any other tag, standard or not, yields
            // false.
            bool retVal = false;
            if (commandTag is StandardCommand)
            {
                StandardCommand stdCommand = (StandardCommand)commandTag;
                if (stdCommand == StandardCommand.Help)
                {
                    retVal = true;
                }
            }
            return retVal;
        }

        public override void DoCommand(object commandTag)
        {
            if (commandTag is StandardCommand)
            {
                DomDocument doc = DomDocument.ActiveDocument;
                StandardCommand stdCommand = (StandardCommand)commandTag;
                if (stdCommand == StandardCommand.Help)
                {
                    ShowHelpAbout();
                }
            }
        }

        public override void UpdateCommand(object commandTag, CommandState state)
        {
        }

        private void ShowHelpAbout()
        {
            // A borderless, read-only rich text box is filled from the embedded About.rtf
            // resource; if that resource is missing, the box stays empty.
            RichTextBox text = new RichTextBox();
            text.BorderStyle = BorderStyle.None;
            text.ReadOnly = true;

            string aboutFilePath = Path.Combine(Application.StartupPath, "About.rtf");
            aboutFilePath = PathUtil.GetCulturePath(aboutFilePath);
            Stream manifestStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Home.ObjectEditor.Resources.About.rtf");
            if (manifestStream != null) text.LoadFile(manifestStream, RichTextBoxStreamType.RichText);

            string develSite = @"http://editors.example";

            // The help dialog service is given the title, the site address and the filled text
            // box.
            IHelpDialogService hd = Plugins.GetPlugin<IHelpDialogService>();
            hd.ShowHelpAbout(m_title, develSite, text);
        }

        void PropertyUtils_PropertyError(object sender, PropertyErrorEventArgs e)
        {
            // The inner exception is preferred when present. Its message is shown because
            // the outer exception is typically just the reflection wrapper.
            MessageBox.Show((e.Exception.InnerException ?? e.Exception).Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            // Cancel is set on the event once the message has been shown.
            e.Cancel = true;
        }
    }
}
