/*
 * Implements a Windows Forms control that holds the behaviour shared by project tree views. It
 * resolves node paths against the project, checks files on disk, sets node tints, icons and
 * tooltips, and moves dragged nodes between parents. It also launches Explorer, editors and diff
 * programs, collects an object's dependent files and zips them, and compares a built package's
 * contents with the files on disk. Derived views supply the selected node, the node under a point,
 * point conversion, selection lists and node insertion by overriding the pv_ virtual members.
 * Dialogs, message box, file, process, walker, writer, settings and model are injected through
 * properties and must be set before the methods that use them. pv_DiffAgainstDisk fills
 * m_hasDifferences, which pv_DiffTool reads afterwards.
 */
namespace Home.Project.View
{
    using System.Linq;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;
    using Editors.Viewer;
    using BAR;
    using Collect;
    using Core;
    using Editors;
    using Editors.Interfaces;
    using Object;
    using Object.Templates;
    using Object.Controls.Browser;
    using ICSharpCode.SharpZipLib.Zip;
    using TreeNodeAdv = Aga.Controls.Tree.TreeNodeAdv;

    
    /// <summary>
    /// Several base virtual members throw and others do nothing, so a derived class must override
    /// them. Nearly every public method reads pv_SelectedNode, whose getter throws here.
    /// </summary>
    public class BaseView : UserControl
    {
        #region consts

        /// <summary>
        /// Save-dialog filter for pv_CreateZip. FilterIndex 1 selects the first pair, the zip
        /// entry.
        /// </summary>
        internal const string kZipFilter = "Zip Files (*.zip)|*.zip|All Files (*.*)|*.*";

        internal const string kFilter = "HDK Project Files (*.hdkproj)|*.hdkproj";

        internal const string kAllFilesFilter = "All Files (*.*)|*.*";

        internal const string kChooseDiffProgram = "No Diff Program specified, please choose one";

        internal const string kNoDiffProgramSpecified = "No Diff program specified";

        internal const string kNoDiffMessage = "You need to specify a diff program";

        public const string kBlankNode = "Untitled";

        public const string kResources = "Resources";

        public const string kPackages = "Packages";

        /// <summary>
        /// Matches four groups of eight hex digits joined by hyphens, 35 characters in all.
        /// pv_DiffAgainstDisk takes the last match in a package path as the object's identifier.
        /// </summary>
        internal const string kUUIDRegex = "[a-fA-F0-9]{8}-[a-fA-F0-9]{8}-[a-fA-F0-9]{8}-[a-fA-F0-9]{8}";

        internal const string kBadUUID = "The object provided does not have a valid UUID in the path name";

        internal const string kZipErrorTitle = "Zipping Error";

        /// <summary>
        /// Used when more than one collected file is missing. Its placeholder receives the count,
        /// while the singular form below receives the one missing path.
        /// </summary>
        internal const string kZipErrorMessagePlural = "There was a problem finding {0} files, Do you want to zip up the files you have anyway?";

        internal const string kZipErrorMessageSingular = "There was a problem finding the file \"{0}\", Do you want to zip up the files you have anyway?";

        /// <summary>
        /// Started by bare name through the injected process starter, with the scene path as its
        /// only argument.
        /// </summary>
        internal const string kSceneEditorExe = "SceneEditor.exe";

        internal const string kWarning = "Warning";

        internal const string kWarningReload = "Reloading will load data from disk.";

        internal const string kWarningReloadNotSaved = "Project file has not been saved, reloading will load data from disk.";

        internal const string kProjectNotSaved = "Warning, Project has not been saved, Do you want to save it now?";

        internal const string kMissingFileMessage = "Missing File: {0}";

        internal const string kFilePathToolTip = "File: {0}";

        internal const string kTemplateMismatchMessage = "Template is out of date";

        #endregion

        #region delegates and events

        public delegate void WizardCompleteDelegate(Home.Object.Uuid uuid, string title);

        /// <summary>
        /// OnWizardStart raises this event without a null check, so a handler must be attached
        /// before the wizard starts.
        /// </summary>
        public event EventHandler EventWizardStart;

        public event WizardCompleteDelegate EventWizardComplete;

        public delegate bool ReloadDelegate(string filePath);

        /// <summary>
        /// pv_ReloadProject passes the project's location to this handler and ignores the bool it
        /// returns.
        /// </summary>
        public event ReloadDelegate EventReload;

        /// <summary>
        /// Signature of the collector that expands source file paths into the files they depend on.
        /// CollectProcess is bound to the collect library's Collect in the constructor and may be
        /// replaced.
        /// </summary>
        public delegate List<string> CollectDelegate(string buildDir, List<string> scenes, List<string> objects );

        /// <summary>
        /// Raised after m_objectBrowserControl's selection has been updated, so handlers can read
        /// the new SelectedUuid or SelectedUuids from it.
        /// </summary>
        public event EventHandler EventBrowserSelectionChanged;

        public delegate void ResourceDelegate(Home.Object.Uuid uuid, string pathToResource);

        /// <summary>
        /// Receives the object's Uuid and the absolute path of the node being viewed, just before
        /// the viewer is pointed at that path.
        /// </summary>
        public event ResourceDelegate EventResourceView;

        /// <summary>
        /// pv_PackageItem raises this event without a null check once the browser selection holds
        /// the objects to package, so a handler must be attached.
        /// </summary>
        public event EventHandler EventPackageStart;

        public delegate void ShowResourcesProgressDelegate(int progress);

        public delegate void WarningDelegate(string message);

        /// <summary>
        /// pv_CreateZip forwards here each file name that the zip routine reports through its error
        /// callback, if a handler is attached.
        /// </summary>
        public event WarningDelegate WriteWarning;

        public delegate void ObjectTemplateUpdatedDelegate(Home.Object.Uuid uuid);

        public event ObjectTemplateUpdatedDelegate ObjectTemplateUpdated;

        #endregion

        #region members

        internal IFileOpenDialog m_fileOpenDialog;

        internal IFileSaveDialog m_fileSaveDialog;

        internal IMessageBox m_messageBox;

        internal IContextMenu m_contextMenu;

        internal IFile m_file;

        internal IProcess m_process;

        internal IProjectWalker m_projectWalker;

        internal ISettings m_settings;

        internal IProjectWriter m_projectWriter;

        internal Project m_project;

        /// <summary>
        /// Keys are lower-cased file names without directories; values hold the disk path, its
        /// bytes and the extracted path. The field stays null until pv_DiffAgainstDisk runs, and
        /// pv_DiffTool checks for that.
        /// </summary>
        internal Dictionary<string, MyTuple> m_hasDifferences;

        public ObjectBrowserControl m_objectBrowserControl;

        public Viewer m_viewer;

        /// <summary>
        /// Prefixed straight onto "Packages" with no separator added, so it must end in one. For
        /// example, "C:/p/build/" gives "C:/p/build/Packages".
        /// </summary>
        internal string m_buildFolder;

        internal bool m_readOnly;

        internal ProjectModel m_model;

        /// <summary>
        /// Filled in the constructor with one image per ImageType. EnsureImages indexes it with
        /// each node's ImageIndex.
        /// </summary>
        internal ImageList m_imgList;

        internal Home.Collect.Library m_collectLibrary;

        public CollectDelegate CollectProcess;

        #endregion

        #region gets and sets

        /// <summary>
        /// Only some collaborators have a getter; the rest are write-only injection points, read
        /// solely through the m_ fields.
        /// </summary>
        public ISettings Settings { get { return m_settings; } set { m_settings = value; } }

        public IFileOpenDialog FileOpenDialog { set { m_fileOpenDialog = value; } }

        public IFileSaveDialog FileSaveDialog { set { m_fileSaveDialog = value; } }

