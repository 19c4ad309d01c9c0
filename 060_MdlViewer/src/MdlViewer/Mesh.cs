/*
 * Builds a drawable mesh from one model element by interleaving its position, UV and normal
 * streams into a ten-float-per-vertex array and uploading that with the 16-bit index list into two
 * OpenGL buffers. The constructor also copies separate attribute arrays, which ApplySkinning reads
 * each time to blend bone matrices on the CPU and rewrite only the vertex positions in the buffer.
 * Draw activates the material, picks one of the two UV pairs and issues the indexed draw. A
 * current GL context is needed for construction, skinning, drawing and Dispose.
 */
using System;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;

namespace MdlViewer
{
    class Mesh
    {
        public Material m_material;

        int m_numIndices;
        int m_numVertices;

        /// <summary>
        /// Interleaved layout per vertex: position at floats 0–2, first UV pair at 3–4, second UV
        /// pair at 5–6, normal at 7–9, so 40 bytes per vertex.
        /// </summary>
        float[] m_vertexData;
        float[] m_origVertexData;

        uint[] m_VBOid;

        /// <summary>
        /// Unskinned source positions; skinning always reads these, so repeated calls don't
        /// compound transforms.
        /// </summary>
        internal float[] m_positions;
        float[] m_uvs;
        float[] m_normals;
        float[] m_tangents;

        float[] m_boneIndices;
        float[] m_boneWeights;

        public Mesh(ModelData.ElementData element, ModelData.MaterialData material)
        {
            m_numVertices = (int)element.numVertices;
            m_numIndices = element.indices.Length;

            m_origVertexData = new float[10 * m_numVertices];
            m_vertexData = new float[10 * m_numVertices];

            GetVertexData(element, m_origVertexData);
            Array.Copy(m_origVertexData, m_vertexData, m_origVertexData.Length);

            m_positions = new float[3 * m_numVertices];
            m_uvs = new float[4 * m_numVertices];
            m_normals = new float[3 * m_numVertices];
            m_tangents = new float[3 * m_numVertices];
            m_boneIndices = new float[4 * m_numVertices];
            m_boneWeights = new float[4 * m_numVertices];

            // When a stream is absent the target array keeps the zeros it was created with.
            ExtractVertexData(3493018823, element, m_positions, 3);
            ExtractVertexData(2375254843, element, m_uvs, 4);
            ExtractVertexData(1477772628, element, m_normals, 3);
            ExtractVertexData(1023461252, element, m_tangents, 3);
            ExtractVertexData(1821394316, element, m_boneIndices, 4);
            ExtractVertexData(1987390895, element, m_boneWeights, 3);

            m_VBOid = new uint[2];

            GL.GenBuffers(2, m_VBOid);

            // Binding first is required because BufferData writes to whichever buffers are
            // currently bound.
            Bind();

            // Size is count × 2 bytes, matching the unsigned-short indices Draw uses.
            GL.BufferData(BufferTarget.ElementArrayBuffer, (IntPtr)(m_numIndices * 2), element.indices, BufferUsageHint.StaticDraw);
            GL.BufferData(BufferTarget.ArrayBuffer, (IntPtr)(m_numVertices * 4 * 10), m_vertexData, BufferUsageHint.DynamicDraw);

            m_material = new Material(material);
        }

        ~Mesh()
        {
        }

