namespace Pridaren.Dom
{
    /// <summary>
    /// Base class for a type that assigns unique names to DomObjects in a DomCollection</summary>
    public abstract class DomNamer
    {
        /// <summary>
        /// Adds a DomObject to naming system</summary>
        /// <param name="domObject">DomObject to add</param>
        public abstract void Add(DomObject domObject);

        /// <summary>
        /// Removes a DomObject from naming system</summary>
        /// <param name="domObject">DomObject to remove</param>
        public abstract void Remove(DomObject domObject);

        /// <summary>
        /// Return a unique name given a desired name, and the context given by a DomObject's siblings or descendants</summary>
        /// <param name="domObject">DomObject providing context</param>
        /// <param name="desiredName">Desired name of DomObject. Most implementations will add a numeric suffix to make name unique.</param>
        /// <returns>Unique name of DomObject</returns>
        public abstract string MakeUnique(DomObject domObject, string desiredName);

        /// <summary>
        /// Finds a DomObject by name; returns null if name is not found in collection</summary>
        /// <param name="name">Name of DomObject</param>
        /// <returns>DomObject of given name or null if unsuccessful search</returns>
        public abstract DomObject Find(string name);

        /// <summary>
        /// Tells this namer that a subtree is about to be added</summary>
        /// <param name="subtree">The subtree that's about to be added</param>
        public virtual void BeginAdding(DomObject subtree)
        {
        }

        /// <summary>
        /// Tells this namer that a subtree was just added</summary>
        /// <param name="subtree">The subtree that was just added</param>
        public virtual void EndAdding(DomObject subtree)
        {
        }
    }
}
