using System;
using System.IO;
using System.Xml;
using Pridaren.Dom;

namespace SceneEditor
{
    /// <summary>
    /// Reads and writes the models that scenes link, velvabex documents: the built ".mdl" and the
    /// exported ".velvabex" (links relative to the project root, as the scene's). Namespace is the
    /// velvabex schema's target namespace, set when the host loads that schema; a model's root is
    /// read in it, whichever velvabex namespace the file names.</summary>
    public class MdlXmlPersister : DomXmlPersister
    {
        public MdlXmlPersister()
            : base(new XmlResourceResolver(), "mdl")
        {
            Extensions = new[] { "mdl", "velvabex" };
        }

        public static string Namespace { get; set; }

        public override DomObject Read(Stream stream)
        {
            using (XmlReader reader = XmlReader.Create(stream))
            {
                reader.MoveToContent();
                DomMetaElement rootElement = DomSchemaRegistry.GetRootElement(new XmlQualifiedName(reader.LocalName, Namespace));
                if (rootElement == null)
                    throw new InvalidOperationException("Unknown root element");
                return ReadElement(rootElement, reader);
            }
        }
    }
}
