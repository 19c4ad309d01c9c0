/*
 * Draws a mesh DOM object with immediate-mode OpenGL. The flat array of the "vertices" child is
 * indexed by each entry of "triangles" to get one x y z triple. Drawing happens under the action's
 * top matrix, which is pushed and popped so the caller's matrix is left unchanged. The bounding
 * box is computed from the vertices on first use and kept until it is set or recalculated.
 */
using System.Collections.Generic;
using Pridaren.Dom;
using Pridaren.Dom.Rendering;
using Pridaren.Games.Viewers;
using Pridaren.Graphics;
using Pridaren.Graphics.OpenGL;
using Pridaren.VectorMath;
using Tao.OpenGl;

namespace Pridaren.Velvabex
{
    /// <summary>
    /// A mesh of a velvabex scene, drawn as its triangles (vertices: x y z triples; triangles:
    /// three vertex indices each) in the space of the object that shows the model</summary>
    public class Mesh : RenderObject, IBoundable
    {
        internal static void InitMetadata(DomSchema schema)
        {
            Type = schema.GetComplexType("meshType");
        }

        internal static DomComplexType Type;

        private float[] Vertices
        {
            get { DomObject child = InternalObject.GetChild("vertices"); return child != null ? child.Value as float[] : null; }
        }

        protected override void Render(SceneNode[] graphPath, RenderState state, IRenderAction action, Camera camera)
        {
            float[] vertices = Vertices;
            DomObject triangles = InternalObject.GetChild("triangles");
            // A mesh that lacks either array, or is hidden, draws nothing.
            if (vertices == null || triangles == null || !m_visible)
                return;
            Gl.glPushMatrix();
            Util3D.glMultMatrixf(action.TopMatrix);
            Gl.glBegin(Gl.GL_TRIANGLES);
            foreach (int index in (int[])triangles.Value)
                Gl.glVertex3f(vertices[3 * index], vertices[3 * index + 1], vertices[3 * index + 2]);
            Gl.glEnd();
            Gl.glPopMatrix();
        }

        protected override Box GetBoundingBoxObjectSpace()
        {
            return BoundingBox;
        }

        public Box CalculateBoundingBox()
        {
            m_box = new Box();
            // Without vertices, the box stays as new Box() made it.
            if (Vertices != null)
                m_box.Extend(Vertices);
            return m_box;
        }

        public Box BoundingBox
        {
            // The cached box is not refreshed when the vertices change; call CalculateBoundingBox
            // or set the box to update it.
            get { return m_box ?? CalculateBoundingBox(); }
            set { m_box = value; }
        }

        public void BindBoundingBox(IList<DomObject> constraint) { }
        public void UnbindBoundingBox(IList<DomObject> constraint) { }
        public void BindInputDataSet(IList<DomObject> constraint) { }

        public bool Visible
        {
            get { return m_visible; }
            set { m_visible = value; }
        }

        private Box m_box;
        private bool m_visible = true;
    }
}
