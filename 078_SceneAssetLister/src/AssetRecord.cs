using System;
using System.Collections.Generic;
using System.Linq;
using AssetPackager;
using System.IO;
using System.Xml.Serialization;

namespace SceneAssetLister
{
    /// <summary>
    /// One row per asset reference found in a model. XmlSerializer writes the public read/write
    /// properties, so each one needs its setter.
    /// </summary>
    public class AssetRecord
    {
        private string m_assetPath;
        private string m_mdlPath;

        private string m_assetName;
        private string m_mdlName;

        private string m_assetType;

        /// <summary>
        /// For serialization/xml, etc.
        /// </summary>
        public AssetRecord()
        {

        }

        /// <summary>
        /// Keep replacing the specified string until it is no longer present...
        /// This is because string.Replace makes only a single pass.
        /// So the 'find' can still exist as the result of a previous call to Replace.
        /// </summary>
        public static string ForceReplace(string path, string find, string replace)
        {
            /* 
             * If the replacement itself contains the string we are looking for,
             * replacing it again and again would never end.
             * Alternative solution would be to go letter by letter and decide
             * how many letters to skip, but this way is easier.
             * */
            if (replace.Contains(find)) return path;

            while (true == path.Contains(find)) path = path.Replace(find, replace);

            // Example: "a///b" becomes "a//b" after one Replace pass and "a/b" after the second.
            return path;
        }

        /// <summary>
        /// We explicitly convert Windows paths to Unix/Universal paths here.
        /// This is because the Windows paths can have arbitrary numbers of forward or backwards slashes.
        /// So we make them universal, lower and cut out the double slashes.
        /// </summary>
        public static string GetNormalisedPath(string path)
        {
            // Windows paths have backslashes in them, we need to transform them to forward slashes.
            // A backslash in a char literal has to be escaped,
            // so '\\' is a single backslash char.
            path = path.Replace('\\', '/');

            // Lower-casing makes paths that differ only in letter case compare equal, as Windows
            // treats them.
            path = path.ToLower();

            // This has to run after backslashes become slashes, so mixed runs such as "\/" also
            // collapse to one slash.
            path = ForceReplace(path, "//", "/");

            return path;
        }

        public AssetRecord(string assetPath, string mdlPath)
        {
            assetPath = GetNormalisedPath(assetPath);

            mdlPath = GetNormalisedPath(mdlPath);

            // Name is the text after the last slash, so the paths are normalised before this.
            FileInfo fiAsset = new FileInfo(assetPath);
            FileInfo fiMdl = new FileInfo(mdlPath);

            m_assetPath = assetPath;
            m_assetName = fiAsset.Name;

            m_mdlPath = mdlPath;
            m_mdlName = fiMdl.Name;

            // FullName resolves a relative path against the current directory before the type
            // lookup.
            m_assetType = AssetPackager.AssetSorter.GetAssetType(fiAsset.FullName);

        }

        public string AssetPath
        {
            get { return m_assetPath; }
            set { m_assetPath = value; }
        }

        public string MdlPath
        {
            get { return m_mdlPath; }
            set { m_mdlPath = value; }
        }

        public string AssetType
        {
            get { return m_assetType; }
            set { m_assetType = value; }
        }

        public string AssetName
        {
            get { return m_assetName; }
            set { m_assetName = value; }
        }

        public string MdlName
        {
            get { return m_mdlName; }
            set { m_mdlName = value; }
        }

    }

    /// <summary>
    /// Records are kept in the order the models and their resources are read. Duplicates across
    /// models are kept.
    /// </summary>
    public class AssetRecords
    {
        List<AssetRecord> m_records = new List<AssetRecord>();

        public List<AssetRecord> Records
        {
            get { return m_records; }
        }

