/*
 * Recursively walks a directory tree and collects each .dll or .exe whose raw bytes contain a
 * debug C runtime DLL name. Run scans on the calling thread and RunAsync on a pool thread. During
 * the walk the finder overwrites one shared ScanInfo with the current directory and file, so
 * another thread can poll CurrentScanInfo and Status for progress and read DebugBuilds once Status
 * is Finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.IO;

namespace FindDebugBinaries
{
    public enum DebugBuildFinderOptions
    {
        ExesOnly,
        DllsOnly,
        All
    };

    /// <summary>
    /// Single progress record rewritten in place through its internal fields, so pollers see the
    /// same instance change rather than a copy per step.
    /// </summary>
    public class ScanInfo
    {
        internal String m_File;
        internal ScanInfo()
        {
            m_File = String.Empty;
            m_Directory = String.Empty;
        }
        public String File { get { return m_File; } }
        internal String m_Directory;
        public String Directory { get { return m_Directory; } }
    }

    public class DebugBuildFinder
    {
        private DebugBuildFinderOptions m_Options;
        private String m_RootDirectory;
        private List<String> m_DebugBuildList;
        private ScanInfo m_ScanInfo;

        public enum FinderStatus
        {
            Idle,
            Running,
            Finished
        }
        FinderStatus m_Status;

        private delegate void AsyncRunCaller();
        /// <summary>
        /// ToArray gives each read its own copy of the results.
        /// </summary>
        public String[] DebugBuilds { get { return m_DebugBuildList.ToArray(); } }
        public ScanInfo CurrentScanInfo { get { return m_ScanInfo; } }
        public FinderStatus Status { get { return m_Status; } }
        public DebugBuildFinder(String RootDirectory)
        {
            m_Options = DebugBuildFinderOptions.All;
            m_RootDirectory = RootDirectory;
            m_DebugBuildList = new List<string>();
            m_ScanInfo = new ScanInfo();
            m_Status = FinderStatus.Idle;
        }
        public DebugBuildFinder(String RootDirectory, DebugBuildFinderOptions options) 
            :this(RootDirectory)
        { 
            m_Options = options; 
        }

        /// <summary>
        /// Status is set to Finished in finally so a poller stops waiting even when the scan
        /// throws; a directory it cannot list is skipped with a message instead.
        /// </summary>
        public void Run()
        {
            m_Status = FinderStatus.Running;
            try
            {
                ScanDirectory(m_RootDirectory);
            }
            finally
            {
                m_Status = FinderStatus.Finished;
            }
        }

        /// <summary>
        /// BeginInvoke queues Run on the thread pool and returns at once, so the caller learns of
        /// completion only by polling Status.
        /// </summary>
        public void RunAsync()
        {
            AsyncRunCaller asyncRunCaller = new AsyncRunCaller(Run);
            asyncRunCaller.BeginInvoke(null, null);
        }
        
        /// <summary>
        /// The walk is depth-first: a directory's files are checked before its subdirectories. A
        /// directory whose files cannot be listed is skipped with its whole subtree, because the
        /// return comes before the recursion.
        /// </summary>
        private void ScanDirectory(String directoryRoot)
        {
            m_ScanInfo.m_Directory = directoryRoot;
            DirectoryInfo directory = new DirectoryInfo(directoryRoot);
            String extension = null;
            FileInfo[] files;
            try
            {
                files = directory.GetFiles();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Skipping {0} because of {1}", directoryRoot, ex.Message);
                return;
            }
            foreach(FileInfo file in files)
            {
                // grab the file name
                String fileName = file.FullName;
                // The test below compares extensions case-sensitively, so "APP.EXE" is not
                // scanned.
                extension = Path.GetExtension(fileName);
                // only scan for DLLs or EXEs
                if( extension == ".dll" || extension == ".exe")
                {
                    m_ScanInfo.m_File = fileName;
                    if (ContainsDebugReferences(fileName))
                        m_DebugBuildList.Add(fileName);
                }
            }
            foreach (DirectoryInfo current in directory.GetDirectories())
            {
                ScanDirectory(current.FullName);
            }
        }

        private bool ContainsDebugReferences(String fileName)
        {
            bool result = false;
            try
            {

                using (StreamReader reader = new StreamReader(fileName))
                {
                    // Matches "msvc", one or more word characters, digits, then "d.dll", ignoring
                    // case. For "msvcr90d.dll", \w+ backtracks to "r9" and \d+ takes "0";
                    // "msvcr90.dll" fails because it has no "d" before ".dll".
                    Regex regularExpression = new Regex("msvc\\w+\\d+d\\.dll", RegexOptions.IgnoreCase | RegexOptions.Compiled);
                    // The binary is read as text so that ASCII DLL names stored inside it can be
                    // searched.
                    String fileContents = reader.ReadToEnd();
                    // == speedier than .Match, since we don't need to return match results
                    if (regularExpression.IsMatch(fileContents))
                        result = true;
                }
            }
            catch (Exception ex)
            {
                // A file that cannot be read counts as no match and stays off the list.
                Console.WriteLine("Skipping {0} because of {1}", fileName, ex.Message);
            }
            return result;
        }
    }
}
