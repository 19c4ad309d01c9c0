/*
 * Scatters a configured number of instances at random points inside the area enclosed by a closed
 * parent linear, and returns them paired with the referenced instance object. GetAllInstances
 * triangulates the outline with TriangulateLinear and divides the count among the triangles by
 * relative area. It hands the rounding leftovers to randomly chosen triangles through UniformDist,
 * places each point with CreateInstance, and can project it onto snap objects. Each result is
 * stored both as an instanceMatrix child and in a cached array. The cache is reused until
 * m_recalcInstances is set again by Invalidate or by any child, attribute or value change event.
 */
using System;
using System.Collections.Generic;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Dom.Rendering;
using Pridaren.VectorMath;

namespace Pridaren.Games.Editors.Linears
{
    public class RandomAerialInstancer : DomObjectInterface, IInstancer, IModifier, IConstructible
    {
        /// <summary>
        /// Static schema metadata bound to randomAerialInstancerType by these attributes; every
        /// element and attribute below is read and written through InternalObject.
        /// </summary>
        [DomComplexTypeAttribute("randomAerialInstancerType", "gap")]
        public static DomComplexType Type;
        [DomMetaElementAttribute("instance", "randomAerialInstancerType", "gap")]
        public static DomMetaElement InstanceElement;
        [DomMetaElementAttribute("snapToObject", "randomAerialInstancerType", "gap")]
        public static DomMetaElement SnapToObjectElement;
        [DomMetaElementAttribute("projection", "randomAerialInstancerType", "gap")]
        public static DomMetaElement ProjectionElement;
        [DomMetaElementAttribute("instanceMatrix", "randomAerialInstancerType", "gap")]
        public static DomMetaElement InstanceMatrixElement;
        [DomMetaAttributeAttribute("numInstances", "randomAerialInstancerType", "gap")]
        public static DomMetaAttribute NumInstancesAttribute;
        [DomMetaAttributeAttribute("biDirectionalProjection", "randomAerialInstancerType", "gap")]
        public static DomMetaAttribute BiDirectionalProjectionAttribute;

        /// <summary>
        /// Cached result of the last generation; it starts empty and is replaced, not resized, on
        /// each recalculation.
        /// </summary>
        private InstanceInfo[] m_instances = new InstanceInfo[0];
        /// <summary>
        /// Starts true so the first GetAllInstances call generates; Invalidate and every change
        /// handler below set it again.
        /// </summary>
        private Boolean m_recalcInstances = true;
        private Random m_random;

        protected override bool CanAttach(DomObject domObject)
        {
            // m_random is created only here, so CreateInstance and UniformDist need the object to
            // have been attached first; each attach starts a new sequence.
            m_random = new Random();
            return Type.IsAssignableFrom(domObject.Type);
        }