        public IMessageBox MessageBox { set { m_messageBox = value; } }

        public Project Project { get { return m_project; } set { m_project = value; } }

        public IContextMenu ContextMenu { get { return m_contextMenu; } set { m_contextMenu = value; } }

        public IFile File { set { m_file = value; } }

        public IProcess Process { set { m_process = value; } }

        public IProjectWalker ProjectWalker { set { m_projectWalker = value; } }

        public IProjectWriter ProjectWriter { get { return m_projectWriter; } set { m_projectWriter = value; } }

        public ProjectModel ProjectModel { get { return m_model; } set { m_model = value; } }

        #endregion

        #region virtual funcs

        /// <summary>
        /// Maps a client-area point to the model node under it. The drag handlers rely on it after
        /// converting the screen coordinates carried by DragEventArgs.
        /// </summary>
        public virtual Home.Project.Node pv_GetNodeAtPosition(System.Drawing.Point p) 
        {
            throw new Exception("");

        }

        /// <summary>
        /// Converts a screen point to client coordinates. DragEventArgs.X and Y are
        /// screen-relative, so the drag handlers call this first.
        /// </summary>
        public virtual System.Drawing.Point pv_PointToClient(System.Drawing.Point p)
        {
            throw new Exception("");
        }

        /// <summary>
        /// Both the getter and the setter throw unless overridden. pv_DragOver assigns through it
        /// to move the selection while dragging.
        /// </summary>
        public virtual Home.Project.Node pv_SelectedNode { get { throw new Exception("should be overriden"); } set { throw new Exception("should be overriden"); } }

        /// <summary>
        /// The base implementation does nothing. OnWizardComplete, list-item drops and Browse all
        /// add new object nodes through it, so without an override they add nothing.
        /// </summary>
        internal virtual void pv_AddNodeAndShowResources(Home.Project.Node target, string str_uuid, string text) { }

        public virtual void pv_Bind(bool shouldBind) { }

        /// <summary>
        /// Throws unless overridden. InputSelect and CheckState iterate the list it returns.
        /// </summary>
        public virtual System.Collections.Generic.List<Home.Project.Node> pv_GetSelectedNodes()
        {
            throw new Exception("You must overrride this method");
        }
        #endregion

        #region funcs
        internal void OnWizardStart()
        {
            // Passes null for both the sender and the arguments.
            EventWizardStart(null, null);
        }

        internal  void OnWizardComplete(Home.Object.Uuid uuid, string title)
        {
            // The new object is placed under whatever node is selected when the wizard finishes,
            // with the Uuid converted to its string form.
            pv_AddNodeAndShowResources(pv_SelectedNode, uuid.ToString(), title);
        }

        //List of folders found in the game
        internal string[] kKnownGameFolders = new string[] {"actives", "arcadegames", "ZALLENIXParticles", "avataranimpacks",
            "characters_v2", "companion_follower", "companionfollowers", "environments", "furniture",
            "generic_shared_textures", "Localisation", "minigames", "objects", "offlineContent", "realtimegames", "resourcepacks", "screens",
            "scripts", "template_textures", "thumbnails", "tools"};

        /// <summary>
        /// Background tints that node-state passes assign. ResetColors, pv_HighlightNotSyncedFiles
        /// and the template check first set nodes to kFileNormal and then apply a state tint.
        /// </summary>
        internal System.Drawing.Color kFileDifferent = System.Drawing.Color.HotPink;

        internal System.Drawing.Color kFileMissing = System.Drawing.Color.White;

        internal System.Drawing.Color kFileMissingForeGround = System.Drawing.Color.Gray;

        internal System.Drawing.Color kFileNotInProject = System.Drawing.Color.White;

        internal System.Drawing.Color kFileNormal = System.Drawing.Color.White;

        internal System.Drawing.Color kTemplateMismatch = System.Drawing.Color.White;

        public BaseView()
        {
            // Designer setup runs first, then the image list and collector are prepared, so
            // EnsureImages and CollectProcess work before any project is assigned.
            InitializeComponent();
            
            pv_baseLoadDependancies();

        }

        private void pv_baseLoadDependancies()
        {
            // The collector is created with a null argument, and pv_RunCollect reaches it through
            // CollectProcess.
            m_collectLibrary = new Home.Collect.Library(null);
            CollectProcess = m_collectLibrary.Collect;

            // One image per ImageType value, in value order, from the resource each one names.
            m_imgList = new ImageList();
            // Each ImageType field must carry a StringValueAttribute, because name[0] is read
            // unchecked. Its value must name a manifest resource in this assembly, or the image
            // cannot be loaded.
            foreach (ImageType type in Enum.GetValues(typeof(ImageType)))
            {
                object[] name = typeof(ImageType).GetField(type.ToString()).GetCustomAttributes(typeof(Core.Attributes.StringValueAttribute), false);
                // An image's position in the list equals its position in Enum.GetValues order, and
                // EnsureImages later uses that position as a node's ImageIndex.
                m_imgList.Images.Add(System.Drawing.Image.FromStream(typeof(BaseView).Assembly.GetManifestResourceStream(((Core.Attributes.StringValueAttribute)name[0]).Value)));
            }
        }

        /// <summary>
        /// Walks every node depth first and touches only FileNodes. Each one is reset to
        /// kFileNormal and re-tinted kFileMissing when its absolute path is absent. m_project must
        /// be set, because the root is read without a check.
        /// </summary>
        internal void pv_HighlightNotSyncedFiles()
        {
            System.Collections.Generic.IEnumerator<Node> e = m_project.Root.GetDepthFirstEnumerator();
            while (e.MoveNext())
            {
                if (e.Current is Home.Project.FileNode)
                {
                    FileNode fileNode = (FileNode)e.Current;
                    string toAbsolutePath = Project.ToAbsolutePath(m_project, fileNode.Src.ToString());
                    fileNode.BackColor = kFileNormal;

                    if (!m_file.Exists(toAbsolutePath))
                    {
                        fileNode.BackColor = kFileMissing;
                    }

                }
            }
        }

        /// <summary>
        /// Clears the tints and then attaches package nodes for any zips that now exist in the
        /// build folder.
        /// </summary>
        public void PackageComplete()
        {
            ResetColors();
            pv_ShowPackages();
        }

