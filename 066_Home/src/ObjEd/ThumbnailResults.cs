using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace Home.Object
{
    /// <summary>
    /// Used to store a list of Paths to user to make thumbnails.
    /// The paths are stored by language, and given in the following
    /// order: Small, Large, Maker.</summary>
    public class ThumbnailResults
    {
        /// <summary>
        /// kNumTypes is the slot count, not a type: each language array is sized by it and the
        /// relative/absolute loops run up to it.
        /// </summary>
        private enum ThumbnailType { kSmall, kLarge, kMaker, kNumTypes }
        private Dictionary<string, string[]> m_paths;
        private Uuid m_uuid;

        /// <summary>
        /// Default empty constructor</summary>
        public ThumbnailResults()
        {
            // Every supported language gets its own three-slot array up front. The getters and
            // setters can then index any supported language directly. Any other language throws
            // KeyNotFoundException.
            m_paths = new Dictionary<string, string[]>();
            foreach (string lang in ObjectManager.SupportedLanguages)
            {
                // Slots start null, meaning no thumbnail for that type yet.
                m_paths.Add(lang, new string[(int)ThumbnailType.kNumTypes]);
            }
        }

        /// <summary>
        /// Copy Constructor from an existing ODC.
        /// Used when the user requests to update ODC thumbnails.</summary>
        /// <param name="odc">ODC off which to base the thumbnails</param>
        public ThumbnailResults(Odc odc)
            : this()
        {
            // Set the unique inventory resource identifier
            m_uuid = new Uuid(odc.Uuid);

            // Copy over exisiting thumbnails for each language
            foreach (OdcData data in odc.OdcData)
            {
                // Entries whose language is not supported are ignored, since only supported
                // languages have arrays.
                if (m_paths.ContainsKey(data.Language))
                {
                    // Update the existing record
                    m_paths[data.Language][(int)ThumbnailType.kSmall] = data.SmallImage;
                    m_paths[data.Language][(int)ThumbnailType.kLarge] = data.LargeImage;
                    m_paths[data.Language][(int)ThumbnailType.kMaker] = data.MakerImage;
                }
            }
        }

        /// <summary>
        /// List of paths, accessed by supported languages and stored as arrays of strings</summary>
        public Dictionary<string, string[]> Paths
        {
            // This returns the live dictionary, so callers' changes to the arrays change this
            // object.
            get { return m_paths; }
        }

        /// <summary>
        /// Gets the path to an existing small image</summary>
        /// <param name="lang">Language to retreive image from</param>
        /// <returns>Path string</returns>
        public string GetSmallImagePath(string lang)
        {
            return m_paths[lang][(int)ThumbnailType.kSmall];
        }

        /// <summary>
        /// Gets the path to an existing large image</summary>
        public string GetLargeImagePath(string lang)
        {
            return m_paths[lang][(int)ThumbnailType.kLarge];
        }

        /// <summary>
        /// Gets the path to an existing maker image</summary>
        public string GetMakerImagePath(string lang)
        {
            return m_paths[lang][(int)ThumbnailType.kMaker];
        }

        /// <summary>
        /// Sets the path to an existing small image</summary>
        /// <param name="lang">Language</param>
        /// <param name="path">File Path</param>
        public void SetSmallImagePath(string lang, string path)
        {
            // A null language means the path is written to the slot of every supported language.
            if (lang == null)
            {
                // Overwrite paths for all languages
                foreach (string l in ObjectManager.SupportedLanguages)
                {
                    if (m_paths[l] != null)
                    {
                        m_paths[l][(int)ThumbnailType.kSmall] = path;
                    }
                }
            }
            else
            {
                // Overwrite only the specified language
                m_paths[lang][(int)ThumbnailType.kSmall] = path;
            }
        }

        /// <summary>
        /// Sets the path to an existing large image</summary>
        /// <param name="lang">Language</param>
        /// <param name="path">File Path</param>
        public void SetLargeImagePath(string lang, string path)
        {
            if (lang == null)
            {
                // Overwrite paths for all languages
                foreach (string l in ObjectManager.SupportedLanguages)
                {
                    m_paths[l][(int)ThumbnailType.kLarge] = path;
                }
            }
            else
            {
                // Overwrite only the specified language
                m_paths[lang][(int)ThumbnailType.kLarge] = path;
            }
        }

        /// <summary>
        /// Sets the path to an existing maker image</summary>
        /// <param name="lang">Language</param>
        /// <param name="path">File Path</param>
        public void SetMakerImagePath(string lang, string path)
        {
            if (lang == null)
            {
                // Overwrite paths for all languages
                foreach (string l in ObjectManager.SupportedLanguages)
                {
                    m_paths[l][(int)ThumbnailType.kMaker] = path;
                }
            }
            else
            {
                // Overwrite only the specified language
                m_paths[lang][(int)ThumbnailType.kMaker] = path;
            }
        }

        /// <summary>
        /// Encodes all thumbnaul paths relative to their build root</summary>
        public void MakePathsRelative()
        {
            // Only supported languages are converted, and every slot is passed through the marker.
            // Null slots stay null.
            foreach (string lang in ObjectManager.SupportedLanguages)
            {
                for (int type = 0; type < (int)ThumbnailType.kNumTypes; type++)
                {
                    m_paths[lang][type] =
                        ThumbnailResults.AddBuildRootMarker(m_paths[lang][type],
                        ObjectManager.BuildFolder);
                }
            }
        }

        /// <summary>
        /// Decodes thumbnails paths from their original encoded state relative to
        /// a build root to their absolute state (for use at run-time)</summary>
        public void MakePathsAbsolute()
        {
            foreach (string lang in ObjectManager.SupportedLanguages)
            {
                for (int type = 0; type < (int)ThumbnailType.kNumTypes; type++)
                {
                    m_paths[lang][type] =
                        ThumbnailResults.RemoveBuildRootMarker(m_paths[lang][type],
                        ObjectManager.BuildFolder);
                }
            }
        }

        /// <summary>
        /// Makes the specified path relative to a given build root;
        /// a null or empty path is returned unchanged</summary>
        /// <param name="path">Path to encode</param>
        /// <param name="buildRoot">Build root of the project</param>
        /// <returns>Path encoded relative to the build root, or the unchanged null or empty path</returns>
        public static string AddBuildRootMarker(string path, string buildRoot)
        {
            // Null stays null so unset thumbnail slots survive a relative/absolute round trip.
            if (path == null)
            {
                return null;
            }

            // An empty path is also returned unchanged, without a marker.
            if (path != null && path.Length > 0)
            {
                // Both sides are normalised and lower-cased before taking the difference, so case
                // differences in the root do not matter. The stored relative part is therefore
                // always lower case.
                string buildRootLower = Home.Core.PathUtils.GetNormalizedPath(buildRoot).ToLower();
                string pathLower = Home.Core.PathUtils.GetNormalizedPath(path).ToLower();
                // The marker is put in front of the root-relative remainder. RemoveBuildRootMarker
                // swaps it back for the build root.
                path = "[BUILD_ROOT]" + Home.Core.PathUtils.GetRelativeDifference(
                    buildRootLower, pathLower);
            }

            return path;
        }

        /// <summary>
        /// Makes the sepcified path absolute from a given build root
        /// or returns null if the path is missing </summary>
        /// <param name="path">Path to decode</param>
        /// <param name="buildRoot">Build root of the project</param>
        /// <returns>Absolute path, or null</returns>
        public static string RemoveBuildRootMarker(string path, string buildRoot)
        {
            if (path == null)
            {
                return null;
            }
            // The root is lower-cased to match the lower-case text that AddBuildRootMarker stored.
            // Text without the marker is returned as is.
            return path.Replace("[BUILD_ROOT]", buildRoot.ToLower());
        }
    }

    /// <summary>
    /// Universal Unique resource Identifier for use with inventory.</summary>
    public class Uuid
    {
        private System.Guid m_guid;

        /// <summary>
        /// Create a new random UUID.</summary>
        /// <returns>UUID generated</returns>
        public static Uuid NewUuid()
        {
            return new Uuid( System.Guid.NewGuid() );
        }

        /// <summary>
        /// Constructor. Use Uuid.NewUuid() to create UUIDs.</summary>
        /// <param name="uuid">Uuid as string either with dashes or without</param>
        public Uuid(string uuid)
        {
            // Remove dashes since we only get those from the XML files
            string guid = uuid.Replace("-", "");

            // The string reaches this line as 32 bare hex digits, which System.Guid accepts.
            // Dashes in either grouping are gone by then.
            m_guid = new System.Guid(guid);
        }

        /// <summary>
        /// Constructor.</summary>
        /// <param name="guid"><see cref="System.Guid"/></param>
        private Uuid(System.Guid guid)
        {
            m_guid = guid;
        }

        /// <summary>
        /// Convert this Uuid to a System.Guid </summary>
        /// <returns><see cref="System.Guid"/> equivalenet of this Uuid</returns>
        public System.Guid ToGuid()
        {
            return m_guid;
        }

        /// <summary>
        /// Returns a string representation of the UUID</summary>
        /// <returns>Upper-case string representation of this UUID</returns>
        public override string ToString()
        {                           // Four groups:  8  -  8  -  8  -   8
            // The default Guid text is taken, its dashes are stripped, and the 32 hex digits are
            // regrouped as four blocks of eight. For example, 0123abcd-ef01-2345-6789-0123456789ab
            // becomes 0123ABCD-EF012345-67890123-456789AB.
            string uuid = m_guid.ToString();
            uuid = uuid.Replace("-", "");
            string strFinal = uuid.Substring(0, 8) + "-" +
                               uuid.Substring(8, 8) + "-" +
                               uuid.Substring(16, 8) + "-" +
                               uuid.Substring(24, 8);
            // Upper case gives one canonical text, which Equals and GetHashCode depend on.
            return strFinal.ToUpper();
        }

        /// <summary>
        /// Compares by string representation</summary>
        public override bool Equals(object obj)
        {
            // Any object whose ToString gives the same text counts as equal, not only another
            // Uuid.
            return obj != null && obj.ToString() == ToString();
        }

        /// <summary>
        /// Hash code of the string representation, consistent with Equals</summary>
        public override int GetHashCode()
        {
            // The hash is taken from the same canonical string as Equals, so equal values hash
            // alike.
            return ToString().GetHashCode();
        }

        /// <summary>
        /// Is the specified string a valid uuid</summary>
        /// <param name="uuid">string to test</param>
        /// <returns>True if string is valid uuid</returns>
        public static bool IsValid(string uuid)
        {
            // The pattern has no anchors and allows .* on both sides, so a match anywhere inside
            // the string is enough. It expects the four-groups-of-eight form, with optional
            // braces.
            string pattern = @".*(?<uuid>(\{){0,1}[0-9a-fA-F]{8}\-[0-9a-fA-F]{8}\-[0-9a-fA-F]{8}\-[0-9a-fA-F]{8}(\}){0,1}?).*";

            System.Text.RegularExpressions.Regex rx = new System.Text.RegularExpressions.Regex(pattern);
            // Regex.Match throws ArgumentNullException on a null string.
            System.Text.RegularExpressions.Match match = rx.Match(uuid);

            if (match.Success == true)
            {
                return true;
            }

            return false;
        }
    }
}
