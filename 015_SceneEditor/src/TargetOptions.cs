/*
 * Keeps per-scene launch settings in one XML file of serialized TargetLaunchOptions. The dialog
 * loads the whole list, finds the active document's entry or appends a default one, and lets a
 * property grid edit that entry in place; OK writes the whole list back. GetTargetLaunchOptions
 * reads the same file and never adds the default it builds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace SceneEditor
{
    /// <summary>
    /// The Launch Options dialog: edits the launch options of the active scene. The options of
    /// every scene are kept, by scene path, in TargetLaunchOptions.xml under the user's
    /// application data folder.
    /// </summary>
    public class TargetOptions : Form
    {
        private readonly List<TargetLaunchOptions> m_all;
        private readonly TargetLaunchOptions m_options;

        public TargetOptions()
        {
            string scene = PathUtilities.GetActiveDocument(true);
            m_all = Load();
            m_options = Find(m_all, scene);
            // A scene not yet in the file gets a default entry, added to the list so that OK saves
            // it with the others.
            if (m_options == null)
            {
                m_options = Create(scene);
                m_all.Add(m_options);
            }

            Text = "Launch Options";
            Width = 400;
            Height = 450;
            StartPosition = FormStartPosition.CenterParent;
            PropertyGrid grid = new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = m_options };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
            // Only OK saves; Cancel leaves the file as it was, though the grid has already changed
            // the in-memory entry.
            ok.Click += (s, e) => Save(m_all);
            Controls.Add(grid);
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// The options saved for the scene, or the defaults (named after the scene file, on a dev
        /// kit) when none were saved.
        /// </summary>
        public static TargetLaunchOptions GetTargetLaunchOptions(string scene)
        {
            return Find(Load(), scene) ?? Create(scene);
        }

        private static TargetLaunchOptions Create(string scene)
        {
            TargetLaunchOptions options = new TargetLaunchOptions();
            // For example, "d:/hub/levels/lobby.scene" gives the name "lobby".
            options.Name = Path.GetFileNameWithoutExtension(scene);
            options.Path = scene;
            options.Kit = "devkit";
            return options;
        }

        private static TargetLaunchOptions Find(List<TargetLaunchOptions> all, string scene)
        {
            // Paths must match exactly apart from case: "D:/Hub/a.scene" finds "d:/hub/A.scene",
            // but "d:\hub\a.scene" does not.
            return all.Find(o => string.Equals(o.Path, scene, StringComparison.OrdinalIgnoreCase));
        }

        internal static string StorePath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SceneEditor/TargetLaunchOptions.xml"); }
        }

        private static List<TargetLaunchOptions> Load()
        {
            // With no file yet, as on a first run, this returns an empty list rather than an
            // error.
            if (!File.Exists(StorePath))
                return new List<TargetLaunchOptions>();
            using (Stream stream = File.OpenRead(StorePath))
                return (List<TargetLaunchOptions>)new XmlSerializer(typeof(List<TargetLaunchOptions>)).Deserialize(stream);
        }

        private static void Save(List<TargetLaunchOptions> all)
        {
            // Creates the SceneEditor folder under application data when it is missing;
            // File.Create then overwrites any earlier file with the full list.
            Directory.CreateDirectory(Path.GetDirectoryName(StorePath));
            using (Stream stream = File.Create(StorePath))
                new XmlSerializer(typeof(List<TargetLaunchOptions>)).Serialize(stream, all);
        }
    }
}