        public void ApplySkinning(SkeletonData skeleton)
        {
            // CPU skinning
            for (int i = 0; i < m_numVertices; ++i)
            {
                // Calculate skinning matrix
                Matrix4 m = ScaledMatrix(skeleton.m_joints[(int)(m_boneIndices[i * 4])].skinningMatrix, m_boneWeights[i * 3]);
                // The final weight is one minus the three stored ones; for weights 0.5, 0.3, 0.2
                // the fourth joint gets 0.
                m = AddMatrix(m, ScaledMatrix(skeleton.m_joints[(int)(m_boneIndices[i * 4 + 1])].skinningMatrix, m_boneWeights[i * 3 + 1]));
                m = AddMatrix(m, ScaledMatrix(skeleton.m_joints[(int)(m_boneIndices[i * 4 + 2])].skinningMatrix, m_boneWeights[i * 3 + 2]));
                m = AddMatrix(m, ScaledMatrix(skeleton.m_joints[(int)(m_boneIndices[i * 4 + 3])].skinningMatrix, 1 - m_boneWeights[i * 3] - m_boneWeights[i * 3 + 1] - m_boneWeights[i * 3 + 2]));

                // Transform position
                Vector3 pos = new Vector3(m_positions[i * 3], m_positions[i * 3 + 1], m_positions[i * 3 + 2]);
                // Only positions are skinned; the normals in the buffer stay as loaded.
                pos = Vector3.TransformPosition(pos, m);
                m_vertexData[i * 10] = pos.X;
                m_vertexData[i * 10 + 1] = pos.Y;
                m_vertexData[i * 10 + 2] = pos.Z;
            }

            // Update VBOs
            Bind();
            // The whole vertex array is re-uploaded, including the unchanged UV and normal floats.
            GL.BufferData(BufferTarget.ArrayBuffer, (IntPtr)(m_numVertices * 4 * 10), m_vertexData, BufferUsageHint.DynamicDraw);
        }

        public void Draw()
        {
            // Nothing is drawn when there is no material or it fails to activate.
            if (m_material == null || !ActivateMaterial())
                return;

            // Clamped to 0 or 1 because the layout holds only two UV pairs.
            int uvSet = UvSet;
            if (uvSet < 0)
                uvSet = 0;
            else if (uvSet > 1)
                uvSet = 1;

            Bind();

            GL.VertexPointer(3, VertexPointerType.Float, 40, (IntPtr)(0));
            // Byte offset 12 selects the first UV pair and 20 the second.
            GL.TexCoordPointer(2, TexCoordPointerType.Float, 40, (IntPtr)((3 + uvSet * 2) * 4));
            // Offset 28 is float 7, where the normal starts.
            GL.NormalPointer(NormalPointerType.Float, 40, (IntPtr)(28));
            GL.IndexPointer(IndexPointerType.Short, 2, IntPtr.Zero);

            GL.DrawElements(BeginMode.TriangleStrip, m_numIndices, DrawElementsType.UnsignedShort, (IntPtr)0);
        }

        // The program's form holds the material view and UV set; the model view (036) has its own.
        protected virtual bool ActivateMaterial() { return m_material.Activate(); }

        /// <summary>
        /// Overridable so another host can supply its own UV choice instead of the main form's
        /// scene setting.
        /// </summary>
        protected virtual int UvSet { get { return Program.m_mainForm.m_sceneInfo.uvSet; } }

        public void Dispose()
        {
            GL.DeleteBuffers(2, m_VBOid);
        }

        void Bind()
        {
            GL.BindBuffer(BufferTarget.ArrayBuffer, m_VBOid[0]);
            GL.BindBuffer(BufferTarget.ElementArrayBuffer, m_VBOid[1]);
        }

        void Unbind()
        {
            GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
            GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);
        }

        Matrix4 ScaledMatrix(Matrix4 m, float scale)
        {
            Vector4 r0 = m.Row0, r1 = m.Row1, r2 = m.Row2, r3 = m.Row3;

            return new Matrix4(r0 * scale, r1 * scale, r2 * scale, r3 * scale);
        }

        Matrix4 AddMatrix(Matrix4 m0, Matrix4 m1)
        {
            Vector4 r00 = m0.Row0, r01 = m0.Row1, r02 = m0.Row2, r03 = m0.Row3;

            return new Matrix4(r00 + m1.Row0, r01 + m1.Row1, r02 + m1.Row2, r03 + m1.Row3);
        }

