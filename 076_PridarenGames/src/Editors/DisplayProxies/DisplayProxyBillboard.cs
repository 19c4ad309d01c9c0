using System;
using System.Collections.Generic;
using System.Globalization;
using Pridaren.Graphics;
using Pridaren.Graphics.OpenGL;
using Pridaren.VectorMath;
using Pridaren.Collections;
using Pridaren.Dom;
using Pridaren.Dom.Rendering;
using Tao.OpenGl;

namespace Pridaren.Games.Editors.DisplayProxies
{
    /// <summary>
    /// Displays a textured quad always facing the camera</summary>
    public class DisplayProxyBillboard : DisplayProxyShape
    {
        // the width and height of the billboard, in world units
        // a negative height means that the height is determined by the texture aspect ratio and the width
        private float m_width = 2;
        /// <summary>
        /// The default -1 means the height is derived from the texture's aspect ratio during
        /// InitRenderInternal.
        /// </summary>
        private float m_height = -1;

        // name of the texture to map onto the billboard
        private int m_textureName;
        private string m_textureFilename;

        /// <summary>
        /// Calculates the bound box of this display proxy</summary>
        /// <returns>Bound box</returns>
        public override Box CalculateBoundingBox()
        {
            // use the diagonal of the bounding box
            float kScreenFillModifier = Math.Max(m_width, m_height);
            // The value is the diagonal of a square with side max(width, height); for example a
            // side of 2 gives about 2.83. This covers the quad at any rotation about the vertical
            // axis.
            float dist = (float)Math.Sqrt(2.0f * kScreenFillModifier * kScreenFillModifier);

            float halfDist = dist / 2.0f;
            // If this runs before InitRender while the height is still -1, halfHeight is -0.5 and
            // the box min and max are swapped on Y.
            float halfHeight = m_height / 2.0f;

            Vec3F max = new Vec3F(halfDist, halfHeight, halfDist);
            Vec3F min = Vec3F.Neg(max);

            return new Box(min, max);
        }

        /// <summary>
        /// Traverses this display proxy</summary>
        /// <param name="graphPath">Graph path</param>
        /// <param name="renderAction">Render action</param>
        /// <param name="traverseList">Traverse list</param>
        /// <param name="boundingBox">Bound box</param>
        /// <returns>Traverse state</returns>
        public override TraverseState Traverse(
            Stack<SceneNode> graphPath,
            IRenderAction renderAction,
            ICollection<TraverseNode> traverseList,
            Box boundingBox)
        {
            // output an extra node when the scene is drawn in wireframe
            if ((renderAction.RenderState.RenderMode & RenderMode.Wireframe) != 0)
            {
                // get state (copy it since we clear some flags)
                RenderState renderState = new RenderState(renderAction.RenderState);
                // The wireframe copy drops lighting, solid color and alpha, so the outline follows
                // the scene's wire color.
                renderState.RenderMode &= ~(RenderMode.Lit | RenderMode.SolidColor | RenderMode.Alpha);

                // Unlike the base class, these nodes are newly allocated and not taken from the
                // action's pool.
                TraverseNode traverseNode = new TraverseNode(
                    renderAction.RenderObject,
                    renderAction.TopMatrix,
                    graphPath,
                    renderState);

                traverseList.Add(traverseNode);
            }

            // modify state to render billboard appropriately
            RenderState proxyState = new RenderState(renderAction.RenderState);
            proxyState.RenderMode |= RenderMode.Smooth | RenderMode.Textured |
                                     RenderMode.SolidColor | RenderMode.Alpha;
            // Smooth is set in the line above and then cleared here, so the final state never has
            // Smooth; the quad is drawn with texture and solid color only.
            proxyState.RenderMode &= ~(RenderMode.Smooth | RenderMode.Wireframe | RenderMode.Lit | RenderMode.WireframeColor);
            proxyState.TextureName = m_textureName;
            // The proxy's solid color tints the texture, and its alpha is used because Alpha is
            // set.
            proxyState.SolidColor = RenderState.SolidColor;

            TraverseNode proxyNode = new TraverseNode(
                renderAction.RenderObject,
                renderAction.TopMatrix,
                graphPath,
                proxyState);

            proxyNode.WorldSpaceBoundingBox = boundingBox;

            traverseList.Add(proxyNode);

            return renderAction.TraverseState;
        }

