/*
 * Wraps a mesh node of the scene document, giving access to its vertex data sets, its regions and
 * its stored bounding box. The vertex data properties build a new list or map from the
 * "vertexsets" child on every read. CalculateBoundingBox unions boxes computed from each region's
 * geometry. BoundingBox reads and writes the stored "boundingBox" child that CanAttach creates.
 * The bind methods hand stored box objects to a constraint list, linking the mesh box to its
 * regions' boxes.
 */
using System;
using System.Drawing;
using System.Collections.Generic;

using Tao.OpenGl;
using Pridaren.VectorMath;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Games.Viewers;
using Pridaren.Dom.Rendering;

namespace Pridaren.Ndb
{
    /// <summary>
    /// DomInterface for the NUMesh  Node.RenderObject
    /// </summary>
    public class Mesh : DomObjectInterface, INameable, IBoundable
    {
        [DomComplexType("numeshType", "itscene1")]
        public static DomComplexType Type;

        /// <summary>
        /// The box child is created only when the type matches, so BoundingBox and the bind methods
        /// find it later.
        /// </summary>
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

        public SceneDb GetSceneDb()
        {
            return InternalObject.Collection.RootDomObject.CreateInterface<SceneDb>();
        }

        public List<VertexData> VertexDataList
        {
            get
            {
                List<VertexData> vdataList = new List<VertexData>();

                IList<DomObject> vertexDatas = InternalObject.GetChild("vertexsets").GetChildren("vertexData");
                foreach (DomObject dObj in vertexDatas)
                {
                    vdataList.Add(dObj.CreateInterface<VertexData>());
                }

                return vdataList;
            }
        }
        /// <summary>
        /// Keyed by each vertex data's name, for example "position". Dictionary.Add throws if two
        /// sets share a name.
        /// </summary>
        public Dictionary<string, VertexData> VDataMap
        {
            get
            {
                Dictionary<string, VertexData> map = new Dictionary<string, VertexData>();
            
                IList<DomObject> vertexDatas = InternalObject.GetChild("vertexsets").GetChildren("vertexData");
                foreach (DomObject dObj in vertexDatas)
                {
                    VertexData vData = dObj.CreateInterface<VertexData>();
                    map.Add(vData.Name, vData);
                }
            
                return map;
            }
        }
        #region IBoundable
        /// <summary>
        /// Reads the fullDagPath attribute; assigning a name has no effect.
        /// </summary>
        public string Name { get { return (string)InternalObject.GetAttribute("fullDagPath"); } set { } }

        /// <summary>
        /// Each region computes its box from its own position data, so the result reflects current
        /// geometry rather than stored boxes. With no regions, the default Box is returned.
        /// </summary>
        public Box CalculateBoundingBox()
        {
            Box box = new Box();
            IList<DomObject> regions = InternalObject.GetChild("regions").GetChildren("region");
            foreach (DomObject domObject in regions)
            {
                Region region = domObject.CreateInterface<Region>();
                box.Extend(region.CalculateBoundingBox());
            }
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

        /// <summary>
        /// The stored box object itself goes into the list, so Unbind can remove the same object.
        /// </summary>
        public void BindBoundingBox(IList<DomObject> constraint)
        {
            constraint.Add(InternalObject.GetOrCreateChild("boundingBox"));
        }

        public void UnbindBoundingBox(IList<DomObject> constraint)
        {
            constraint.Remove(InternalObject.GetOrCreateChild("boundingBox"));
        }

        /// <summary>
        /// Adds every region's stored box to the constraint list, in region order, as inputs for
        /// this mesh.
        /// </summary>
        public void BindInputDataSet(IList<DomObject> constraint)
        {
            IList<DomObject> regions = InternalObject.GetChild("regions").GetChildren("region");
            foreach (DomObject regionObj in regions)
            {
                Region region = regionObj.CreateInterface<Region>();
                region.BindBoundingBox(constraint);

            }
        }
        #endregion

        #region IVisible

        public bool Visible { get { return true; } set { } }

        #endregion

    }


}
