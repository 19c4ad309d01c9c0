/*
 * Wraps one parsed material record for rendering. The constructor maps each texture hash to a
 * fixed slot and loads that file through the shared texture manager. GetConstant reads four-float
 * constants by name hash. Activate pushes the material's texture, alpha test, blending and culling
 * state into OpenGL. Activate translates stored numeric codes through three static tables, so
 * Initialize must have filled them first, and it reads the slot to show from the main form, so
 * that form must exist by then.
 */
namespace MdlViewer
{
    /// <summary>
    /// Holds a reference to the parsed record rather than copies of its fields, so GetConstant and
    /// Activate always see the record's current values.
    /// </summary>
    public class Material
    {
        /// <summary>
        /// Slot order is the index into m_textures, and the member count sets that array's length;
        /// Activate indexes it with the scene's textureDisplay cast to int.
        /// </summary>
        public enum Textures 
        {
            ColourMap,
            NormalMap,
            SpecularMap,
            Lighting0Map,
            Lighting1Map,
            Lighting2Map,
            EmissiveMap,
            EnvMap
        }

        // the material data we're going to proxy
        public ModelData.MaterialData m_materialData;

        // actual textures from this material instance
        public uint[] m_textures;

        public enum Type { Default, Glass }

        // Glass materials (a "glass" material file) get the view's glass shader.
        public Type m_type;

        /// <summary>
        /// Copies the four floats of the constant with this name hash into data, or fills data with def.
        /// </summary>
        public void GetConstant(uint hash, float[] data, float def)
        {
            // i is -1 when the material has no constants or the hash is absent, and then every
            // entry becomes def. Example: constantHashes {H0, H1} and hash H1 give i = 1, so a
            // four-float data reads constantData[4] through constantData[7]. Any index past the
            // end of constantData also falls back to def.
            int i = m_materialData.constantHashes == null ? -1 : System.Array.IndexOf(m_materialData.constantHashes, hash);
            for (int j = 0; j < data.Length; j++)
                data[j] = (i >= 0 && i * 4 + j < m_materialData.constantData.Length) ? m_materialData.constantData[i * 4 + j] : def;
        }

        /// <summary>
        /// Keys are the numeric blend and alpha-test codes stored in the material data. A code with
        /// no entry makes the lookup in Activate throw KeyNotFoundException. All three tables stay
        /// null until Initialize runs.
        /// </summary>
        private static System.Collections.Generic.Dictionary<ushort, OpenTK.Graphics.OpenGL.BlendingFactorSrc> s_blendSrcTable;
        private static System.Collections.Generic.Dictionary<ushort, OpenTK.Graphics.OpenGL.BlendingFactorDest> s_blendDestTable;
        private static System.Collections.Generic.Dictionary<ushort, OpenTK.Graphics.OpenGL.AlphaFunction> s_alphaFuncTable;

        public Material(ModelData.MaterialData material)
        {
            m_materialData = material;
            // ToLower makes the match case-insensitive, so any mix of upper and lower case in
            // "glass" counts. A null filename becomes an empty string and yields Default.
            m_type = (material.filename ?? "").ToLower().Contains("glass") ? Type.Glass : Type.Default;

            // new array with number of textures
            m_textures = new uint[System.Enum.GetValues(typeof(Textures)).Length];

            // textureHashes and textures are read in parallel by index, so both must be set and
            // equally long; LoadMaterial allocates them together from numTextures. Slots that no
            // hash names keep 0.
            for (int i = 0; i < material.textureHashes.Length; i++)
            {
                // The default value is only a placeholder: every branch below either assigns a
                // slot or continues.
                Textures texture = new Textures();

                // Each known hash picks exactly one slot. A hash matching none is skipped without
                // loading anything. A later hash for the same slot overwrites the earlier load.
                if (material.textureHashes[i] == ModelData.kColourMapHash) // TX1
                {
                    texture = Textures.ColourMap;
                }
                else if (material.textureHashes[i] == ModelData.kNormalMapHash) // TX2
                {
                    texture = Textures.NormalMap;
                }
                else if (material.textureHashes[i] == ModelData.kSpecularMapHash)// TX3
                {
                    texture = Textures.SpecularMap;
                }
                else if (material.textureHashes[i] == ModelData.kLighting0MapHash)// TX4
                {
                    texture = Textures.Lighting0Map;
                }
                else if (material.textureHashes[i] == ModelData.kLighting1MapHash)// TX5
                {
                    texture = Textures.Lighting1Map;
                }
                else if (material.textureHashes[i] == ModelData.kLighting2MapHash)// TX6
                {
                    texture = Textures.Lighting2Map;
                }
                else if (material.textureHashes[i] == ModelData.kEmissiveMapHash)// TX7
                {
                    texture = Textures.EmissiveMap;
                }
                else if (material.textureHashes[i] == ModelData.kEnvMapHash)// TX8
                {
                    texture = Textures.EnvMap;
                }
                else
                {
                    continue;
                }
                
				// The manager turns the stored filename into the pathname that is both loaded and,
				// on failure, logged.
				string filename = Settings.m_textureManager.PathnameFromFilename(material.textures[i].filename);
				
				if ( material.textures[i].filename.IndexOf( "orangetree_rt_orange_c.dds" ) >= 0 )
				{
					filename += "";
				}

                // load texture
                try
                {
					m_textures[ (int)texture ] = Settings.m_textureManager.Load( filename );
                }
                catch (System.Exception)
                {
                    // A failed load is logged and the slot keeps 0, so construction goes on with
                    // the remaining textures. The null-conditional call lets this run before the
                    // main form is assigned.
                    Program.m_mainForm?.Log("error: unable to load texture " + filename + "\n");
                }
            }
        }

