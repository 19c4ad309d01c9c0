using System;
using System.Collections.Generic;

using Sce.Atf;
using Pridaren.Dom.Internal;

namespace Pridaren.Dom
{
    /// <summary>
    /// A registry of DomObjectInterfaces, one per DomObject type. Returns whether
    /// an interface is supported or an interface instance for a given DomObject
    /// and type.
    /// </summary>
    public static class DomInterfaceRegistry
    {
        /// <summary>
        /// Registers an interface for DomObjects of the given type, with all its created
        /// DomObjectInterfaces supporting the DomComplexType obtained in the static
        /// initializer</summary> 
        /// <typeparam name="T">Interface type</typeparam>
        /// <param name="domType">DomComplexType</param>
        /// <remarks>The interface type must have a constructor that takes no arguments</remarks>
        public static void RegisterInterface<T>(DomComplexType domType) where T : DomObjectInterface, new()
        {
            // Creators are kept per schema type and shared by that type's derived types through
            // the BaseType walk at lookup time.
            RegisterInterfaceInternal(domType, new DomInterfaceTypeCreator<T>());
        }

        /// <summary>
        /// Registers an interface with all its created DomObjectInterfaces supporting the 
        /// DomComplexType obtained in the static initializer</summary> 
        /// <typeparam name="T">Interface type</typeparam>
        /// <remarks>The interface type must have a constructor that takes no arguments</remarks>
        public static void RegisterInterface<T>() where T : DomObjectInterface, new()
        {
            // Obtain the "type" field
            DomComplexType domComplexType = DomInterfaceTypeCreator<T>.Type;
            // Reading Type runs the creator's static constructor, which fills this value from the
            // first static field that has the complex-type attribute.
            if (domComplexType == null)
            {
                throw new InvalidOperationException("No DomComplexTypeAttribute on the class");
            }

            RegisterInterfaceInternal(domComplexType, new DomInterfaceTypeCreator<T>());
        }

        /// <summary>
        /// Registers an interface for DomObjects of the given type, with all its created
        /// DomObjectInterfaces supporting the DomComplexType obtained in the static
        /// initializer</summary> 
        /// <param name="domType">DomComplexType</param>
        /// <param name="creator">Interface creator that creates an instance of the interface</param>
        public static void RegisterInterface(DomComplexType domType, DomInterfaceCreator creator)
        {
            RegisterInterfaceInternal(domType, creator);
        }

        /// <summary> Returns whether a domObject supports a given interface type</summary> 
        /// <typeparam name="T">Interface type</typeparam>
        /// <param name="domObject">DomObject</param>
        /// <returns>True iff the DomObject supports the given interface type</returns>
        public static bool CanCreateInterface<T>(DomObject domObject) where T : class
        {
            IDomObjectInterface ipi = FindInterface(domObject, typeof(T));
            return ipi != null;
        }

        /// <summary> Returns whether a DomObject supports a given interface type</summary> 
        /// <param name="domObject">DomObject</param>
        /// <param name="type">Interface type</param>
        /// <returns>True iff the DomObject supports the given interface type</returns>
        public static bool CanCreateInterface(DomObject domObject, Type type)
        {
            IDomObjectInterface domObjectInterface = FindInterface(domObject, type);
            return domObjectInterface != null;
        }

        /// <summary> Returns whether a DomObject supports a given interface type</summary> 
        /// <param name="domObject">DomObject</param>
        /// <param name="types">Interface types</param>
        /// <returns>True iff the DomObject supports one of the given interface types</returns>
        public static bool CanCreateInterface(DomObject domObject, ICollection<Type> types)
        {
            IDomObjectInterface domObjectInterface = FindInterface(domObject, types);
            return domObjectInterface != null;
        }

        /// <summary> Returns an instance of a particular interface supported by the domObject</summary> 
        /// <typeparam name="T">Interface type</typeparam>
        /// <param name="domObject">DomObject</param>
        /// <returns>Interface instance of the specified type or null if not supported</returns>
        public static T CreateInterface<T>(DomObject domObject) where T : class
        {
            return FindInterface(domObject, typeof(T)) as T;
        }

        /// <summary> Returns an instance of a particular interface supported by the domObject</summary> 
        /// <param name="domObject">DomObject</param>
        /// <param name="type">Type</param>
        /// <returns>Interface instance of the specified type or null if not supported</returns>
        public static IDomObjectInterface CreateInterface(DomObject domObject, Type type)
        {
            return FindInterface(domObject, type);
        }

        /// <summary> Returns an instance of all interfaces of the given type</summary> 
        /// <typeparam name="T">Interface type</typeparam>
        /// <param name="domObject">DomObject</param>
        /// <returns>Interface instances of the specified type or empty enumerable if none supported</returns>
        public static IEnumerable<T> CreateInterfaces<T>(DomObject domObject) where T : class
        {
            List<T> instances = new List<T>();
            Type type = typeof(T);
            // Unlike FindInterface, this calls every matching creator; for non-stateless
            // interfaces each call also stores an instance on the object.
            DomInterfaceCreator[] creators = GetCreators(domObject.Type, type);
            foreach (DomInterfaceCreator creator in creators)
            {
                T instance = creator.Create(domObject, type) as T;
                if (instance != null)
                {
                    instances.Add(instance);
                }
            }
            return instances;
        }

