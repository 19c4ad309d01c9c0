using System.Drawing;

namespace Pridaren.Controls.Circuits
{
    /// <summary>
    /// How a grid is drawn behind a circuit and whether elements snap to it</summary>
    public interface IGridSettings
    {
        bool DrawGrid { get; set; }

        Color GridColor { get; set; }

        int HorizontalGridSpacing { get; set; }

        int VerticalGridSpacing { get; set; }

        bool SnapToGrid { get; set; }
    }
}
