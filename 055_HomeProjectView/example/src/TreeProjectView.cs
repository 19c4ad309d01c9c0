/*
 * Hosts the project view with the plainest controls. A WinForms TreeView shows the project's root
 * node directly, and the inherited BaseView does the dragging, dropping and selection work through
 * the pv_ members overridden here. HostServices and Dialog pass the view's service interfaces
 * straight to the file system, Process, MessageBox and a FileDialog.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Aga.Controls.Tree;
using Home.Editors.Interfaces;
using Home.Editors.Viewer;
using Home.Object.Controls.Browser;
using Home.Project;
using Home.Project.View;

namespace HomeProjectViewExample
{
    using Project = Home.Project.Project;

    /// <summary>
    /// The README's host example: the shortest view, a WinForms TreeView over the project's nodes
    /// (they are tree nodes), dragging TreeNodeAdv[] as the base view expects.
    /// </summary>
    public class TreeProjectView : BaseView
    {
        public readonly TreeView Tree = new TreeView { Dock = DockStyle.Fill, AllowDrop = true, ShowNodeToolTips = true };

        public TreeProjectView(Project prj, string buildFolder)
        {
            Project = prj;
            ProjectModel = new ProjectModel(prj);
            ProjectWalker = new ProjectWalker();
            ProjectWriter = new ProjectWriter();
            m_buildFolder = buildFolder;
            m_viewer = new Viewer();
            m_objectBrowserControl = new ObjectBrowserControl();
            Tree.ImageList = m_imgList;
            // Adding the root works because project nodes are TreeNodes, and their children come
            // with them.
            Tree.Nodes.Add(prj.Root);
            Controls.Add(Tree);
            m_viewer.Dock = DockStyle.Right;
            m_viewer.Width = 150;
            // The viewer is added after the filling tree, so it is docked on the right first and
            // the tree fills what remains.
            Controls.Add(m_viewer);
            // Each dragged item is wrapped in a one-element TreeNodeAdv array, the data form the
            // base view expects.
            Tree.ItemDrag += (s, e) => Tree.DoDragDrop(new DataObject(new[] { new TreeNodeAdv(e.Item) }), DragDropEffects.Move);
            Tree.DragEnter += pv_DragEnter;
            Tree.DragOver += pv_DragOver;
            Tree.DragDrop += (s, e) => pv_DragDrop(s, e);
            Tree.AfterSelect += InputSelect;
            // Handlers run in the order added, so InputSelect sees the new selection before
            // CheckState runs.
            Tree.AfterSelect += (s, e) => CheckState();
        }

        /// <summary>
        /// The point is in the tree's client coordinates; empty space gives null.
        /// </summary>
        public override Node pv_GetNodeAtPosition(Point p) { return Tree.GetNodeAt(p) as Node; }

        public override Point pv_PointToClient(Point p) { return Tree.PointToClient(p); }

        public override Node pv_SelectedNode { get { return Tree.SelectedNode as Node; } set { Tree.SelectedNode = value; } }

        public override List<Node> pv_GetSelectedNodes()
        {
            // A TreeView selects one node at most, so the list holds zero or one node.
            return pv_SelectedNode == null ? new List<Node>() : new List<Node> { pv_SelectedNode };
        }
    }

    /// <summary>
    /// The real file system, processes, message box and dialogs, as a host hands them in.
    /// </summary>
    public class HostServices : IFile, IProcess, IMessageBox, ISettings
    {
        public bool Exists(string path) { return File.Exists(path); }
        public Process Start(string fileName) { return Process.Start(fileName); }
        public Process Start(string fileName, string arguments) { return Process.Start(fileName, arguments); }
        public Process Start(ProcessStartInfo startInfo) { return Process.Start(startInfo); }
        public DialogResult Show(string text, string caption, MessageBoxButtons buttons) { return System.Windows.Forms.MessageBox.Show(text, caption, buttons); }
        /// <summary>
        /// Plain storage, null until a caller sets them.
        /// </summary>
        public string DiffProgram { get; set; }
        public string DiffParameters { get; set; }
    }

    /// <summary>
    /// A real open or save dialog: new Dialog(new SaveFileDialog()).
    /// </summary>
    public class Dialog : IFileOpenDialog, IFileSaveDialog
    {
        private readonly FileDialog m_dialog;
        /// <summary>
        /// One wrapper serves both open and save dialogs, since each property passes straight
        /// through to the wrapped FileDialog.
        /// </summary>
        public Dialog(FileDialog dialog) { m_dialog = dialog; }
        public bool RestoreDirectory { get { return m_dialog.RestoreDirectory; } set { m_dialog.RestoreDirectory = value; } }
        public bool ValidateNames { get { return m_dialog.ValidateNames; } set { m_dialog.ValidateNames = value; } }
        public string Filter { get { return m_dialog.Filter; } set { m_dialog.Filter = value; } }
        public int FilterIndex { get { return m_dialog.FilterIndex; } set { m_dialog.FilterIndex = value; } }
        public string Title { get { return m_dialog.Title; } set { m_dialog.Title = value; } }
        public string FileName { get { return m_dialog.FileName; } set { m_dialog.FileName = value; } }
        /// <summary>
        /// Settings made through the properties beforehand apply to this call.
        /// </summary>
        public virtual DialogResult ShowDialog() { return m_dialog.ShowDialog(); }
    }
}
