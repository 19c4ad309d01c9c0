namespace Pridaren.Dom
{
    /// <summary>
    /// Abstract class which can resolve a DomUri to a DomObject</summary>
    public abstract class DomUriResolver
    {
        /// <summary>
        /// Resolves a DomUri to a DomObject</summary>
        /// <param name="domUri">The DomUri to resolve</param>
        /// <returns>The resolved DomObject or null</returns>
        public abstract DomObject Resolve(DomUri domUri);
    }
}
