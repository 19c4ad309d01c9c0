namespace Pridaren.Dom.Editors
{
    /// <summary>An object placed at a position on a 2D canvas (aligned and snapped by StandardFormatCommands)</summary>
    public interface IPlaceable
    {
        int Left { get; set; }

        int Top { get; set; }
    }

    /// <summary>A placed object with a size</summary>
    public interface IRectangular : IPlaceable
    {
        int Width { get; set; }

        int Height { get; set; }
    }
}
