using System;
using Pridaren.Graphics;
using Pridaren.Graphics.OpenGL;
using Pridaren.VectorMath;
using Pridaren.Collections;
using Pridaren.Dom;
using Pridaren.Dom.Rendering;
using Tao.OpenGl;

using System.Globalization;

namespace Pridaren.Games.Editors.DisplayProxies
{
    /// <summary>
    /// Displays a simple wireframe cone</summary>
    public class DisplayProxyCone : DisplayProxyShape
    {
        // this representation's radius
        private float m_baseRadius;

        // this representation's height
        private float m_height;

        /// <summary>
        /// Calculates the bound box of this display proxy</summary>
        /// <returns>Bound box</returns>
        public override Box CalculateBoundingBox()
        {
            // The bounding box is centered on the origin, which matches the downward shift applied
            // in RenderInternal.
            float halfHeight = m_height / 2.0f;

            return new Box(
                new Vec3F(-m_baseRadius, -halfHeight, -m_baseRadius),
                new Vec3F(m_baseRadius, halfHeight, m_baseRadius));
        }

        /// <summary>
        /// Loads the display proxy from the given DOM object</summary>
        /// <param name="domObject">Dom object</param>
        /// <returns>True if successful</returns>
        protected internal override bool LoadFrom(DomObject domObject)
        {
            // get radius
            string radiusAnnotation = Annotations.GetRadius(domObject.Type);

            // Radius is required; a missing value rejects the shape.
            if (radiusAnnotation == null)
                return false;

            if (!float.TryParse(
                    radiusAnnotation,
                    NumberStyles.Float,
                    CultureInfo.InvariantCulture,
                    out m_baseRadius))
                return false;

            // get height
            string heightAnnotation = Annotations.GetHeight(domObject.Type);

            // A missing height annotation reaches TryParse as null, which returns false, so height
            // is required as well.
            return
                float.TryParse(
                    heightAnnotation,
                    NumberStyles.Float,
                    CultureInfo.InvariantCulture,
                    out m_height);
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
            // The shift and rotation make the cone's axis point along +Y from -h/2 to +h/2,
            // matching the bounding box; the order of the two calls matters.
            Gl.glTranslatef(0, -m_height / 2.0f, 0);
            Gl.glRotatef(-90, 1, 0, 0);
            Util3D.DrawConeDisplayList(m_baseRadius, m_height, renderStyle);
        }
    }
}
