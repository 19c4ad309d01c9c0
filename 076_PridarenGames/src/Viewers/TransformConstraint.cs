/*
 * Links a renderable node's rotation, translation, scale and pivot values to its DOM inputs and
 * recomputes the node's transform from them at bind time and on every tick. At most one DOM object
 * may feed each pivot. When the node's transformation type includes a pivot, the constraint
 * listens to that pivot object and keeps the scale and rotate pivots equal. After a pivot change
 * it recalculates the rotate pivot translation.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Pridaren.Dom;
using Pridaren.Dom.Rendering;
using Pridaren.Games;

using Pridaren.VectorMath;

namespace Pridaren.Games.Viewers
{
    public class TransformConstraint : DomConstraint, IBuildSceneNode  
    {
        /// <summary>
        /// Caches the node interface as a side effect; attaching succeeds only when the object
        /// provides IRenderableNode.
        /// </summary>
        protected override bool CanAttach(DomObject domObject)
        {
            m_node = As<IRenderableNode>();
            return m_node != null;
        }



        /// <summary>
        /// Binds values from dom values</summary>
        public override void Bind()
        {
            // Reused for both pivots and cleared after each, so the rotate pivot check never sees
            // the scale pivot object.
            List<DomObject> connectionPointList = new List<DomObject>(1); // Allocate space for only 1 object for now

            m_node.BindRotation(Inputs);
            m_node.BindTranslation(Inputs);
            m_node.BindScale(Inputs);
            m_node.BindScalePivot(connectionPointList);
            if (connectionPointList.Count > 0)
            {
                if (connectionPointList.Count > 1)
                {
                    throw new NotSupportedException("only one DomObject currently allowed for the scale pivot");
                }
                Inputs.Add(connectionPointList[0]);
                // The pivot object stays an input either way, but change events from it are
                // received only when the node's transformation type includes that pivot.
                if ((m_node.TransformationType & Games.Editors.TransformationTypes.ScalePivot) != 0)
                {
                    m_scalePivot = connectionPointList[0];
                    m_scalePivot.AddListener(InternalObject);
                }
                connectionPointList.Clear();
            }

            m_node.BindScalePivotTranslation(Inputs);
            m_node.BindRotatePivot(connectionPointList);
            if (connectionPointList.Count > 0)
            {
                if (connectionPointList.Count > 1)
                {
                    throw new NotSupportedException("only one DomObject currently allowed for the rotate pivot");
                }
                Inputs.Add(connectionPointList[0]);
                if ((m_node.TransformationType & Games.Editors.TransformationTypes.RotatePivot) != 0)
                {
                    m_rotatePivot = connectionPointList[0];
                    m_rotatePivot.AddListener(InternalObject);
                }
                connectionPointList.Clear();
            }

            m_node.BindRotatePivotTranslation(Inputs);
            // The transform is computed before the output is bound, so the first value read
            // already reflects every bound input.
            m_node.Transform = TransformUtils.CalcTransform(m_node);
            m_node.BindTransform(Outputs);
        }

        /// <summary>
        /// Ticks explicitly highest priority ticking</summary>
        /// <param name="nTimeStamp">Current time</param>
        /// <returns>Indication if done ticking</returns>
        public override bool Tick(int nTimeStamp)
        {
            // Rebuilds the transform from the node's current values on every tick and always
            // reports completion.
            m_node.Transform = TransformUtils.CalcTransform(m_node);
            return true;
        }

        /// <summary>
        /// Keeps both pivots equal: a scale pivot change is copied to the rotate pivot only when
        /// they differ, but a rotate pivot change always recalculates the pivot translation.
        /// </summary>
        protected override void OnValueChanged(ValueEventArgs e)
        {
            if (e.DomObject == m_scalePivot)
            {
                Vec3F scalePivot = m_node.ScalePivot;
                if (!scalePivot.Equals(m_node.RotatePivot))
                {
                    m_node.RotatePivot = scalePivot;
                    UpdateRotatePivotTranslate();
                }
            }

            if (e.DomObject == m_rotatePivot)
            {
                Vec3F rotatePivot = m_node.RotatePivot;
                if (!rotatePivot.Equals(m_node.ScalePivot))
                {
                    m_node.ScalePivot = rotatePivot;
                }
                UpdateRotatePivotTranslate();
            }

            base.OnValueChanged(e);
        }

        /// <summary>
        /// Compares the full transform's translation with a transform rebuilt from translation,
        /// rotation and scale, with RotatePivot passed as both pivots and zero vectors for the
        /// other two arguments. The difference becomes the rotate pivot translation; for example,
        /// (5,0,0) against (3,0,0) gives (2,0,0). It is written only when it differs.
        /// </summary>
        private void UpdateRotatePivotTranslate()
        {
            Matrix4F transform = m_node.Transform;
            Matrix4F transformNoRotatePivot = TransformUtils.CalcTransform(m_node.Translation, m_node.Rotation, m_node.Scale, m_node.RotatePivot, Vec3F.ZeroVector, m_node.RotatePivot, Vec3F.ZeroVector);
            Vec3F translate = transform.Translation - transformNoRotatePivot.Translation;
            if (!translate.Equals(m_node.RotatePivotTranslation))
            {
                m_node.RotatePivotTranslation = translate;
            }
        }

        /// <summary>
        /// Always true for this type; subclasses may override it.
        /// </summary>
        public virtual bool CreateByGraphBuilder
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// No extra work is done when a scene node is built for this constraint.
        /// </summary>
        public virtual void OnBuildNode(SceneNode node)
        {
            // Intentionally left blank.
        }

        /// <summary>
        /// Set in CanAttach and assumed non-null by every later method.
        /// </summary>
        IRenderableNode m_node;
        /// <summary>
        /// Set only when a single scale pivot object is bound and the scale pivot flag is on;
        /// OnValueChanged matches events against it.
        /// </summary>
        DomObject m_scalePivot;
        /// <summary>
        /// Set the same way as m_scalePivot, but for the rotate pivot object and flag.
        /// </summary>
        DomObject m_rotatePivot;
    }
}
