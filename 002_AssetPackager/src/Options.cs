using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace AssetPackager
{
    /// <summary>
    /// Settings edited in a property grid; the Editor attributes give file fields a file picker.
    /// </summary>
    public class Options
    {
        private PackageMethod m_PackageMethod;
        /// <summary>
        /// The editors (015, 065) copy the zip to their package folder without asking for one.
        /// </summary>
        private bool m_CreateZip = true;
        private bool m_RunProcessors;
        private string m_ArchiverPath;
        private string m_ResourceRoot;
        private string m_OutputZipFile;
        /// <summary>
        /// Source files are included unless turned off; every other flag but CreateZip starts false.
        /// </summary>
        private bool m_AddSource = true;
        private bool m_CleanUpFiles;
        private bool m_UseJavaArchiver;
        private string m_ZipCopyDirectory;
        private List<string> m_IndividualBarSource = new List<string>();
        private bool m_DeleteArchive;
        private string m_ZipOutputDirectory;

        public Options()
        {
        }

        [Editor(typeof(System.Windows.Forms.Design.FileNameEditor),
           typeof(System.Drawing.Design.UITypeEditor))]
        public String OutputZipFile
        {
            get { return m_OutputZipFile; }
            set { m_OutputZipFile = value; }
        }

        /// <summary>
        /// Hidden from the grid, so it must be set in code.
        /// </summary>
        [Browsable(false)]
        public String ResourceRoot
        {
            get { return m_ResourceRoot; }
            set { m_ResourceRoot = value; }
        }

        public PackageMethod PackageMethod
        {
            get { return m_PackageMethod; }
            set { m_PackageMethod = value; }
        }
        
        public bool CreateZip
        {
            get { return m_CreateZip; }
            set { m_CreateZip = value; }
        }

        public bool RunProcessors
        {
            get { return m_RunProcessors; }
            set { m_RunProcessors = value; }
        }

        public bool AddSource
        {
            get { return m_AddSource; }
            set { m_AddSource = value; }
        }

        /// <summary>
        /// Settings with no reader in these files are only stored here; what they do depends on the
        /// caller.
        /// </summary>
        public bool UseJavaArchiver
        {
            get { return m_UseJavaArchiver; }
            set { m_UseJavaArchiver = value; }
        }

        [Editor(typeof(System.Windows.Forms.Design.FileNameEditor),
           typeof(System.Drawing.Design.UITypeEditor))]
        public String ArchiverPath
        {
            get { return m_ArchiverPath; }
            set { m_ArchiverPath = value; }
        }

        public bool CleanUpFiles
        {
            get { return m_CleanUpFiles; }
            set { m_CleanUpFiles = value; }
        }

        /// <summary>
        /// Folder that a copy of the finished zip goes to (created if needed); no copy when empty.
        /// </summary>
        public string ZipCopyDirectory
        {
            get { return m_ZipCopyDirectory; }
            set { m_ZipCopyDirectory = value; }
        }

        /// <summary>
        /// File names (lower case, no folder) of the assets that PackageMethod.eIndividualBars packs
        /// into BARs of their own.
        /// </summary>
        [Browsable(false)]
        public List<string> IndividualBarSource
        {
            get { return m_IndividualBarSource; }
        }

        /// <summary>
        /// Folder the zip is written to instead of the archive folder (created if needed).
        /// </summary>
        public string ZipOutputDirectory
        {
            get { return m_ZipOutputDirectory; }
            set { m_ZipOutputDirectory = value; }
        }

        /// <summary>
        /// Packager.Create removes the archive folder (BARs, maps, manifest, staging) once the zip is written.
        /// </summary>
        public bool DeleteArchive
        {
            get { return m_DeleteArchive; }
            set { m_DeleteArchive = value; }
        }
    }
}
