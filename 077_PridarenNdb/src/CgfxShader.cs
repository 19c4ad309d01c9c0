/*
 * Exposes a shader record from the scene document as a render state that region renderers use for
 * drawing. CreateRenderState starts with white solid and wireframe colors. ParseBindingsForTexture
 * then resolves the texture file through TexPath. If the texture manager loads it, the state gets
 * texture mapping, plus alpha for four-component textures. A missing file only logs an error, so
 * the state still renders, untextured.
 */
using System;
using System.IO;

using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Graphics;
using Pridaren.Graphics.OpenGL;
using Pridaren.VectorMath;
using Pridaren.Collections;
using Pridaren.Utilities;

namespace Pridaren.Ndb
{
    public class CgfxShader : DomObjectInterface, INameable, IRenderStateCreator
    {
        [DomComplexType("CgfxShaderType", "itscene1")]
		public static DomComplexType Type;

        protected override bool CanAttach(DomObject domObject)
        {
            return Type.IsAssignableFrom(domObject.Type);
        }

        public string FileName { get { return (string)InternalObject.GetAttribute("fileName"); } }

        /// <summary>
        /// Resolves the texPath attribute to an OS file path, or returns null when the attribute is
        /// absent. An absolute URI yields its local path. A relative one replaces the document's
        /// file name in the collection URI, so "tex/b.dds" against ".../scenes/a.ndb" becomes
        /// ".../scenes/tex/b.dds". The result is then unescaped and given backslashes.
        /// </summary>
        public string TexPath
        {
            get
            {
                string pathName = null;

                string texPath = (string)InternalObject.GetAttribute("texPath");
                if (texPath == null) return null;

                DomUri fileUri = new DomUri(texPath);
                if (fileUri.InternalUri.IsAbsoluteUri)
                {
                    pathName = fileUri.InternalUri.LocalPath;
                }
                else
                {
                    DomCollection domCollection = InternalObject.Collection;
                    string fileName = Path.GetFileName(domCollection.Uri.OriginalString);
                    pathName = domCollection.Uri.OriginalString.Replace(fileName, fileUri.InternalUri.OriginalString);
                }

                // Paths under the resource root are mapped through the resolver before the final
                // unescape and delimiter conversion.
                if (XmlResourceResolver.IsResourceRootPath(new DomUri(pathName)))
                    pathName = XmlResourceResolver.ResolvePath(new DomUri(pathName));

                // adjust path delimiters to what the OS wants
                pathName = Uri.UnescapeDataString(pathName);
                pathName = pathName.Replace("/", @"\");
                return pathName;
            }
        }

        public string Name { get { return (string)InternalObject.GetAttribute("name"); } set { } }


        /// <summary>
        /// Texture setup runs last, so it can OR its flags into the render mode set above.
        /// </summary>
        public RenderState CreateRenderState()
        {
            RenderState rs = new RenderState();
            rs.SolidColor = new Vec4F(1.0f, 1.0f, 1.0f, 1.0f);
            rs.WireframeColor = new Vec4F(1.0f, 1.0f, 1.0f, 1.0f);
            rs.RenderMode = (RenderMode)57;

            rs.InheritState = ~(RenderMode.TextureWithAlpha | (RenderMode)144);

            ParseBindingsForTexture(rs);
            return rs;
        }

        /// <summary>
        /// Sets up texture mapping in the render state from the shader's texture file.
        /// </summary>
        /// <param name="rs">The render state to update.</param>
        private void ParseBindingsForTexture(RenderState rs)
        {
            if (!File.Exists(this.TexPath))
            {
                OutDevice.OutLine(MessageType.ERR, "Texture not found  " + this.TexPath);
                return;
            }

            DomCollection collection = InternalObject.Collection;
            TextureManager tm = Singleton<TextureManager>.Instance;
            // A result of -1 means the manager gave no texture; rs is then left without texture
            // mapping or a texture name.
            int texName = tm.GetTextureName(TexPath, collection);
            if (texName != -1)
            {
                rs.RenderMode |= RenderMode.TextureMapping;
                rs.TextureName = texName;

                // look at our texture, and set the TextureWithAlpha bit if it
                // has an alpha channel
                TextureInfo ti = tm.GetTextureInfo(texName, collection);
                // Four components means an RGBA image, so the state is flagged for alpha.
                if (ti.Components == 4)
                    rs.RenderMode |= RenderMode.TextureWithAlpha;
            }

        }

    }
}
