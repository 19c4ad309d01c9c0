namespace Pridaren.Editors.Selection
{
    /// <summary>A selection that editors and commands share (what a context has selected)</summary>
    public interface ISelectionContext
    {
    }

    public partial class Multiselection<T> : ISelectionContext
    {
    }
}
