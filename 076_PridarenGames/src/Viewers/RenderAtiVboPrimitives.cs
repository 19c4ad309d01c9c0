using System;
using Pridaren.Graphics;
using Pridaren.Graphics.OpenGL;
using Pridaren.Dom;
using Pridaren.Dom.Rendering;
using Pridaren.Pipelines.Geometry;
using Tao.OpenGl;

namespace Pridaren.Games.Viewers
{
    /// <summary>
    /// Renders primitive sets using VBO's (when it's safe to do so) and vertex arrays,
    /// incorporating the current render mode</summary>
    public class RenderAtiVboPrimitives : RenderVboPrimitives
    {
        /// <summary>
        /// Determines whether this rendering component can render the specified DOM object</summary>
        /// <param name="domObject">DOM object to render</param>
        /// <returns>True iff this rendering component can render the specified DOM
        /// object</returns>
        /// <remarks>This method is used each time a new object is added to the scene</remarks>
        protected override bool CanAttach(DomObject domObject)
        {
            // What graphics vendor the user's card is from.
            if (!Util3D.IsAtiVendor)
            {
                return false;
            }

            return base.CanAttach(domObject);
        }

        /// <summary>
        /// Dispatches the render object onto the given rendering action.
        /// Called during picking traversals</summary>
        /// <param name="graphPath">The path from the graph root to this node (inclusive)</param>
        /// <param name="renderState">The current render state</param>
        /// <param name="action">Action to perform</param>
        /// <param name="camera">The current camera</param>
        public override void PickDispatch(
            SceneNode[] graphPath,
            RenderState renderState,
            IRenderAction action,
            Camera camera
            )
        {
            // Picking on this vendor uses immediate-mode vertices, not the VBO draw path.
            Gl.glPushMatrix();
            Util3D.glMultMatrixf(action.TopMatrix);

            int cSizes = m_sizes.Length;
            // With no streams there is nothing to draw, but the matrix is still pushed and popped
            // as a pair.
            if (m_commands.Count > 0)
            {
                RenderVboPrimitives.DrawCommand command = m_commands[0];
                // Assumes m_commands[0] is the position stream, with three floats per vertex.
                float[] positions = (float[])command.DataSet.Value;
                int indicesCounterOffset = 0;
                for (int i = 0; i < cSizes; i++)
                {
                    int primitiveSize = m_sizes[i];
                    Gl.glBegin(m_drawMode);
                    for (int j = indicesCounterOffset; j < indicesCounterOffset + primitiveSize; j++)
                    {
                        // Vertex n starts at float 3n; for example index 5 reads floats 15, 16 and
                        // 17.
                        int indiceStride = m_indices[j] * 3;
                        Gl.glVertex3f(
                            positions[indiceStride],
                            positions[indiceStride + 1],
                            positions[indiceStride + 2]);
                    }
                    Gl.glEnd();
                    indicesCounterOffset += primitiveSize;
                }
            }

            Gl.glPopMatrix();
        }
    }
}
