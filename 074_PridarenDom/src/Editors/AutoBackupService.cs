using System;
using System.IO;
using System.Threading;
using System.Reflection;
using System.Globalization;
using System.ComponentModel;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using Pridaren.Collections;
using Pridaren.Editors.PropertyEditing;

using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;

namespace Pridaren.Dom.Editors
{
    /// <summary>
    /// The editor can be setup to save the document at specified time intervals
    /// </summary>
    public class AutoBackupService : PluginBase
    {
        /// <summary>
        /// Override plugin init function to set up the backup timer
        /// </summary>
        /// <param name="plugins">Plugin dictionary</param>
        protected override bool Init(PluginDictionary plugins)
        {
            m_documentService = plugins.GetPlugin<IDocumentService>();
            // A System.Threading.Timer runs BackupCallback on a thread-pool thread, not the UI
            // thread.
            m_backupTimer = new Timer(BackupCallback);
            // The timer must exist before this call, because UpdateTimer calls Change on it.
            // Enabled starts false, so the timer starts stopped.
            UpdateTimer();
            // The BackupInterval and Enabled setters call UpdateTimer, so anything that sets them
            // needs m_backupTimer already created.
            RegisterSettings(plugins);

            return base.Init(plugins);
        }

        /// <summary>
        /// Gets or sets the maximum number of copies of each file to maintain on disk
        /// </summary>
        [DefaultValue(1)]
        public static int MaximumCopies
        {
            get { return m_maximumCopies; }
            set { m_maximumCopies = value; }
        }

        /// <summary>
        /// Gets and sets the interval between automatic saves (in seconds)
        /// </summary>
        [DefaultValue(300)]
        public int BackupInterval
        {
            get { return m_backupInterval; }
            set
            {
                // The interval is in seconds and must be positive. UpdateTimer multiplies it by
                // 1000 as an int, so values up to 2,147,483 fit.
                if (value <= 0)
                    throw new ArgumentException("Interval must be > 0");
                // Setting the current value again does not restart the countdown.
                if (m_backupInterval != value)
                {
                    m_backupInterval = value;
                    UpdateTimer();
                }
            }
        }

        /// <summary>
        /// Gets and sets whether the editor is backing up at intervals (requires the editor to be open)
        /// </summary>
        [DefaultValue(false)]
        public bool Enabled
        {
            get { return m_enabled; }
            set
            {
                // Turning backup on starts a full interval before the first save; turning it off
                // stops the timer.
                if (m_enabled != value)
                {
                    m_enabled = value;
                    UpdateTimer();
                }
            }
        }

        /// <summary>
        /// Gets or sets whether to backup the files to the same directory or not
        /// </summary>
        [DefaultValue(true)]
        public static bool BackupToSameDirectory
        {
            get { return m_backupToSameDirectory; }
            set { m_backupToSameDirectory = value; }
        }

        /// <summary>
        /// Directory where backup files are stored
        /// </summary>
        public static String BackupDirectory
        {
            get { return m_backupDirectory; }
            set { m_backupDirectory = value; }
        }

        /// <summary>
        /// Gets or sets whether a backup is currently in progress
        /// </summary>
        public static bool CurrentlyBackingUp
        {
            // BackupCallback sets this only while it holds s_lockObj, but the public setter lets
            // other code change it at any time.
            get { return s_currentlyBackingUp; }
            set { s_currentlyBackingUp = value; }
        }

        /// <summary>
        /// Callback which gets called when the timer periodically runs.  Writes each open, modified document
        /// </summary>
        /// <param name="state">State</param>
        private void BackupCallback(object state)
        {
            // The lock is static, so callbacks that overlap (a save that outlasts the interval) or
            // come from several instances run one at a time.
            lock (s_lockObj)
            {
                s_currentlyBackingUp = true;
                foreach (IDocument document in m_documentService.OpenDocuments)
                {
                    var domDocument = document as IDomDocument;
                    // Only IDomDocument documents that are Dirty are written. Every other open
                    // document is skipped.
                    if (domDocument != null && domDocument.Dirty)
                    {
                        try
                        {
                            domDocument.Write();
                        }
                        catch (Exception ex)
                        {
                            Pridaren.Utilities.OutDevice.OutLine(Pridaren.Utilities.MessageType.Warning, String.Format("Failed to write document: {0}", ex.ToString()));
                        }
                    }
                }
                s_currentlyBackingUp = false;
            }
        }

