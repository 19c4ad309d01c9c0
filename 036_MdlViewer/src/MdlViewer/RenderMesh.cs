namespace MdlViewer
{
    /// <summary>
    /// The view's mesh: 060's Mesh (vertex buffers, skinning, draw) with the view's shaders, UV set and local bound.
    /// </summary>
    class RenderMesh : Mesh
    {
        private RenderMesh(ModelData.ElementData element, ModelData.MaterialData material)
            : base(element, material)
        {
        }

        public static RenderMesh Create(ModelData.ElementData element, ModelData.MaterialData material)
        {
            return new RenderMesh(element, material);
        }

        /// <summary>
        /// Alpha-blended meshes are drawn in the second pass.
        /// </summary>
        public bool IsSemitrans()
        {
            return m_material.m_materialData.IsAlphaBlendEnabled();
        }

        protected override bool ActivateMaterial()
        {
            Settings.glView.SetShaderModelStates(m_material);
            // The shaders read the vertex arrays that Mesh.Draw points at.
            OpenTK.Graphics.OpenGL.GL.EnableClientState(OpenTK.Graphics.OpenGL.ArrayCap.VertexArray);
            OpenTK.Graphics.OpenGL.GL.EnableClientState(OpenTK.Graphics.OpenGL.ArrayCap.TextureCoordArray);
            OpenTK.Graphics.OpenGL.GL.EnableClientState(OpenTK.Graphics.OpenGL.ArrayCap.NormalArray);
            return true;
        }

        protected override int UvSet { get { return Settings.uvSet; } }

        public void CalcLocalBound(ref BoxBound bound)
        {
            for (int i = 0; i + 2 < m_positions.Length; i += 3)
                bound.Add(m_positions[i], m_positions[i + 1], m_positions[i + 2]);
        }
    }
}
