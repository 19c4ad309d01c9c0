namespace Pridaren.Dom
{
    /// <summary>
    /// A typed view of a Dom object (made by DomInterfaceRegistry); gives the object it views</summary>
    public interface IDomObjectInterface
    {
        /// <summary>Gets the Dom object this interface views</summary>
        DomObject InternalObject { get; }
    }
}
