using System;
using System.Collections.Generic;
using Pridaren.Graphics;
using Pridaren.Graphics.OpenGL;
using Pridaren.Dom;
using Pridaren.Dom.Rendering;
using Pridaren.Pipelines.Geometry;
using Tao.OpenGl;
using System.Runtime.InteropServices;

namespace Pridaren.Games.Viewers
{
    /// <summary>
    /// Renders primitive sets using VBO's (when it's safe to do so) and vertex arrays,
    /// incorporating the current render mode</summary>
    public class RenderVboPrimitives : RenderObject, IRenderPick
    {
        /// <summary>
        /// One attribute stream to bind before drawing: which pointer call to make, which client
        /// state to enable, the component count, and the VBO that holds the data.
        /// </summary>
        internal struct DrawCommand
        {
            public Function Function;
            public int ClientState;
            public int Stride;
            /// <summary>
            /// Buffer name from VboManager; it may be shared with other renderers, so Release never
            /// deletes it.
            /// </summary>
            public uint VboName;
            /// <summary>
            /// Kept so the ATI pick path can read the raw position floats back on the CPU.
            /// </summary>
            public DomObject DataSet;

            public DrawCommand(Function function, int clientState, int stride, uint vboName, DomObject dataSet)
            {
                Function = function;
                ClientState = clientState;
                Stride = stride;
                VboName = vboName;
                DataSet = dataSet;
            }
        }

        internal enum Function { glVertexPointer, glNormalPointer, glTexCoordPointer, glColorPointer }

        /// <summary>
        /// Filled by Init in position, normal, map1, color order, so when a position set is bound
        /// it is the first entry; picking relies on that order.
        /// </summary>
        internal List<DrawCommand> m_commands = new List<DrawCommand>();
        protected IPrimitiveSet m_primitives;
        protected int[] m_sizes;
        protected int[] m_indices;
        protected int m_drawMode;

