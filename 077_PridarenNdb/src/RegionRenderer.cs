/*
 * Draws a region with immediate-mode OpenGL. CanAttach caches the region's prim sets, the mesh's
 * vertex data map, the shader index and the scene's shader list. Init pushes that shader's render
 * state onto the scene node. The first Render compiles every prim set into one display list, and
 * later calls replay it under the node's transform. Release deletes the list, so the next Render
 * compiles it again from the cached prim sets.
 */
using System;
using System.Collections.Generic;

using Pridaren.Dom;
using Pridaren.Dom.Rendering;
using Pridaren.Graphics;
using Pridaren.Graphics.OpenGL;
using Pridaren.VectorMath;

using Tao.OpenGl;

namespace Pridaren.Ndb
{
    public class RegionRenderer : RenderObject, IRenderThumbnail
    {
        protected int m_bindingCount;
        private int m_displayListId = 0;

        private List<PrimSet> m_primSets;
        private List<CgfxShader> m_shaders;
        private Dictionary<string, VertexData> m_vertexDatas;
        private int m_shaderIndex;

        public RegionRenderer()
        {
        }


        protected override bool CanAttach(DomObject domObject)
        {
            Region region = domObject.CreateInterface<Region>();
            m_primSets = region.PrimSets;
            m_vertexDatas = region.VDataMap;
            m_shaderIndex = region.ShaderIndex;

            SceneDb sceneDb = domObject.Collection.RootDomObject.CreateInterface<SceneDb>();
            m_shaders = sceneDb.Shaders;

            // Regions without prim sets or vertex data get no renderer.
            return m_primSets.Count > 0 && m_vertexDatas.Count > 0;
        }

        public override bool Init(SceneNode node)
        {
            // The cached shader index selects from the scene's shader list. That state is pushed
            // before base initialization runs.
            node.StateStack.Push(m_shaders[m_shaderIndex].CreateRenderState());
            return base.Init(node);
        }


        protected override Box GetBoundingBoxObjectSpace()
        {
            return InternalObject.CreateInterface<Region>().BoundingBox;
        }

        protected override void Render(SceneNode[] graphPath, RenderState renderState, IRenderAction action, Camera camera)
        {
            Gl.glPushMatrix();
            // Push and pop around the call keep this region's transform from leaking into later
            // draws.
            Gl.glMultMatrixf(action.TopMatrix.M); // load the transformation defined within the scenenodes.

            // Zero means no list exists, both initially and after Release.
            if (m_displayListId == 0)
            {
                m_displayListId = Gl.glGenLists(1);
                Gl.glNewList(m_displayListId, Gl.GL_COMPILE);
                foreach (PrimSet ps in m_primSets)
                {
                    Render(ps);
                }
                Gl.glEndList();
            }

            Gl.glCallList(m_displayListId);

            Gl.glPopMatrix();
        }

        public override void Release()
        {
            if (m_displayListId != 0)
            {
                Gl.glDeleteLists(m_displayListId, 1);
                m_displayListId = 0;
            }
        }


        #region Renderings
        private void Render(PrimSet ps)
        {
            int itemSize = ps.ItemSize;
            int count = ps.Count;
            int[] indexes = ps.Indexes;

            List<String> bindings = ps.Bindings;
            int bindingCount = bindings.Count;

            int myCount = count * itemSize * bindingCount;
            // Every primitive must supply one index per binding per vertex. For example, 2
            // triangles with position and normal need 2*3*2 = 12 indexes; any other length throws.
            if (myCount != indexes.Length)
                throw (new Exception("invalid primset"));

            float[] pos = null;
            float[] normal = null;
            float[] color = null;
            float[] uv0 = null;
            // Bindings with other names are ignored; the loop only records which data arrays
            // exist.
            foreach (string binding in bindings)
            {
                if (binding == "position")
                    pos = m_vertexDatas["position"].Data;
                else if (binding == "normal")
                    normal = m_vertexDatas["normal"].Data;
                else if (binding == "color")
                    color = m_vertexDatas["color"].Data;
                else if (binding == "uv0")
                    uv0 = m_vertexDatas["uv0"].Data;
            }

            // For itemSize 1 to 4, all primitives go into one glBegin/glEnd pair. Larger sizes get
            // a GL_POLYGON pair per primitive below, since one polygon block draws a single
            // polygon.
            if (itemSize == 1) Gl.glBegin(Gl.GL_POINTS);
            else if (itemSize == 2) Gl.glBegin(Gl.GL_LINES);
            else if (itemSize == 3) Gl.glBegin(Gl.GL_TRIANGLES);
            else if (itemSize == 4) Gl.glBegin(Gl.GL_QUADS);

            int primFactor = bindingCount * itemSize;
            int limit = indexes.Length - primFactor;
            for (int param = 0; param <= (limit); param += primFactor)
            {
                int j = param + primFactor - bindingCount;
                if (itemSize > 4)
                    Gl.glBegin(Gl.GL_POLYGON);

                for (int i = param; i <= j; i += bindingCount)
                {
                    // Slots after the position are read in the fixed order normal, color, uv0,
                    // counting only those present, so position must be the first binding. With
                    // position, normal and uv0, the normal comes from indexes[i+1] times 3 floats
                    // and the uv from indexes[i+2] times 2 floats.
                    int k = i;

                    int ndx = 0;
                    if (normal != null)
                    {
                        k++; // next binding
                        ndx = indexes[k] * 3;
                        Gl.glNormal3f(normal[ndx], normal[ndx + 1], normal[ndx + 2]);
                    }

                    if (color != null)
                    {
                        k++; // next binding
                        // The color slot is still stepped over, so uv0 reads the slot after it.
                        ndx = indexes[k] * 4;
                    }

                    if (uv0 != null)
                    {
                        k++; // next binding
                        ndx = indexes[k] * 2;
                        Gl.glTexCoord2f(uv0[ndx], uv0[ndx + 1]);
                    }

                    // Normal and texture coordinates are set before glVertex3f because OpenGL
                    // gives a vertex the attributes current when it is emitted.
                    ndx = indexes[i]*3; // must reset per each position
                    Gl.glVertex3f(pos[ndx], pos[ndx + 1], pos[ndx + 2]);
                }

                if (itemSize > 4)
                    Gl.glEnd();
            }

            if (itemSize <= 4)
                Gl.glEnd();
        }
        #endregion
    }
}