        /// <summary>
        /// Looks up a built zip for each object and scene node. An object's zip is named after its
        /// Uuid, for example "&lt;build&gt;Packages/&lt;uuid&gt;.zip", and a scene's zip after its
        /// source file name, so "scenes/Lobby.scene" gives "&lt;build&gt;Packages/Lobby.zip". For
        /// each zip found, the node gets a read-only Packages group holding one PackageNode for the
        /// zip's project-relative path.
        /// </summary>
        internal void pv_ShowPackages() 
        {
            if (m_project == null)
            {
                return;
            }
            
            // Only object and scene nodes can have packages, so the walk is limited to those two
            // types.
            Home.Project.Node[] nodes = m_projectWalker.GetNodesOfTypes<ObjectNode, SceneNode>(m_project.Root);

            foreach (Node node in nodes)
            {
                string package = string.Format("{0}{1}", m_buildFolder, kPackages);
                string fileName;              

                if (node is ObjectNode)
                {
                    fileName = string.Format(@"{0}/{1}.zip", package, ((ObjectNode)node).Uuid);
                }
                else
                {
                    fileName = string.Format(@"{0}/{1}.zip", package, Path.GetFileNameWithoutExtension(node.Src));
                }

                if (m_file.Exists(fileName))
                {
                    GroupNode PackagesNode = null;

                    // A missing group is created here but attached only further down, after its
                    // package child is in place. That way the model is told about the group once
                    // it already has content.
                    if (!node.ContainsKey(kPackages))
                    {
                        PackagesNode = new GroupNode(kPackages);
                        PackagesNode.Name = kPackages.ToLower();
                        // Read-only so that pv_IsNodeDraggable, pv_TargetNodeAcceptsSourceNode and
                        // pv_NodeCanBeDeleted refuse to drag, drop into or delete it.
                        PackagesNode.ReadOnly = true;
                    }
                    else
                    {
                        PackagesNode = (GroupNode)node.GetNodeByName(kPackages);
                    }

                    string RelPath = Project.ToRelativePath(m_project, fileName);
                    PackageNode packageNode = new PackageNode(RelPath);
                    packageNode.Name = RelPath;

                    // Keyed by relative path, so running this again after another package
                    // completes does not add the same zip twice.
                    if (!PackagesNode.ContainsKey(RelPath))
                    {
                        PackagesNode.Nodes.Add(packageNode);
                        // Tells the view model about each insertion so the tree control shows it;
                        // -1 is passed as the index.
                        m_model.OnNodeInserted(PackagesNode, -1, packageNode);
                        packageNode.Parent = PackagesNode;
                    }

                    if (!node.ContainsKey(kPackages))
                    {
                        node.Nodes.Add(PackagesNode);
                        m_model.OnNodeInserted(node, -1, PackagesNode);

                        PackagesNode.Parent = node;
                    }
                 }
                
            }
            // New package and group nodes need their Icon set from their ImageIndex.
            EnsureImages();
        }

        internal virtual List<string> pv_RunCollect(List<string> objects, List<string> scenes)
        {
            // The collector may list one file several times. The loop below keeps the first
            // occurrence of each path in its original order, so [a, b, a] becomes [a, b]. Paths
            // are compared as exact strings, so "A.txt" and "a.txt" both stay.
            List<string> files = CollectProcess(m_buildFolder, objects, scenes);

            //remove any duplicates at this stage...
            List<string> tempFiles = new List<string>();
            foreach (string file in files)
            {
                if (!tempFiles.Contains(file))
                {
                    tempFiles.Add(file);
                }

            }
            return tempFiles;

        }

        /// <summary>
        /// Confirms with the user when some collected files are missing: the message names the one
        /// missing file, or gives the count when there are several, and Cancel stops before the
        /// save dialog. After a file name is chosen, the project is saved and the full list is
        /// zipped while a progress form tracks each file.
        /// </summary>
        internal virtual void pv_CreateZip(List<string> files)
        {
            m_fileSaveDialog.RestoreDirectory = true;
            m_fileSaveDialog.ValidateNames = true;
            m_fileSaveDialog.Filter = kZipFilter;
            m_fileSaveDialog.FilterIndex = 1;
            // remove the hdkproj extention - causes problems with the resource package
            m_fileSaveDialog.FileName = Path.GetFileNameWithoutExtension(m_project.Location);

            List<string> notFound = new List<string>();

            foreach (string file in files)
            {
                if (!m_file.Exists(file))
                {
                    notFound.Add(file);
                }
            }


            if (notFound.Count > 0)
            {
                string msg = string.Empty;
                if (notFound.Count == 1)
                {
                    msg = string.Format(kZipErrorMessageSingular, notFound[0]);
                }
                else
                {
                    msg = string.Format(kZipErrorMessagePlural, notFound.Count);
                }
                // OK carries on with the files that do exist. The whole list, missing entries
                // included, is still passed to CreateZip.
                DialogResult result = m_messageBox.Show(msg, kZipErrorTitle, MessageBoxButtons.OKCancel);
                if (result == DialogResult.Cancel)
                    return;
                
            }

            if (m_fileSaveDialog.ShowDialog() == DialogResult.OK)
            {
                // pv_Collect appends m_project.Location to the list, so saving first puts the
                // current project file into the archive. The dirty flag is cleared because it now
                // matches disk.
                m_projectWriter.Save(m_project);
                m_project.IsDirty = false;
                ProgressBarFormWrapper progForm = new ProgressBarFormWrapper();
                progForm.Title = "Zipping...";
                progForm.Minimum = 0;
                // The progress maximum is the number of files, so the index the zipper reports per
                // file moves the bar from 0 to files.Count.
                progForm.Maximum = files.Count;
                progForm.Value = 0;
                progForm.Start();
                var progressCB = new Library.ZipProgress((int i, string s) =>
                {
                    progForm.Description = s;
                    progForm.Value = i;
                }
                    );

                Library.ZipError errorCB = new Library.ZipError((string filename) =>
                {
                    if (WriteWarning != null)
                    {
                        WriteWarning(filename);
                    }
                });

                // Runs on the calling thread and returns when the archive is written, after which
                // the progress form is stopped.
                m_collectLibrary.CreateZip(m_fileSaveDialog.FileName, files, progressCB, errorCB);
                progForm.Stop();
            }

        }

        /// <summary>
        /// Compares the exact runtime type of each wrapper's Tag with the first one's. An empty or
        /// one-element array counts as all the same, and a subclass counts as a different type.
        /// </summary>
        internal bool AllSame(TreeNodeAdv[] nodes)
        {

            int length = nodes.Length;

            System.Type type = null;
            if (length > 0)
            {
                type = nodes[0].Tag.GetType();
            }

            for (int i = 1; i < length; i++)
            {
                if (nodes[i].Tag.GetType() != type)
                {
                    return false;
                }
            }

            return true;
        }

        internal virtual bool pv_IsNodeDraggable(DragEventArgs e)
        {
            // Expects the drag data to hold a TreeNodeAdv array, because it is indexed without a
            // check. pv_DragDrop handles list-view drags before calling this.
            TreeNodeAdv[] source = (TreeNodeAdv[])e.Data.GetData(typeof(TreeNodeAdv[]));

            // Only the first dragged node's exact type decides the result. Exact Type equality
            // means subclasses of the four listed types are refused.
            System.Type type = source[0].Tag.GetType();

            bool isSame = AllSame(source);
            //this is a hack, I've not worked out how multiple types are crossing the isSame boundary
            //so we have just replicated the if below;
            if (type == typeof(GroupNode) || type == typeof(ObjectNode) || type == typeof(FileNode) || 
                type == typeof(SceneNode))
            {
                GroupNode tag = source[0].Tag as GroupNode;
                
                // Read-only groups, such as the Packages group, cannot be dragged.
                if(tag != null && tag.ReadOnly)
                {
                    return false;
                }
                    
                return true;

            }
      
            return false;
        }

        /// <summary>
        /// Builds a detached Resources node for the given object Uuid, with lower-case name
        /// "resources" and display text "Resources". The caller attaches it.
        /// </summary>
        internal ResourceNode AddResourceNode(string uuid)
        {
            ResourceNode resourceNode = new ResourceNode();
            resourceNode.Uuid = uuid;
            resourceNode.Src = String.Empty;
            resourceNode.Name = kResources.ToLower();
            resourceNode.Text = kResources;

            return resourceNode;
        }

        /// <summary>
        /// Searches the view's wrapper tree depth first for the wrapper whose Tag is the same
        /// object as searchNode, using reference equality. It checks the start node, then each
        /// child before descending into it, and returns null when nothing matches.
        /// </summary>
        internal TreeNodeAdv FindNodeInWrapper(TreeNodeAdv node, Node searchNode)
        {
            if (node.Tag == searchNode)
                return node;


            foreach (TreeNodeAdv childNode in node.Children)
            {
                if (childNode.Tag == searchNode)
                    return childNode;

                TreeNodeAdv n;
                n = FindNodeInWrapper(childNode, searchNode);

                if (n != null)
                    return n;
            }

            return null;
        }

