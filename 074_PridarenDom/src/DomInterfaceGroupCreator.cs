using System;
using System.Collections.Generic;

namespace Pridaren.Dom
{
    /// <summary>Type creator for a collection of PlugIn types</summary>
    public class DomInterfaceGroupCreator : DomInterfaceCreator
    {
        /// <summary>Creates a group creator that combines multiple PlugIn types into one</summary> 
        /// <param name="creators">Creators corresponding to PlugIn types</param>
        public DomInterfaceGroupCreator(IEnumerable<DomInterfaceCreator> creators)
        {
            // Copied into an array at construction, so later changes to the source collection have
            // no effect.
            m_creators = new List<DomInterfaceCreator>(creators).ToArray();
        }

        /// <summary>Gets a collection of Types that this creator supports</summary>
        public override ICollection<Type> Types
        {
            // Builds a new list on each call. A type served by more than one creator appears once
            // for each of them.
            get
            {
                List<Type> types = new List<Type>();
                foreach (DomInterfaceCreator plugInType in m_creators)
                {
                    types.AddRange(plugInType.Types);
                }
                return types;
            }
        }

        /// <summary>Creates a plugIn of the type specified by 'plugInType' if this creator supports it</summary> 
        /// <param name="domObject">Domobject</param>
        /// <param name="type">PlugIn type</param>
        /// <returns>PlugIn or null if no creator knew how to handle this type</returns>
        public override DomObjectInterface Create(DomObject domObject, Type type)
        {
            foreach (DomInterfaceCreator creator in m_creators)
            {
                foreach (Type interfaceType in creator.Types)
                {
                    // does this factory know how to create the requested type or a derived type?
                    if (type.IsAssignableFrom(interfaceType))
                    {
                        // The requested type is passed on as it is, not the creator's matching
                        // type.
                        DomObjectInterface domObjectInterface = creator.Create(domObject, type);
                        if (domObjectInterface != null)
                        {
                            return domObjectInterface;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>Array of PlugInTypeCreators.</summary>
        private DomInterfaceCreator[] m_creators;
    }
}
