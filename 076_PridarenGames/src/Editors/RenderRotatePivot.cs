/*
 * Draws a small yellow disk at a renderable node's rotation pivot when the node's display flags
 * include the pivot bit. The disk faces the camera and is sized from the view, so it covers about
 * the same part of the screen at any distance.
 */
using System;
using System.Collections.Generic;
using Sce.Atf;
using Pridaren.Graphics;
using Pridaren.VectorMath;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Dom.Rendering;
using Pridaren.Games.Viewers;
using Tao.OpenGl;

namespace Pridaren.Games.Editors
{
    public class RenderRotatePivot : RenderObject
    {
         private IRenderableNode m_node;
         private bool m_visible;


        #region ===  implements RenderObject  ===
        protected override bool CanAttach(DomObject domObject)
        {
            // The node interface is taken from this render object, not from domObject, and without
            // it the object refuses to attach. If the type has no displayFlags attribute,
            // m_visible stays false and nothing is drawn.
            m_node = this.As<IRenderableNode>();

            DomMetaAttribute flags = domObject.Type.GetAttribute("displayFlags");
            if (flags != null)
                m_visible = ((int)domObject.GetAttribute(flags) & (int)DisplayFlags.Pivot) != 0;

            return m_node != null;
        }

        public override TraverseState Traverse(Stack<SceneNode> graphPath, IRenderAction action, Camera camera, ICollection<TraverseNode> list)
        {
            // A hidden node returns TraverseComplete at once. A node with the pivot flag off
            // queues nothing and returns the action's own traverse state.
            if (!m_node.Visible)
                return TraverseState.TraverseComplete;

            if (!m_visible)
                return action.TraverseState;

            RenderState myState = new RenderState();
            myState.RenderMode = RenderMode.Fill | (RenderMode)RenderFlags.SolidColor;
            myState.SolidColor = new Vec4F(1, 1, 0, 1);
            // The node is queued with the current top matrix, which Render combines with the pivot
            // offset.
            list.Add(new TraverseNode(this, action.TopMatrix, graphPath, myState));
            return TraverseState.TraverseChildren;
        }

        public override void Release()
        {
            base.Release();
        }
        protected override void Render(SceneNode[] graphPath, RenderState state, IRenderAction action, Camera camera)
        {
            Matrix4F viewMat = new Matrix4F();
            Matrix4F wldMat = new Matrix4F(action.TopMatrix);
            Matrix4F mat = new Matrix4F();
            mat.Set(m_node.RotatePivot);
            wldMat.Mul(mat, wldMat);

            float radius;
            // Orthonormalizing removes scale, so scaling the node doesn't stretch the disk; only
            // the view-space position is used afterwards.
            wldMat.OrthoNormalize(wldMat);
            viewMat.Mul(wldMat, camera.ViewMatrix);

            Vec3F pos = viewMat.Translation;
            if (camera.Frustum.IsOrtho)
            {
                radius = (camera.Frustum.Top - camera.Frustum.Bottom) / 2;
            }
            else
            {
                // This is half the visible height at the pivot's depth; view space looks down
                // negative Z, hence the sign. Example: a pivot 10 units away with a 90° FovY gives
                // 10 · tan 45° = 10, so the disk spans 10/120 ≈ 0.083 to 10/40 = 0.25.
                radius = -viewMat.ZTranslation * (float)Math.Tan(camera.Frustum.FovY / 2.0f);
            }

            Gl.glPushMatrix();


            // Loading identity and translating to the view-space position puts the disk in the
            // screen plane at the pivot.
            Gl.glLoadIdentity();
            Gl.glTranslatef(pos.X, pos.Y, pos.Z);

            Glu.gluQuadricDrawStyle(s_quadric, Glu.GLU_FILL);
            Glu.gluDisk(s_quadric, radius / 120.0f, radius / 40, 10, 1);

            Gl.glPopMatrix();
        }

        protected override void OnAttributeChanged(AttributeEventArgs e)
        {
            if (e.MetaAttribute.Name == "displayFlags")
            {
                // Keeps visibility in step with later edits to displayFlags.
                m_visible = ((int)e.NewValue & (int)DisplayFlags.Pivot) != 0;
            }
        }

        /// <summary>
        /// One quadric shared by every instance, created when the type is first used.
        /// </summary>
        static Glu.GLUquadric s_quadric = Glu.gluNewQuadric();
        #endregion
    }
}
