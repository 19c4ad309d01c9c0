using System;
using System.IO;
using Home.Core;

namespace Home.Dcc.Object
{
    /// <summary>
    /// The modelling program's scene that the objects are edited for: its file, and the id under
    /// which the program is reached through DccComms.
    /// </summary>
    public class SceneInfo
    {
        public SceneInfo(string sceneFile, string dccId)
        {
            SceneFile = sceneFile;
            DccId = dccId;
        }

        public string SceneFile { get; private set; }

        public string DccId { get; private set; }

        public string SceneName { get { return Path.GetFileNameWithoutExtension(SceneFile); } }

        /// <summary>The extension without its dot ("max", "ma", "mb").</summary>
        public string SceneExt { get { return Path.GetExtension(SceneFile).TrimStart('.'); } }

        /// <summary>
        /// A file beside the scene, relative to the project root (forward slashes): for the
        /// scene [project]/art/chair/chair.max, "active.hkx" gives "art/chair/active.hkx".
        /// </summary>
        public string GetRelativeFilename(string fileName)
        {
            string folder = Path.GetDirectoryName(Path.GetFullPath(SceneFile)).Replace('\\', '/');
            string root = Path.GetFullPath(PathUtils.GetProjectRoot()).Replace('\\', '/').TrimEnd('/') + "/";
            if (folder.StartsWith(root, StringComparison.InvariantCultureIgnoreCase))
                folder = folder.Substring(root.Length);
            return (folder.Length == 0) ? fileName : folder + "/" + fileName;
        }
    }
}
