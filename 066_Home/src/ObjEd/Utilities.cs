using System.IO;

namespace Home.Object
{
    /// <summary>Path checks for the files an object uses.</summary>
    public static class Utilities
    {
        /// <summary>Whether the file lies inside the build folder (resources are kept relative to it).</summary>
        public static bool IsPathUnderBuildFolder(string path)
        {
            string full = Home.Core.PathUtils.Simplify(Path.GetFullPath(path)).ToLower();
            string build = Home.Core.PathUtils.Simplify(Path.GetFullPath(ObjectManager.BuildFolder)).ToLower();
            return full.StartsWith(build.TrimEnd('/', '\\'));
        }
    }
}
