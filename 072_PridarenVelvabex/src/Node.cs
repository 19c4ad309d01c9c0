using Pridaren.Dom;
using Pridaren.Pipelines.Geometry;

namespace Pridaren.Velvabex
{
    /// <summary>
    /// A node of a velvabex scene (LodGroup.Nodes gives them)</summary>
    public class Node : DomObjectInterface, INode
    {
        internal static void InitMetadata(DomSchema schema)
        {
            Type = schema.GetComplexType("nodeType");
        }

        internal static DomComplexType Type;
    }
}
