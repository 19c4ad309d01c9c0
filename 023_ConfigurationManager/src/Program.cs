using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Home.Core;

namespace ConfigurationManager
{
    static class Program
    {
        /// <summary>
        /// ConfigurationManager.exe [-create | -upgrade | -switch]: the action on a content
        /// folder, Switch when none is given.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            ConfigAction action = ConfigAction.Switch;
            if (args.Length > 0)
            {
                action = (ConfigAction)Enum.Parse(typeof(ConfigAction), args[0].TrimStart('-', '/'), true);
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            ConfigurationManager configManager = new ConfigurationManager();
            configManager.Logger.Info(string.Format("{0}: install root {1}, content folder {2}", action, configManager.InstallRoot, configManager.ProjectPath));
            Application.Run(new ConfigurationForm(configManager, action));
        }

        /// <summary>
        /// Finds the files of the content folder that the filter takes and that differ from the
        /// manifest (those the user changed) and, if the user agrees, copies them to
        /// backup/&lt;date_time&gt; in the content folder. True when files were backed up.
        /// </summary>
        public static bool BackupFiles(string projectPath, ConfigurationManager configManager, string manifestFile, ManifestFilter filter, string backupMessage)
        {
            if (!File.Exists(manifestFile))
            {
                return false;
            }

            Entry[] entries = ManifestReader.GetManifestEntries(manifestFile, new Filter(filter.RunFilter));
            string[] changedFiles = configManager.AnalyseFiles(projectPath, entries)
                .Where(file => File.Exists(Path.Combine(projectPath, file))).ToArray();
            if (changedFiles.Length == 0)
            {
                return false;
            }

            string message = backupMessage + "\n\n" + string.Join("\n", changedFiles);
            if (MessageBox.Show(message, "Backup Files", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return false;
            }

            string backupPath = Path.Combine(projectPath, "backup/" + DateTime.Now.ToString("yyyyMMdd_HHmmss"));
            configManager.Logger.Info("Backing up to " + backupPath);
            foreach (string file in changedFiles)
            {
                PathUtils.CopyFile(Path.Combine(projectPath, file), Path.Combine(backupPath, file), true);
            }
            return true;
        }
    }
}
