using Pridaren.Dom;

namespace Pridaren.Pipelines.Geometry
{
    /// <summary>A node of a geometry scene (a plug-in's view of its node type).</summary>
    public interface INode : IDomObjectInterface
    {
    }
}