        /// <summary>
        /// Finds the stream whose hash equals name and copies it into output at outputStride floats
        /// per vertex, returning false and writing nothing if no stream matches.
        /// </summary>
        bool ExtractVertexData(uint name, ModelData.ElementData element, float[] output, int outputStride)
        {
            int clientStream = 0;

            for (; clientStream < element.vertexStreams.Length; ++clientStream)
            {
                if (element.vertexStreams[clientStream].nameHash == name)
                    break;
            }

            // No attribute with such a name in the element
            if (clientStream == element.vertexStreams.Length)
                return false;

            Int32 clientStreamSize = (Int32)element.vertexStreams[clientStream].size;
            // A stream wider than the stride is truncated and a narrower one is padded: a 2-float
            // stream into stride 4 copies two values and writes two zeros.
            int min = Math.Min(clientStreamSize, outputStride);

            for (int i = 0; i < element.numVertices; ++i)
            {
                int j = 0;
                // Copy all the data for each vertex
                for (; j < min; ++j)
                {
                    output[i * outputStride + j] = element.vertexStreams[clientStream].data[i * clientStreamSize + j];
                }
                // Set zeroes for the rest
                for (; j < outputStride; ++j)
                {
                    output[i * outputStride + j] = 0;
                }
            }
            return true;
        }

        void GetVertexData(ModelData.ElementData element, float[] output)
        {
            int i;
            // A stream that isn't found leaves its index at 0, so the first stream is read in its
            // place.
            int posStream = 0, normalStream = 0, uvStream = 0;
            int positionOffset = 3, normalOffset = 3, uvOffset = 2;

            // Find streams containing position, normal and uv's
            for (i = 0; i < element.vertexStreams.Length; ++i)
            {
                // Position stream
                if (element.vertexStreams[i].nameHash == 3493018823)
                {
                    posStream = i;
                    // Stride comes from the stream's declared size; if no position stream exists
                    // it stays 3.
                    positionOffset = (int)element.vertexStreams[i].size;
                }
                // Normal stream
                else if (element.vertexStreams[i].nameHash == 1477772628)
                {
                    normalStream = i;
                    // Normal stride is derived from the data length instead: 3000 floats over 1000
                    // vertices gives 3; with no vertices it falls back to the declared size.
                    normalOffset = (element.numVertices > 0) ? element.vertexStreams[i].data.Length / (int)element.numVertices : (int)element.vertexStreams[i].size;
                }
                // UV stream
                else if (element.vertexStreams[i].nameHash == 2375254843)
                {
                    uvStream = i;
                    uvOffset = (int)element.vertexStreams[i].size;
                }
            }

            for (i = 0; i < element.numVertices; ++i)
            {
                output[i * 10] = element.vertexStreams[posStream].data[i * positionOffset];
                output[i * 10 + 1] = element.vertexStreams[posStream].data[i * positionOffset + 1];
                output[i * 10 + 2] = element.vertexStreams[posStream].data[i * positionOffset + 2];

                output[i * 10 + 3] = element.vertexStreams[uvStream].data[i * uvOffset];
                output[i * 10 + 4] = element.vertexStreams[uvStream].data[i * uvOffset + 1];

                // With only two UV components per vertex, the second pair duplicates the first so
                // either UV set draws the same.
                output[i * 10 + 5] = (uvOffset > 2) ? element.vertexStreams[uvStream].data[i * uvOffset + 2] : output[i * 10 + 3];
                output[i * 10 + 6] = (uvOffset > 2) ? element.vertexStreams[uvStream].data[i * uvOffset + 3] : output[i * 10 + 4]; 

                output[i * 10 + 7] = element.vertexStreams[normalStream].data[i * normalOffset];
                output[i * 10 + 8] = element.vertexStreams[normalStream].data[i * normalOffset + 1];
                output[i * 10 + 9] = element.vertexStreams[normalStream].data[i * normalOffset + 2];
            }
        }
    }
}
