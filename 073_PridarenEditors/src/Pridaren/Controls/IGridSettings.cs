namespace Pridaren.Controls
{
    /// <summary>The grid of a drawing control: the spacing that objects snap and align to</summary>
    public interface IGridSettings
    {
        int HorizontalGridSpacing { get; set; }

        int VerticalGridSpacing { get; set; }
    }

    /// <summary>A plug-in that gives the grid settings of its drawing control</summary>
    public interface IGridSettingsProvider
    {
        IGridSettings GridSettings { get; }
    }
}
