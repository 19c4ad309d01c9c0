/*
 * Compares a directory tree on disk against a given list of paths and sorts what happened since a
 * point in time into added, changed and deleted lists. Find records the cut-off and recurses from
 * the root. It classifies each file by its creation and last-write times and collects every
 * subdirectory's normalised path. It then marks as deleted each listed path that matches no
 * collected directory. Results accumulate in instance lists that Find never clears, so a second
 * call appends to the first call's results.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace Home.ObjectDB
{
    public class ChangedFileFinder
    {
        private DateTime m_dtSince;
        private String m_rootDir;
        private List<String> m_ChangedFileList;
        private List<String> m_AddedFileList;
        private List<String> m_DeletedFileList;
        private List<String> m_DirectoriesProcessed;
        private String[] m_CurrentObjList;

        public ChangedFileFinder(String rootDir, String[] objList)
        {
            m_rootDir = rootDir;
            m_ChangedFileList = new List<String>();
            m_AddedFileList = new List<String>();
            m_DeletedFileList = new List<String>();
            m_CurrentObjList = objList;
            m_DirectoriesProcessed = new List<String>();
        }

        public String[] ChangedFiles
        {
            get { return m_ChangedFileList.ToArray(); }
        }

        public String[] AddedFiles
        {
            get { return m_AddedFileList.ToArray(); }
        }

        public String[] DeletedFiles
        {
            get { return m_DeletedFileList.ToArray(); }
        }

        private ChangedFileFinder()
        {
        }

        public int TotalUpdatedFileCount
        {
            get
            {
                return m_ChangedFileList.Count + m_AddedFileList.Count + m_DeletedFileList.Count;
            }
        }

        public void Find(DateTime since)
        {
            m_dtSince = since;

            DirectoryInfo di = new DirectoryInfo(m_rootDir);
            FindChangedFiles(di);

            foreach (String currentFile in m_CurrentObjList)
            {
                // Both sides are lowercased with slashes turned to backslashes, so matching
                // ignores case and separator style. Only subdirectories below the root are
                // collected, never files or the root itself.
                if (!m_DirectoriesProcessed.Contains(currentFile.ToLower().Replace("/", "\\")))
                {
                    m_DeletedFileList.Add(currentFile);
                }
            }
        }

        private void FindChangedFiles(DirectoryInfo diRoot)
        {
            foreach (FileInfo fi in diRoot.GetFiles())
            {
                // A file created after the cut-off counts as added even if written later, so it
                // never lands in both lists. With a noon cut-off, a file created at 1 pm and
                // edited at 2 pm is added only.
                if (fi.CreationTime > m_dtSince)
                {
                    m_AddedFileList.Add(fi.FullName);
                }
                else if (fi.LastWriteTime > m_dtSince)
                {
                    m_ChangedFileList.Add(fi.FullName);
                }
            }

            foreach (DirectoryInfo di in diRoot.GetDirectories())
            {
                // Each subdirectory is recorded before recursing into it, so directories at every
                // depth reach the processed list.
                m_DirectoriesProcessed.Add(di.FullName.ToLower().Replace("/", "\\"));
                FindChangedFiles(di);
            }
        }
    }

}
