using Pridaren.Dom;
namespace SceneEditor.Internal
{
    /// <summary>
    /// This interface denotes children that should be protected when deletes
    /// are issued from a parental method (eg. collection.RemoveChild(child))
    /// This is handy if you want to prevent your children from being deleted
    /// but still wish to provide a mechanism for parental deletes
    /// </summary>
    internal interface IProtectedChildren : IDomObjectInterface
    {
        /// <summary>
        /// Return false to keep a child when its parent removes it; deletes made directly on the
        /// child are not covered by this check.
        /// </summary>
        bool CanDeleteChild(DomObject o);
    }
}
