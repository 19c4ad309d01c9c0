// Stand-in for Sce.Atf.FindFileResolver of the Authoring Tools Framework (outside code that no
// registry serves): the XML resolver that the Dom file persisters use by default. It resolves and
// opens URIs as the framework's XmlUrlResolver does.
using System.Xml;

namespace Sce.Atf
{
    /// <summary>Resolves relative URIs against their base and opens files</summary>
    public class FindFileResolver : XmlUrlResolver
    {
    }
}
