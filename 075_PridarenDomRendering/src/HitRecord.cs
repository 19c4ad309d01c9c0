using System.Collections.Generic;
using Pridaren.Graphics;
using Pridaren.VectorMath;

namespace Pridaren.Dom.Rendering
{
    /// <summary>
    /// One object under the pick: the path to its node (the node first, the scene last), its
    /// local-to-world transform, its depth, the names its render object gave (RenderObjectData)
    /// and, where known, the world-space point, nearest vertex and normal that were hit.
    /// </summary>
    public class HitRecord
    {
        public HitRecord()
        {
            RenderObjectData = new List<uint>();
        }

        public HitRecord(SceneNode[] graphPath, IRenderObject renderObject, Matrix4F transform, float zMin, float zMax, IList<uint> renderObjectData)
        {
            GraphPath = graphPath;
            RenderObject = renderObject;
            Transform = transform;
            ZMin = zMin;
            ZMax = zMax;
            RenderObjectData = new List<uint>(renderObjectData ?? new uint[0]);
        }

        public SceneNode[] GraphPath { get; private set; }
        public IRenderObject RenderObject { get; private set; }
        public Matrix4F Transform { get; private set; }
        public float ZMin { get; set; }
        public float ZMax { get; set; }
        public List<uint> RenderObjectData { get; private set; }

        public bool HasWorldIntersection { get; private set; }
        public Vec3F WorldIntersection
        {
            get { return m_worldIntersection; }
            set { m_worldIntersection = value; HasWorldIntersection = true; }
        }

        public bool HasNearestVert { get; private set; }
        public Vec3F NearestVert
        {
            get { return m_nearestVert; }
            set { m_nearestVert = value; HasNearestVert = true; }
        }

        public bool HasNormal { get; private set; }
        public Vec3F Normal
        {
            get { return m_normal; }
            set { m_normal = value; HasNormal = true; }
        }

        private Vec3F m_worldIntersection, m_nearestVert, m_normal;
    }
}
