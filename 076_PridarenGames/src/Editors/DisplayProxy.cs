/*
 * Render object that attaches a display proxy shape to a DOM object and forwards initialization,
 * traversal, picking and drawing to that shape. Visibility comes from the object's renderable node
 * and bounding box storage from its game object. Attachment therefore succeeds only when the shape
 * can be built and both of those adapters are available.
 */
using System.Collections.Generic;
using Pridaren.Graphics;
using Pridaren.VectorMath;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Dom.Rendering;

namespace Pridaren.Games.Editors
{
    ///<summary>
    /// Class for rendering the display proxy stuff (Displays DP shape object)</summary>
	public class DisplayProxy : RenderObject, Viewers.IBoundable, IVisible
	{
        protected override bool CanAttach(DomObject domObject)
        {
            // The shape is created first. If its annotations are absent or malformed, the proxy
            // does not attach.
            m_shape = DisplayProxies.DisplayProxyShapeFactory.TryCreateShape(domObject);
            if (m_shape == null)
            {
                return false;
            }
            ParseBoundingBoxElementName(domObject);
            m_node = As<Viewers.IRenderableNode>();
            m_goBoundable = As<IGameObject>() as Viewers.IBoundable;
            // Both adapters are required because Visible, BoundingBox and CalculateBoundingBox use
            // them without null checks.
            return m_node != null && m_goBoundable != null;
        }

        private void ParseBoundingBoxElementName(DomObject domObject)
        {
            string boundingBoxElementName = DisplayProxies.Annotations.GetBoundingBoxElementName(domObject.Type);
            if (boundingBoxElementName != null)
            {
                // Without the annotation, the field keeps its initial "boundingBox" value.
                m_boundingBoxElementName = boundingBoxElementName;
            }
        }

        public override bool Init(SceneNode node)
        {
            return m_shape.InitRender(node);
        }

        public override TraverseState Traverse(Stack<SceneNode> graphPath, IRenderAction renderAction, Camera camera, ICollection<TraverseNode> traverseList)
        {
            if (!Visible)
            {
                // Returning Stop keeps the shape from being traversed, so a hidden proxy is not
                // passed on for rendering.
                return TraverseState.Stop;
            }

            return m_shape.Traverse(graphPath, renderAction, traverseList, BoundingBox);
        }

        /// <summary>
        /// Returns the underlying shape's IntersectableObject object </summary>
        /// <returns>Returns the underlying shape's IntersectableObject object</returns>
        public override Pridaren.Dom.Rendering.IIntersectable GetIntersectable()
        {
            return m_shape.GetIntersectable();
        }

        protected override void Render(SceneNode[] graphPath, RenderState state, IRenderAction action, Camera camera)
        {
            Render(action, state);
        }

        private void Render(IRenderAction action, RenderState state)
        {
            m_shape.Render(action, state);
        }

        public Box CalculateBoundingBox()
        {
            // The shape's local box is moved first by the shape's local pivot and then by the
            // node's transform. It is finally grown to include the game object's own computed
            // bounds.
            Box box = m_shape.CalculateBoundingBox();
            box.Transform(m_shape.LocalPivot);
            box.Transform(m_node.Transform);
            box.Extend(m_goBoundable.CalculateBoundingBox());
            return box;
        }

        #region IBoundable

        /// <summary>
        /// Reads and writes go to the game object, so the proxy and the object share one stored
        /// box.
        /// </summary>
        public Box BoundingBox
        {
            get
            {
                return m_goBoundable.BoundingBox;
            }
            set
            {
                m_goBoundable.BoundingBox = value;
            }
        }

        public void BindBoundingBox(IList<DomObject> constraint)
        {
             m_goBoundable.BindBoundingBox(constraint);
        }

        public void UnbindBoundingBox(IList<DomObject> constraint)
        {
            m_goBoundable.UnbindBoundingBox(constraint);
        }

        public void BindInputDataSet(IList<DomObject> constraint)
        {
            m_goBoundable.BindInputDataSet(constraint);
        }
        #endregion

        #region IVisible

        /// <summary>
        /// Maps straight onto the renderable node's visibility, which Traverse checks before
        /// delegating to the shape.
        /// </summary>
        public bool Visible
        {
            get
            {
                return m_node.Visible;
            }
            set
            {
                m_node.Visible = value;
            }
        }

        #endregion

        private string m_boundingBoxElementName = "boundingBox";
        private Viewers.IRenderableNode m_node;
        private DisplayProxies.IDisplayProxyShape m_shape;
        private Viewers.IBoundable m_goBoundable;
	}
}
