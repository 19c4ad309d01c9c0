using System;
using System.IO;
using System.Collections.Generic;

namespace AssetPackager
{
    /// <summary>  Represents an individual file to be packed into a BAR archive.
    ///            </summary>
    public class Asset
    {
        protected string m_Path = null;
        protected string m_Repath = null;
        protected List<Asset> m_Children = null;
        protected string m_ResourceRoot = null;
        
        protected AssetPackager m_Packager = null;

        internal Asset(string sourcePath)
        {
            // Collapses doubled separators before simplifying, so equal files reached by different
            // spellings compare equal in AddChild and as manifest keys.
            m_Path = Home.Core.PathUtils.Simplify(sourcePath.Replace(@"\\", @"\").Replace("//", "/"));
            m_Children = new List<Asset>();
            m_Repath = null;

        }

        /// <summary>
        /// A non-null repath is prefixed to the build-relative path in InGamePath, which moves the
        /// asset to another folder inside the archive.
        /// </summary>
        internal Asset(string sourcePath, string repath)
        {
            m_Path = Home.Core.PathUtils.Simplify(sourcePath.Replace(@"\\", @"\").Replace("//", "/"));
            m_Children = new List<Asset>();
            m_Repath = repath;
        }

        /// <summary>
        /// The base version only reports progress and adds no children. The Packager must be set
        /// before this is called, or m_Packager is null here.
        /// </summary>
        internal virtual void Create()
        {
            m_Packager.OnFindAssetsProgress(string.Format("Processing Asset File {0}", m_Path));
        }

        internal string ResourceRoot
        {
            set { m_ResourceRoot = value; }
        }

        /// <summary>
        /// The known original source file for this asset. Unknown assets should return null.
        /// </summary>
        internal virtual string SourceFile
        {
            get { return null; }
        }

        internal AssetPackager Packager
        {
            set { m_Packager = value; }
        }

        /// <summary> Returns the location on disk where this asset is located. </summary>
        public string Path
        {
            get { return m_Path; }
        }

        /// <summary>  Returns the path that this asset would be in the build directory 
        ///            ready to be written into a BAR archive.  For example, a model would
        ///            be within the models folder for an area.
        /// </summary>
        public string InGamePath
        {
            get
            {
                // The comparison is lowercase, but the substring is cut from the original Path.
                // This assumes the build folder starts the path, so the cut length matches the
                // prefix.
                string buildPath = Home.Core.PathUtils.Simplify(System.IO.Path.Combine(m_ResourceRoot, @"build/")).ToLower();
                // Paths outside the build folder come back whole and unchanged, so they end up in
                // the manifest as absolute disk paths.
                if (Path.ToLower().IndexOf(buildPath) != -1)
                {
                    string inGamePath = Path.Substring(buildPath.Length);
                    if (m_Repath != null)
                    {
                        return Home.Core.PathUtils.Simplify(System.IO.Path.Combine(m_Repath, inGamePath));
                    }
                    else
                    {
                        return inGamePath;
                    }
                }
                else
                    return Path;
            }
        }

        internal string Repath
        {
            set { m_Repath = value; }
        }

        public List<Asset> Children
        {
            get { return m_Children; }
        }

        /// <summary>
        /// Contains uses reference equality on Asset, so two separate assets for the same file are
        /// both kept.
        /// </summary>
        internal void AddChild(Asset childAsset)
        {
            if (!m_Children.Contains(childAsset))
                m_Children.Add(childAsset);
        }

        public bool HasChildren()
        {
            return m_Children.Count>0;
        }
    }
}