        /// <summary>
        /// Backup DomCollection into a new file
        /// </summary>
        /// <param name="collection">Collection to backup</param>
        public static void Backup(DomCollection collection)
        {
            // get current filename and directory
            var fileName = collection.Uri.LocalPath;
            // BackupDirectory is used only when BackupToSameDirectory is false and the directory
            // exists.
            var directory = BackupDirectory;

            // if we want to backup to the same directory, just use that otherwise put it in our directory
            if (BackupToSameDirectory)
            {
                directory = Path.GetDirectoryName(fileName);
            }
            else if ((String.IsNullOrEmpty(directory)) || (!Directory.Exists(directory)))
            {
                // The fallback is the Personal folder plus the entry assembly's name, created when
                // missing.
                directory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                directory += Path.DirectorySeparatorChar;
                directory += Assembly.GetEntryAssembly().GetName().Name;
                if (!Directory.Exists(directory))
                    Directory.CreateDirectory(directory);
            }

            // split the current filename into pieces
            var extension = Path.GetExtension(fileName);
            // This root name is used both to find older copies and to build the new file name.
            var localFileName = Path.GetFileNameWithoutExtension(fileName);

            // remove the old copies
            LimitBackupCopies(directory, localFileName, extension);

            // convert the time format to a file format we can put into a filename - get rid of invalid characters
            var time = DateTime.Now.ToString(new CultureInfo("en-US"));
            // With en-US the time reads like "8/24/2009 6:17:08 PM", and these replacements give
            // "8_24_2009_6_17_08_PM". The regex in LimitBackupCopies expects exactly this shape,
            // so files written in another format are never counted or deleted.
            time = time.Replace(' ', '_');
            time = time.Replace(':', '_');
            time = time.Replace('/', '_');
            localFileName += "_" + time;

            // e.g. the new filename = file_8_24_2009_6_17_08_PM.dom
            localFileName += extension;
            // Old copies were pruned before this path is written, so the new file is never among
            // those deleted.
            localFileName = Path.Combine(directory, localFileName);

            // FileMode.Create overwrites, so two backups of one file within the same second share
            // a name and the second replaces the first.
            using (FileStream fs = new FileStream(localFileName, FileMode.Create, FileAccess.Write))
            {
                // The document's own Uri is passed to the persister even though the bytes go to
                // the backup stream.
                DomPersister.Write(collection.Uri, collection.RootDomObject, fs);
            }
        }

        /// <summary>
        /// Limit the number of backup copies that currently exist
        /// </summary>
        /// <param name="backupDirectory">Backup directory</param>
        /// <param name="fileRootName">File's base name before adding the date</param>
        /// <param name="extension">Dom file extension</param>
        private static void LimitBackupCopies(String backupDirectory, String fileRootName, String extension)
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(backupDirectory);
            // The wildcard also matches other files that begin with the same root. The regex below
            // narrows them down to time-stamped backups.
            FileInfo[] candidateFiles = directoryInfo.GetFiles(fileRootName + "*" + extension);
            // Month 1-12, day 0-31, year 20xx, hour 0-23, then minutes, seconds and AM/PM, each
            // separated by underscores as Backup builds them.
            String regexFileFormat = Regex.Escape(fileRootName) +
                                     "_(([0]?[1-9]|1[0-2])_([0-2]?[0-9]|3[0-1])_20\\d{2})_((([0-1]?\\d)|(2[0-3]))_[0-5]\\d)(_[0-5]\\d)_(AM|am|PM|pm)" +
                                     Regex.Escape(extension);

            // find all the files that match our backup filename style
            List<FileInfo> recentFiles = new List<FileInfo>();
            foreach (FileInfo file in candidateFiles)
            {
                MatchCollection matches =
                    Regex.Matches(file.Name, regexFileFormat, RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture);
                if (matches.Count > 0)
                {
                    recentFiles.Add(file);
                }
            }

            // determine the number of copies of the document we can add
            int limit = Math.Min(recentFiles.Count - MaximumCopies + 1, recentFiles.Count);

