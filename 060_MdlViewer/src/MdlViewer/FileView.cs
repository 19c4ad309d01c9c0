/*
 * Shows model-related files under a root folder as a lazily filled tree and loads whichever file
 * node is selected. InitializeComponent adds a 'build' node with a placeholder child. Expanding a
 * node replaces its placeholder with the real subfolders and matching files read from disk, and
 * each subfolder gets its own placeholder. SelectFile walks a full path down the tree, expanding
 * each level so it is populated before the next level is searched.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;

namespace MdlViewer
{
    internal class FileView : TreeView
    {
        /// <summary>
        /// The folder the tree browses: the HubRoot setting, else the program's own folder.
        /// </summary>
        internal static string HubRoot
        {
            get
            {
                string root = System.Configuration.ConfigurationManager.AppSettings["HubRoot"];
                return string.IsNullOrEmpty(root) ? Application.StartupPath + "\\" : root;
            }
        }

        public FileView()
        {

        }

        ~FileView()
        {
            Nodes.Clear();
        }

        public void InitializeComponent()
        {
            ImageList = new ImageList();
            ImageList.Images.Add(Image.FromFile(Path.Combine(Application.StartupPath, "folder.bmp")));

            TreeNode actor = Nodes.Add("build");
            actor.Nodes.Add(new TreeNode());
            actor.Expand();
        }

        public void SelectFile(string filename)
        {
            String root = HubRoot;

            filename = filename.ToLower();
            filename = filename.Replace('/', '\\');

            // Only paths that start with the root are handled. The path is lowercased and given
            // backslashes first, so 'C:/hub/build/a.mdl' with root 'c:\hub\' becomes
            // 'build\a.mdl'.
            int idx = filename.IndexOf(root);
            if (idx != 0)
                return;

            filename = filename.Substring(root.Length);

            TreeNodeCollection collection = Nodes;
            TreeNode selectedNode = null;

            // Consumes one path segment per pass and matches it case-insensitively against the
            // current level; each Expand populates the child level before it is searched.
            while (filename.Length > 0)
            {
                String Str;
                idx = filename.IndexOf("\\");
                if (idx > 0)
                {
                    Str = filename.Substring(0, idx);
                    filename = filename.Substring(idx + 1);
                }
                else
                {
                    Str = filename;
                    filename = "";
                }

                for (idx = 0; idx < collection.Count; ++idx)
                {
                    if (collection[idx].Text.ToLower().CompareTo(Str) == 0)
                    {
                        selectedNode = collection[idx];
                        selectedNode.Expand();
                        collection = collection[idx].Nodes;
                        break;
                    }
                }

                // Stops at the first segment with no matching node, so the deepest match found so
                // far is the one selected.
                if (idx == collection.Count)
                    filename = "";
            }

            if (selectedNode != null)
                SelectedNode = selectedNode;
        }

        private bool IsValidFile(String pathname)
        {
            String str = pathname.ToLower();
            return ((str.IndexOf(".mdl") > 0) || (str.IndexOf(".xml") > 0) || (str.IndexOf(".hem") > 0));
        }

        private bool IsDirectoryEmpty(String path)
        {
            // get directories
            String[] dirs = Directory.GetDirectories(path);
            // Any subdirectory makes the folder count as non-empty, even one that itself holds no
            // matching files.
            if (dirs.Length > 0)
                return false;

            String[] files = Directory.GetFiles(path);
            for (int i = 0; i < files.Length; ++i)
            {
                if (IsValidFile(files[i]))
                    return false;
            }

            return true;
        }

        private void PopulateNode(TreeNode node)
        {
            // Runs only when the node has exactly one child with an empty Name, which is how the
            // placeholder added below looks.
            if (node.Nodes.Count != 1 || node.Nodes[0].Name != "")
                return;

            // call directory
            node.Nodes.Clear();

            // FullPath joins node texts with the tree's path separator, so the 'build' root maps
            // to HubRoot + 'build'.
            String root = HubRoot + node.FullPath;

            // get directories;
            string[] dirs = Directory.GetDirectories(root);
            for (int i = 0; i < dirs.Length; ++i)
            {
                if (IsDirectoryEmpty(dirs[i]))
                    continue;

                // create new node
                TreeNode n = new TreeNode(dirs[i].Substring(root.Length + 1));
                node.Nodes.Add(n);

                // fake out node
                TreeNode nnn = new TreeNode();
                nnn.ImageIndex = 0;
                nnn.SelectedImageIndex = 0;
                n.Nodes.Add(nnn);
            }

            // get files
            string[] files = Directory.GetFiles(root);
            for (int i = 0; i < files.Length; ++i)
            {
                if (!IsValidFile(files[i]))
                    continue;

                TreeNode n = node.Nodes.Add(files[i].Substring(root.Length + 1));
                n.ImageIndex = 1;
                n.SelectedImageIndex = 1;
            }
        }

        protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
        {
            PopulateNode(e.Node);
        }

        protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
        {
            // A node with no children is treated as a file, and its full disk path is passed to
            // the main form's LoadModel.
            if (e.Node.Nodes.Count == 0)
            {
                String root = HubRoot + e.Node.FullPath;
                Program.m_mainForm.LoadModel(root);
            }
        }
    }
}
