/*
 * Display proxy shape drawn as a sphere whose radius comes from the radius annotation on the DOM
 * object's type. It supplies its bounds from that radius, loads the radius, and renders through a
 * sphere display list.
 */
using System.Globalization;

using Pridaren.Graphics;
using Pridaren.Graphics.OpenGL;
using Pridaren.VectorMath;
using Pridaren.Dom;
using Pridaren.Dom.Rendering;

namespace Pridaren.Games.Editors.DisplayProxies
{
    public class DisplayProxySphere : DisplayProxyShape
    {
        public override Box CalculateBoundingBox()
        {
            // Axis-aligned box centred on the local origin: a radius of 2 gives corners (-2,-2,-2)
            // and (2,2,2).
            return new Box(
                new Vec3F(-m_radius, -m_radius, -m_radius),
                new Vec3F(m_radius, m_radius, m_radius));
        }

        protected internal override bool LoadFrom(DomObject domObject)
        {
            string radius = Annotations.GetRadius(domObject.Type);
            if (radius == null)
            {
                // A missing radius makes shape creation fail rather than fall back to a default.
                return false;
            }
            return float.TryParse(radius, NumberStyles.Float, CultureInfo.InvariantCulture, out m_radius);
        }

        protected override void RenderInternal(IRenderAction action, RenderState state, Util3D.RenderStyle renderStyle)
        {
            Util3D.DrawSphereDisplayList(m_radius, renderStyle);
        }

        private float m_radius;
    }
}