            // remove old copies
            if (limit > 0)
            {
                // sort them by last write time
                recentFiles.Sort(FileTimeComparer);

                // recentFiles is sorted oldest first, so the first limit entries are the oldest.
                // For example, 5 copies with MaximumCopies 3 gives limit 3: two remain, plus the
                // new one makes 3.
                for (int i = 0; i < limit; ++i)
                {
                    try
                    {
                        // A file that cannot be deleted is logged as a warning, and the loop goes
                        // on. The next backup finds it again.
                        File.Delete(recentFiles[i].FullName);
                    }
                    catch (Exception ex)
                    {
                        String debugMsg = String.Format("Failed to delete backup file: {0} with {1}", recentFiles[i].FullName, ex.ToString());
                        Pridaren.Utilities.OutDevice.OutLine(Pridaren.Utilities.MessageType.Warning, debugMsg);
                    }
                }
            }
        }

        /// <summary>
        /// Compare file times
        /// </summary>
        /// <param name="x">First file</param>
        /// <param name="y">Second file</param>
        /// <returns>Negative if first file is older, zero if equal, positive if newer</returns>
        private static int FileTimeComparer(FileInfo x, FileInfo y)
        {
            // Ascending LastWriteTime, so the oldest files sort first.
            return DateTime.Compare(x.LastWriteTime, y.LastWriteTime);
        }

        /// <summary>
        /// Update the timer
        /// </summary>
        private void UpdateTimer()
        {
            // -1 is Timeout.Infinite and stops the timer. Otherwise the due time and the period
            // are both the interval, e.g. 300 s gives 300000 ms.
            int newVal = m_enabled ? m_backupInterval * 1000 : -1;
            m_backupTimer.Change(newVal, newVal);
        }

        /// <summary>
        /// Register settings (options)
        /// </summary>
        /// <param name="plugins">Available plugins</param>
        private void RegisterSettings(PluginDictionary plugins)
        {
            var settingsService = plugins.GetPlugin<ISettingsService>();
            // Each descriptor binds to a property by its name string, so renaming a property here
            // or on the class breaks that setting.
            var descriptors =
                new PropertyDescriptorCollection(new[]
                                                     {
                                                         new BoundPropertyDescriptor(this, "MaximumCopies",
                                                                                     Localization.MaximumCopies,
                                                                                     Localization.AutoBackup,
                                                                                     Localization.MaximumCopiesDesc,
                                                                                     null),
                                                         new BoundPropertyDescriptor(this, "BackupInterval",
                                                                                     Localization.
                                                                                         BackupInterval,
                                                                                     Localization.AutoBackup,
                                                                                     Localization.BackupIntervalDesc,
                                                                                     null),
                                                         new BoundPropertyDescriptor(this, "Enabled",
                                                                                     Localization.BackupEnabled,
                                                                                     Localization.AutoBackup,
                                                                                     Localization.
                                                                                         BackupEnabledDesc, null),
                                                         new BoundPropertyDescriptor(this, "BackupToSameDirectory",
                                                                                     Localization.
                                                                                         BackupToSameDirectory,
                                                                                     Localization.AutoBackup,
                                                                                     Localization.
                                                                                         BackupToSameDirectoryDesc, null),
                                                         new BoundPropertyDescriptor(this, "BackupDirectory",
                                                                                     Localization.BackupDirectory,
                                                                                     Localization.AutoBackup,
                                                                                     Localization.
                                                                                         BackupDirectoryDesc, null)
                                                     });

            settingsService.RegisterUserSettings(Localization.AutoBackup, descriptors);
            // The same descriptors are also registered for persistence under this fixed Guid,
            // which identifies the stored values.
            settingsService.RegisterSettings(new Guid("{da83aae0-3ef3-11dd-ae16-0800200c9a66}"), descriptors);
        }

        #region Private members

        private bool m_enabled;

        // Backup interval
        private int m_backupInterval = 300;
        private Timer m_backupTimer;
        private IDocumentService m_documentService;
        private static string m_backupDirectory;
        private static int m_maximumCopies = 1;
        private static bool m_backupToSameDirectory = true;

        // Support
        private static Object s_lockObj = new Object();
        private static bool s_currentlyBackingUp;

        #endregion
    }
}
