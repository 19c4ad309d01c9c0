using System;
using System.Collections.Generic;
using System.IO;
using Home.Object;
using ICSharpCode.SharpZipLib.Zip;

namespace Home.Collect
{
    /// <summary>
    /// Collects the files that objects and scenes are made of, and zips them.
    /// </summary>
    public class Library
    {
        public delegate void ZipProgress(int index, string file);

        public delegate void ZipError(string file);

        private readonly string m_rootFolder;

        /// <summary>
        /// Zip entries are named relative to rootFolder; null means the project root of the tools
        /// config.
        /// </summary>
        public Library(string rootFolder)
        {
            m_rootFolder = rootFolder;
        }

        /// <summary>
        /// An object (a file in its object folder) brings every file of that folder and its local
        /// resources under buildDir; an object the repository lacks, and each scene, brings its own
        /// path. Missing files stay in the list.
        /// </summary>
        public List<string> Collect(string buildDir, List<string> objects, List<string> scenes)
        {
            List<string> files = new List<string>();
            foreach (string objectFile in objects)
            {
                Uuid uuid = ObjectManager.GetUuidFromObjectUri(new Uri(Path.GetFullPath(objectFile)));
                IObjectDef obj = uuid == null ? null : ObjectManager.Instance.GetObject(uuid);
                // Project paths may hold backslash separators (written on Windows).
                string folder = Path.GetDirectoryName(objectFile.Replace('\\', '/'));
                if (obj == null || !Directory.Exists(folder))
                {
                    files.Add(objectFile);
                    continue;
                }
                files.AddRange(Directory.GetFiles(folder, "*", SearchOption.AllDirectories));
                foreach (ObjectResource resource in obj.LocalResources)
                {
                    files.Add(Path.Combine(buildDir, ((ObjectLocalResource)resource).File));
                }
            }
            files.AddRange(scenes);
            return files;
        }

        /// <summary>
        /// Writes the files that exist into zipFile; each missing one goes to onError.
        /// </summary>
        public void CreateZip(string zipFile, List<string> files, ZipProgress onProgress, ZipError onError)
        {
            string root = Path.GetFullPath(m_rootFolder ?? Home.Core.PathUtils.GetProjectRoot());
            using (ZipOutputStream zip = new ZipOutputStream(File.Create(zipFile)))
            {
                for (int i = 0; i < files.Count; i++)
                {
                    onProgress(i + 1, files[i]);
                    if (!File.Exists(files[i]))
                    {
                        onError(files[i]);
                        continue;
                    }
                    string full = Path.GetFullPath(files[i]);
                    string name = full.StartsWith(root) ? full.Substring(root.Length).TrimStart('/', '\\') : Path.GetFileName(full);
                    zip.PutNextEntry(new ZipEntry(ZipEntry.CleanName(name)) { DateTime = File.GetLastWriteTime(full) });
                    byte[] bytes = File.ReadAllBytes(full);
                    zip.Write(bytes, 0, bytes.Length);
                }
            }
        }
    }
}
