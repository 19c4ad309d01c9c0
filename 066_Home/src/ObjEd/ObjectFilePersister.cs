using Pridaren.Dom;

namespace Home.Object
{
    /// <summary>
    /// Reads and writes object files of one extension (the editor's .oxml) as XML, with resource-root
    /// paths resolved the way the object manager's own xml persister resolves them.
    /// </summary>
    public class ObjectFilePersister : DomXmlPersister
    {
        public ObjectFilePersister(string extension)
            : base(new XmlResourceResolver(), extension)
        {
        }
    }
}
