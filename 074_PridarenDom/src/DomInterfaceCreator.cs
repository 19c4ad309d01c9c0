using System;
using System.Collections.Generic;

namespace Pridaren.Dom
{
    /// <summary>Base class for interface type creator.</summary>
    public abstract class DomInterfaceCreator
    {
        /// <summary>Gets a collection of Types that this creator supports.</summary>
        public abstract ICollection<Type> Types { get; }

        /// <summary>Creates an interface of this type for the specified DomObject. Returns
        /// null if the DomObject is not of a type appropriate for this interface.</summary> 
        /// <param name="domObject">The DomObject</param>
        /// <param name="type">The type that must be supported by the DomObject</param>
        /// <returns>Interface or null if DomObject type not appropriate for this interface</returns>
        public abstract DomObjectInterface Create(DomObject domObject, Type type);

        /// <summary>Gets whether this is a mandatory interface</summary>
        public virtual bool IsMandatory { get { return false; } }
    }
}
