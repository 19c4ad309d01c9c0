using System;
using System.Collections.Generic;
using Pridaren.Graphics;
using Pridaren.Graphics.OpenGL;
using Pridaren.VectorMath;
using Pridaren.Dom;
using Pridaren.Dom.Rendering;
using Pridaren.Pipelines.Geometry;
using Tao.OpenGl;
using System.Runtime.InteropServices;

namespace Pridaren.Games.Viewers
{
    /// <summary>
    /// Vertex array rendering component; also supports picking</summary>
    public class RenderVertexArrayPrimitives : RenderObject, IRenderPick
    {
        /// <summary>
        /// One client-side attribute stream: which pointer call, which client state, the component
        /// count, and the float array itself.
        /// </summary>
        internal struct DrawCommand
        {
            public Function Function;
            public int ClientState;
            public int Size;
            public float[] VertexArray;

            public DrawCommand(Function function, int clientState, int size, float[] vertexArray)
            {
                Function = function;
                ClientState = clientState;
                Size = size;
                VertexArray = vertexArray;
            }
        }

        internal enum Function { glVertexPointer, glNormalPointer, glTexCoordPointer, glColorPointer }

        internal List<DrawCommand> m_commands = new List<DrawCommand>();
        /// <summary>
        /// The position command, kept apart so RenderVertices can bind positions alone.
        /// </summary>
        internal DrawCommand m_vxCommand;
        protected IPrimitiveSet m_primitives;
        protected int[] m_sizes;
        protected int[] m_indices;
        protected int m_drawMode;

        /// <summary>
        /// Zero means no display list has been built yet.
        /// </summary>
        private int m_displayListId;
        private RenderPrimitives m_thisAsRenderPrimitives;

        /// <summary>
        /// Determines whether this rendering component can render the specified DOM object</summary>
        /// <param name="obj">DOM object to render</param>
        /// <returns>True iff this rendering component can render the specified DOM
        /// object</returns>
        /// <remarks>This method is used each time a new object is added to the scene</remarks>
        protected override bool CanAttach(DomObject obj)
        {
            if (!OpenGlCore.VertexBuffersSupported)
            {
                return false;
            }
            // Determine if we can get a primitive set
            m_primitives = obj.CreateInterface<IPrimitiveSet>();

			if (m_primitives == null)
			{
				return false;
			}

            // check if it's a supported mesh type and convert it
            // to one the renderer accepts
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
            // Picking is handed to this RenderPrimitives, so if it fails to init, this renderer
            // fails too.
            m_thisAsRenderPrimitives = this.As<RenderPrimitives>();
            if (!m_thisAsRenderPrimitives.Init(node))
                return false;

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

                AddCommand(mesh, "position", Function.glVertexPointer,
                    Gl.GL_VERTEX_ARRAY);
                AddCommand(mesh, "normal", Function.glNormalPointer,
                    Gl.GL_NORMAL_ARRAY);
                AddCommand(mesh, "map1", Function.glTexCoordPointer,
                    Gl.GL_TEXTURE_COORD_ARRAY);
                AddCommand(mesh, "color", Function.glColorPointer,
                    Gl.GL_COLOR_ARRAY);

                // Must be set before Render first builds the display list, which reads them.
                m_sizes = m_primitives.PrimitiveSizes;
                m_indices = m_primitives.PrimitiveIndices;

                // Get shader (effect)
                IShader shader = (IShader)m_primitives.Shader;
                IRenderStateCreator creator = shader.As<IRenderStateCreator>();
                if (creator != null) // may not have an effect set
                {
                    // Create an effect state and push it
                    RenderState renderState = creator.CreateRenderState();
                    node.StateStack.Push(renderState);
                }
            }
            return true;
        }

        /// <summary>
        /// Releases the OpenGL resources.</summary>
        public override void Release()
        {
            // Deleting the list here frees its GL name; zeroing the id means a later Render would
            // build the list again.
            if (m_displayListId != 0)
            {
                Gl.glDeleteLists(m_displayListId, 1);
                m_displayListId = 0;
            }
            base.Release();
        }

