/*
 * Wraps a render region of a mesh: a set of prim sets drawn with one shader, chosen by
 * cgfxShaderIndex. The vertex data lives on the owning mesh, two levels up through the "regions"
 * container, so GetMesh and VDataMap reach it through the parent chain. CalculateBoundingBox
 * derives a box from the prim sets' positions. BoundingBox stores a box in the "boundingBox" child
 * created on attach.
 */
using System;
using System.Collections.Generic;

using Pridaren.Dom;
using Pridaren.VectorMath;
using Pridaren.Games.Viewers;
using Pridaren.Dom.Rendering;

namespace Pridaren.Ndb
{
    /// <summary>
    /// This is a dominterface for RenderRegion  It's an Node.RenderObject
    /// </summary>
    public class Region : DomObjectInterface, IBoundable
    {
        [DomComplexType("regionType", "itscene1")]
        public static DomComplexType Type;

        protected override bool CanAttach(DomObject domObject)
        {

            bool match = Type.IsAssignableFrom(domObject.Type);
            if (match)
            {
                // create our bounding box if we do not have one already
                InternalObject.GetOrCreateChild("boundingBox");
            }

            return match;
        }


        /// <summary>
        /// The parent is the "regions" container and the grandparent the mesh, matching how Mesh
        /// reaches its regions.
        /// </summary>
        public Mesh GetMesh()
        {
            // up two hierarchies to find our mesh
            return InternalObject.Parent.Parent.CreateInterface<Mesh>();
        }

        public SceneDb GetSceneDb()
        {
            return InternalObject.Collection.RootDomObject.CreateInterface<SceneDb>();
        }

        public int ShaderIndex { get { return (int)InternalObject.GetAttribute("cgfxShaderIndex"); } }

        public List<PrimSet> PrimSets
        {
            get
            {
                List<PrimSet> primSetList = new List<PrimSet>();

                // A new list of interfaces is built on each read; RegionRenderer and
                // IntersectRegion keep the list they get at attach time.
                IList<DomObject> PrimSets = InternalObject.GetChildren("primset");
                foreach (DomObject dObj in PrimSets)
                {
                    primSetList.Add(dObj.CreateInterface<PrimSet>());
                }

                return primSetList;
            }
        }
        /// <summary>
        /// Rebuilt from the mesh on each access, so the map follows the mesh's current vertex sets.
        /// </summary>
        public Dictionary<string, VertexData> VDataMap
        {
            get
            {
                Mesh msh = InternalObject.Parent.Parent.CreateInterface<Mesh>();
                return msh.VDataMap;
            }
        }
        
        #region IBoundable

        public Box CalculateBoundingBox()
        {
            List<PrimSet> primSetList = PrimSets;

            List<float> allPositions = new List<float>();
            foreach (PrimSet ps in primSetList)
            {
                allPositions.AddRange(ps.GetVertices());
            }

            Box box = new Box();
            // At least three floats, one full position, are needed; an empty region returns the
            // default Box.
            if (allPositions.Count > 2)
                box.Extend(allPositions.ToArray());
            
            return box;
        }


        public Box BoundingBox
        {
            get
            {
                DomObject box = InternalObject.GetOrCreateChild("boundingBox");
                return DomObjectUtil.GetBox(box);
            }
            set
            {
                DomObject box = InternalObject.GetOrCreateChild("boundingBox");
                DomObjectUtil.SetBox(box, value);
            }
        }

        public void BindBoundingBox(IList<DomObject> constraint)
        {
            constraint.Add(InternalObject.GetOrCreateChild("boundingBox"));
        }

        public void UnbindBoundingBox(IList<DomObject> constraint)
        {
            constraint.Remove(InternalObject.GetOrCreateChild("boundingBox"));
        }

        /// <summary>
        /// Adds the "indexes" child of every prim set, in prim set order, to the constraint list.
        /// </summary>
        public void BindInputDataSet(IList<DomObject> constraint)
        {
            foreach (PrimSet primSet in PrimSets)
            {
                constraint.Add(primSet.InternalObject.GetChild("indexes"));
            }
        }
        #endregion

        #region IVisible

        public bool Visible { get { return true; } set { } }

        #endregion
    }
}
