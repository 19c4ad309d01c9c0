/*
 * Plug-ins for the project window. One adds dropped files to the active project. The other builds
 * the context menu and carries out its commands. ShowContextMenu stores the tree and the clicked
 * entry. DoCommand later acts on that stored entry through the ISledIDE, then refreshes the tree.
 * The stored state stays until the next menu, so commands run after a menu has been shown.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Pridaren.Dom;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;
using Pridaren.Sled.Shared;
using Pridaren.Sled.Util;

namespace Pridaren.Sled.Plugin
{
    /// <summary>Adds files dropped on the project window to the project.</summary>
    public class SledDropConverterPlugin : PluginBase
    {
        /// <summary>
        /// Does nothing when the drop holds no file list or no project is active. Only paths that
        /// exist as files are added, so dropped folders are skipped.
        /// </summary>
        public void Drop(IDataObject data, ISledIDE ide)
        {
            string[] files = data.GetData(DataFormats.FileDrop) as string[];
            if (files == null || !ide.IsProjectActive())
                return;
            foreach (string file in files)
                if (File.Exists(file))
                    ide.Project_FileAdd(file);
        }
    }

    /// <summary>
    /// The project window's context menu: open a file, add a folder, rename or remove an entry.
    /// </summary>
    public class SledCommandPlugin_ProjectFiles : CommandPlugin
    {
        private enum Command
        {
            Open,
            AddFolder,
            Rename,
            Remove,
        }

        private readonly ISledIDE m_ide;
        /// <summary>
        /// Set by ShowContextMenu and read by DoCommand. They stay from the last menu shown.
        /// </summary>
        private SledProjectFilesTree m_tree;
        private object m_target;

        public SledCommandPlugin_ProjectFiles(ISledIDE ide)
        {
            m_ide = ide;
        }

        protected override bool Init(PluginDictionary plugins)
        {
            bool result = base.Init(plugins);
            CommandService.RegisterCommand(Command.Open, null, null, "Open", "Open the file", this);
            CommandService.RegisterCommand(Command.AddFolder, null, null, "Add Folder", "Add a folder to the project", this);
            CommandService.RegisterCommand(Command.Rename, null, null, "Rename...", "Rename the file or folder", this);
            CommandService.RegisterCommand(Command.Remove, null, null, "Remove from Project", "Remove the file or folder from the project", this);
            return result;
        }

        public void ShowContextMenu(SledProjectFilesTree tree, object target, Point screenPoint)
        {
            m_tree = tree;
            m_target = target;
            List<object> commands = new List<object>();
            // A file gets Open, a folder gets Add Folder, and any entry but the project root also
            // gets Rename and Remove. Every menu ends with the shared add-file command after a
            // null entry.
            if (target is ISledProjectFilesFileType)
                commands.Add(Command.Open);
            if (target is ISledProjectFilesFolderType)
                commands.Add(Command.AddFolder);
            if (!(target is ISledProjectFilesType))
            {
                commands.Add(Command.Rename);
                commands.Add(Command.Remove);
            }
            commands.Add(null);
            commands.Add(SledCommand.ProjectAddFile);
            CommandService.RunContextMenu(commands, screenPoint);
        }

        public override bool CanDoCommand(object commandTag)
        {
            // True only for this plugin's own commands, and only once a menu has set a target.
            return commandTag is Command && m_target != null;
        }

        public override void DoCommand(object commandTag)
        {
            // At most one of these is non-null; the other cases read whichever matches the menu
            // that offered the command.
            ISledProjectFilesFileType file = m_target as ISledProjectFilesFileType;
            ISledProjectFilesFolderType folder = m_target as ISledProjectFilesFolderType;
            switch ((Command)commandTag)
            {
                case Command.Open:
                    m_ide.FileOpen(file);
                    break;
                case Command.AddFolder:
                    // The new folder is added under the clicked folder before the IDE is told, so
                    // listeners see it already in place.
                    SledProjectFilesFolderType child = new DomObject(SledProjectFilesFolderType.Type).CreateInterface<SledProjectFilesFolderType>();
                    child.Name = "New Folder";
                    folder.Folders.Add(child);
                    m_ide.Project_FolderAdd(child);
                    break;
                case Command.Rename:
                    // AskName returns null on cancel or a blank name, and then nothing changes.
                    string name = AskName(file != null ? file.Name : folder.Name);
                    if (name == null)
                        break;
                    if (file != null)
                    {
                        string oldPath = SledUtil.GetAbsolutePath(file.Path, SledShared.AssetDirectory);
                        // The new name stays in the old directory. For example,
                        // "C:\assets\scripts\a.lua" renamed "b.lua" becomes
                        // "C:\assets\scripts\b.lua".
                        string newPath = Path.Combine(Path.GetDirectoryName(oldPath), name);
                        // The file is moved on disk only if it exists and the new name is free.
                        // The IDE is told the new path either way.
                        if (File.Exists(oldPath) && !File.Exists(newPath))
                            File.Move(oldPath, newPath);
                        m_ide.Project_FileRename(file, newPath);
                    }
                    else
                    {
                        // The IDE hears of the rename while the folder still has its old name; the
                        // name is set afterwards and the settings are saved.
                        m_ide.Project_FolderRename(folder, name);
                        folder.Name = name;
                        m_ide.Project_SaveSettings();
                    }
                    break;
                case Command.Remove:
                    if (file != null)
                        m_ide.Project_FileRemove(file);
                    else
                        m_ide.Project_FolderRemove(folder);
                    break;
            }
            // Refreshes after every command, so the tree shows the change.
            if (m_tree != null)
                m_tree.Refresh(m_tree.Project);
        }

        private static string AskName(string name)
        {
            using (SledNameForm form = new SledNameForm(name))
                return form.ShowDialog() == DialogResult.OK && form.NewName.Trim().Length > 0 ? form.NewName.Trim() : null;
        }

        private class SledNameForm : SledForm
        {
            private readonly TextBox m_name;

            public SledNameForm(string name)
                : base("Rename", 320)
            {
                m_name = AddTextRow("Name:");
                m_name.Text = name;
                AddButtons(null);
            }

            public string NewName { get { return m_name.Text; } }
        }
    }
}
