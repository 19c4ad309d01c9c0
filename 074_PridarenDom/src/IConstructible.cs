namespace Pridaren.Dom
{
    /// <summary>
    /// Implemented by objects that can be constructed
    /// </summary>
    public interface IConstructible : IDomObjectInterface
    {
        /// <summary>
        /// Called to build the object once it has been created.
        /// </summary>
        void Construct();
    }
}
