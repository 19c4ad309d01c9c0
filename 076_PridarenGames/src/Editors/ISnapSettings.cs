/*
 * Contract for snap settings: vertex snapping, rotate on snap, a read-only snap-from mode and
 * local-axis manipulation.
 */
using Pridaren.VectorMath;
using Pridaren.Games.Viewers;

namespace Pridaren.Games.Editors
{
    public interface ISnapSettings
    {        
        bool SnapVertex { get; set; }
        bool RotateOnSnap { get; set; }
        SnapFromMode SnapFrom { get; }
        bool ManipulateLocalAxis { get; set; }
    }
}
