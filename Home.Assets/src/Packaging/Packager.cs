using System.IO;

using AssetPackager;

namespace Home.Assets.Packaging
{
    /// <summary>
    /// One whole packaging run of an object or a scene (the 002 packagers), as a batch build does it:
    /// find the assets, write the BARs, manifest and zip into the archive folder.
    /// </summary>
    public class Packager
    {
        private readonly AssetPackager.AssetPackager m_packager;
        private readonly string m_archiveDir;

        public Packager(AssetPackager.AssetPackager packager, string archiveDir)
        {
            m_packager = packager;
            m_archiveDir = archiveDir;
        }

        public Options Options
        {
            get { return m_packager.Options; }
        }

        public void Create()
        {
            Directory.CreateDirectory(m_archiveDir);
            m_packager.FindAssets();
            m_packager.WriteArchive(m_archiveDir);
            if (Options.DeleteArchive)
            {
                Directory.Delete(m_archiveDir, true);
            }
        }
    }
}
