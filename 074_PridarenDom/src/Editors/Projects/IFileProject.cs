#region Using Directives


#endregion // Using Directives

namespace Pridaren.Dom.Editors
{
    /// <summary>
    /// Exposes a project's root file folder as a DOM object interface.
    /// </summary>
    public interface IFileProject : IDomObjectInterface
    {
        IFileFolder FileFolder { get; }
    }
}
