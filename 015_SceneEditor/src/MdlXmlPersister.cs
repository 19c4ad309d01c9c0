using Pridaren.Dom;

namespace SceneEditor
{
    /// <summary>
    /// Reads and writes the built models (".mdl"), velvabex documents: Namespace is the velvabex
    /// schema's target namespace, set when the host loads that schema.</summary>
    public class MdlXmlPersister : DomXmlPersister
    {
        public MdlXmlPersister()
            : base("mdl")
        { }

        public static string Namespace { get; set; }
    }
}
