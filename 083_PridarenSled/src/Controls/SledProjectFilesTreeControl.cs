using System.Collections.Generic;
using System.Windows.Forms;
using Pridaren.Dom;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;
using Pridaren.Sled.Collection;
using Pridaren.Sled.Plugin;
using Pridaren.Sled.Shared;

namespace Pridaren.Sled
{
    /// <summary>
    /// The project window: the project's folders and files as a tree. A double-click opens a
    /// file; the right button shows the project commands of SledCommandPlugin_ProjectFiles;
    /// files dropped from outside go to SledDropConverterPlugin.
    /// </summary>
    public class SledProjectFilesTreeControl : IControlHostClient
    {
        private readonly SledProjectFilesTree m_tree = new SledProjectFilesTree();
        private readonly StandardControlGroup m_group;
        private readonly ISledIDE m_ide;

        public SledProjectFilesTreeControl(string title, StandardControlGroup group, ISledIDE ide)
        {
            m_group = group;
            m_ide = ide;
            m_tree.Name = title;
            m_tree.Text = title;
            m_tree.AllowDrop = true;
            // Only nodes whose tag is a file open. Folder and root nodes do nothing.
            m_tree.NodeMouseDoubleClick += (s, e) =>
            {
                ISledProjectFilesFileType file = e.Node.Tag as ISledProjectFilesFileType;
                if (file != null)
                    m_ide.FileOpen(file);
            };
            m_tree.NodeMouseClick += Tree_NodeMouseClick;
            // Only file-list drops are accepted, and they are shown as a copy.
            m_tree.DragOver += (s, e) => e.Effect = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
            m_tree.DragDrop += Tree_DragDrop;
            Plugins = new List<IPlugin>();
        }

        /// <summary>The window's own plug-ins; Initialize starts them.</summary>
        public IList<IPlugin> Plugins { get; private set; }

        public SledProjectFilesTree TreeControl { get { return m_tree; } }

        public void Initialize(PluginDictionary plugins)
        {
            m_pluginDictionary = plugins;
            plugins.GetPlugin<IControlHostService>().RegisterControl(m_tree, m_group, this);
        }

        /// <summary>Shows a project, or nothing for null.</summary>
        public void Bind(SledProject project)
        {
            // The project root object becomes the tree's Project, because Refresh builds from that
            // property.
            m_tree.Project = project == null ? null : project.MasterCollection.RootDomObject;
            m_tree.Refresh(m_tree.Project);
        }

        public void Activate(Control control) { }
        public void Deactivate(Control control) { }
        public bool Close(Control control) { return true; }

        private void Tree_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Button != MouseButtons.Right)
                return;
            // The right-clicked node is selected first, so the menu acts on it.
            m_tree.SelectedNode = e.Node;
            foreach (IPlugin plugin in StartedPlugins())
                if (plugin is SledCommandPlugin_ProjectFiles)
                    ((SledCommandPlugin_ProjectFiles)plugin).ShowContextMenu(m_tree, e.Node.Tag, m_tree.PointToScreen(e.Location));
        }

        private void Tree_DragDrop(object sender, DragEventArgs e)
        {
            foreach (IPlugin plugin in StartedPlugins())
                if (plugin is SledDropConverterPlugin)
                    ((SledDropConverterPlugin)plugin).Drop(e.Data, m_ide);
        }

        /// <summary>
        /// The window's plug-ins start on the first right-click or drop after Initialize. Before
        /// Initialize they are returned unstarted, and plug-ins added after the first start are
        /// never initialized.
        /// </summary>
        private IEnumerable<IPlugin> StartedPlugins()
        {
            if (!m_started && m_pluginDictionary != null)
            {
                m_started = true;
                foreach (IPlugin plugin in Plugins)
                    plugin.Initialize(m_pluginDictionary);
            }
            return Plugins;
        }

        private PluginDictionary m_pluginDictionary;
        private bool m_started;
    }

    /// <summary>The tree of a project: a node for its root, each folder and each file.</summary>
    public class SledProjectFilesTree : TreeView
    {
        public DomObject Project { get; set; }

        /// <summary>Builds again the nodes of a project object (the whole tree for the root).</summary>
        public void Refresh(DomObject domObject)
        {
            BeginUpdate();
            // Every node is rebuilt, so expansion is lost; the root is fully expanded again below.
            Nodes.Clear();
            if (Project != null)
            {
                ISledProjectFilesType project = Project.CreateInterface<ISledProjectFilesType>();
                TreeNode root = new TreeNode(project.Name) { Tag = project };
                AddChildren(root, project);
                Nodes.Add(root);
                root.ExpandAll();
            }
            EndUpdate();
        }

        private static void AddChildren(TreeNode node, ISledProjectFilesFolderType folder)
        {
            // Folders come before files at each level. The recursion goes as deep as the folders
            // are nested.
            foreach (ISledProjectFilesFolderType child in folder.Folders)
            {
                TreeNode childNode = new TreeNode(child.Name) { Tag = child };
                AddChildren(childNode, child);
                node.Nodes.Add(childNode);
            }
            foreach (ISledProjectFilesFileType file in folder.Files)
                node.Nodes.Add(new TreeNode(file.Name) { Tag = file, ToolTipText = file.Path });
        }
    }
}
