using System;
using System.Drawing;
using System.Windows.Forms;

using PipelineLib;

namespace Logger
{
    /// <summary>
    /// Customized TreeView for displaying log messages and errors
    /// with graphical icons per entry type including: Root,
    /// Informational, Warning, and Error.
    /// </summary>
    /// <seealso cref="PipelineLib.EntryType"/>
    /// <seealso cref="PipelineLib.PipelineLogEntry"/>
    public class TreeLog : TreeView
    {
        #region Attributes

        private string m_task;
        #endregion //Attributes
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TreeLog"/> class.
        /// </summary>
        public TreeLog()
        {
			m_task = null;
            // The image order must match EntryType's numeric values, because AddLogEntry uses
            // (int)type as the index. Index 0 is the task-node icon.
            ImageList imageList = new ImageList();
            imageList.Images.Add(HomeExporter.Properties.Resources.RootNode);
            imageList.Images.Add(SystemIcons.Error);
            imageList.Images.Add(SystemIcons.Warning);
            imageList.Images.Add(SystemIcons.Information);
            this.ImageList = imageList;
            this.ImageIndex = 0;
            this.SelectedImageIndex = 0;
        }
        #endregion //Constructors
        #region Methods
        /// <summary>
        /// Adds each log entry to the tree with an icon defined by
        /// the <see cref="PipelineLib.EntryType"/>.
        /// </summary>
        /// <param name="log">The log message to add.</param>
        /// <param name="type">The type of the entry.</param>
        /// <seealso cref="PipelineLib.PipelineLogEntry"/>
        public void AddLogEntry(String log, EntryType type)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new AddLogEntryDelegate(AddLogEntry), new object[] { log, type });
                return;
            }
            // If no task is open, an "Export" node is created, so Nodes is never empty when the
            // last node is read below.
            if (m_task == null)
            {
                StartTask("Export");
            }
            TreeNode child = new TreeNode(log);
            child.ImageIndex = (int)type;
            child.SelectedImageIndex = (int)type;
            // Entries always go under the newest root node, which is the current task.
            TreeNode current = Nodes[Nodes.Count - 1];
            current.Nodes.Add(child);

            // Errors expand their task and are selected so they are visible.
            if (type == EntryType.ERROR)
            {
                current.Expand();
				SelectedNode = child;
            }
        }

        private delegate void AddLogEntryDelegate(String log, EntryType type);

        private delegate void StartTaskDelegate(string taskName);

        public void StartTask(string taskName)
        {
            // Repeating the current task name is ignored, so consecutive reports from one task
            // share a single node.
            if( string.IsNullOrEmpty(taskName) || taskName == m_task ) return;

            if (this.InvokeRequired)
            {
                this.BeginInvoke(new StartTaskDelegate(StartTask), new object[] { taskName });
                return;
            }

            if (!string.IsNullOrEmpty(m_task))
            {
                this.EndTask();
            }

            TreeNode node = new TreeNode(taskName);
            node.ImageIndex = 0;
            node.SelectedImageIndex = 0;
            this.Nodes.Add(node);
            m_task = taskName;
        }

        public void EndTask()
        {
            // After this, the next AddLogEntry opens a new "Export" node.
            m_task = null;
        }

        #endregion //Methods
    }
}