        /// <summary>Create all mandatory interfaces</summary> 
        public static void CreateMandatoryInterfaces(DomObject domObject)
        {
            DomInterfaceCreator[] mandatoryCreators = GetMandatoryCreators(domObject.Type);
            foreach (DomInterfaceCreator creator in mandatoryCreators)
            {
                // The null type is passed through, so mandatory creators must not depend on the
                // requested type.
                creator.Create(domObject, null);
            }
        }

        /// <summary> Returns an instance of all interfaces of the given type</summary> 
        /// <param name="domObject">DomObject</param>
        /// <param name="type">interface type</param>
        /// <returns>all instances of the given type or empty enumerable if none supported</returns>
        public static IEnumerable<IDomObjectInterface> CreateInterfaces(DomObject domObject, Type type)
        {
            List<IDomObjectInterface> instances = new List<IDomObjectInterface>();
            DomInterfaceCreator[] creators = GetCreators(domObject.Type, type);
            foreach (DomInterfaceCreator creator in creators)
            {
                IDomObjectInterface instance = creator.Create(domObject, type);
                if (instance != null)
                {
                    instances.Add(instance);
                }
            }
            return instances;
        }

        /// <summary> Returns an instance of all interfaces of the given types</summary> 
        /// <param name="domObject">DomObject</param>
        /// <param name="types">interface types</param>
        /// <returns>all instances of the given types or empty enumerable if none supported</returns>
        public static IEnumerable<IDomObjectInterface> CreateInterfaces(DomObject domObject, ICollection<Type> types)
        {
            List<IDomObjectInterface> instances = new List<IDomObjectInterface>();
            foreach (Type type in types)
            {
                IEnumerable<IDomObjectInterface> typeInstances = CreateInterfaces(domObject, type);
                foreach (IDomObjectInterface instance in typeInstances)
                {
                    // Contains uses the instance's Equals, so a cached instance returned for
                    // several of the types is listed only once.
                    if (!instances.Contains(instance))
                    {
                        instances.Add(instance);
                    }
                }
            }
            return instances;
        }

        /// <summary>Creates an list of interfaces of the given type</summary> 
        /// <typeparam name="T">Interface type</typeparam>
        /// <param name="domObjects">List of DomObjects</param> 
        /// <returns>List of DomObjectInterface's</returns>
        public static IList<T> CreateInterfaces<T>(IList<DomObject> domObjects) where T : class
        {
            // Returns a list that wraps the given objects; nothing is created here.
            return new DomObjectInterfaceList<T>(domObjects);
        }

        /// <summary> Returns whether an interface is registered for a complex type corresponding to a 
        /// DomObject instance</summary> 
        /// <typeparam name="T">Interface type</typeparam>
        /// <param name="domType">The complex type defining the DomObjectInterface extension; obtained 
        /// by calling DomObject.Type</param>
        /// <returns>True iff an interface of the specified type has been registered</returns>
        public static bool HasRegisteredInterface<T>(DomComplexType domType) where T : class
        {
            return HasRegisteredInterface(domType, typeof(T));
        }

        /// <summary> Returns whether an interface is registered for a DomObject complex type</summary> 
        /// <param name="domType">The complex type defining the DomObjectInterface extension; obtained 
        /// by calling DomObject.Type</param>
        /// <param name="interfaceType">Interface type</param>
        /// <returns>True iff an interface of the specified type has been registered</returns>
        public static bool HasRegisteredInterface(DomComplexType domType, Type interfaceType)
        {
            DomInterfaceCreator[] creatorList = GetCreators(domType, interfaceType);
            return creatorList.Length > 0;
        }

        /// <summary> Clears all interfaces from the registry</summary>
        public static void Clear()
        {
            lock (s_lock)
            {
                s_creators.Clear();
                // s_creatorCache is set when the class is created, so this null check never finds
                // null.
                if (s_creatorCache != null)
                {
                    s_creatorCache.Clear();
                }
                s_mandatoryCreatorCache.Clear();
            }
        }

        private static void RegisterInterfaceInternal(DomComplexType domType, DomInterfaceCreator creator)
        {
            lock (s_lock)
            {
                List<DomInterfaceCreator> creatorList;
                s_creators.TryGetValue(domType, out creatorList);
                if (creatorList == null)
                {
                    creatorList = new List<DomInterfaceCreator>();
                    s_creators.Add(domType, creatorList);
                }
                creatorList.Add(creator);

                // clear cache so creator list gets rebuilt as needed
                s_creatorCache.Clear();
                s_mandatoryCreatorCache.Clear();
            }
        }

