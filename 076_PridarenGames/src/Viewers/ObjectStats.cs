using Sce.Atf;
using Pridaren.Graphics;
using Pridaren.VectorMath;

using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Dom.Rendering;

namespace Pridaren.Games.Viewers
{
    /// <summary>
    /// Gets Stats about an Element OpenGL Primitive</summary>
    public class ObjectStats
    {
        /// <summary>
        /// Get or set the prim count</summary>
        public int PrimCount
        {
            // Plain storage: nothing here computes or checks the counts, so negative or stale
            // values are kept as set.
            get { return m_nPrimitives; }
            set { m_nPrimitives = value; }
        }
        /// <summary>
        /// Get or set the vertex count</summary>
        public int VertexCount
        {
            get { return m_nVertices; }
            set { m_nVertices = value; }
        }

        // This stores our Polycount and vertecount for an object
        private int m_nPrimitives;
        /// <summary>
        /// Both counts stay zero until set.
        /// </summary>
        private int m_nVertices;
    }
}