        /// <summary>
        /// Bind this material
        /// </summary>
        public bool Activate()
        {
            // Render selected texture
            uint texture = m_textures[(int)Program.m_mainForm.m_sceneInfo.textureDisplay];
            // Whichever slot the scene selects is bound, including an unloaded slot, which binds
            // texture name 0.
            OpenTK.Graphics.OpenGL.GL.BindTexture(OpenTK.Graphics.OpenGL.TextureTarget.Texture2D, texture);
            
            // Set texture state
            if (m_materialData.IsAlphaTestEnabled())
            {
                OpenTK.Graphics.OpenGL.GL.Enable(OpenTK.Graphics.OpenGL.EnableCap.AlphaTest);
                // alphaTestFunc is stored as a uint and narrowed to ushort to match the table
                // keys.
                OpenTK.Graphics.OpenGL.GL.AlphaFunc(s_alphaFuncTable[(ushort)m_materialData.alphaTestFunc], m_materialData.alphaTestRef);
            }
            else
            {
                OpenTK.Graphics.OpenGL.GL.Disable(OpenTK.Graphics.OpenGL.EnableCap.AlphaTest);
            }

            if (m_materialData.IsAlphaBlendEnabled())
            {
                OpenTK.Graphics.OpenGL.GL.Enable(OpenTK.Graphics.OpenGL.EnableCap.Blend);

                // Both codes are looked up in separate tables, and a code missing from either one
                // throws here.
                OpenTK.Graphics.OpenGL.GL.BlendFunc(s_blendSrcTable[m_materialData.sourceBlendFunc], s_blendDestTable[m_materialData.destBlendFunc]);
            }
            else
            {
                OpenTK.Graphics.OpenGL.GL.Disable(OpenTK.Graphics.OpenGL.EnableCap.Blend);
            }

            if (m_materialData.IsCullEnabled())
            {
                OpenTK.Graphics.OpenGL.GL.Enable(OpenTK.Graphics.OpenGL.EnableCap.CullFace);
            }
            else
            {
                OpenTK.Graphics.OpenGL.GL.Disable(OpenTK.Graphics.OpenGL.EnableCap.CullFace);
            }
            // Returns true on every path; no failure is reported.
            return true;
        }

