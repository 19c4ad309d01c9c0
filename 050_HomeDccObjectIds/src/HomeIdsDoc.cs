using System.Xml;

using Home.Core;

namespace Home.Dcc.Object.Ids
{
    public class HomeIdsDoc
    {
        // The HomeIdsDoc Lazy loaded
        private static XmlDocument ms_doc;

        // This is how to access the HomeIds document
        public static XmlDocument Get()
        {
            // Read from disk only on the first call; every later call in this process reuses the
            // same parsed document, so edits to the file are not seen until restart.
            if (ms_doc == null)
            {
                string fileName = PathUtils.GetToolsRoot() + "/config/HomeIds.xml";
                ms_doc = new XmlDocument();
                ms_doc.Load(fileName);
            }

            return ms_doc;
        }
    }
}
