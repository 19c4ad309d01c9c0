namespace Pridaren.Dom.Editors
{
    /// <summary>An object that refers to another Dom object (through a URI attribute)</summary>
    public interface IDomObjectReference : IDomObjectInterface
    {
        /// <summary>Gets or sets the Dom object referred to; null if none or unresolved</summary>
        DomObject InternalReference { get; set; }

        /// <summary>Gets whether the object may be referred to</summary>
        bool CanReference(DomObject domObject);
    }

    /// <summary>A reference whose target is viewed through the interface T</summary>
    public interface IDomObjectReference<T> : IDomObjectReference where T : class
    {
        /// <summary>Gets or sets the target's interface T</summary>
        T Reference { get; set; }
    }
}
