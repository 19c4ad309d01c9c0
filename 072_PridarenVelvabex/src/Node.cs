using Pridaren.Dom;
using Pridaren.Pipelines.Geometry;

namespace Pridaren.Velvabex
{
    /// <summary>
    /// A node of a velvabex scene</summary>
    public class Node : DomObjectInterface, INode
    {
        internal static void InitMetadata(DomSchema schema)
        {
            Type = schema.GetComplexType("nodeType");
            NameAttribute = Type.GetAttribute("name");
        }

        internal static DomComplexType Type;
        internal static DomMetaAttribute NameAttribute;
    }
}
