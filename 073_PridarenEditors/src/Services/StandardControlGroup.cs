namespace Pridaren.Editors.Services
{
    /// <summary>Where the host docks a registered control.</summary>
    public enum StandardControlGroup
    {
        Left,
        Left1,
        Hierarchy,
        Right,
        Top,
        Bottom,
        BottomLeft,
        Center,
        CenterPermanent,
        Document,
    }
}