        public InstanceInfo[] GetAllInstances()
        {
            // The linear comes from the parent DOM object; when the parent is not a linear or
            // nothing has changed, the cached array is returned as is and the flag stays set.
            ILinear linear = InternalObject.Parent.CreateInterface<ILinear>();
            if (linear != null && m_recalcInstances)
            {
                Int32 start = 0;
                float totalArea =0.0f;
                Int32 totalCount = InstanceCount;
                Int32 nInstanceSoFar = 0;

                Instances.Clear();
                // An open linear encloses no area, so it yields an empty result.
                if (linear.IsClosed) // take up the area
                {
                    IList<Triangle3F> polys = TriangulateLinear(linear);
                    foreach (Triangle3F poly in polys)
                    {
                        Vec3F cross = (Vec3F.Cross(poly.V1 - poly.V0, poly.V2 - poly.V0));
                        // The cross product's length is twice the triangle's area; only ratios of
                        // these sums are used, so the factor of two cancels.
                        totalArea += cross.Length;
                    }
                    // A degenerate outline caches an empty result and clears the flag, so it is
                    // not retried until the next change.
                    if (totalArea <= 0.0f)
                    {
                        m_instances = new InstanceInfo[0];
                        m_recalcInstances = false;
                        return m_instances;
                    }

                    
                    foreach (Triangle3F poly in polys)
                    {
                        Vec3F cross = (Vec3F.Cross(poly.V1 - poly.V0, poly.V2 - poly.V0));
                        // Each triangle's share is rounded down; e.g. totalCount 10 with cross
                        // lengths 3 and 1 (total 4) gives 7 and 2, 9 in all.
                        int nInstances = (int)(cross.Length / totalArea * totalCount);
                        nInstanceSoFar += nInstances;
                    }
                    // In that example 10 - 9 leaves 1; with two triangles UniformDist calls
                    // Next(0, 1), which returns 0, so the first triangle gets 8 and the second 2.
                    int leftOver = totalCount - nInstanceSoFar;
                    bool[] extraInstance = new bool[polys.Count];
                    UniformDist(extraInstance, 0, polys.Count - 1, leftOver);
                    

                    
                    // The array is sized to the full requested count; start is the next write
                    // index into it.
                    m_instances = new InstanceInfo[totalCount];
                    int triangNum = 0;
                    foreach (Triangle3F tri in polys)
                    {
                        Vec3F cross = (Vec3F.Cross(tri.V1 - tri.V0, tri.V2 - tri.V0));
                        // The same formula as the counting pass, so these counts agree with the
                        // leftover computed above.
                        int nInstances = (int)(cross.Length / totalArea * totalCount);
                        if (extraInstance[triangNum])
                            nInstances++;

                        for (int i=0; i<nInstances; i++)
                        {
                            Matrix4F instanceXform = CreateInstance(tri);
                            // Snap references with no target are skipped; the translation is
                            // projected along ProjectionDirection onto the remaining objects, one
                            // way or both ways as the biDirectionalProjection attribute says.
                            if (SnapRefernces.Count > 0)
                            {
                                List<DomObject> snapRefs = new List<DomObject>();
                                foreach (IDomObjectReference o in SnapRefernces)
                                    if (o.InternalReference != null)
                                        snapRefs.Add(o.InternalReference);
                                instanceXform = InstancerUtils.Project(instanceXform, snapRefs, ProjectionDirection, InternalObject,
                                    (bool)InternalObject.GetAttribute(BiDirectionalProjectionAttribute));
                            }
                            // Each instance is stored twice: as an instanceMatrix child of the DOM
                            // object and in the cached array with the instance reference.
                            AddInstance(instanceXform);
                            m_instances[start++] = new InstanceInfo(InstanceRefernce, instanceXform);
                        }
                        triangNum++;
                    }
                } 
                else
                {
                    m_instances = new InstanceInfo[0];
                }
                // The flag is cleared only after every instance has been added, so any
                // invalidation raised while building is overwritten.
                m_recalcInstances = false;
            }
            return m_instances;
        }

        /// <summary>
        /// Marks up to nInstances distinct indices spread over [start, end]. It picks a random
        /// pivot, marks it, then splits the remaining count between the left and right subranges by
        /// the left range's share. Random.Next(start, end) excludes end, so the pivot lies in
        /// [start, end-1]. Example: start 0, end 10, 5 to place, pivot 4: 4 remain; the left share
        /// 4/10 gives (int)1.6 = 1 for [0,3], and 3 go to [5,10].
        /// </summary>
        private void UniformDist(bool[] instances, int start, int end, int nInstances)
        {
            if (nInstances > 0)
            {
                int position = m_random.Next(start, end);
                instances[position] = true;
                nInstances--;
                // Recursion stops when the count is used up or the range shrinks to one index.
                if (nInstances > 0 && start < end)
                {
                    int nLeftDist = 0;
                    if (position > start)
                    {
                        float percentLeft = (float) (position - start)/ (end-start);
                        nLeftDist = (int) (percentLeft * nInstances);
                        UniformDist(instances, start, position - 1, nLeftDist);
                    }

                    if (position < end)
                    {
                        UniformDist(instances, position + 1, end, nInstances - nLeftDist);
                    }
                }
            }
        }

        public void Invalidate()
        {
            m_recalcInstances = true;
        }

        /// <summary>
        /// Samples the outline into a polygon and triangulates it. Each segment contributes points
        /// at parameters 0, 1/n, …, (n-1)/n; t = 1 is left out because the next segment starts
        /// there. Example: a closed linear with 4 control points gives 4 segments; it yields 4
        /// points when it is not a Curve and 40 points when it is a Curve.
        /// </summary>
        private IList<Triangle3F> TriangulateLinear(ILinear linear)
        {
            int nSegments = linear.ControlPoints.Count - 1;
            int nInterpolations = 1; // number of divisions between two control points.
            int nPointsSoFar = 0;
            if (linear.IsClosed)
            {
                // we need to get the last segment too
                nSegments++;
            }
            if (linear is Curve)
            {
                // Curves are split into ten straight pieces per segment so the polygon follows
                // their shape; other linears use only the control points.
                nInterpolations = 10;
            }
         
            Vec3F[] points = new Vec3F[nSegments*nInterpolations];

            for (int i = 0; i < nSegments; i++)
            {
                for (int j = 0; j < nInterpolations; j++)
                {
                    Vec3F interpolatedPoint = linear.InterpolateSegment(i, j/(float)nInterpolations);
                    points[nPointsSoFar++] = interpolatedPoint;
                }
            }
            Polygon3F poly = new Polygon3F(points);
            
            IList<Triangle3F> triangles = poly.Triangulate(new Vec3F(0, 1, 0));
            // A full triangulation of an n-point simple polygon has n-2 triangles. Fewer than that
            // means the pass with normal (0,1,0) left part of it uncovered, so it is redone with
            // (0,-1,0), and that result is returned either way.
            if (triangles.Count < points.Length - 2)
            {
                triangles = poly.Triangulate(new Vec3F(0, -1, 0));
            }
            return triangles;
        }

