using System;
using System.IO;
using System.Xml;
using Home.Object;
using Pridaren.Dom;
using Pridaren.Dom.Editors;

namespace Home.ObjectEditor
{
    /// <summary>
    /// The document of one open object: its editor file (editor.oxml in the object folder). The
    /// object's own files are read and written by the object manager.
    /// </summary>
    public class ObjectDocument : DomDocument
    {
        public ObjectDocument(DomCollection collection, ObjectDocumentEditor editor)
            : base(collection, editor)
        {
        }

        /// <summary>Reads the editor file, or makes an empty one for a new object.</summary>
        public static DomCollection CreateCollection(Uri uri)
        {
            if (File.Exists(uri.LocalPath))
            {
                return DomEditor.Repository.ReadCollection(uri);
            }
            return new DomCollection(uri, new XmlQualifiedName("editor", ObjectManager.ms_objectNamespace));
        }
    }
}