        /// <summary>
        /// Sets every node's Icon from its ImageIndex, so ImageIndex must be a valid position in
        /// m_imgList. Call it after changing ImageIndex values, as CheckState, pv_DiffAgainstDisk
        /// and the template check do.
        /// </summary>
        internal void EnsureImages()
        {
            if (m_project == null)
            {
                return;
            }

            System.Collections.Generic.IEnumerator<Node> e = m_project.Root.GetDepthFirstEnumerator();
            while (e.MoveNext())
            {
                e.Current.Icon = m_imgList.Images[e.Current.ImageIndex];

            }
        }

        internal bool pv_FilePathIllegal(string filePath)
        {
            // Only the file-name part is checked, so "a/b/x.y" is tested as "x.y" wherever it
            // lies.
            string file = Path.GetFileName(filePath);
            return Viewer.IllegalFiles.Contains(file);
        }

        /// <summary>
        /// Collects the files that one object source depends on and lists them under a new
        /// Resources node on target. Each file becomes a FileNode tagged with the object's Uuid and
        /// a path tooltip, and is tinted when the file is missing. Names in Viewer.IllegalFiles are
        /// skipped. When the collector returns null, an empty Resources node is still added.
        /// </summary>
        internal void pv_AddResources(Node target,  string relPath, Home.Object.Uuid uuid)
        {
            // add the source file
            List<string> objs = new List<string>();
            // The collector takes absolute paths and this list is its objects argument; the scene
            // list passed with it is empty.
            objs.Add(Project.ToAbsolutePath(m_project, relPath));

            //add all the resources
            List<string> files = pv_RunCollect(objs, new List<string>());

            ResourceNode resourceNode = new ResourceNode();
            resourceNode.Uuid = uuid.ToString();
            resourceNode.Src = String.Empty;
            resourceNode.Name = kResources.ToLower();
            resourceNode.Text = kResources;

            if (files != null)
            {

                foreach (string file in files)
                {
                    // Nodes store project-relative paths, while the existence check below uses the
                    // absolute path the collector returned.
                    string RelPath = Project.ToRelativePath(m_project, file);

                    if (!pv_FilePathIllegal(RelPath))
                    {
                        FileNode child = new FileNode(RelPath);
                        child.Uuid = uuid.ToString();
                        child.ToolTipText = String.Format(kFilePathToolTip, RelPath);

                        if (!m_file.Exists(file))
                        {
                            child.BackColor = kFileMissing;
                        }
                        resourceNode.Nodes.Add(child);      
                    }            
                }
            }
            
            target.Nodes.Add(resourceNode);
        }

        /// <summary>
        /// These node kinds have a file location that pv_GoToFile can resolve; groups and resource
        /// containers do not.
        /// </summary>
        public bool pv_FileCanBeNavigatedTo(Node node)
        {
            if (node is FileNode || node is ProjectNode || node is ObjectNode || node is MissingFileNode ||
                node is PackageNode)
            {
                return true;
            }
            return false;
        }

        public void pv_GoToFile()
        {
            if (pv_SelectedNode == null)
            {
                return;
            }
            if (pv_FileCanBeNavigatedTo(pv_SelectedNode))
            {
                string src = string.Empty;

                if (pv_SelectedNode is ProjectNode)
                {
                    // The project node has no Src of its own, so the project file's location
                    // stands in for it.
                    src = m_project.Location;
                }
                else
                {
                    src = pv_SelectedNode.Src.ToString();
                }
                string pathToFile = Project.ToAbsolutePath(m_project, src);

                pv_OpenFolderAndSelect(pathToFile);
            }
        }

        /// <summary>
        /// Returns false without starting anything when the path is empty or names neither an
        /// existing file nor an existing directory. Otherwise Explorer is started with "/select,"
        /// and the quoted path, which opens the parent folder with that item highlighted.
        /// </summary>
        public bool pv_OpenFolderAndSelect(string pathToFile)
        {

            if (string.IsNullOrEmpty(pathToFile))
            {
                return false;
            }

            bool check = false;
            if (m_file.Exists(pathToFile))
            {
                check = true;
            }

            if (Directory.Exists(pathToFile))
            {
                check = true;
            }

            if (check == false)
            {
                return false;
            }

            string command = "/select, \"" + pathToFile + "\"";
            m_process.Start("explorer.exe", command);

            return true;
        }

        /// <summary>
        /// Walks up from node2's parent, returning true when an ancestor equals node1. A node does
        /// not contain itself, and reaching a node with no parent gives false.
        /// </summary>
        internal bool pv_ContainsNode(Node node1, Node node2)
        {
            if (node2.Parent == null)
            {
                return false;
            }

            if (node2.Parent.Equals(node1))
            {
                return true;
            }

            return pv_ContainsNode(node1, (Node)node2.Parent);
        }

        //returns true if there has been an attempt to view a file.
        public bool pv_LoadEditorForItem()
        {
            // Object nodes are opened through the viewer instead, so they return false here.
            if (pv_SelectedNode is ObjectNode)
            {
                return false;
            }

            // When the first resolution is empty, it is retried using Src's string form. A null
            // Src ends the attempt.
            string path = Project.ToAbsolutePath(m_project, pv_SelectedNode.Src);
            if (string.IsNullOrEmpty(path))
            {
                if (pv_SelectedNode.Src == null)
                {
                    return false;
                }
                path = Project.ToAbsolutePath(m_project, pv_SelectedNode.Src.ToString());

            }

            if (string.IsNullOrEmpty(path))
            {
                return false;
            }
            if (m_file.Exists(path) == false)
            {
                return false;
            }

            try
            {
                // Starts the file through the injected process starter; true means an attempt was
                // made.
                m_process.Start(path);
                return true;
            }
            catch (Win32Exception inner)
            {
                // Only a Win32Exception with this exact error code leads to the fallback; any
                // other Win32 error code gives false.
                if (inner.ErrorCode == -2147467259)
                {
                    string system = Environment.GetEnvironmentVariable("SystemRoot");

                    string rundll = String.Format(@"{0}\system32\rundll32.exe", system);
                    // Runs shell32's OpenAs_RunDLL through rundll32, which shows the system "Open
                    // with" chooser for the path. The result is "
                    // %SystemRoot%\system32\shell32.dll, OpenAs_RunDLL <path>" with the real
                    // system root filled in.
                    string args = String.Format(@" {0}\system32\shell32.dll, OpenAs_RunDLL {1}", system, path);
                    ProcessStartInfo app = new ProcessStartInfo(rundll);
                    app.Arguments = args;
                    m_process.Start(app);
                    return true;
                }
            }
            return false;
        }

        public void pv_RunSceneEditorWithSceneFile(string path)
        {
            ProcessStartInfo psi = new ProcessStartInfo();

            // The scene editor is named without a directory, so it must be found from the
            // process's working directory or search path.
            psi.FileName = kSceneEditorExe;
            // A path with spaces is quoted so it stays one argument.
            psi.Arguments = path.Contains(" ") ? "\"" + path + "\"" : path;
            m_process.Start(psi);
        }

        /// <summary>
        /// Gathers the sources of every object and scene node under root, makes them absolute, and
        /// runs the collector with objects and scenes as separate lists. The project file is
        /// appended after de-duplication, so the returned list always ends with m_project.Location.
        /// </summary>
        public System.Collections.Generic.List<string> pv_Collect(Home.Project.Node root)
        {
            //we need to collect each node.
            Home.Project.Node[] objects = m_projectWalker.GetNodesOfType<ObjectNode>(root);
            Home.Project.Node[] scenes = m_projectWalker.GetNodesOfType<SceneNode>(root);

            List<string> objs = new List<string>();
            foreach (Node node in objects)
            {
                //ensure path is normalised
                objs.Add(Project.ToAbsolutePath(m_project, node.Src));
            }

            List<string> sceneList = new List<string>();
            foreach (Node node in scenes)
            {
                //ensure path is normalised
                sceneList.Add(Project.ToAbsolutePath(m_project, node.Src));
            }

            List<string> files = pv_RunCollect(objs, sceneList);
            files.Add(m_project.Location);

            return files;
        }