        /// <summary>
        /// Loads the display proxy from the given DOM object</summary>
        /// <param name="domObject">Dom object</param>
        /// <returns>True if successful</returns>
        protected internal override bool LoadFrom(DomObject domObject)
        {
            // get texture name (image filename)
            string filename = Annotations.GetBillboardTextureName(domObject.Type);

            // A billboard type without a texture annotation is rejected; width and height are
            // optional.
            if (filename == null)
                return false;

            // get width (optional)
            string widthAnnotation = Annotations.GetWidth(domObject.Type);

            if (widthAnnotation != null)
            {
                // A failed parse also sets the field to 0 and returns false, so the shape is left
                // partly loaded.
                if (!float.TryParse(
                        widthAnnotation,
                        NumberStyles.Float,
                        CultureInfo.InvariantCulture,
                        out m_width))
                    return false;
            }

            // get height (optional)
            string heightAnnotation = Annotations.GetHeight(domObject.Type);

            if (heightAnnotation != null)
            {
                if (!float.TryParse(
                        heightAnnotation,
                        NumberStyles.Float,
                        CultureInfo.InvariantCulture,
                        out m_height))
                    return false;
            }

            // validate the texture path
            Uri uri;
            // The string is only checked for URI syntax; the file's existence is checked later by
            // the texture manager.
            if (!Uri.TryCreate(filename, UriKind.RelativeOrAbsolute, out uri))
                return false;

            m_textureFilename = uri.OriginalString;
            return true;
        }

        /// <summary>
        /// Initializes the display proxy for rendering</summary>
        /// <param name="node">This display proxy's owner</param>
        /// <returns>True if this shape was successfully initialized for rendering</returns>
        protected override bool InitRenderInternal(SceneNode node)
        {
            // get the texture name
            m_textureName = Singleton<TextureManager>.Instance.GetTextureName(m_textureFilename);

            // The texture manager returns -1 for a texture that cannot be found; initialization
            // then fails and the aspect-ratio height is not computed.
            if (m_textureName == -1)
                return false;

            if (m_height < 0)
            {
                TextureInfo l_textureInfo = Singleton<TextureManager>.Instance.GetTextureInfo(m_textureName);
                // For example, a 64x128 texture with width 2 gives a ratio of 2 and a height of 4.
                // A texture width of 0 would give infinity.
                float hwRatio = (float)l_textureInfo.Height / l_textureInfo.Width;

                m_height = m_width * hwRatio;
            }

            return true;
        }

        /// <summary>
        /// Renders the display proxy</summary>
        /// <param name="action">Render action</param>
        /// <param name="state">Current render state</param>
        /// <param name="renderStyle">Current render style</param>
        protected override void RenderInternal(
            IRenderAction action,
            RenderState state,
            Util3D.RenderStyle renderStyle)
        {
            // "undo" the transform down below from being a child of a node
            Matrix4F mx = new Matrix4F();
            // The current modelview already includes the node and pivot transforms that Render
            // applied.
            Util3D.glGetFloatv(Gl.GL_MODELVIEW_MATRIX, mx);

            // zero rotation, keep translation
            mx.M11 = 1;
            mx.M12 = 0;
            mx.M13 = 0;

            mx.M21 = 0;
            mx.M22 = 1;
            mx.M23 = 0;

            mx.M31 = 0;
            mx.M32 = 0;
            mx.M33 = 1;

            Gl.glPushMatrix();
            Util3D.glLoadMatrixf(mx);

            float halfWidth = m_width / 2.0f;
            float halfHeight = m_height / 2.0f;

            Gl.glBegin(Gl.GL_QUADS);

            // The corners go counter-clockwise from the top-left. Texture v=1 maps to the top
            // edge.
            Gl.glTexCoord2f(0, 1);
            Gl.glVertex3f(-halfWidth, halfHeight, 0);

            Gl.glTexCoord2f(0, 0);
            Gl.glVertex3f(-halfWidth, -halfHeight, 0);

            Gl.glTexCoord2f(1, 0);
            Gl.glVertex3f(halfWidth, -halfHeight, 0);

            Gl.glTexCoord2f(1, 1);
            Gl.glVertex3f(halfWidth, halfHeight, 0);

            Gl.glEnd();

            // This pops the push made just above; the outer matrix is then popped by Render in the
            // base class.
            Gl.glPopMatrix();

            // account for quad
            Util3D.RenderStats.PrimCount += 1;
            Util3D.RenderStats.VertexCount += 4;
        }
    }
}
