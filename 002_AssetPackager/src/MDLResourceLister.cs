/*
 * Collects .dds texture paths named in a model file; the constructor starts an empty list that
 * Analyse fills from the shared text scan.
 */
using System.Collections.Generic;

namespace AssetPackager
{
    public class MDLResourceLister : AbstractResourceLister
    {
        public MDLResourceLister(string fileName)
            : base(fileName)
        {
            m_ResourceList = new List<string>();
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
