/*
 * Reference points that an object's position can be calculated from.
 */
namespace Pridaren.Games.Editors
{
    public enum PositionCalculation
    {
        Minimum,
        Center,
        BottomCenter,
        PivotPoint,
        SurfacePoint,
        Maximum
    }
}
