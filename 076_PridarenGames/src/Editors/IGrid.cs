/*
 * Contract for an editor grid with size, subdivisions, height, visibility and an axis frame, plus
 * a snap switch, point snapping and projection of an x, y pair through a camera to a 3D point.
 */
using Pridaren.Graphics;
using Pridaren.VectorMath;

using Pridaren.Dom;

namespace Pridaren.Games.Editors
{
    public interface IGrid : IDomObjectInterface
    {
        float Size { get; set; }
        int Subdivisions { get; set; }
        float Height { get; set; }
        bool Visibility { get; set; }
        Matrix4F AxisSystem { get; set; }        

        bool Snap { get; set; }

        Vec3F SnapPoint(Vec3F pt);

        Vec3F Project(float x, float y, Camera camera);
    }
}
