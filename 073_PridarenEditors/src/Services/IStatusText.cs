namespace Pridaren.Editors.Services
{
    /// <summary>A text field of the status bar.</summary>
    public interface IStatusText
    {
        string Text { get; set; }
    }
}
