#region Using Directives


#endregion // Using Directives

namespace Pridaren.Dom.Editors
{
    /// <summary>
    /// A named project whose files sit under ProjectFolder.
    /// </summary>
    public interface IProject : INameable, IDomObjectInterface
    {
        IFileFolder ProjectFolder { get; }
    }
}
