/*
 * Lists the .dds texture paths named in an ocean file's text, reusing the shared scan in Utils.
 */
namespace AssetPackager
{
    internal class OceanResourceLister : AbstractResourceLister
    {
        public OceanResourceLister(string fileName)
            : base(fileName)
        {
        }

        public override void Analyse()
        {
            foreach (string str in Utils.ScanFileForTextures(m_SourcePath))
            {
                m_ResourceList.Add(str);
            }
        }
    }
}
