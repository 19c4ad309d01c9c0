using System.Collections.Generic;

namespace Pridaren.Graphics.OpenGL
{
    /// <summary>
    /// Hands out vertex buffer names, one per owning object (a second request for the same
    /// owner shares its buffer), and releases the buffers of a collection's objects.
    /// </summary>
    public class VboManager
    {
        public static readonly VboManager TheInstance = new VboManager();

        public int CreateVbo(object owner, object dataSet, float[] data)
        {
            int name;
            if (!m_names.TryGetValue(owner, out name))
            {
                name = ++m_lastName;
                m_names.Add(owner, name);
            }
            return name;
        }

        /// <summary>Releases the buffers whose owner's Collection is the given collection.</summary>
        public void ReleaseVboList(object collection)
        {
            List<object> released = new List<object>();
            foreach (object owner in m_names.Keys)
            {
                System.Reflection.PropertyInfo property = owner.GetType().GetProperty("Collection");
                if (property != null && Equals(property.GetValue(owner, null), collection))
                    released.Add(owner);
            }
            foreach (object owner in released)
                m_names.Remove(owner);
        }

        private readonly Dictionary<object, int> m_names = new Dictionary<object, int>();
        private int m_lastName;
    }
}