        /// <summary>
        /// Picks a point uniformly over the triangle's area. The r values run from 0 to 0.999 in
        /// steps of 0.001. Taking the square root of r2 keeps points from crowding toward V0, and u
        /// + v + w = 1. Example: r1 0.5, r2 0.25 gives root 0.5, so u 0.5, v 0.25 and w 0.25, a
        /// point halfway between V0 and the midpoint of V1V2.
        /// </summary>
        private Matrix4F CreateInstance(Triangle3F tri)
        {
           
            float r1 = m_random.Next(0, 1000) / 1000.0f;
            float r2 = m_random.Next(0, 1000) / 1000.0f;
           
            // from the book "Real time rendering from 2nd edition", page 629
            r2 = (float)Math.Sqrt(r2);
            float u = 1 - r2;
            float v = (1 - r1) * r2;
            float w = r1 * r2;

            // u, v, w are the random numbers generated for barycentric coordinates.
            Vec3F randomPoint = tri.V0 * u + tri.V1 * v + tri.V2 * w;
            
            // The transform carries only a translation, with no rotation or scale.
            return Matrix4F.CreateTranslation(randomPoint);
        }

        private void AddInstance(Matrix4F xform)
        {
            DomObject instance = InternalObject.CreateChild(InstanceMatrixElement);
            instance.SetMatrix(xform);
            InternalObject.AddChild(InstanceMatrixElement, instance);
        }

        public int InstanceCount
        {
            // The numInstances attribute is stored as an object and cast to int here.
            get { return (int)InternalObject.GetAttribute(NumInstancesAttribute); }
            set { InternalObject.SetAttribute(NumInstancesAttribute, value); }
        }

        public IDomObjectReference InstanceRefernce
        {
            get { return GetChild<IDomObjectReference>(InstanceElement); }
        }

        public IList<IDomObjectReference> SnapRefernces
        {
            get { return GetChildren<IDomObjectReference>(SnapToObjectElement); }
        }

        public Vec3F ProjectionDirection
        {
            // Reading this creates the projection child if it is missing.
            get { return InternalObject.GetOrCreateChild(ProjectionElement).GetVector(); }
            set { InternalObject.GetOrCreateChild(ProjectionElement).SetVector(value); }
        }

        public IList<DomObject> Instances
        {
            // The generated instanceMatrix children; GetAllInstances clears this list before
            // regenerating.
            get {return InternalObject.GetChildren(InstanceMatrixElement);}
        }

        #region IHierarcical
        /// <summary>
        /// Only the instance reference and the snap targets are reported as hierarchy children; the
        /// projection and the generated instance matrices are left out.
        /// </summary>
        public override IEnumerable<DomObject> GetChildren()
        {
            List<DomObject> list = new List<DomObject>();
            list.AddRange(InternalObject.GetChildren(InstanceElement));
            list.AddRange(InternalObject.GetChildren(SnapToObjectElement));
            return list;
        }
        #endregion

        #region IConstructible
        /// <summary>
        /// Makes the projection child exist up front, so ProjectionDirection always has a vector to
        /// read and write.
        /// </summary>
        public void Construct()
        {
            // Create required children
            InternalObject.GetOrCreateChild(ProjectionElement);
        }
        #endregion

        #region DomObject
        /// <summary>
        /// Inserts, removals, attribute changes and value changes all mark the cache dirty, so the
        /// next GetAllInstances call regenerates it.
        /// </summary>
        protected override void OnChildInserted(ChildEventArgs e)
        {
            m_recalcInstances = true;
        }

        protected override void OnChildRemoved(ChildEventArgs e)
        {
            m_recalcInstances = true;
        }

        protected override void OnAttributeChanged(AttributeEventArgs e)
        {
            m_recalcInstances = true;
        }

        protected override void OnChildValueChanged(ValueEventArgs e)
        {
            m_recalcInstances = true;
        }
        #endregion
    }
}