        /// <summary>
        /// Recursively copies a directory tree, creating the target if needed and overwriting
        /// existing files of the same name. Each subdirectory is created under target before its
        /// contents are copied.
        /// </summary>
        internal static void pv_CopyAll(DirectoryInfo source, DirectoryInfo target)
        {
            if (!Directory.Exists(target.FullName))
            {
                Directory.CreateDirectory(target.FullName);
            }
            FileInfo[] files = source.GetFiles();
            foreach (FileInfo fi in files)
            {
                fi.CopyTo(Path.Combine(target.ToString(), fi.Name), true);
            }

            DirectoryInfo[] subDirectories = source.GetDirectories();

            foreach (DirectoryInfo subDirectory in subDirectories)
            {
                DirectoryInfo nextTargetSubDir =
                    target.CreateSubdirectory(subDirectory.Name);
                pv_CopyAll(subDirectory, nextTargetSubDir);
            }
        }

        public void pv_DragOver(object sender, DragEventArgs e)
        {

            // Moving the selection to the node under the cursor gives feedback on where a drop
            // will land.
            System.Drawing.Point clientPointt = pv_PointToClient(new System.Drawing.Point(e.X, e.Y));
            
            pv_SelectedNode = pv_GetNodeAtPosition(clientPointt);
        }

     

        public void pv_DragEnter(object sender, DragEventArgs e)
        {
            // Every effect the source allows is accepted on entry; the actual checks happen in
            // pv_DragDrop.
            e.Effect = e.AllowedEffect;

        }

        /// <summary>
        /// Handles two kinds of drop. Items dragged from a list view become new object nodes, with
        /// Tag as the Uuid and Text as the title, and package nodes are then refreshed. Dragged
        /// tree nodes are moved under the target after three checks.
        /// </summary>
        public bool pv_DragDrop(object sender, DragEventArgs e)
        {

            System.Drawing.Point clientPoint = pv_PointToClient(new System.Drawing.Point(e.X, e.Y));

            //this is our target
            Home.Project.Node target = pv_GetNodeAtPosition(clientPoint);

            if (target == null)
            {
                return false;
            }

            // List-view items are checked first because that data has no TreeNodeAdv array, which
            // pv_IsNodeDraggable would need.
            if (e.Data.GetData(typeof(ListView.SelectedListViewItemCollection)) != null)
            {

                ListView.SelectedListViewItemCollection items = (ListView.SelectedListViewItemCollection)e.Data.GetData(typeof(ListView.SelectedListViewItemCollection));

                foreach (ListViewItem item in items)
                {
                    pv_AddNodeAndShowResources(target, item.Tag.ToString(), item.Text);
                }

                pv_ShowPackages();

                return true;
            }
            
            if (pv_IsNodeDraggable(e))
            {


                System.Drawing.Point clientP = pv_PointToClient(new System.Drawing.Point(e.X, e.Y));
                Node targetNode = pv_GetNodeAtPosition(clientP);
                TreeNodeAdv[] sourceNodes = (TreeNodeAdv[])e.Data.GetData(typeof(TreeNodeAdv[]));

                // Prevents a cycle: a node cannot move into itself or into its own subtree.
                if (IsTargetNodeAChildOfTheSourceNode(targetNode, sourceNodes))
                {
                    return false;
                }

                if (IsOneOfTheNodesDraggedAlsoTheTarget(targetNode, sourceNodes))
                {
                    return false;
                }

                // Only the first dragged node is checked against the target's acceptance rules;
                // the others follow it.
                if (pv_TargetNodeAcceptsSourceNode(targetNode, (Node)sourceNodes[0].Tag) == false)
                {
                    return false;
                }

                // Taken before the loop, because Remove detaches the node from its parent.
                Node parentOfTag = (Node)((Node)sourceNodes[0].Tag).Parent;
                int length = sourceNodes.Length;
                for (int i = 0; i < length; i++)
                {
                    Node node = (Home.Project.Node)sourceNodes[i].Tag;
                    // The old position is read before Remove so that the model can be told which
                    // index the node left.
                    int index = node.Index;
                    node.Remove();
                    targetNode.Nodes.Add(node);
                    node.Parent = targetNode;

                    // The model gets an insert at the new parent and a removal at the old index,
                    // so the tree view reflects the move.
                    m_model.OnNodeInserted(targetNode, -1, (Node)sourceNodes[i].Tag);
                    m_model.OnNodeRemoved(parentOfTag, index, (Node)sourceNodes[i].Tag);
                }

            }
            return false;
           

        }

        /// <summary>
        /// True when the target is one of the dragged nodes or lies anywhere beneath one of them.
        /// </summary>
        internal bool IsTargetNodeAChildOfTheSourceNode(Node target, TreeNodeAdv[] sources)
        {
            int length = sources.Length;

            for (int i = 0; i < length; i++)
            {
                if (pv_NodeHasNodeAsParent(target, (Node)sources[i].Tag) == true)
                {
                    return true;
                }
            }

            return false;
        }