        public void AddMdlFilesUnder(string directory)
        {
            DirectoryInfo di = new DirectoryInfo(directory);
            // This searches recursively. It throws if the directory does not exist or the path is
            // empty.
            FileInfo[] files = di.GetFiles("*.mdl", System.IO.SearchOption.AllDirectories);

            //filter files to remove any that have the string "pc.mdl" at the end.
            List<FileInfo> nonPcFiles = new List<FileInfo>();

            foreach( FileInfo fi in files )
            {
                // The match ignores case and skips any file name ending in "pc.mdl", not only a
                // separate "pc" suffix.
                if (fi.FullName.ToLower().EndsWith("pc.mdl")) continue;
                nonPcFiles.Add(fi);
            }

            for (int i = 0; i < nonPcFiles.Count; ++i) {
                FileInfo fi = nonPcFiles[i];
                // The counter starts at 1 so the last line reads "n/n".
                if (Options.Opts.Verbose) Console.WriteLine("Reading file " + (i+1) + "/" + nonPcFiles.Count + ":\t" + fi.FullName);
                ParseMdlAndAddAssets(fi.FullName);
            }

        }

        /// <summary>
        /// The comparison is exact and case-sensitive, so an ignored type must be spelled as the
        /// type lookup returns it.
        /// </summary>
        public static bool StringIsInList(string find, List<string> strs)
        {
            foreach(string s in strs)
            {
                if (find.Equals(s)) return true;
            }

            return false;
        }

        public void ParseMdlAndAddAssets(string mdlPath)
        {
            // we use the resource lister which will give us assets of specified types, which handily is everything
            MDLResourceLister li = new MDLResourceLister(mdlPath);
            li.Analyse();

            AssetRecord ar;
            foreach (string str in li.Resources)
            {
                ar = new AssetRecord(str, mdlPath);

                // The record is built before filtering because the type comes from its
                // constructor.
                if (!StringIsInList(ar.AssetType, Options.Opts.IgnoreTypes)) m_records.Add(ar);
            }
        }

        public void WriteFile(string file)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(List<AssetRecord>));

            // FileMode.Create overwrites any existing file at this path.
            using (FileStream stream = new FileStream( file, FileMode.Create, FileAccess.Write ))
            {
                // The root element is the list itself, holding one element per record.
                serializer.Serialize(stream, m_records);
            }
        }
    }


    public class Options
    {
        /// <summary>
        /// Main and the file walk both read this shared instance, so options must be parsed before
        /// AddMdlFilesUnder runs.
        /// </summary>
        private static Options _opts = new Options();

        public static Options Opts
        {
            get { return Options._opts; }
            set { Options._opts = value; }
        }

        private string _searchRoot = "";
        public string SearchRoot
        {
            get { return _searchRoot; }
            set { _searchRoot = value; }
        }

        private string _outputFile = "";
        public string OutputFile
        {
            get { return _outputFile; }
            set { _outputFile = value; }
        }

        private List<string> _ignoreTypes = new List<string>();
        public List<string> IgnoreTypes
        {
            get { return _ignoreTypes; }
            set { _ignoreTypes = value; }
        }
        private bool _verbose = false;
        public bool Verbose
        {
            get { return _verbose; }
            set { _verbose = value; }
        }

        public void ProcessCommandLine(string[] args)
        {
            for (int i = 0; i < args.Length; ++i)
            {
                // A flag given last gets "" as its value rather than throwing.
                string val = (i + 1 >= args.Length) ? "" : args[i + 1];
                // Every known flag consumes the next argument. An unrecognised argument is skipped
                // on its own.
                switch (args[i])
                {
                    case "-searchroot":
                        _searchRoot = val;
                        ++i;
                        continue;
                    case "-outputfile":
                        _outputFile = val;
                        ++i;
                        continue;
                    case "-ignoretype":
                        // The flag can be repeated, and each value is added. The other flags keep
                        // the last value given.
                        _ignoreTypes.Add(val);
                        ++i;
                        continue;
                    case "-verbose":
                        // Only "1" or "true" turn verbose on. Any other value, including "True",
                        // turns it off.
                        bool boolVal = val.Equals("1") || val.Equals("true");
                        _verbose = boolVal;
                        ++i;
                        continue;
                    default:
                        continue;
                }
            }
        }

        public static void PrintHelp()
        {
            string output = "";
            output += "-searchroot <string>  filename\n";
            output += "-outputfile <string>  filename\n";
            output += "-ignoretype <string>  textures/lightmaps/models\n";
            output += "-verbose    <bool>    1 or 0\n";
            Console.WriteLine(output);
        }
    }

}
