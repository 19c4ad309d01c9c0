/*
 * Scans a folder tree once, sorting each file into an added or a changed list against a cut-off
 * time. It then reports as deleted every known object path that no scanned subdirectory matched.
 * Construct it with the root and the known object paths, call Find, then read the three result
 * arrays. The lists are never cleared, so a second Find call adds to the earlier results.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Home.ObjectDB
{
    /// <summary>
    /// Finds files that have been added, changed or deleted below a root folder
    /// since a given time
    /// </summary>
    public class ChangedFileFinder
    {
        private DateTime m_dtSince;
        private string m_rootDir;
        private List<string> m_ChangedFileList;
        private List<string> m_AddedFileList;
        private List<string> m_DeletedFileList;
        private List<string> m_DirectoriesProcessed;
        private string[] m_CurrentObjList;

        public ChangedFileFinder(string rootDir, string[] objList)
        {
            m_rootDir = rootDir;
            m_ChangedFileList = new List<string>();
            m_AddedFileList = new List<string>();
            m_DeletedFileList = new List<string>();
            m_CurrentObjList = objList;
            m_DirectoriesProcessed = new List<string>();
        }

        public string[] ChangedFiles { get { return m_ChangedFileList.ToArray(); } }
        public string[] AddedFiles { get { return m_AddedFileList.ToArray(); } }
        public string[] DeletedFiles { get { return m_DeletedFileList.ToArray(); } }

        private ChangedFileFinder()
        {
        }

        public int TotalUpdatedFileCount
        {
            get { return m_ChangedFileList.Count + m_AddedFileList.Count + m_DeletedFileList.Count; }
        }

        /// <summary>
        /// Scans the root folder; known objects whose folders were not found are counted as deleted
        /// </summary>
        /// <param name="since"></param>
        public void Find(DateTime since)
        {
            m_dtSince = since;
            DirectoryInfo rootInfo = new DirectoryInfo(m_rootDir);
            FindChangedFiles(rootInfo);
            // Directories are recorded as lowercased full paths, so each known path is lowercased
            // and its forward slashes become backslashes before the lookup; e.g.
            // C:/Root/Objects/ABC is looked up as c:\root\objects\abc.
            foreach (string obj in m_CurrentObjList)
            {
                if (!m_DirectoriesProcessed.Contains(obj.ToLower().Replace("/", "\\")))
                {
                    m_DeletedFileList.Add(obj);
                }
            }
        }

        private void FindChangedFiles(DirectoryInfo diRoot)
        {
            foreach (FileInfo file in diRoot.GetFiles())
            {
                // A file created after the cut-off counts only as added, even if it was also
                // written later. Only older files are tested for a newer write time, and files
                // with neither are ignored.
                if (file.CreationTime > m_dtSince)
                {
                    m_AddedFileList.Add(file.FullName);
                }
                else if (file.LastWriteTime > m_dtSince)
                {
                    m_ChangedFileList.Add(file.FullName);
                }
            }
            foreach (DirectoryInfo dir in diRoot.GetDirectories())
            {
                // Each directory is recorded before descending, so a directory at any depth below
                // the root, not just the first level, can match a known object path.
                m_DirectoriesProcessed.Add(dir.FullName.ToLower());
                FindChangedFiles(dir);
            }
        }
    }
}