        internal bool IsOneOfTheNodesDraggedAlsoTheTarget(Node target, TreeNodeAdv[] sources)
        {
            int length = sources.Length;

            for (int i = 0; i < length; i++)
            {
                // Reference comparison between the target and each wrapper's Tag.
                if (target == sources[i].Tag) //same node
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true when target is node itself or any of node's ancestors, walking up until a
        /// null parent.
        /// </summary>
        internal bool pv_NodeHasNodeAsParent(Node node, Node target)
        {
            if (node == null)
            {
                return false;
            }

            if (node == target)
            {
                return true;
            }

            if (pv_NodeHasNodeAsParent((Node)node.Parent, target))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true when node itself or any ancestor is of type T, so an ObjectNode counts as
        /// being inside an ObjectNode.
        /// </summary>
        internal bool pv_NodeHasParentOfType<T>(Node node) where T : Node
        {
            if (node == null)
            {
                return false;
            }

            if (node is T)
            {
                return true;
            }

            if (this.pv_NodeHasParentOfType<T>((Node)node.Parent))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Ordered rules where the first match decides. For example, a FileNode dropped on a group
        /// inside a ResourceNode with the same Uuid is accepted, and an ObjectNode dropped on a
        /// group inside an object is refused. Any pair not matched, such as a FileNode onto the
        /// project, is refused.
        /// </summary>
        internal bool pv_TargetNodeAcceptsSourceNode(Node target, Node source)
        {
            if (target == source) //same node
            {
                return false;
            }

            if (source is FileNode && target is GroupNode && pv_NodeHasParentOfType<ResourceNode>(target) && target.Uuid == source.Uuid)
            {
                return true;
            }

            if (source is ObjectNode && target is GroupNode && pv_NodeHasParentOfType<ObjectNode>(target))
            {
                return false;
            }

            // This must come before the general group-to-group rule, or read-only groups such as
            // Packages would accept groups.
            if (source is GroupNode && target is GroupNode && ((GroupNode)target).ReadOnly)
            {
                return false;
            }

            if (source is GroupNode && target is GroupNode) //all groups can be draggable onto other groups
            {
                return true;
            }

            if (source is ObjectNode && target is GroupNode)
            {
                return true;
            }

            if (source is ObjectNode && target is ProjectNode)
            {
                return true;
            }

            // A group may go to the project root only if neither it nor any ancestor is an
            // ObjectNode.
            if (source is GroupNode && target is ProjectNode && !pv_NodeHasParentOfType<ObjectNode>(source))
            {
                return true;
            }

            

            return false;
        }


  
        public void pv_GoToPackageItem()
        {
            if (pv_SelectedNode == null)
            {
                return;
            }


            // Assumes the selection is a PackageNode; any other kind fails this cast, so callers
            // must check the node type first.
            string packagePath = ((PackageNode)pv_SelectedNode).PackagePath;

            pv_OpenFolderAndSelect(packagePath);
        }

        /// <summary>
        /// The project root and read-only groups, such as Packages, are protected from deletion;
        /// everything else may be deleted.
        /// </summary>
        public bool pv_NodeCanBeDeleted(Node node)
        {
            if (node is ProjectNode)
            {
                return false;
            }

            if (node is GroupNode && ((GroupNode)node).ReadOnly)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The path comes from node, while the Uuid checks and the events use pv_SelectedNode.
        /// Nothing is shown unless the selection has a Uuid that the object manager knows.
        /// </summary>
        public bool pv_ShowViewerForNode(object sender, EventArgs e, Home.Project.Node node)
        {
            string path = Project.ToAbsolutePath(m_project, node.Src.ToString());

            if(pv_SelectedNode.Uuid == null)
            {
                return false;
            }

            if (!ObjectExists(pv_SelectedNode.Uuid))
            {
                return false;
            }
            if (EventBrowserSelectionChanged != null)
            {
                if (pv_SelectedNode is ObjectNode)
                {
                    m_objectBrowserControl.SelectedUuid = new Home.Object.Uuid(pv_SelectedNode.Uuid);
                    EventBrowserSelectionChanged(sender, e);
                }

                // For non-object nodes, the browser selection is changed and the event raised only
                // when the current selection differs from the node's Uuid.
                if (m_objectBrowserControl.SelectedUuid == null ||
                    m_objectBrowserControl.SelectedUuid.ToString() != pv_SelectedNode.Uuid)
                {
                    m_objectBrowserControl.SelectedUuid = new Home.Object.Uuid(pv_SelectedNode.Uuid);
                    EventBrowserSelectionChanged(sender, e);
                }
            }
            if (EventResourceView != null)
            {
                EventResourceView(new Home.Object.Uuid(pv_SelectedNode.Uuid), path);
            }
            // The viewer is pointed at the absolute path after the listeners have been told.
            m_viewer.SetView(path);
            return true;
        }

        public bool ObjectExists(string uuid)
        {
            // Null or empty Uuids return false without asking the object manager.
            if (String.IsNullOrEmpty(uuid))
                return false;

            return Home.Object.ObjectManager.Instance.DoesObjectExist(new Home.Object.Uuid(uuid));
        }

        /// <summary>
        /// Only files and objects can be shown in the viewer; other kinds go through the
        /// multi-selection path in InputSelect.
        /// </summary>
        public bool pv_CanShowViewerForNode(Node node)
        {
            if (node is Home.Project.FileNode || node is Home.Project.MissingFileNode ||
                node is Home.Project.ObjectNode)
                return true;

            return false;
        }

        /// <summary>
        /// Handles a selection change in the tree. Object nodes whose object is unknown are
        /// ignored, and viewable nodes open in the viewer. For any other selection, the Uuids of
        /// all selected object nodes become the browser's multi-selection and the viewer is
        /// cleared; with no such Uuids nothing changes.
        /// </summary>
        internal void InputSelect(object sender, EventArgs e)
        {
            if (pv_SelectedNode != null)
            {
                if (pv_SelectedNode is ObjectNode &&
                    !ObjectExists(pv_SelectedNode.Uuid))
                {
                    return;
                }

                if (pv_CanShowViewerForNode(pv_SelectedNode))
                {
                    pv_ShowViewerForNode(sender, e, pv_SelectedNode);

                }
                else
                {
                    List<Node> Nodes = pv_GetSelectedNodes();
                    if (EventBrowserSelectionChanged != null)
                    {
                        List<Home.Object.Uuid> uuids = new List<Home.Object.Uuid>();
                        foreach (Node node in Nodes)
                        {
                            if (node is Home.Project.ObjectNode)
                            {
                                string uuid = ((ObjectNode)node).Uuid;

                                if (!string.IsNullOrEmpty(uuid))
                                {
                                    uuids.Add(new Home.Object.Uuid(uuid));
                                }
                            }
                        }
                        if (uuids.Count > 0)
                        {
                            m_objectBrowserControl.SelectedUuids = uuids;
                            EventBrowserSelectionChanged(sender, e);
                            m_viewer.RemoveContent();
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Checks the selected object and file nodes against disk. A missing file gets the
        /// MissingObject image and a "Missing File" tooltip, and an existing file node gets a path
        /// tooltip. Returns true when nothing was missing, including when the selection has no such
        /// nodes.
        /// </summary>
        internal bool CheckState()
        {
            bool allExists = true;

            List<Node> nodes = pv_GetSelectedNodes();

            foreach (Node node in nodes)
            {
                if (node is Home.Project.ObjectNode || node is Home.Project.FileNode
                    || node is Home.Project.MissingFileNode)
                {
                    string path = Project.ToAbsolutePath(m_project, node.Src);

                    if (!m_file.Exists(path))
                    {
                        node.ImageIndex = (int)Home.Project.Node.NodeType.MissingObject;
                        node.ToolTipText = String.Format(kMissingFileMessage, node.Src);
                        allExists = false;
                    }
                    else if (node is Home.Project.FileNode || node is Home.Project.MissingFileNode)
                    {
                        node.ToolTipText = String.Format(kFilePathToolTip, node.Src);
                    }
                }
            }
            EnsureImages();

            return allExists;
        }

        public void pv_ReloadProject()
        {
            // Reloading replaces in-memory changes with data from disk, so a dirty project needs
            // the user's OK. A clean project reloads straight away, and nothing happens without a
            // handler.
            if (m_project.IsDirty)
            {
                if (m_messageBox.Show(kWarningReloadNotSaved, kWarning, MessageBoxButtons.OKCancel) == DialogResult.OK)
                {
                    if (EventReload != null)
                    {
                        EventReload(m_project.Location);
                    }
                }
            }
            else if (EventReload != null)
            {
                EventReload(m_project.Location);
            }
        }

        public void pv_PackageItem(object sender, EventArgs e)
        {
            // Tints are cleared before any packaging starts.
            ResetColors();
            if (pv_SelectedNode is ProjectNode || pv_SelectedNode is GroupNode)
            {
                // For a project or group, every object node beneath it is packaged, except those
                // flagged HasError or lacking a Uuid.
                Home.Project.Node[] nodes = m_projectWalker.GetNodesOfType<ObjectNode>(pv_SelectedNode);

                List<Home.Object.Uuid> uuids = new List<Home.Object.Uuid>();

                foreach (ObjectNode objNode in nodes)
                {
                    if(!objNode.HasError && objNode.Uuid != null)
                        uuids.Add(new Home.Object.Uuid(objNode.Uuid));
                    
                }
                m_objectBrowserControl.SelectedUuids = uuids;
                
                // Both events are raised without null checks on this path, so handlers must be
                // attached before a group or the project is packaged.
                EventBrowserSelectionChanged(sender, e);
                EventPackageStart(sender, e);

            }
            if (pv_SelectedNode is ObjectNode)
            {

                // A single object is selected in the browser only when it has a non-empty Uuid,
                // but EventPackageStart is raised for it either way.
                if (EventBrowserSelectionChanged != null && ((ObjectNode)pv_SelectedNode).Uuid != null)
                {
                    string uuid = ((ObjectNode)pv_SelectedNode).Uuid;

                    if (!string.IsNullOrEmpty(uuid))
                    {
                        m_objectBrowserControl.SelectedUuid = new Home.Object.Uuid(uuid);
                        EventBrowserSelectionChanged(sender, e);

                    }
                }
                EventPackageStart(sender, e);

            }
        }

        /// <summary>
        /// Compares a built package with the files on disk. The archive's dependencies on disk are
        /// collected, the zip and its inner .bar are extracted to a temp folder, and files with the
        /// same name are compared by SHA-1 hash. Differing files are recorded in m_hasDifferences,
        /// and matching FileNodes under the object get the NodeDiff image.
        /// </summary>
        public void pv_DiffAgainstDisk()
        {
            m_hasDifferences = new Dictionary<string, MyTuple>();

            List<string> objs = new List<string>();
            // Assumes the selection is a PackageNode inside the Packages group of an object node,
            // the layout pv_ShowPackages builds, so the grandparent is the object.
            Node objectNode = (Node)pv_SelectedNode.Parent.Parent;
            // The on-disk side starts from the object's "build\objects\<uuid>\editor.oxml", and
            // the collector adds everything that file depends on.
            string rootFileFromZip = Path.Combine(@"build\objects", objectNode.Uuid);
            rootFileFromZip = Path.Combine(rootFileFromZip, "editor.oxml");
            objs.Add(Project.ToAbsolutePath(m_project, rootFileFromZip));

            List<string> files = pv_RunCollect(objs, new List<string>());

            string bar = Project.ToAbsolutePath(m_project, pv_SelectedNode.Src.ToString());

            //sometimes there are nested uuids in the path, we only want the last.
            System.Text.RegularExpressions.MatchCollection matches = System.Text.RegularExpressions.Regex.Matches(bar, kUUIDRegex);

            if (matches.Count == 0)
            {
                throw new Exception(kBadUUID);
            }
            // When a path contains several identifiers, the last one is the package's own, for
            // example "…\<idA>\Packages\<idB>.zip" gives idB.
            string uuid = matches[matches.Count - 1].Value;
            string fileName = Path.GetFileName(bar);
            // GetTempPath ends with a separator, so plain concatenation yields "<temp>\root\".
            string TEMPPath = Path.GetTempPath() + @"root\";
            string buildFolder = Path.Combine(TEMPPath, @"build\");

            string objectsFolder = Path.Combine(TEMPPath, @"build\objects");
            string uuidFolder = TEMPPath + @"build\objects\" + uuid;
            string file = Path.Combine(uuidFolder, fileName);

            string dump = Path.Combine(TEMPPath, "dump");

            if (Directory.Exists(TEMPPath))
            {
                try
                {
                    // Leftovers from an earlier diff are removed. When a file is in use the error
                    // is swallowed, so older extracted files can remain and take part in the
                    // comparison.
                    Directory.Delete(TEMPPath, true);
                }
                catch
                {
                    //ignore its in use.
                }
            }

            FastZip fz = new FastZip();
            fz.ExtractZip(bar, dump, "");

            // The zip is expected to contain "<uuid>.bar", which is then loaded and extracted into
            // the temp build folder.
            string InnerBar = Path.Combine(dump, uuid + ".bar");

            BARArchive archive = new BARArchive(InnerBar, TEMPPath);
            archive.Load();
            
            archive.ExtractAll(buildFolder);

            Dictionary<string, MyTuple> diskFiles = new Dictionary<string, MyTuple>();

            foreach (string f in files)
            {
                // A file that no longer exists on disk is hashed as an empty array, so it shows as
                // different from any non-empty extracted copy.
                byte[] inMem = new byte[0];

                if (System.IO.File.Exists(f))
                {
                    inMem = System.IO.File.ReadAllBytes(f);
                }

                MyTuple t = new MyTuple();
                t.bytes = inMem;
                t.FullPath = f.ToLower();

                string nameNoPath = Path.GetFileName(f).ToLower();

                // Disk files are matched by lower-cased name only. When two collected files share
                // a name, only the first is kept.
                if (!diskFiles.ContainsKey(nameNoPath))
                {
                    diskFiles.Add(nameNoPath, t);
                }

            }

            DirectoryInfo info = new DirectoryInfo(TEMPPath);
            // Every file under the temp root is scanned, including the extracted zip contents in
            // "dump", and only names present among the disk files are compared.
            FileInfo[] filesArray = info.GetFiles("*.*", SearchOption.AllDirectories);

            foreach (FileInfo f in filesArray)
            {
                //this is where project name matters... 
                string nameNoPath = Path.GetFileName(f.FullName).ToLower();

                if (diskFiles.ContainsKey(nameNoPath))
                {
                    MyTuple diskFileInfo = diskFiles[nameNoPath];
                    // The entry stored in m_hasDifferences carries both the disk path and this
                    // extracted path, which pv_DiffTool passes to the diff program.
                    diskFileInfo.ExtractedPath = f.FullName;
                    byte[] brandNew = new byte[0];

                    if (System.IO.File.Exists(f.FullName))
                    {
                        brandNew = System.IO.File.ReadAllBytes(f.FullName);
                    }

                    System.Security.Cryptography.SHA1 encoder = System.Security.Cryptography.SHA1.Create();

                    Byte[] disk = encoder.ComputeHash(diskFileInfo.bytes);
                    Byte[] brand = encoder.ComputeHash(brandNew);

                    int sum = 0;
                    for (int i = 0; i < disk.Length; i++)
                    {
                        // Each XOR of two bytes is zero only when they are equal, so the sum is
                        // zero only when the hashes match. At most 20 × 255 = 5100, so it cannot
                        // overflow.
                        sum += disk[i] ^ brand[i];
                    }

                    bool areSame = true;

                    if (sum != 0)
                    {
                        areSame = false;
                    }
                    else
                    {
                        areSame = true;
                    }

                    if (areSame == false)
                    {
                        m_hasDifferences[nameNoPath] = diskFileInfo;
                    }
                }
            }

            if (m_hasDifferences.ContainsKey("editor.oxml"))
            {
                // The root editor file is removed from the results, so its FileNode never gets the
                // difference image.
                m_hasDifferences.Remove("editor.oxml");
            }

            // All nodes under the object are walked so that each FileNode whose lower-cased name
            // differed gets the NodeDiff image and a tooltip.
            Node[] tempnodes = m_projectWalker.GetNodesOfType<Node>((Node)pv_SelectedNode.Parent.Parent);

            foreach (Node node in tempnodes)
            {
                if (node is FileNode)
                {
                    FileNode fNode = (FileNode)node;
                    string actualName = Path.GetFileName(fNode.Src).ToLower();

                    if (m_hasDifferences.ContainsKey(actualName))
                    {
                        node.ImageIndex = (int)Node.NodeType.NodeDiff;
                        node.ToolTipText = "File is different compared to file in package.";
                    }


                }
            }
            EnsureImages();
        }

        /// <summary>
        /// Launches the configured diff program on the selected file's disk copy and its extracted
        /// copy from the last pv_DiffAgainstDisk. When no program is configured, the user is asked
        /// to pick one; Cancel shows a message and stops, and a chosen path is saved to settings.
        /// </summary>
        public void pv_DiffTool()
        {
            
            if (String.IsNullOrEmpty(m_settings.DiffProgram))
            {

                m_fileOpenDialog.RestoreDirectory = true;
                m_fileOpenDialog.Filter = kAllFilesFilter;
                m_fileOpenDialog.Title = kChooseDiffProgram;

                if (m_fileOpenDialog.ShowDialog() == DialogResult.Cancel)
                {

                    m_messageBox.Show(kNoDiffMessage, kNoDiffProgramSpecified, MessageBoxButtons.OK);
                    return;
                }

                m_settings.DiffProgram = m_fileOpenDialog.FileName;
            }
            string diffParams = string.Empty;
            if (!String.IsNullOrEmpty(m_settings.DiffParameters))
            {
                // Turns the %1 and %2 placeholders into format slots, so "-l %1 -r %2" becomes "-l
                // {0} -r {1}". The slots are then filled with the lower-cased disk path and the
                // extracted path. With no parameters configured, the arguments are empty.
                diffParams = m_settings.DiffParameters.Replace("%1", "{0}").Replace("%2", "{1}");
            }

            if (pv_SelectedNode is FileNode && m_hasDifferences != null)
            {
               
                FileNode node = (FileNode)pv_SelectedNode;
                string fileName = Path.GetFileName(node.Src).ToLower();
                string scrAbsPath = Project.ToAbsolutePath(m_project, node.Src);
                scrAbsPath = scrAbsPath.Replace(@"\", @"/");
                // Only files found different by the last comparison are diffed; others do nothing.
                if (m_hasDifferences.ContainsKey(fileName))
                {
                    MyTuple info = m_hasDifferences[fileName];
                    // Started through System.Diagnostics.Process directly, not through the
                    // injected m_process.
                    System.Diagnostics.Process proc = System.Diagnostics.Process.Start(new ProcessStartInfo
                    {
                        FileName = m_settings.DiffProgram,
                        Arguments = String.Format(diffParams, info.FullPath, info.ExtractedPath)
                    });

                }
            }

        }

        public bool pv_ObjectAlreadyExistsInTree(string uuid)
        {
            // Linear scan of all object nodes, comparing Uuid strings exactly.
            Home.Project.Node[] objects = m_projectWalker.GetNodesOfType<ObjectNode>(m_project.Root);

            foreach (Node node in objects)
            {
                if (node.Uuid == uuid)
                {
                    return true;
                }
            }
            return false;
        }

        public void pv_LoadScene()
        {
            if (pv_SelectedNode == null)
            {
                return;
            }

            if (pv_SelectedNode is SceneNode)
            {

                // Only scene nodes launch the scene editor; any other selection does nothing.
                string path = Project.ToAbsolutePath(m_project, pv_SelectedNode.Src.ToString());

                // and away it goes
                pv_RunSceneEditorWithSceneFile(path);
            }
        }

        public void pv_ExpandAll()
        {
            Node node = pv_SelectedNode;
        }

        public void pv_CollapseAll()
        {
            Node node = pv_SelectedNode;
        }

        /// <summary>
        /// Resets every node's background to kFileNormal; without a project it does nothing.
        /// </summary>
        public void ResetColors()
        {
            if (m_project == null)
            {
                return;
            }

            Node[] nodes = m_projectWalker.GetNodesOfType<Node>(m_project.Root);

            foreach (Node node in nodes)
            {
                node.BackColor = kFileNormal;
            }

        }

        /// <summary>
        /// Checks each object node that has a Uuid and an existing file against its template.
        /// Outdated ones are flagged with TemplateMismatch and get the mismatch image and tooltip,
        /// and the rest get the OBJECT image. Nodes whose file is missing are left alone. With five
        /// such objects and two outdated, it returns true with filesChanged set to 2.
        /// </summary>
        public bool CheckObjectTemplatesAreUpToDate(out int filesChanged) //for save
        {
            filesChanged = 0;
            bool changes = false;
            if (m_project == null)
            {
                return false;
            }
            Node[] nodes = m_projectWalker.GetNodesOfType<ObjectNode>(m_project.Root);
            int changeCount = 0;

            foreach (Node node in nodes)
            {
                if (node.Uuid != null)
                {
                    string toAbsolutePath = Project.ToAbsolutePath(m_project, node.Src);

                    if (m_file.Exists(toAbsolutePath))
                    {
                        Home.Object.IObjectDef objDef = Home.Object.ObjectManager.Instance.GetObject(node.Uuid);

                        node.BackColor = kFileNormal;
                        if (Home.Object.Templates.TemplateManager.RequiresUpdate(objDef))
                        {
                            changeCount++;
                            changes = true;
                            ((ObjectNode)node).TemplateMismatch = true;
                            node.BackColor = kTemplateMismatch;
                            node.ToolTipText = kTemplateMismatchMessage;
                            node.ImageIndex = (int)Node.NodeType.TemplateMismatch;
                        }
                        else
                        {
                            if (!(node is ObjectNode))
                            {
                                node.ToolTipText = String.Format(kFilePathToolTip, node.Src);
                            }
                            node.ImageIndex = (int)Node.NodeType.OBJECT;
                        }

                    }
                }
            }
            filesChanged = changeCount;
            return changes;
        }

        /// <summary>
        /// Returns false without consulting templates when there is no Uuid, no known object, or no
        /// file on disk.
        /// </summary>
        public bool ObjectTemplateRequiresUpdate(ObjectNode node)
        {
            if (node.Uuid == null)
                return false;

            Home.Object.IObjectDef objDef = Home.Object.ObjectManager.Instance.GetObject(node.Uuid);

            if (objDef == null)
                return false;

            string toAbsolutePath = Project.ToAbsolutePath(m_project, node.Src);

            if (!m_file.Exists(toAbsolutePath))
                return false;

            return Home.Object.Templates.TemplateManager.RequiresUpdate(objDef);
        }

        /// <summary>
        /// Returns true for the cases it skips: no Uuid, missing file or unknown object. Otherwise
        /// it returns the template manager's result. With save set, the object is written even when
        /// nothing changed.
        /// </summary>
        public bool UpdateTemplate(ObjectNode node, bool save = false)
        {
            if (node.Uuid == null)
                return true;

            Home.Object.IObjectDef objDef = Home.Object.ObjectManager.Instance.GetObject(node.Uuid);
            string toAbsolutePath = Project.ToAbsolutePath(m_project, node.Src);

            if (!m_file.Exists(toAbsolutePath))
                return true;

            if (objDef == null)
                return true;

            bool updated = Home.Object.Templates.TemplateManager.UpdateObjectFromTemplate(objDef);
            if (save)
                objDef.Write();

            return updated;
        }


        /// <summary>
        /// Shows the object browser modally and adds each chosen object under the selected node.
        /// Each display name is in the current culture, falling back to "en-GB" when empty.
        /// </summary>
        public void Browse()
        {
            ObjectBrowserControlForm browser = new ObjectBrowserControlForm();
            List<Home.Object.Uuid> objUuids = new List<Home.Object.Uuid>();


            if (browser.ShowDialog() == DialogResult.OK)
            {
                objUuids.AddRange(browser.SelectedObjectUuids);
            }

            foreach (Home.Object.Uuid objUuid in objUuids)
            {
                Home.Object.IObjectDef objDef = Home.Object.ObjectManager.Instance.GetObject(objUuid);

                string text = objDef.GetName(Config.Instance.CurrentCulture.Name);

                if (string.IsNullOrEmpty(text))
                {
                    text = objDef.GetName("en-GB");
                }

                // Adding any object marks the project dirty, which triggers the template check and
                // icon refresh below.
                m_project.IsDirty = true;

                pv_AddNodeAndShowResources(pv_SelectedNode, objUuid.ToString(), text);
            }
            
            
            // This also runs when the project was already dirty before browsing, even if nothing
            // was chosen.
            if (m_project.IsDirty)
            {
                int c = 0;
                CheckObjectTemplatesAreUpToDate(out c);
                EnsureImages();
            }
        }
        #endregion


        #region Components

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }

        #endregion



    }
}
