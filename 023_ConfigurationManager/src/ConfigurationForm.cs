/*
 * Lets the user pick a content folder and then create, upgrade or switch to it. The form builds a
 * list of relative file paths from the install manifest, chosen by a ManifestFilter for the
 * action, and the Options dialog can replace that list. When the user proceeds, the form may back
 * files up, shows progress through CopyErrorHandler, and hands the path and list to
 * ConfigurationManager.UpdateConfigPath. That method saves the new project path to Config, records
 * it as a recent project and copies each file from InstallRoot. Copy and hash problems are raised
 * as events whose handlers return whether to retry or overwrite.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using Home.Core;

namespace ConfigurationManager
{
    public partial class ConfigurationForm : Form
    {
        /// <summary>
        /// Sentinel item that always sits after the recent projects; choosing it asks to clear the
        /// list and is never used as a path.
        /// </summary>
        private const string m_clearRecentList = "<Clear>";
        /// <summary>
        /// Sentinel item; choosing it replaces the combo text with InstallRoot.
        /// </summary>
        private const string m_default = "<Default>";

        private ConfigurationManager m_configManager;
        private CopyErrorHandler m_copyErrorHandler;

        /// <summary>
        /// Can change from Switch to Create in proceedButton_Click when the user agrees to create a
        /// missing folder.
        /// </summary>
        private ConfigAction m_configAction;
        /// <summary>
        /// Relative paths copied from InstallRoot into the new folder; it stays empty for Switch
        /// unless the user fills it through Options or a missing folder is created.
        /// </summary>
        private List<string> m_filesToCopy = new List<string>();
        /// <summary>
        /// Starts as the current project path and is overwritten with the simplified combo text
        /// when Next is pressed.
        /// </summary>
        private string m_newProjectPath;

        /// <summary>
        /// Selects the artsource, build and intermediate directories; Create mode and the Options
        /// dialog both use it.
        /// </summary>
        private ManifestFilter m_artBuildIntFilter = new ManifestFilter();

        private AdvancedOptions m_advancedOptionsDialog;

        public ConfigurationForm(ConfigurationManager configManager, ConfigAction configAction)
        {
            InitializeComponent();

            m_configAction = configAction;
            m_configManager = configManager;
            m_newProjectPath = m_configManager.ProjectPath;

            m_artBuildIntFilter.FilterDirectories = new string[] { "artsource", "build", "intermediate" };

            // Upgrade uses the same directories but also puts two build files into
            // ExcludeDirectories.
            ManifestFilter excludeArtBuildIntFilter = new ManifestFilter();
            excludeArtBuildIntFilter.FilterDirectories = new string[] { "artsource", "build", "intermediate"}; 
            excludeArtBuildIntFilter.ExcludeDirectories = new string[] { "build/scripts/hubstartup.txt", "build/environments/localscenelist.xml" };

            if (configAction == ConfigAction.Create)
            {
                // Show that this is in create mode
                this.Text = "Creating New Content Folder";
                descLabel.Text = "Select the path for the new content folder:";

                // Only allow creation of new content folders from the install path
                projectComboBox.DropDownStyle = ComboBoxStyle.Simple;

                // The list must be filled before the Options dialog is built below, because the
                // dialog receives this same list object.
                SetDefaultFilesToCopy(m_artBuildIntFilter);
            }
            else if (configAction == ConfigAction.Upgrade)
            {
                // Show that this is in upgrade mode
                this.Text = "Upgrading Content Folder";
                descLabel.Text = "Select the path of the content folder to upgrade:";

                // Upgrade starts from the manifest files with the two excluded build files left
                // out.
                SetDefaultFilesToCopy(excludeArtBuildIntFilter);
            }
            else if (configAction == ConfigAction.Switch)
            {
                // Switch fills no files here, so a plain switch only updates the config unless the
                // user adds files.
                this.Text = "Switching Content Folder";
                descLabel.Text = "Select the path of the content folder to switch to:";
            }

            // The dialog always gets the art/build/intermediate filter, even in Upgrade mode.
            m_advancedOptionsDialog = new AdvancedOptions(m_filesToCopy, new Filter(m_artBuildIntFilter.RunFilter));

            m_copyErrorHandler = new CopyErrorHandler(m_configManager);

            // Also leaves Next disabled until TextChanged approves a path.
            UpdateProjectsList();
        }

        /// <summary>
        /// Reads InstallRoot/Manifest/core.manifest through the given filter and appends the
        /// results, so entries already in the list remain.
        /// </summary>
        private void SetDefaultFilesToCopy(ManifestFilter manifestFilter)
        {
            string fullManifestFile = Path.Combine(m_configManager.InstallRoot, ConfigurationManager.ManifestFile);
            IEnumerable<string> manifestFiles = ManifestReader.GetManifestFiles(fullManifestFile, new Filter(manifestFilter.RunFilter));
            
            // Filter the file to copy list
            m_filesToCopy.AddRange(manifestFiles);
        }

        /// <summary>
        /// Rebuilds the items as the stored recent projects in their saved order, then
        /// &lt;Default&gt;, then &lt;Clear&gt;.
        /// </summary>
        private void UpdateProjectsList()
        {
            // Update the combo box list
            projectComboBox.Items.Clear();
            string[] recentProjects = m_configManager.GetRecentProjects();
            if (recentProjects != null)
            {
                // Add the recent projects
                projectComboBox.Items.AddRange(recentProjects);
            }

            projectComboBox.Items.Add(m_default);
            projectComboBox.Items.Add(m_clearRecentList);

            // A rebuilt list leaves no valid path to act on, so Next waits for the next text
            // change.
            proceedButton.Enabled = false;
        }

        /// <summary>
        /// Runs whenever the list is non-empty, whatever the action, and reads the manifest that an
        /// earlier copy left in the target, for example newPath/build/Manifest/core.manifest.
        /// </summary>
        private void BackupFiles()
        {
            if (m_filesToCopy.Count > 0)
            {
                string projectBuild = Path.Combine(m_newProjectPath, "build");
                string fullManifestFile = Path.Combine(projectBuild, ConfigurationManager.ManifestFile);

                ManifestFilter filter = new ManifestFilter();
                // The file list itself acts as the filter, so only the files about to be
                // overwritten are offered for backup.
                filter.FilterDirectories = m_filesToCopy.ToArray();

                string backupMessage = "Upgrading will overwrite your customised files.\n\nDo you wish to backup any of the files you have changed?";
                bool filesBackedUp = Program.BackupFiles(m_newProjectPath, m_configManager, fullManifestFile, filter, backupMessage);
                // A confirmation is shown only when Program.BackupFiles reports that a backup
                // happened.
                if (filesBackedUp)
                {
                    MessageBox.Show("Backup Complete. Proceeding with upgrade.", "Backup Complete");
                }
            }
        }

        /// <summary>
        /// Handles the two sentinel items; any other selection needs no extra work because
        /// TextChanged validates it.
        /// </summary>
        private void projectComboBox_SelectedValueChanged(object sender, EventArgs e)
        {
            if (projectComboBox.Text == m_clearRecentList)
            {
                // Blanks the text so the sentinel is never kept as a path; this also disables Next
                // through TextChanged.
                projectComboBox.Text = string.Empty;

                string caption = "Clear Recent Projects List";
                string message = "Are you sure you want to clear all of your recent projects from the Configuration Manager?";
                DialogResult result = MessageBox.Show(message, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result == DialogResult.Yes)
                {
                    m_configManager.ClearRecentProjects();
                }
                // The list is rebuilt whether or not the user confirmed, so the <Clear> selection
                // is dropped in both cases.
                UpdateProjectsList();
                return;
            }

            if (projectComboBox.Text == m_default)
            {
                // BeginInvoke defers the assignment until the selection change has finished, so
                // the combo box does not replace it with the selected item's text.
                this.BeginInvoke(new Action(() =>
                {
                    projectComboBox.Text = m_configManager.InstallRoot;
                }));
            }
        }

        private void projectButton_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            dialog.Description = "Select a project path";
            // The browser opens at the current project path, converted to Windows form.
            dialog.SelectedPath = PathUtils.ToWindowsPath(m_configManager.ProjectPath);
            
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // Simplify the selected path
                string selectedPath = dialog.SelectedPath;
                string simpleSelectedPath = PathUtils.SimplifyPath(selectedPath);
                
                // Setting Text fires TextChanged, which decides whether Next is enabled.
                projectComboBox.Text = simpleSelectedPath;
                // Also selects the matching recent entry when the chosen path is already in the
                // list.
                if (projectComboBox.Items.Contains(simpleSelectedPath))
                {
                    projectComboBox.SelectedItem = simpleSelectedPath;
                }
            }
        }

        private void proceedButton_Click(object sender, EventArgs e)
        {
            // Simplify the new project path
            m_newProjectPath = PathUtils.SimplifyPath(projectComboBox.Text);
            // Both paths are compared in their comparable forms rather than as raw strings.
            string comparedNewPath = PathUtils.GetComparablePath(m_newProjectPath);
            string comparedInstallPath = PathUtils.GetComparablePath(m_configManager.InstallRoot);

            if (comparedNewPath == comparedInstallPath)
            {
                // No point in copying anything if we're switching back to the install path
                m_filesToCopy.Clear();
            }

            // Check if the path exists
            if (!Directory.Exists(m_newProjectPath))
            {
                // Only Switch asks about a missing folder. Yes turns the action into Create with
                // the default art/build/intermediate files. No switches without copying. Cancel
                // returns to the form. Create and Upgrade carry on without asking.
                if (m_configAction == ConfigAction.Switch)
                {
                    string createMessage = "The content folder you selected does not exist.\n\nDo you wish to create this folder before setting it as your current content folder?";
                    DialogResult result = MessageBox.Show(createMessage, "Content Folder Does Not Exist", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                    if (result == DialogResult.Yes)
                    {
                        m_configAction = ConfigAction.Create;
                        SetDefaultFilesToCopy(m_artBuildIntFilter);
                    }
                    else if (result == DialogResult.Cancel)
                    {
                        return;
                    }
                }
            }

            // Hide the current form
            this.Hide();

            // Backup any files if Upgrading
            BackupFiles();

            // Show the progress
            string caption = "Copying Files";
            // Stays empty only if the action is none of the three known values.
            string message = string.Empty;
            if (m_configAction == ConfigAction.Create)
            {
                message = string.Format("Creating Content Folder - {0}\nCopying Files - {1} to {0}", m_newProjectPath, m_configManager.InstallRoot);
            }
            else if (m_configAction == ConfigAction.Upgrade)
            {
                message = string.Format("Upgrading Content Folder - {0}\nCopying Files - {1} to {0}", m_newProjectPath, m_configManager.InstallRoot);
            }
            else if (m_configAction == ConfigAction.Switch)
            {
                message = string.Format("Switching Content Folder - {0}", m_newProjectPath);
            }
            // The file count tells the progress display how many copies to expect.
            m_copyErrorHandler.Start(m_filesToCopy.Count, caption, message);

            // Copy files
            m_configManager.UpdateConfigPath(m_newProjectPath, m_filesToCopy.ToArray());

            // End is called after copying returns, and FailedFiles is read after that.
            m_copyErrorHandler.End();

            // Show results
            ConfigurationResults results = new ConfigurationResults(m_newProjectPath, m_filesToCopy.Count, m_copyErrorHandler.FailedFiles);
            // The results dialog is modal, so the form closes only after the user dismisses it.
            results.ShowDialog();

            Close();
        }

        private void projectComboBox_TextChanged(object sender, EventArgs e)
        {
            // Next is enabled only for non-empty, rooted text whose root matches a logical drive,
            // ignoring case. For example, D:\Work gives the root d:\ and matches the drive D:\. A
            // UNC path such as \\server\share\x is rooted, but its root matches no drive, so Next
            // stays disabled.
            try
            {
                // One of the drives in the combo box path has to be available
                proceedButton.Enabled = !string.IsNullOrEmpty(projectComboBox.Text) &&
                                        Path.IsPathRooted(projectComboBox.Text);
                if (proceedButton.Enabled)
                {
                    // Check if the path is rooted and valid
                    string root = Path.GetPathRoot(projectComboBox.Text);
                    root = root.ToLower();

                    bool validDrive = false;
                    foreach (var drive in Directory.GetLogicalDrives())
                    {
                        if (root == drive.ToLower())
                        {
                            validDrive = true;
                            break;
                        }
                    }

                    proceedButton.Enabled = validDrive;
                }
            }
            catch (Exception)
            {
                // Path methods throw on malformed text, and any such failure simply leaves Next
                // disabled.
                proceedButton.Enabled = false;
            }
        }

        private void copyFilesButton_Click(object sender, EventArgs e)
        {
            // The list is replaced only on OK; Cancel keeps the current files.
            if (m_advancedOptionsDialog.ShowDialog() == DialogResult.OK)
            {
                m_filesToCopy.Clear();
                m_filesToCopy.AddRange(m_advancedOptionsDialog.GetFilesToCopy());
            }
        }
    }

    /// <summary>
    /// Holds the install root and current project path, keeps the recent projects setting, and
    /// copies or hash-checks files while reporting each problem through the events below.
    /// </summary>
    public class ConfigurationManager
    {
        /// <summary>
        /// Returning true means overwrite the read-only destination; returning false skips that
        /// file.
        /// </summary>
        public delegate bool FileReadOnly(string source, string dest);
        /// <summary>
        /// Returning true makes CheckHash or CopyFile retry the same file; with no handler
        /// attached, nothing is retried.
        /// </summary>
        public delegate bool FileException(string file, Exception exception);
        public delegate void FileAnalysed(string file);
        public delegate void FileCopied(string source, string dest);

        /// <summary>
        /// Raised before each file's hash is checked, with the simplified full path.
        /// </summary>
        public event FileAnalysed OnFileAnalysed;
        /// <summary>
        /// Raised before each copy attempt, even when that copy is later skipped or fails.
        /// </summary>
        public event FileCopied   OnFileCopied;
        public event FileReadOnly OnFileReadOnly;
        public event FileException OnFileIOError;
        public event FileException OnFileNotFound;
        public event FileException OnFileError;

        /// <summary>
        /// Settings key whose value is every recent path joined with '|'.
        /// </summary>
        private const string m_recentProjectPaths = "RecentProjectPaths";

        public ConfigurationManager()
        {
            Home.Core.FileUtils.Primer.Initialise();

            // Get the full path of the install location
            string toolRoot = PathUtils.GetToolsRoot();
            // Drops the last '/' segment of the tools root, so C:/Kit/tools becomes C:/Kit; a root
            // without '/' makes Remove throw ArgumentOutOfRangeException.
            toolRoot = toolRoot.Remove(toolRoot.LastIndexOf("/"), toolRoot.Length - toolRoot.LastIndexOf("/"));
            m_installRoot = PathUtils.SimplifyPath(toolRoot);

            // Get the path of the project
            m_projectPath = PathUtils.SimplifyPath(PathUtils.GetProjectRoot());

            // Set the default log file - ensure this is in the appropriate
            // build directory
            string assemblyLocation = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            // The default log file sits beside the executing assembly.
            m_defaultLogFile = Path.Combine( assemblyLocation,  "ConfigManagerLog.txt");
        }

        public string InstallRoot
        {
            get { return m_installRoot; }
        }

        public string ProjectPath
        {
            get { return m_projectPath; }
        }

        public log4net.ILog Logger
        {
            get
            {
                // The logger is created lazily on first use. Assigning LogFile truncates the file,
                // writes the header and attaches the file appender; its call back into Logger does
                // not recurse because m_logger is already set.
                if (m_logger == null)
                {
                    // We need to setup our appenders here
                    Home.Core.Logging.Helpers.Initialize();

                    m_logger = log4net.LogManager.GetLogger(System.Reflection.Assembly.GetExecutingAssembly(), "ConfigurationManager");
                    log4net.Repository.ILoggerRepository repository = log4net.LogManager.GetRepository(System.Reflection.Assembly.GetExecutingAssembly());
                    // Threshold All lets messages of every level reach the appender.
                    repository.Threshold = log4net.Core.Level.All;

                    // Set the default log file
                    LogFile = m_defaultLogFile;
                }
                return m_logger;
            }
        }

        public string LogFile
        {
            get
            {
                // The getter only picks the default file and writes the header if that file is
                // missing; unlike the setter, it attaches no appender.
                if (m_logFile == null)
                {
                    m_logFile = m_defaultLogFile;
                    if (!File.Exists(m_logFile))
                    {
                        WriteLogHeader();
                    }
                }
                return m_logFile;
            }
            set
            {
                m_logFile = value;
                if (File.Exists(m_logFile))
                {
                    // Remove the log file
                    using (Stream fileStream = File.OpenWrite(m_logFile))
                    {
                        fileStream.SetLength(0);
                        fileStream.Flush();
                    }
                }
                WriteLogHeader();

                // Removing the existing appenders first leaves this file as the only log
                // destination.
                Home.Core.Logging.Helpers.RemoveAllAppenders(Logger);
                Home.Core.Logging.Helpers.AddFileAppender(Logger, m_logFile, true, "%message%newline");
            }
        }

        public static string ManifestFile
        {
            // Relative path that is combined with InstallRoot for reading and with the project's
            // build directory for the copied manifest.
            get { return "Manifest/core.manifest"; }
        }

        public string[] GetRecentProjects()
        {
            // Get recent projects
            string recentProjectString = SimpleSettings.GetSetting<string>(m_recentProjectPaths);
            // Null means no list has been saved or it was cleared. An empty stored string instead
            // yields one empty entry.
            if (recentProjectString == null)
            {
                return null;
            }

            return recentProjectString.Split("|".ToArray());
        }

        public void ClearRecentProjects()
        {
            // Storing null makes GetRecentProjects return null afterwards.
            SimpleSettings.SetSetting(m_recentProjectPaths, null);
        }

        /// <summary>
        /// Keeps the oldest entries first: with C:/A|D:/B stored, adding E:/C saves C:/A|D:/B|E:/C,
        /// while adding a path already present saves the list unchanged.
        /// </summary>
        public void AddRecentProject(string projectPath)
        {
            List<string> recentProjectList = new List<string>();
            string[] recentProjects = GetRecentProjects();
            if (recentProjects != null)
            {
                // Add all the recent projects back on to the list
                recentProjectList.AddRange(recentProjects);
            }

            if (!IsRecentProject(projectPath))
            {
                // Append the new project onto the end of the list
                recentProjectList.Add(projectPath);
            }

            // Save the new recent project string
            string updatedRecentProjectString = string.Join("|", recentProjectList.ToArray());
            SimpleSettings.SetSetting(m_recentProjectPaths, updatedRecentProjectString);
        }

        public bool IsRecentProject(string projectPath)
        {
            // Paths are compared in their comparable forms, so two spellings of the same path
            // count as one entry.
            string comparablePath = PathUtils.GetComparablePath(projectPath);
            string[] recentProjects = GetRecentProjects();
            if (recentProjects == null)
            {
                return false;
            }

            foreach (var recentPath in recentProjects)
            {
                string comparableRecentPath = PathUtils.GetComparablePath(recentPath);
                if (comparablePath == comparableRecentPath)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the relative paths of entries whose file on disk does not match the manifest
        /// hash, including files that could not be read.
        /// </summary>
        public string[] AnalyseFiles(string projectPath, Entry[] filesToAnalyse)
        {
            List<string> incorrectFileHash = new List<string>();
            foreach (Entry entry in filesToAnalyse)
            {
                string filePath = Path.Combine(projectPath, entry.RelativePath);
                filePath = PathUtils.SimplifyPath(filePath);

                if (OnFileAnalysed != null)
                {
                    OnFileAnalysed.Invoke(filePath);
                }

                // Check if destination file exists
                bool filesTheSame = CheckHash(filePath, entry.Hash);
                if (!filesTheSame)
                {
                    incorrectFileHash.Add(entry.RelativePath);
                }
            }

            return incorrectFileHash.ToArray();
        }

        public void UpdateConfigPath(string newProjectPath, string[] filesToCopy)
        {
            UpdateConfigPath(newProjectPath, filesToCopy, false);
        }

        /// <summary>
        /// Steps run in order: record the recent project, save Config, copy the files, copy the
        /// manifest, then update m_projectPath.
        /// </summary>
        public void UpdateConfigPath(string newProjectPath, string[] filesToCopy, bool forceOverwrite)
        {
            // Only add to recent project list if it's not the install path
            if (newProjectPath != InstallRoot)
            {
                // The install check is a plain string comparison, so a differently spelled install
                // path is still added.
                AddRecentProject(newProjectPath);
            }

            // Clears the read-only attribute so that Save can write the config file.
            if (PathUtils.IsReadOnly(Config.ConfigPath))
            {
                File.SetAttributes(Config.ConfigPath, FileAttributes.Normal);
            }

            // Update the project path
            Config.Instance.ProjectPath = newProjectPath;
            Config.Instance.Save(Config.ConfigPath);

            // Update project files
            CopyFiles(InstallRoot, newProjectPath, filesToCopy, forceOverwrite);

            // The manifest is copied only when files were copied. It overwrites any previous copy,
            // and it is the file BackupFiles reads on a later upgrade.
            if (filesToCopy.Length > 0)
            {
                // Update the manifest
                string buildDir = Path.Combine(newProjectPath, "build");
                string srcManifestFile = Path.Combine(InstallRoot, ConfigurationManager.ManifestFile);
                string destManifestFile = Path.Combine(buildDir, ConfigurationManager.ManifestFile);
                try
                {
                    PathUtils.CopyFile(srcManifestFile, destManifestFile, true);
                }
                catch
                {
                    // Swallow exceptions from copying manifest
                }
            }

            // Set the current config path
            m_projectPath = newProjectPath;
        }

        /// <summary>
        /// Each relative path is joined to both roots, and every file goes through CopyFile with
        /// its own read-only and error handling.
        /// </summary>
        public void CopyFiles(string srcPath, string destPath, string[] filesToCopy, bool forceOverwrite)
        {
            foreach (String file in filesToCopy)
            {
                // Full paths
                string srcFullPath  = Path.Combine(srcPath, file);
                srcFullPath = PathUtils.Simplify(srcFullPath);

                string destFullPath = Path.Combine(destPath, file);
                destFullPath = PathUtils.Simplify(destFullPath);

                if (OnFileCopied != null)
                {
                    // Call event before we copy a file
                    OnFileCopied.Invoke(srcFullPath, destFullPath);
                }

                CopyFile(srcFullPath, destFullPath, forceOverwrite);
            }
        }

        // Write the log file header
        private void WriteLogHeader()
        {
            // Give some indication of what this log is about
            string message = "----------------------------------------------------------------------------\n" +
                             "       Home Development Kit (HDK) {0}\n" +
                             "       Configuration Manager Log File\n" +
                             "----------------------------------------------------------------------------";
            // Fills {0} with the HDK version; WriteAllText replaces any existing content.
            message = string.Format(message, Config.Instance.HdkVersion);
            File.WriteAllText(m_logFile, message);
        }

        /// <summary>
        /// Checks if the hash for a given file matches the hash string given
        /// </summary>
        /// <param name="filePath">Full file path</param>
        /// <param name="fileHash">Base 64 string</param>
        /// <returns>True if the file's hash matches the given hash</returns>
        private bool CheckHash(string filePath, string fileHash)
        {
            // Set only by an error handler; a true result repeats the whole check recursively,
            // with no limit on attempts.
            bool bRetry = false;
            try
            {
                FileInfo fileInfo = new FileInfo(filePath);
                // A missing file produces an empty generated hash, so it counts as different from
                // any non-empty expected hash.
                string generatedHash = fileInfo.Exists ? new Home.Core.Hash.Hash(fileInfo).ToString() : string.Empty;
                if (fileHash != generatedHash)
                {
                    return false;
                }

                return true;
            }
            catch (IOException ioe)
            {
                if (OnFileIOError != null)
                {
                    bRetry = OnFileIOError.Invoke(filePath, ioe);
                }
            }
            catch (Exception e)
            {
                if(OnFileError != null)
                {
                    bRetry = OnFileError.Invoke(filePath, e);
                }
            }

            if (bRetry)
            {
                return CheckHash(filePath, fileHash);
            }

            // We would have had an exception
            return false;
        }

        private void CopyFile(string sourceFile, string destFile, bool forceOverwrite)
        {
            bool bRetry = false;

            // Check if dest file is read only and overwriting is supported
            if (!forceOverwrite && PathUtils.IsReadOnly(destFile))
            {
                if (OnFileReadOnly != null)
                {
                    bool bOverwrite = OnFileReadOnly.Invoke(sourceFile, destFile);
                    if (!bOverwrite)
                    {
                        return;
                    }
                }
            }

            // Copy the file
            try
            {
                PathUtils.CopyFile(sourceFile, destFile, forceOverwrite);
            }
            catch (System.IO.FileNotFoundException fnfe)
            {
                if (OnFileNotFound != null)
                {
                    bRetry = OnFileNotFound.Invoke(sourceFile, fnfe);
                }
            }
            catch (System.IO.IOException ioe)
            {
                if (OnFileIOError != null)
                {
                    bRetry = OnFileIOError.Invoke(destFile, ioe);
                }
            }
            catch (System.Exception e)
            {
                // Other general exception - allow retry
                if (OnFileError != null)
                {
                    bRetry = OnFileError.Invoke(destFile, e);
                }
            }

            if (bRetry)
            {
                // A retry runs the whole method again, including the read-only prompt, and repeats
                // as long as a handler keeps returning true.
                CopyFile(sourceFile, destFile, forceOverwrite);
            }
        }

        private string m_installRoot;
        /// <summary>
        /// Changed only by UpdateConfigPath, after the config has been saved and the files copied.
        /// </summary>
        private string m_projectPath;

        private readonly string m_defaultLogFile;
        /// <summary>
        /// Stays null until LogFile or Logger is first used.
        /// </summary>
        private string m_logFile;
        private log4net.ILog m_logger;
    }
}
