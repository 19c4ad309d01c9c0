using System.Collections.Generic;
using System.IO;

using AssetPackager;

namespace Home.Assets.Packaging
{
    /// <summary>
    /// Makes the packager for an object or a scene, zipping into its archive folder.
    /// </summary>
    public static class Factory
    {
        /// <param name="objectFile">The object's object.xml.</param>
        /// <param name="buildRoot">The build folder under the resource root.</param>
        /// <param name="archiveDir">Folder the BARs, manifest and zip are written to.</param>
        /// <param name="findProgress">Told each asset found, or null.</param>
        /// <param name="archiveProgress">Told each step (and error) of writing, or null.</param>
        /// <param name="zipCopyDirectory">Folder a copy of the zip goes to, or null.</param>
        /// <param name="addSource">Zip the assets' source files too.</param>
        public static Packager CreateObjectPackager(string objectFile, string buildRoot, string archiveDir, OnAssetFindProgressDelegate findProgress,
            OnAssetFindProgressDelegate archiveProgress, string zipCopyDirectory, bool addSource)
        {
            return Create(new ObjectPackager(objectFile, ResourceRoot(buildRoot)), archiveDir, findProgress, archiveProgress, zipCopyDirectory, addSource);
        }

        /// <param name="individualBarSource">File names of the assets to get BARs of their own, or null for one BAR.</param>
        public static Packager CreateScenePackager(string sceneFile, string buildRoot, string archiveDir, OnAssetFindProgressDelegate findProgress,
            OnAssetFindProgressDelegate archiveProgress, string zipCopyDirectory, bool addSource, List<string> individualBarSource)
        {
            Packager packager = Create(new ScenePackager(sceneFile, ResourceRoot(buildRoot)), archiveDir, findProgress, archiveProgress, zipCopyDirectory, addSource);
            if (individualBarSource != null)
            {
                packager.Options.PackageMethod = PackageMethod.eIndividualBars;
                packager.Options.IndividualBarSource.AddRange(individualBarSource);
            }
            return packager;
        }

        private static string ResourceRoot(string buildRoot)
        {
            return Path.GetDirectoryName(buildRoot.TrimEnd('/', '\\'));
        }

        private static Packager Create(AssetPackager.AssetPackager packager, string archiveDir, OnAssetFindProgressDelegate findProgress,
            OnAssetFindProgressDelegate archiveProgress, string zipCopyDirectory, bool addSource)
        {
            packager.OnAssetFindProgress += findProgress;
            packager.OnArchiveProgress += archiveProgress;
            packager.Options.CleanUpFiles = true;
            packager.Options.ZipCopyDirectory = zipCopyDirectory;
            packager.Options.AddSource = addSource;
            return new Packager(packager, archiveDir);
        }
    }
}