        /// <summary>
        /// Initialize static dictionaries
        /// </summary>
        public static void Initialize()
        {
            // Each call replaces all three tables with new ones. It must run before any Activate
            // call.
            s_blendSrcTable = new System.Collections.Generic.Dictionary<ushort, OpenTK.Graphics.OpenGL.BlendingFactorSrc>();

            s_blendSrcTable[0] = OpenTK.Graphics.OpenGL.BlendingFactorSrc.Zero;
            s_blendSrcTable[1] = OpenTK.Graphics.OpenGL.BlendingFactorSrc.One;
            s_blendSrcTable[770] = OpenTK.Graphics.OpenGL.BlendingFactorSrc.SrcAlpha;
            s_blendSrcTable[771] = OpenTK.Graphics.OpenGL.BlendingFactorSrc.OneMinusSrcAlpha;
            s_blendSrcTable[772] = OpenTK.Graphics.OpenGL.BlendingFactorSrc.DstAlpha;
            s_blendSrcTable[773] = OpenTK.Graphics.OpenGL.BlendingFactorSrc.OneMinusDstAlpha;
            s_blendSrcTable[774] = OpenTK.Graphics.OpenGL.BlendingFactorSrc.DstColor;
            s_blendSrcTable[775] = OpenTK.Graphics.OpenGL.BlendingFactorSrc.OneMinusDstColor;
            s_blendSrcTable[776] = OpenTK.Graphics.OpenGL.BlendingFactorSrc.SrcAlphaSaturate;
            s_blendSrcTable[32769] = OpenTK.Graphics.OpenGL.BlendingFactorSrc.ConstantColor;
            s_blendSrcTable[32770] = OpenTK.Graphics.OpenGL.BlendingFactorSrc.OneMinusConstantColor;
            s_blendSrcTable[32771] = OpenTK.Graphics.OpenGL.BlendingFactorSrc.ConstantAlpha;
            s_blendSrcTable[32772] = OpenTK.Graphics.OpenGL.BlendingFactorSrc.OneMinusConstantAlpha;			
			
            // The destination table has 768 and 769 but lacks 774 to 776, so those last three
            // codes are valid only as a source factor.
            s_blendDestTable = new System.Collections.Generic.Dictionary<ushort, OpenTK.Graphics.OpenGL.BlendingFactorDest>();

            s_blendDestTable[0] = OpenTK.Graphics.OpenGL.BlendingFactorDest.Zero;
            s_blendDestTable[1] = OpenTK.Graphics.OpenGL.BlendingFactorDest.One;
            s_blendDestTable[768] = OpenTK.Graphics.OpenGL.BlendingFactorDest.SrcColor;
            s_blendDestTable[769] = OpenTK.Graphics.OpenGL.BlendingFactorDest.OneMinusSrcColor;
            s_blendDestTable[770] = OpenTK.Graphics.OpenGL.BlendingFactorDest.SrcAlpha;
            s_blendDestTable[771] = OpenTK.Graphics.OpenGL.BlendingFactorDest.OneMinusSrcAlpha;
            s_blendDestTable[772] = OpenTK.Graphics.OpenGL.BlendingFactorDest.DstAlpha;
            s_blendDestTable[773] = OpenTK.Graphics.OpenGL.BlendingFactorDest.OneMinusDstAlpha;
            s_blendDestTable[32769] = OpenTK.Graphics.OpenGL.BlendingFactorDest.ConstantColor;
            s_blendDestTable[32770] = OpenTK.Graphics.OpenGL.BlendingFactorDest.OneMinusConstantColor;
            s_blendDestTable[32771] = OpenTK.Graphics.OpenGL.BlendingFactorDest.ConstantAlpha;
            s_blendDestTable[32772] = OpenTK.Graphics.OpenGL.BlendingFactorDest.OneMinusConstantAlpha;

            // Alpha functions use keys 512 to 519; any other alphaTestFunc value throws in
            // Activate.
            s_alphaFuncTable = new System.Collections.Generic.Dictionary<ushort, OpenTK.Graphics.OpenGL.AlphaFunction>();
            s_alphaFuncTable[512] = OpenTK.Graphics.OpenGL.AlphaFunction.Never;
            s_alphaFuncTable[513] = OpenTK.Graphics.OpenGL.AlphaFunction.Less;
            s_alphaFuncTable[514] = OpenTK.Graphics.OpenGL.AlphaFunction.Equal;
            s_alphaFuncTable[515] = OpenTK.Graphics.OpenGL.AlphaFunction.Lequal;
            s_alphaFuncTable[516] = OpenTK.Graphics.OpenGL.AlphaFunction.Greater;
            s_alphaFuncTable[517] = OpenTK.Graphics.OpenGL.AlphaFunction.Notequal;
            s_alphaFuncTable[518] = OpenTK.Graphics.OpenGL.AlphaFunction.Gequal;
            s_alphaFuncTable[519] = OpenTK.Graphics.OpenGL.AlphaFunction.Always;
        }
    }
}
