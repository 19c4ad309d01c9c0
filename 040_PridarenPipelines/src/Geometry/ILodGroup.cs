using System.Collections.Generic;
using Pridaren.VectorMath;

namespace Pridaren.Pipelines.Geometry
{
    /// <summary>A level-of-detail group: its nodes, one shown per range between the thresholds (distances from the eye).</summary>
    public interface ILodGroup
    {
        IList<float> Thresholds { get; }
        Box BoundingBox { get; }
    }
}
