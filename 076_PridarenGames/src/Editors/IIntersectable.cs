using Pridaren.Dom;

namespace Pridaren.Games.Editors
{
    /// <summary>
    /// Defines a set of interface methods for intersectable geometric primitives
    /// </summary>
    public interface IIntersectable : Pridaren.Dom.Rendering.IIntersectable
    {

        /// <summary>
        /// Intersects the specified IRenderObject with the Ray
        /// </summary>
        /// <param name="ray">The ray.</param>
        /// <param name="backfaceCull">if set to <c>true</c> [backface cull].</param>
        /// <param name="intersectionPoint">The intersection point.</param>
        /// <returns></returns>
        bool IntersectRay(Pridaren.VectorMath.Ray3F ray, bool backfaceCull, out Pridaren.VectorMath.Vec3F intersectionPoint);
        /// <summary>
        /// Same test as the overload above, but also reports the vertex nearest the intersection
        /// through nearestVert and the surface normal there through normal.
        /// </summary>
        bool IntersectRay(Pridaren.VectorMath.Ray3F ray, bool backfaceCull, out Pridaren.VectorMath.Vec3F intersectionPoint, out Pridaren.VectorMath.Vec3F nearestVert, out Pridaren.VectorMath.Vec3F normal);
      
    }
}
