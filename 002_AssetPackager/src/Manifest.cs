/*
 * Records every file of a package together with its hash. Archived assets are keyed by in-game
 * path and other files by full source path, and the record is read and written as XML.
 * AddAllAssets walks each asset tree, AddNonAsset adds loose files, and FindEntry looks entries up
 * by those same keys. The single hashtable is exposed as two serialized arrays split by the InBAR
 * flag. That flag is not itself written, so loading restores it from the array each entry came
 * from. Version strings come from the global config on every read, and the package type is deduced
 * whenever SourceFile is set.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using System.IO.Compression;

namespace AssetPackager
{
    public class Manifest
    {
        private Hashtable m_MFEHash;
        private string m_SourceFile;
        private string m_ResourceRoot;
        private string m_BARFile;
        private PackageAssetType m_Type;

        /// <summary>
        /// Always reports the global config value; the empty setter lets XmlSerializer include the
        /// property, and any loaded value is dropped.
        /// </summary>
        public string HdkVersion
        {
            get { return Home.Core.Config.Instance.HdkVersion; }
            set { }
        }

        public string HomeVersion
        {
            get { return Home.Core.Config.Instance.HomeVersion; }
            set {}
        }

        public string SourceFile
        {
            get { return m_SourceFile; }
            // Setting the source file also resets PackageType, overwriting any earlier PackageType
            // assignment.
            set 
            { 
                m_SourceFile = value;
                // deduce type
                m_Type = DeduceTypeFromSourceFile(value);
            }
        }

        public PackageAssetType PackageType
        {
            get { return m_Type; }
            set { m_Type = value; }
        }
        // readonly	
        public int FileCount
        {
            // Counts all entries, in and out of the BAR; the setter discards any value read back
            // from XML.
            get { return m_MFEHash.Values.Count; }
            set { }
        }
        public string ResourceRoot
        {
            get { return m_ResourceRoot; }
            set { m_ResourceRoot = value; }
        }

        public string BARFile
        {
            get { return m_BARFile; }
            // Only the file name is kept, e.g. c:/out/area.bar becomes area.bar.
            set { m_BARFile = Path.GetFileName(value); }
        }

        [XmlIgnore]
        public ManifestFileEntry[] AllEntries
        {
            get
            {
                ManifestFileEntry[] entries = new ManifestFileEntry[m_MFEHash.Values.Count];
                m_MFEHash.Values.CopyTo(entries, 0);
                return entries;
            }
            // The setter merges by Path, replacing any entry with the same Path and leaving the
            // others in place.
            set
            {
                foreach(ManifestFileEntry mfe in value)
                {
                    m_MFEHash[mfe.Path] = mfe;
                }
            }
        }

        [XmlArray]
        [XmlArrayItem(ElementName = "Entry")]
        public ManifestFileEntry[] BAREntries
        {
            // Entries flagged InBAR, in hashtable order, which need not match insertion order.
            get
            {
                List<ManifestFileEntry> entries = new List<ManifestFileEntry>();
                foreach (ManifestFileEntry mfe in m_MFEHash.Values)
                {
                    if (mfe.InBAR)
                        entries.Add(mfe);
                }
                return entries.ToArray();
            }
            set
            {
                // InBAR is not written to XML, so loading sets it from the array the entry was
                // read into.
                foreach (ManifestFileEntry mfe in value)
                {
                    mfe.InBAR = true;
                    m_MFEHash[mfe.Path] = mfe;
                }
            }
        }

        [XmlArray]
        [XmlArrayItem(ElementName = "Entry")]
        public ManifestFileEntry[] NonBAREntries
        {
            get
            {
                List<ManifestFileEntry> entries = new List<ManifestFileEntry>();
                foreach (ManifestFileEntry mfe in m_MFEHash.Values)
                {
                    if (!mfe.InBAR)
                        entries.Add(mfe);
                }
                return entries.ToArray();
            }
            set
            {
                foreach (ManifestFileEntry mfe in value)
                {
                    // Entries loaded through this array are marked as outside the BAR.
                    mfe.InBAR = false;
                    m_MFEHash[mfe.Path] = mfe;
                }
            }
        }

        /// <summary>Default constructor. Shouldn't be used - only for serialization.</summary>
        private Manifest()
        {
            // Starts with an empty table and Unknown type, which the public constructor then
            // refines through SourceFile.
            m_MFEHash = new Hashtable();
            m_Type = PackageAssetType.Unknown;
        }

        /// <summary>Constructs the Manifest based on the source file.</summary>
        public Manifest(string srcFile)
            : this()
        {
            SourceFile = srcFile;
        }

        /// <summary>
        /// Extension tests are case-sensitive, and package.xml is compared with the whole string,
        /// so a full path ending in package.xml gives Unknown; e.g. area.scene gives Scene and
        /// item.oxml gives Object.
        /// </summary>
        private PackageAssetType DeduceTypeFromSourceFile(string fileName)
        {
            PackageAssetType type = PackageAssetType.Unknown;
            if (Path.GetExtension(fileName) == ".scene")
            {
                type = PackageAssetType.Scene;
            }
            if (Path.GetExtension(fileName) == ".oxml")
            {
                type = PackageAssetType.Object;
            }
            else if(fileName == "package.xml") 
            {
                type = PackageAssetType.Script;
            }
            return type;
        }

        /// <summary>Adds all of the assets to the manifest's file list.</summary>
        /// <param name="assetList">List of assets to an asset.</param>
        public void AddAllAssets(List<Asset> assetList)
        {
            foreach (Asset asset in assetList)
            {
                AddAssetRecursive(asset);
            }
        }

        public void AddNonAsset(string fileName)
        {
            // Null or empty names are ignored; otherwise the full path is the key while Name keeps
            // only the file name.
            if (fileName == null || fileName == string.Empty) return;

            Home.Core.Hash.Hash h = Home.Core.Hash.Hash.FromFile(fileName);
            string filename = Path.GetFileName(fileName);

            ManifestFileEntry m = new ManifestFileEntry();
            m.Name = filename;
            m.HashValue = h;
            m.InBAR = false;
            m.Path = fileName;
            // A second call with the same path keeps the first entry, though the file is still
            // hashed.
            if (!m_MFEHash.Contains(fileName))
                m_MFEHash.Add(fileName, m);
        }

        private void AddAssetRecursive(Asset asset)
        {
            // The hash comes from the file on disk, but the key, Name and Path all use the in-game
            // path.
            Home.Core.Hash.Hash h = Home.Core.Hash.Hash.FromFile(asset.Path);
            ManifestFileEntry m = new ManifestFileEntry();
            m.Name = asset.InGamePath;
            m.HashValue = h;
            m.InBAR = true;
            m.Path = asset.InGamePath;
            // An asset already present under its in-game path keeps its first entry, yet its
            // children are still walked.
            if(!m_MFEHash.Contains(asset.InGamePath))
                m_MFEHash.Add(asset.InGamePath, m);

            foreach (Asset child in asset.Children)
            {
                AddAssetRecursive(child);
            }
        }

        /// <summary>Returns a matching ManifestFileEntry otherwise returns null</summary>
        /// <param name="name">Name of a file to search for</param>
        /// <returns>ManifestFileEntry if found, null if not.</returns>
        internal ManifestFileEntry FindEntry(string name)
        {
            ManifestFileEntry ret = null;
            // The Hashtable indexer returns null for a missing key; keys are in-game paths for
            // assets and full paths for non-assets.
            ret = (ManifestFileEntry)m_MFEHash[name];
            return ret;
        }

        /// <summary>This does NOT write a checksum. This should be particularly useful for debugging.</summary>
        /// <param name="outPath">Location on disk to write the manifest to.</param>
        public void Write(string outPath)
        {
            // FileMode.Create replaces any existing file at outPath.
            using (FileStream fs = new FileStream(outPath, FileMode.Create))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(Manifest));
                serializer.Serialize(fs, this);
            }
        }

        /// <summary>Loads a manifest from disk.</summary>
        public static Manifest Load(string filePath)
        {
            Manifest m = null;
            // FileMode.Open throws when the file does not exist.
            using (FileStream fs = new FileStream(filePath, FileMode.Open))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(Manifest));
                m = (Manifest)serializer.Deserialize(fs);
            }
            return m;
        }
    }
}
