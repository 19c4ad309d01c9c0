namespace Home.Editors.Interfaces
{
    /// <summary>
    /// The context menu a host gives a view; the view only keeps it for the host.
    /// </summary>
    public interface IContextMenu
    {
    }
}
