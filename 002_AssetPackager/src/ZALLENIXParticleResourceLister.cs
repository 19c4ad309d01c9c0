/*
 * Lists the .dds texture paths named in a particle effect file's text, reusing the shared scan in
 * Utils.
 */
namespace AssetPackager
{
    internal class ZALLENIXParticleResourceLister : AbstractResourceLister
    {
        public ZALLENIXParticleResourceLister(string fileName)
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
