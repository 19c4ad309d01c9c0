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
    public class RenderAtiVertexArrayPrimitives : RenderVertexArrayPrimitives
    {
        /// <summary>
        /// Picked up if the same object also offers the tristrip renderer; when present, picking
        /// and wireframe go through it.
        /// </summary>
        private RenderAtiTristripPrimitives m_tristripRenderer;
        /// <summary>
        /// A separate pick-only list; zero means it is not built yet.
        /// </summary>
        private int m_pickDisplayList;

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
        /// Initializes from scene node</summary>
        /// <param name="node">Scene node</param>
        /// <returns>True iff initialization was successful</returns>
        public override bool Init(SceneNode node)
        {
            m_tristripRenderer = InternalObject.CreateInterface<RenderAtiTristripPrimitives>();
            if (m_tristripRenderer != null)
            {
                // Runs before base.Init, so both renderers push their own states on the node.
                m_tristripRenderer.Init(node);
            }

            return base.Init(node);
        }

        /// <summary>
        /// Releases the OpenGL resources.</summary>
        public override void Release()
        {
            if (m_pickDisplayList != 0)
            {
                Gl.glDeleteLists(m_pickDisplayList, 1);
                m_pickDisplayList = 0;
            }

            base.Release();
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
            // When the tristrip renderer exists, all picking goes through it.
            if (m_tristripRenderer != null)
            {
                m_tristripRenderer.Dispatch(graphPath, renderState, action, camera);
                return;
            }
            // Render state is committed here because this path bypasses the normal render
            // dispatch.
            action.RenderStateGuardian.Commit(renderState);
            Gl.glPushMatrix();
            Util3D.glMultMatrixf(action.TopMatrix);

            if (m_pickDisplayList == 0)
            {
                // The list is built once from immediate-mode positions. If there are no commands,
                // the name is allocated but never filled, and calling that list does nothing.
                m_pickDisplayList = Gl.glGenLists(1);
                int cSizes = m_sizes.Length;
                if (m_commands.Count > 0)
                {
                    RenderVertexArrayPrimitives.DrawCommand command = m_commands[0];
                    float[] positions = command.VertexArray;
                    int indicesCounterOffset = 0;

                    Gl.glNewList(m_pickDisplayList, Gl.GL_COMPILE);
                    for (int i = 0; i < cSizes; i++)
                    {
                        int primitiveSize = m_sizes[i];
                        Gl.glBegin(m_drawMode);
                        for (int j = indicesCounterOffset; j < indicesCounterOffset + primitiveSize; j++)
                        {
                            // Three floats per position; for example index 2 reads floats 6, 7 and
                            // 8.
                            int indiceStride = m_indices[j] * 3;
                            Gl.glVertex3f(
                                positions[indiceStride],
                                positions[indiceStride + 1],
                                positions[indiceStride + 2]);
                        }
                        Gl.glEnd();
                        indicesCounterOffset += primitiveSize;
                    }
                    Gl.glEndList();
                }
            }

            Gl.glCallList(m_pickDisplayList);
            
            Gl.glPopMatrix();

        }


        /// <summary>
        /// Renders the primitives.</summary>
        /// <param name="graphPath">The path from the graph root to this node (inclusive)</param>
        /// <param name="renderState">The current render state</param>
        /// <param name="action">Action to perform</param>
        /// <param name="camera">The current camera</param>
        protected override void Render(
            SceneNode[] graphPath,
            RenderState renderState, 
            IRenderAction action,
            Camera camera)
        {
            // Wireframe drawing is handed to the tristrip renderer when one exists; everything
            // else uses the display-list path.
            if ((renderState.RenderMode & RenderMode.Wireframe) != 0 && m_tristripRenderer != null)
            {
                m_tristripRenderer.Dispatch(graphPath, renderState, action, camera);
                return;
            }

            
            base.Render(graphPath, renderState, action, camera);
        }
    }
}
