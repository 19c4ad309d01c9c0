using System;
using System.IO;
using System.Xml;

namespace Pridaren.Dom.Editors.Scripting
{
    /// <summary>
    /// Script file 'persister'. This persister performs a non-xml reading and writing of
    /// the script text. It's basically a container of the script text.</summary>
    public class ScriptPersister : DomFilePersister
    {
        public ScriptPersister(params string[] extensions)
            : base(extensions)
        {
        }

        public ScriptPersister(XmlResolver xmlResolver, params string[] extensions)
            : base(xmlResolver, extensions)
        {
        }

        /// <summary>Reads the script file into a DomObject</summary>
        /// <param name="stream">Stream for reading the file</param>
        /// <returns>DomObject for the script</returns>
        public override DomObject Read(Stream stream)
        {
            DomObject root = null;

            // Use stream reader to read file contents as text.
            using (StreamReader reader = new StreamReader(stream))
            {
                string text = reader.ReadToEnd();

                // The root element is looked up by this fixed name and namespace, so the script
                // schema must be registered before any file is read.
                XmlQualifiedName qualifiedName = new XmlQualifiedName("script", "http://www.pridaren.com/scripting/1_0");

                DomMetaElement scriptType = DomSchemaRegistry.GetRootElement(qualifiedName);
                if (scriptType == null)
                {
                    // Without a registered script schema there is no type for the root object, so
                    // reading fails instead of returning null.
                    throw new InvalidOperationException("Unknown root element");
                }

                root = new DomObject(scriptType);
                // The whole file text becomes the root object's value; no parsing or child objects
                // are created.
                root.Value = text;
            }

            return root;
        }

        public override void Write(Stream stream, DomObject rootDomObject)
        {
            // Disposing the writer also closes the caller's stream.
            using (StreamWriter writer = new StreamWriter(stream))
            {
                // A value that is not a string gives null, and writing null writes nothing,
                // leaving an empty file.
                string text = rootDomObject.Value as string;
                writer.Write(text);
            }
        }
    }
}