        private static IDomObjectInterface FindInterface(DomObject domObject, Type type)
        {
            IDomObjectInterface result = null;
            // Walks from the object's own type down to its base types, so a creator registered
            // closer to the object's type is tried first; the first result that is not null is
            // returned.
            DomInterfaceCreator[] creators = GetCreators(domObject.Type, type);
            foreach (DomInterfaceCreator creator in creators)
            {
                result = creator.Create(domObject, type);
                if (result != null)
                {
                    break;
                }
            }

            return result;
        }

        /// <summary> Returns an interface instance of this type if the supplied
        /// DomObject supports it</summary>
        /// <param name="domObject">DomObject</param>
        /// <param name="types">Interface types</param>
        /// <returns>Instance of interface</returns>
        private static IDomObjectInterface FindInterface(DomObject domObject, ICollection<Type> types)
        {
            // The order of the types sets the priority; later types are only tried if no interface
            // was found for the earlier ones.
            foreach (Type type in types)
            {
                IDomObjectInterface result = FindInterface(domObject, type);
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }

        private static DomInterfaceCreator[] GetCreators(DomComplexType domType, Type type)
        {
            DomInterfaceCreator[] ret;
            lock (s_lock)
            {
                // The key is a pair of schema type and interface type, so each pair is built once
                // and reused until the next registration or Clear.
                Pair<DomComplexType, Type> key = new Pair<DomComplexType, Type>(domType, type);
                if (!s_creatorCache.TryGetValue(key, out ret))
                {
                    // not cached yet; build the list of interface creators from this type 
                    // and its base types
                    ret = BuildCreatorList(domType, type);
                    s_creatorCache.Add(key, ret);
                }
            }
            return ret;
        }

        private static DomInterfaceCreator[] GetMandatoryCreators(DomComplexType domType)
        {
            DomInterfaceCreator[] ret;
            lock (s_lock)
            {
                if (!s_mandatoryCreatorCache.TryGetValue(domType, out ret))
                {
                    // not cached yet; build the list of mandatory interface creators from this type 
                    // and its base types
                    ret = BuildMandatoryCreatorList(domType);
                    s_mandatoryCreatorCache.Add(domType, ret);
                }
            }
            return ret;
        }

        private static DomInterfaceCreator[] BuildCreatorList(DomComplexType originalDomType, Type type)
        {
            List<DomInterfaceCreator> localCreators = new List<DomInterfaceCreator>();

            // Locks again while already holding s_lock through GetCreators; C# monitors allow the
            // same thread to enter twice.
            lock (s_lock)
            {
                // starting with the original domObject's type, traverse base type to base type, adding creators
                for (DomComplexType domType = originalDomType; domType != null; domType = domType.BaseType)
                {
                    List<DomInterfaceCreator> creator;
                    s_creators.TryGetValue(domType, out creator);
                    if (creator != null)
                    {
                        foreach (DomInterfaceCreator pc in creator)
                        {
                            foreach (Type reqType in pc.Types)
                            {
                                // A creator is added once, even if several of its types match the
                                // requested type.
                                if (type.IsAssignableFrom(reqType))
                                {
                                    localCreators.Add(pc);
                                    break;
                                }
                            }
                            
                        }
                    }
                }
            }

            if (localCreators.Count > 0)
            {
                return localCreators.ToArray();
            }
            // A shared empty array is returned when nothing matches, so no new array is made for
            // each lookup.
            return s_emptyCreatorArray;
        }

        private static DomInterfaceCreator[] BuildMandatoryCreatorList(DomComplexType originalDomType)
        {
            List<DomInterfaceCreator> localCreators = new List<DomInterfaceCreator>();

            lock (s_lock)
            {
                // starting with the original domObject's type, traverse base type to base type, adding creators
                for (DomComplexType domType = originalDomType; domType != null; domType = domType.BaseType)
                {
                    List<DomInterfaceCreator> creator;
                    s_creators.TryGetValue(domType, out creator);
                    if (creator != null)
                    {
                        foreach (DomInterfaceCreator pc in creator)
                        {
                            if (pc.IsMandatory)
                            {
                                localCreators.Add(pc);
                            }
                        }
                    }
                }
            }

            if (localCreators.Count > 0)
            {
                return localCreators.ToArray();
            }
            return s_emptyCreatorArray;
        }

        // Access guarded by s_lock
        private static Dictionary<DomComplexType, List<DomInterfaceCreator>> s_creators = new Dictionary<DomComplexType, List<DomInterfaceCreator>>();
        private static Dictionary<Pair<DomComplexType, Type>, DomInterfaceCreator[]> s_creatorCache = new Dictionary<Pair<DomComplexType, Type>, DomInterfaceCreator[]>();
        private static Dictionary<DomComplexType, DomInterfaceCreator[]> s_mandatoryCreatorCache = new Dictionary<DomComplexType, DomInterfaceCreator[]>();
        private static DomInterfaceCreator[] s_emptyCreatorArray = new DomInterfaceCreator[0];
        private static object s_lock = new object();
    }

}
