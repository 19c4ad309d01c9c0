/*
 * Lists the .dds texture paths named in an atmos file by running the shared text scan in Utils
 * over it.
 */
namespace AssetPackager
{
    public class AtmosResourceLister : AbstractResourceLister
    {
        public AtmosResourceLister(string fileName)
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
