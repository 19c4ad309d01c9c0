using System.Collections.Generic;

using Tao.OpenGl;

using Pridaren.Graphics;
using Pridaren.Graphics.OpenGL;

using Pridaren.Dom;
using Pridaren.Dom.Rendering;
using Pridaren.Pipelines.Geometry;

namespace Pridaren.Games.Viewers
{
	/// <summary>
	/// RenderPrimitives renders an OpenGL primitive</summary>
	public class RenderAtiTristripPrimitives : RenderPrimitives
	{
        /// <summary>
        /// Determines if the render object can be attached.</summary>
        /// <param name="obj">Valid if a primitive in TRISTRIPS, hardware renders ATI and has a non-null
        /// IPrimitiveSet</param>
        /// <returns>True if the attach applies</returns>
        protected override bool CanAttach(DomObject obj)
        {
            m_primitives = obj.CreateInterface<IPrimitiveSet>();

            if (m_primitives == null)
                return false;

            // Set render to only be used when we are a TRISTRIPS 
            if (m_primitives.PrimitiveType != "TRISTRIPS")
            { return false; }

            // Besides being strips, this path also requires ATI vendor hardware.
            if (!(Util3D.IsAtiVendor)) { return false; }

            return true;
        }

        /// <summary>
        /// Releases the display List</summary>
        public override void Release()
        {
            // Zero means no list has been compiled. Resetting it lets the next wireframe render
            // compile a fresh list.
            if (m_wireframeDisplayList != 0)
            {
                Gl.glDeleteLists(m_wireframeDisplayList, 1);
                m_wireframeDisplayList = 0;
            }

            base.Release();
        }

        /// <summary>
        /// This is the main rendering event used to render the specified graphpath </summary>
        /// <param name="graphPath">The scene graph stack to render (in specified format)</param>
        /// <param name="renderState">The current rendering state.</param>
        /// <param name="action">The current rendering action</param>
        /// <param name="camera">The current camera used to render</param>
        protected override void Render(SceneNode[] graphPath, RenderState renderState, IRenderAction action, Camera camera)
        {
            //Determine if we are rendering this as wireframe
            if ((renderState.RenderMode & RenderMode.Wireframe) != 0)
            {
                RenderWireframeTristrips(graphPath, renderState, action);
            }
            else
            {
                // Default Behaviour
                base.Render(graphPath, renderState, action, camera);
            }
        }


        /// <summary>
        /// This renders the mesh as a wireframe using the break primitive.  This is useful
        /// in debugging the mesh and seeing where the primitive begins and ends.
        /// </summary>
        private void RenderWireframeTristrips(SceneNode[] graphPath, RenderState renderState, IRenderAction action)
        {
            // The node's matrix is pushed here and popped after drawing, so it does not carry over
            // to the next object.
            Gl.glPushMatrix();
            Util3D.glMultMatrixf(action.TopMatrix);
            // build and draw display list
            int[] primitiveSizes;
            int[] primitiveIndices;

            // The list is compiled once and then replayed; later changes to the primitive data
            // only show after Release.
            if (m_wireframeDisplayList == 0)
            {
                m_wireframeDisplayList = Gl.glGenLists(1);
                primitiveSizes = m_primitives.PrimitiveSizes;
                primitiveIndices = m_primitives.PrimitiveIndices;

                int primitiveCount = primitiveSizes.Length;
                // Offset into the flat index array, in entries; every vertex takes m_bindingCount
                // entries.
                int m_primitiveIndex = 0;

                Gl.glNewList(m_wireframeDisplayList, Gl.GL_COMPILE);

                //Break the group up
                for (int i = 0; i < primitiveCount; i++)
                {
                    int count = primitiveSizes[i];
                    Gl.glBegin(Gl.GL_TRIANGLES);

                    //Draw Triangles
                    int j, m;
                    // The first three vertices form the first triangle, so each strip is assumed
                    // to hold at least three.
                    for (j = 0; j < 3; j++)
                    {
                        foreach (DrawCommand dc in m_commands)
                        {
                            // With binding count 2, strip start 10, vertex 1 and PrimitiveIndex 1,
                            // this reads entry 13 and scales it by the stride.
                            m = primitiveIndices[m_primitiveIndex + j * m_bindingCount + dc.PrimitiveIndex] * dc.Stride;
                            CallFunction(dc, m);
                        }
                    }

                    Gl.glEnd();

                    //Draw Twisting of Strips
                    Gl.glBegin(Gl.GL_TRIANGLES);
                    // Each further vertex j closes a triangle with j-1 and j-2; a five-vertex
                    // strip gives (0,1,2), (3,2,1), (4,3,2).
                    for (; j < count; j++)
                    {
                        int n, o;
                        foreach (DrawCommand dc in m_commands)
                        {
                            n = primitiveIndices[m_primitiveIndex + j * m_bindingCount + dc.PrimitiveIndex] * dc.Stride;
                            CallFunction(dc, n);
                        }

                        //Creates the Continuous Twisting Loop
                        foreach (DrawCommand dc in m_commands)
                        {
                            n = primitiveIndices[m_primitiveIndex + (j - 1) * m_bindingCount + dc.PrimitiveIndex] * dc.Stride;
                            CallFunction(dc, n);
                        }

                        foreach (DrawCommand dc in m_commands)
                        {
                            n = primitiveIndices[m_primitiveIndex + (j - 2) * m_bindingCount + dc.PrimitiveIndex] * dc.Stride;
                            CallFunction(dc, n);
                        }
                    }

                    Gl.glEnd();
                    // A strip of 5 vertices with binding count 2 advances the offset by 10.
                    m_primitiveIndex += primitiveSizes[i] * m_bindingCount;
                } //End for each PrimSize

                Gl.glEndList();
            }

            // GL_COMPILE only records, so this call is what draws, including on the frame the list
            // was built.
            Gl.glCallList(m_wireframeDisplayList);

            Gl.glPopMatrix();
        }
        
        private int m_wireframeDisplayList;
    }
}
