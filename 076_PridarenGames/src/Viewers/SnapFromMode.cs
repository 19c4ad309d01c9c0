/*
 * Points an object snaps from; Center is an alias of BoundingBoxCenter.
 */
namespace Pridaren.Games.Viewers
{
    public enum SnapFromMode
    {
        Pivot,
        Origin,
        BottomCenter,
        BoundingBoxCenter,
        Center = BoundingBoxCenter
    }
}
