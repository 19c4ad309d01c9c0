namespace Pridaren.Editors.Models
{
    /// <summary>A mark a tree shows beside an item's label (source control state).</summary>
    public enum Indicator
    {
        None,
        CheckedIn,
        CheckedOut,
        Locked,
    }
}
