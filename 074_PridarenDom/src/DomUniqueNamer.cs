using System.Collections.Generic;

namespace Pridaren.Dom
{
    /// <summary>
    /// Keeps the ids of a collection's objects unique across the whole collection: an id already
    /// taken gets the separator and the next free number ("box", "box_1", ...).</summary>
    public class DomUniqueNamer : DomNamer
    {
        public DomUniqueNamer()
            : this('_')
        {
        }

        public DomUniqueNamer(char suffixSeparator)
        {
            m_separator = suffixSeparator;
        }

        public override void Add(DomObject domObject)
        {
            string id = domObject.Id;
            if (id == null)
                return;
            string unique = MakeUnique(domObject, id);
            if (unique != id)
                domObject.SetId(unique);
        }

        public override void Remove(DomObject domObject)
        {
            string id = domObject.Id;
            DomObject owner;
            if (id != null && m_objects.TryGetValue(id, out owner) && owner == domObject)
                m_objects.Remove(id);
        }

        /// <summary>Gets the desired name, or the first free numbered form of it, and keeps it for the object</summary>
        public override string MakeUnique(DomObject domObject, string desiredName)
        {
            string name = desiredName;
            DomObject owner;
            for (int i = 1; m_objects.TryGetValue(name, out owner) && owner != domObject; i++)
                name = desiredName + m_separator + i;
            string oldId = domObject.Id;
            if (oldId != null && oldId != name && m_objects.TryGetValue(oldId, out owner) && owner == domObject)
                m_objects.Remove(oldId);
            m_objects[name] = domObject;
            return name;
        }

        public override DomObject Find(string name)
        {
            DomObject domObject;
            m_objects.TryGetValue(name, out domObject);
            return domObject;
        }

        private readonly char m_separator;
        private readonly Dictionary<string, DomObject> m_objects = new Dictionary<string, DomObject>();
    }
}
