using System.Collections.Generic;

using Sce.Atf;
using Pridaren.Dom;
using Pridaren.Dom.Rendering;
using Pridaren.Games.Viewers;

namespace Pridaren.Games.Editors.Linears
{
    /// <summary>
    /// Constraint for linear - observes changes in the linear effect geometry for updates
    /// </summary>
    public class InvalidateLinearConstraint : DomConstraint, IBuildSceneNode
    {
        #region IBuildSceneNode Members
        
        /// <summary>
        /// Built by the graph builder so the constraint exists whenever the linear is in the scene.
        /// </summary>
        public bool CreateByGraphBuilder
        {
            get { return true; }
        }

        public void OnBuildNode(SceneNode node) {}

        #endregion

        #region Domconstraint Members

        /// <summary>
        /// Determines if this constraint can be applied to the given object.
        /// </summary>
        /// <param name="domObject">The DomObject on which to test</param>
        /// <returns>True iff the constraint can be applied to the given object</returns>
        protected override bool CanAttach(DomObject domObject)
        {
            // Caches the linear as a side effect; Bind and Tick assume it is set.
            m_linear = As<ILinear>();
            return (m_linear != null && base.CanAttach(domObject));
        }
        
        /// <summary>
        /// Binds all necessary linkages for this constraint.  The caller is responsible
        /// for binding inputs into their respective constraint order to enable one-shot
        /// data flow.
        /// </summary>
        public override void Bind()
        {
            // Each control point's position is an input, so moving any point triggers Tick.
            foreach (IControlPoint cp in m_linear.ControlPoints)
            {
                Inputs.Add(cp.PositionObject);
            }

            // add world space object
            IRenderableNode renderable = m_linear.As<IRenderableNode>();
            if (renderable != null)
            {                
                // The linear's own transform is bound too, so moving the whole path also refreshes
                // it.
                renderable.BindTransform(Inputs);
            }

            Outputs.Add(InternalObject);
        }

        /// <summary>
        /// Perform all necessary work for this constraint
        /// </summary>
        /// <param name="timeStamp">The current timestamp of the execution chain</param>
        /// <returns>True iff some data changed</returns>
        public override bool Tick(int timeStamp)
        {            
            // Always reports a change: the object, the linear and every modifier are invalidated
            // so derived geometry is rebuilt.
            InvalidateObject(InternalObject);
            m_linear.Invalidate();
            foreach (IModifier modifier in m_linear.Modifiers)
            {
                modifier.Invalidate();
            }
            return true;
        }

        /// <summary>
        /// Detect when extraneous points are added for control points
        /// </summary>
        /// <param name="e"></param>
        protected override void OnChildInserted(ChildEventArgs e)
        {            
            IControlPoint cp = e.NewChild.CreateInterface<IControlPoint>();
            if (cp != null)
            {
                // Points inserted after Bind are tracked as well, keeping the inputs in step with
                // ControlPoints.
                Inputs.Add(cp.PositionObject);
            }                                
        }
        
        /// <summary>
        /// Clean up control point inputs for extraneous points
        /// </summary>
        /// <param name="e"></param>
        protected override void OnChildRemoved(ChildEventArgs e)
        {
            // The removed child is read from e.NewChild here.
            IControlPoint cp = e.NewChild.CreateInterface<IControlPoint>();
            if (cp != null)
            {
                Inputs.Remove(cp.PositionObject);
            }
        }
        
        /// <summary>
        /// Circumvent normal invalidation propertications propigation and directly invalidate the edit tangent object
        /// </summary>
        /// <param name="arg"></param>
        protected override void OnAttributeChanged(AttributeEventArgs arg)
        {
            // Attribute edits invalidate directly instead of waiting for the constraint chain to
            // tick.
            InvalidateObject(InternalObject);
            m_linear.Invalidate();
            foreach (IModifier modifier in m_linear.Modifiers)
            {
                modifier.Invalidate();
            }
        }

        #endregion

        #region Private methods

        private ILinear m_linear;

        #endregion        
    }
}
