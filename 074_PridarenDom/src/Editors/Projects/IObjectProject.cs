#region Using Directives


#endregion // Using Directives

namespace Pridaren.Dom.Editors
{
    /// <summary>
    /// Exposes the root object folder; ProjectLister binds only to documents whose root supports
    /// this interface.
    /// </summary>
    public interface IObjectProject : IDomObjectInterface
    {
        IObjectFolder ObjectFolder { get; }
    }
}
