using System;
using System.IO;

namespace Home.Core.FileUtils
{
    /// <summary>
    /// Not to be seen.
    /// </summary>
    public class Primer
    {
        private string _primaryWorkingDir;

        /// <summary>
        /// Reading before Initialise throws, so path lookups fail early with a clear message.
        /// </summary>
        internal string PrimaryWorkingDir
        {
            get
            {
                if (_primaryWorkingDir == null)
                {
                    throw new Exception("Working directory not set in FileUtils, please " +
                        "call FileUtils.Primer.Initialise() at the start of your domain app.");
                }

                return _primaryWorkingDir;
            }
            set
            {
                _primaryWorkingDir = value;
            }
        }

        private static Primer m_Instance = new Primer();

        internal static Primer Instance
        {
            get
            {
                return m_Instance;
            }
        }

        /// <summary>
        /// Sets up the initial primary working directory. We use this to avoid having to do const Current directory switching...
        /// </summary>
        public static void Initialise()
        {
            string currentDir = Directory.GetCurrentDirectory();
            if (currentDir == null)
            {
                throw new Exception("Null directories not allowed.");
            }

            if (!Directory.Exists(currentDir))
            {
                throw new Exception("FileUtils initialisation: Working Directory: " + currentDir + " does not exist.");
            }

            // Records the current directory at the time of the call; later directory changes do
            // not affect it.
            m_Instance._primaryWorkingDir = currentDir;
        }

        /// <summary>
        /// Sets the primary working directory to the given folder, for a domain app whose own
        /// folder is not the one to search from.
        /// </summary>
        public static void Initialise(string workingDir)
        {
            if (!Directory.Exists(workingDir))
            {
                throw new Exception("FileUtils initialisation: Working Directory: " + workingDir + " does not exist.");
            }

            m_Instance._primaryWorkingDir = workingDir;
        }

        internal static void ReInit()
        {
            // Replacing the instance clears the old value before setting it again.
            m_Instance = new Primer();
            Initialise();
        }
    }
}
