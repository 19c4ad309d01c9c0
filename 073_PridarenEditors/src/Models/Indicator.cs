namespace Pridaren.Editors.Models
{
    /// <summary>A mark a tree shows beside an item's label (source control state).</summary>
    public enum Indicator
    {
        None,
        CheckedIn,
        CheckedOut,
        Locked,
        SourceCheckedIn = CheckedIn,
        SourceCheckedOut = CheckedOut,
        // checked out by another user: locked for this one
        SourceCheckedOutOther = Locked,
    }
}