        private IMesh TryGetMesh()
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
            return mesh;
        }

        /// <summary>
        /// Gets computed bounding box, in object space coordinates (before model transform)</summary>
        /// <returns>Bounding box in object space coordinates</returns>
        protected override Box GetBoundingBoxObjectSpace()
        {
            IMesh mesh = TryGetMesh();
            if (mesh != null)
            {
                return mesh.BoundingBox;
            }
            // Without a mesh, a zero-size box at the origin is returned.
            return new Box(new Vec3F(), new Vec3F());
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
            Gl.glPushMatrix();
            Util3D.glMultMatrixf(action.TopMatrix);

            // The geometry is compiled into a list on the first draw and replayed after that;
            // later changes to the data don't show until Release clears the list.
            if (m_displayListId == 0)
            {
                m_displayListId = Gl.glGenLists(1);
                // The matrix multiply above comes before glNewList, so the list holds only the
                // geometry and each call can use a new transform.
                Gl.glNewList(m_displayListId, Gl.GL_COMPILE);

                Render(action);

                Gl.glEndList();
            }

            Gl.glCallList(m_displayListId);

            Gl.glPopMatrix();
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
            // Picking is handed to the RenderPrimitives from Init.
            m_thisAsRenderPrimitives.PickDispatch(graphPath, renderState, action, camera);
        }

        private void Render(IRenderAction action)
        {
            foreach (DrawCommand command in m_commands)
            {
                Gl.glEnableClientState(command.ClientState);
                switch (command.Function)
                {
                    case Function.glColorPointer:
                        // The arrays are read from client memory while the list is compiled, so
                        // the list keeps its own copy of the vertex data.
                        Gl.glColorPointer(command.Size,
                            Gl.GL_FLOAT, 0, command.VertexArray);
                        break;
                    case Function.glNormalPointer:
                        Gl.glNormalPointer(
                            Gl.GL_FLOAT, 0, command.VertexArray);
                        break;
                    case Function.glTexCoordPointer:
                        Gl.glTexCoordPointer(command.Size,
                            Gl.GL_FLOAT, 0, command.VertexArray);
                        break;
                    case Function.glVertexPointer:
                        Gl.glVertexPointer(command.Size,
                            Gl.GL_FLOAT, 0, command.VertexArray);
                        break;
                }
            }

            // Draw each array
            int c = m_sizes.Length;
            int offset = 0;
            // Pinned so the index pointers stay valid while glDrawElements reads them.
            GCHandle handle = GCHandle.Alloc(m_indices, GCHandleType.Pinned);
            IntPtr indices = handle.AddrOfPinnedObject();
            for (int i = 0; i < c; i++)
            {
                // Each primitive is drawn from a running offset into the shared index array.
                Gl.glDrawElements(m_drawMode, m_sizes[i],
                    Gl.GL_UNSIGNED_INT, new IntPtr(indices.ToInt64() + offset * sizeof(int)));
                offset += m_sizes[i];
            }
            handle.Free();

            foreach (DrawCommand command in m_commands)
                Gl.glDisableClientState(command.ClientState);
        }

        // render just the vertices (no normals)
        private void RenderVertices(IRenderAction action)
        {
            // Sets up only the position stream; it relies on AddCommand having stored m_vxCommand.
            Gl.glEnableClientState(m_vxCommand.ClientState);
            Gl.glVertexPointer(m_vxCommand.Size,
                Gl.GL_FLOAT, 0, m_vxCommand.VertexArray);

            int c = m_sizes.Length;
            int offset = 0;
            GCHandle handle = GCHandle.Alloc(m_indices, GCHandleType.Pinned);
            IntPtr indices = handle.AddrOfPinnedObject();
            for (int i = 0; i < c; i++)
            {
                Gl.glDrawElements(m_drawMode, m_sizes[i],
                    Gl.GL_UNSIGNED_INT, new IntPtr(indices.ToInt64() + offset * sizeof(int)));
                offset += m_sizes[i];
            }
            handle.Free();
        }

        private void AddCommand(IMesh mesh, string binding, Function function, int clientState)
        {
            int idx = m_primitives.FindBinding(binding);
            if (idx != -1)
            {
                foreach (IDataSet dataSet in mesh.DataSets)
                {
                    if (dataSet.Name == binding)
                    {
                        // Client arrays take dataSet.Data directly, with no VBO.
                        DrawCommand command = new DrawCommand(function,
                            clientState, dataSet.ElementSize, dataSet.Data);
                        m_commands.Add(command);

                        // Recorded so the positions-only draw can find the position stream.
                        if (function == Function.glVertexPointer)
                            m_vxCommand = command;
                        break;
                    }
                }
            }
        }
    }
}