        /// <summary>
        /// Determines whether this rendering component can render the specified DOM object</summary>
        /// <param name="obj">DOM object to render</param>
        /// <returns>True iff this rendering component can render the specified DOM
        /// object</returns>
        /// <remarks>This method is used each time a new object is added to the scene</remarks>
        protected override bool CanAttach(DomObject obj)
        {
            // Without buffer-object support the VBO path can't work, so another renderer is left
            // to take the object.
            if (!OpenGlCore.VertexBuffersSupported)
            {
                return false;
            }
            m_primitives = obj.CreateInterface<IPrimitiveSet>();
			if (m_primitives == null)
			{
				return false;
			}

            // Drawing uses one index list for every attribute, so only meshes whose streams line
            // up per vertex are accepted.
            if (!VertexArrayUtil.IsVertexAlignedMesh(m_primitives))
            {
                return false;
            }
            if (!VertexArrayUtil.BuildVertexAlignedIndexSet(m_primitives))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Initializes from scene node</summary>
        /// <param name="node">Scene node</param>
        /// <returns>True iff initialization was successful</returns>
        public override bool Init(SceneNode node)
        {
            IMesh mesh = null;
            DomObject primitives = InternalObject.Parent;
            if (primitives != null)
            {
                // get Mesh
                DomObject meshObj = primitives.Parent;
                if (meshObj != null)
                    mesh = meshObj.CreateInterface<IMesh>();
            }
            if (m_primitives != null && mesh != null)
            {
                // Any other primitive type leaves m_drawMode at zero, which is GL_POINTS.
                if (m_primitives.PrimitiveType == "POLYGONS")
                {
                    m_drawMode = Gl.GL_POLYGON;
                }
                else if (m_primitives.PrimitiveType == "TRIANGLES")
                {
                    m_drawMode = Gl.GL_TRIANGLES;
                }
                else if (m_primitives.PrimitiveType == "TRISTRIPS")
                {
                    m_drawMode = Gl.GL_TRIANGLE_STRIP;
                }

                // The order of these calls sets the order of m_commands.
                AddCommand(mesh, "position", Function.glVertexPointer,
                    Gl.GL_VERTEX_ARRAY);
                AddCommand(mesh, "normal", Function.glNormalPointer,
                    Gl.GL_NORMAL_ARRAY);
                AddCommand(mesh, "map1", Function.glTexCoordPointer,
                    Gl.GL_TEXTURE_COORD_ARRAY);
                AddCommand(mesh, "color", Function.glColorPointer,
                    Gl.GL_COLOR_ARRAY);

                // Get shader (effect)
                IShader shader = (IShader)m_primitives.Shader;
                // A shader without an effect yields no creator, and then no state is pushed.
                IRenderStateCreator creator = shader.As<IRenderStateCreator>();
                if (creator != null) // may not have an effect set
                {
                    // Create an effect state and push it
                    RenderState renderState = creator.CreateRenderState();
                    node.StateStack.Push(renderState);
                }

                // Sizes hold the index count of each primitive, and indices hold all primitives
                // back to back; RenderInternal walks both in step.
                m_sizes = m_primitives.PrimitiveSizes;
                m_indices = m_primitives.PrimitiveIndices;
            }
            return true;
        }

        /// <summary>
        /// Releases the OpenGL resources.</summary>
        public override void Release()
        {
            // don't delete the VBOs here because they may be shared
            m_commands.Clear();
            base.Release();
        }

        /// <summary>
        /// Dispatches the render object onto the given rendering action.
        /// Called during picking traversals</summary>
        /// <param name="graphPath">The path from the graph root to this node (inclusive)</param>
        /// <param name="renderState">The current render state</param>
        /// <param name="action">Action to perform</param>
        /// <param name="camera">The current camera</param>
        public virtual void PickDispatch(
            SceneNode[] graphPath,
            RenderState renderState,
            IRenderAction action,
            Camera camera
            )
        {
            // Picking takes the same path but binds only the first stream.
            RenderInternal(graphPath, renderState, action, true);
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
            RenderInternal(graphPath, renderState, action, false);
        }

        private void RenderInternal(
            SceneNode[] graphPath,
            RenderState renderState,
            IRenderAction action,
            bool picking)
        {
            Gl.glPushMatrix();
            Util3D.glMultMatrixf(action.TopMatrix);

            bool first = true;
            foreach (DrawCommand command in m_commands)
            {
                // While picking, only the first command (normally positions) is bound and every
                // other stream's client state is turned off, since colour, normals and texture
                // coordinates don't affect the pick.
                if (!picking || first)
                {
                    Gl.glEnableClientState(command.ClientState);
                    Gl.glBindBufferARB(Gl.GL_ARRAY_BUFFER, command.VboName);
                    switch (command.Function)
                    {
                        case Function.glColorPointer:
                            // A null pointer with a buffer bound means offset 0 into that VBO.
                            Gl.glColorPointer(command.Stride, Gl.GL_FLOAT, 0, (object)null);
                            break;
                        case Function.glNormalPointer:
                            Gl.glNormalPointer(Gl.GL_FLOAT, 0, (object)null);
                            break;
                        case Function.glTexCoordPointer:
                            Gl.glTexCoordPointer(command.Stride,
                                Gl.GL_FLOAT, 0, (object)null);
                            break;
                        case Function.glVertexPointer:
                            Gl.glVertexPointer(command.Stride,
                                Gl.GL_FLOAT, 0, (object)null);
                            break;
                    }
                    first = false;
                }
                else
                {
                    Gl.glDisableClientState(command.ClientState);
                }
            }

            // Draw each array
            int c = m_sizes.Length;
            int offset = 0;
            // The index array stays pinned while the draw calls read it from client memory; the GC
            // must not move it until Free.
            GCHandle handle = GCHandle.Alloc(m_indices, GCHandleType.Pinned);
            IntPtr indices = handle.AddrOfPinnedObject();
            for (int i = 0; i < c; i++)
            {
                // Each primitive is drawn on its own from a running offset; for example sizes
                // {3,4} draw indices 0..2, then 3..6, starting at byte offset 12.
                Gl.glDrawElements(m_drawMode, m_sizes[i],
                    Gl.GL_UNSIGNED_INT, new IntPtr(indices.ToInt64() + offset * sizeof(int)));
                offset += m_sizes[i];
            }
            handle.Free();

            foreach (DrawCommand command in m_commands)
                Gl.glDisableClientState(command.ClientState);
            Gl.glBindBufferARB(Gl.GL_ARRAY_BUFFER, 0);

            Gl.glPopMatrix();
        }

        /// <summary>
        /// Nothing is added if the primitive set has no such binding or the mesh has no data set
        /// with that name.
        /// </summary>
        private void AddCommand(IMesh mesh, string binding, Function function, int clientState)
        {
            int idx = m_primitives.FindBinding(binding);
            if (idx != -1)
            {
                foreach (IDataSet dataSet in mesh.DataSets)
                {
                    if (dataSet.Name == binding)
                    {
                        DomObject obj = dataSet.InternalObject;
                        // is singleton
                        uint vboName = (uint)VboManager.TheInstance.CreateVbo(obj, dataSet, (float[])obj.Value);
                        m_commands.Add(new DrawCommand(function, clientState, dataSet.ElementSize, vboName, obj));
                        break;
                    }
                }
            }
        }
    }
}
