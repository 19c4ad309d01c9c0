/*
 * Builds a configured display proxy shape for a DOM object from annotations on the object's type.
 * TryCreateShape looks up the shape name in a static registry that RegisterProxyShape fills, and
 * creates an instance of the registered type. It then applies, in order, the local rotation, the
 * local translation, the optional solid and wireframe colours and the render mode flags. Last, it
 * lets the shape read its own parameters through LoadFrom. A missing shape or any unparsable
 * annotation makes the whole call return null, so callers get either a fully configured shape or
 * nothing. Numbers are comma-separated and parsed with the invariant culture, so the decimal
 * separator is always a period.
 */
using System.Collections.Generic;
using System.Globalization;

using Sce.Atf;
using Pridaren.Graphics;
using Pridaren.Graphics.OpenGL;
using Pridaren.VectorMath;
using Pridaren.Dom;
using Pridaren.Dom.Rendering;

namespace Pridaren.Games.Editors.DisplayProxies
{
    ///<summary>
    /// Utility class to createDisplay Proxy Shape objects (e.g. sphere, capsule, cylinder)</summary>
    public static class DisplayProxyShapeFactory
    {
        /// <summary>
        /// Create a Display Proxy Shape based on the DomObject type' DomNodeType</summary>
        /// <returns>DisplayProxyShape, which is a RenderObject</returns>
        public static IDisplayProxyShape TryCreateShape(DomObject domObject)
        {
            // Null here means one of three things: the type has no shape annotation, the name was
            // never registered, or the registered type is not a DisplayProxyShape.
            DisplayProxyShape shape = TryParseShape(domObject);
            if (shape == null)
            {
                return null;
            }
            Vec3F localRotation;
            if (!TryParseLocalRotation(domObject, out localRotation))
            {
                return null;
            }
            shape.LocalPivot.Rotation(localRotation);
            Vec3F localTranslation;
            if (!TryParseLocalTranslation(domObject, out localTranslation))
            {
                return null;
            }
            shape.LocalPivot.Translation = localTranslation;
            Vec4F color;
            bool present;
            // The colour parsers return false only for a malformed annotation. An absent
            // annotation returns true with present false, so the shape keeps its own default
            // colour.
            if (!TryParseSolidColor(domObject, out color, out present))
            {
                return null;
            }
            if (present)
            {
                shape.SolidColor = color;
            }
            if (!TryParseWireframeColor(domObject, out color, out present))
            {
                return null;
            }
            if (present)
            {
                shape.WireframeColor = color;
            }
            // The render state is changed in place on the shape. If parsing fails partway, the
            // half-configured object is simply discarded.
            if (!TryParseRenderMode(domObject, shape.RenderState))
            {
                return null;
            }
            // Shape-specific data, such as a sphere's radius, is read last, after the shared
            // settings have been applied.
            if (!shape.LoadFrom(domObject))
            {
                return null;
            }
            return shape;
        }

        /// <summary>
        /// Registering the same name again replaces the earlier type, because the dictionary
        /// indexer overwrites. A name must be registered before TryCreateShape is asked for it.
        /// </summary>
        public static void RegisterProxyShape(string shape, System.Type shapeType)
        {
            s_shapeTypes[shape] = shapeType;
        }

        private static DisplayProxyShape TryParseShape(DomObject domObject)
        {
            System.Type shapeType;
            DisplayProxyShape shape = null;
            string shapeName = Annotations.GetShape(domObject.Type);
            if (shapeName == null)
            {
                return null;
            }
            if (s_shapeTypes.TryGetValue(shapeName, out shapeType))
            {
                // Activator.CreateInstance needs a public parameterless constructor. The as cast
                // yields null for a registered type that does not derive from DisplayProxyShape.
                shape = System.Activator.CreateInstance(shapeType) as DisplayProxyShape;
            }
            return shape;
        }

        private static bool TryParseRenderMode(DomObject domObject, RenderState renderState)
        {
            string renderMode = Annotations.GetRenderMode(domObject.Type);
            if (renderMode == null)
            {
                // With no render mode annotation, zeroing and then complementing sets every bit of
                // InheritState.
                renderState.InheritState = 0;
                renderState.InheritState = ~renderState.InheritState;
                return true;
            }
            // Tokens are matched exactly and case-sensitively, so "wireframe, solid" fails on "
            // solid" because of the space. Flags accumulate: "wireframe,noLighting" adds Wireframe
            // and clears EnableLighting.
            string[] renderModes = renderMode.Split(',');
            foreach (string mode in renderModes)
            {
                switch (mode)
                {
                    case "wireframe":
                        renderState.RenderMode |= RenderMode.Wireframe;
                        break;
                    case "solid":
                        renderState.RenderMode |= RenderMode.SmoothShaded;
                        break;
                    case "noZBuffer":
                        renderState.RenderMode |= RenderMode.IgnoreZBuffer;
                        break;
                    case "noLighting":
                        renderState.RenderMode &= ~RenderMode.EnableLighting;
                        break;
                    // One unknown token rejects the whole annotation, which makes TryCreateShape
                    // return null.
                    default:
                        return false;
                }
            }
            return true;
        }

        private static bool TryParseLocalRotation(DomObject domObject, out Vec3F localRotation)
        {
            // Zero rotation is the result when the type has no rotation annotation.
            localRotation = new Vec3F(0f, 0f, 0f);
            string rotation = Annotations.GetRotation(domObject.Type);
            if (rotation != null)
            {
                // Example: an annotation of "90,0,0" gives X = 90 × π/180 ≈ 1.5708 radians, with Y
                // and Z left at 0.
                const float DEGREES_TO_RADIANS = (float)System.Math.PI / 180f;
                // Expects three components in degrees, in the order X, Y, Z. Any components after
                // the third are ignored.
                string[] rotations = rotation.Split(',');
                if (!float.TryParse(rotations[0], NumberStyles.Float, CultureInfo.InvariantCulture, out localRotation.X))
                {
                    return false;
                }
                if (!float.TryParse(rotations[1], NumberStyles.Float, CultureInfo.InvariantCulture, out localRotation.Y))
                {
                    return false;
                }
                if (!float.TryParse(rotations[2], NumberStyles.Float, CultureInfo.InvariantCulture, out localRotation.Z))
                {
                    return false;
                }
                //Convert from degrees to radians
                localRotation.X *= DEGREES_TO_RADIANS;
                localRotation.Y *= DEGREES_TO_RADIANS;
                localRotation.Z *= DEGREES_TO_RADIANS;
            }
            return true;
        }

        private static bool TryParseLocalTranslation(DomObject domObject, out Vec3F localTranslation)
        {
            localTranslation = new Vec3F(0f, 0f, 0f);
            string translation = Annotations.GetTranslation(domObject.Type);
            if (translation != null)
            {
                // Uses the same three-component format as rotation, but the values are taken as
                // given with no unit conversion.
                string[] translations = translation.Split(',');
                if (!float.TryParse(translations[0], NumberStyles.Float, CultureInfo.InvariantCulture, out localTranslation.X))
                {
                    return false;
                }
                if (!float.TryParse(translations[1], NumberStyles.Float, CultureInfo.InvariantCulture, out localTranslation.Y))
                {
                    return false;
                }
                if (!float.TryParse(translations[2], NumberStyles.Float, CultureInfo.InvariantCulture, out localTranslation.Z))
                {
                    return false;
                }
            }
            return true;
        }

        private static bool TryParseColor(string colorString, out Vec4F color)
        {
            string[] values = colorString.Split(',');
            // Alpha defaults to 1, so a three-component string gives an opaque colour: "1,0,0"
            // yields (1, 0, 0, 1). A fourth component, if present, overrides it.
            color = new Vec4F(1f, 1f, 1f, 1f);
            if (!float.TryParse(values[0], NumberStyles.Float, CultureInfo.InvariantCulture, out color.X))
            {
                return false;
            }
            if (!float.TryParse(values[1], NumberStyles.Float, CultureInfo.InvariantCulture, out color.Y))
            {
                return false;
            }
            if (!float.TryParse(values[2], NumberStyles.Float, CultureInfo.InvariantCulture, out color.Z))
            {
                return false;
            }
            // Only the fourth component is optional, and components past the fourth are ignored.
            if (values.Length > 3 && !float.TryParse(values[3], NumberStyles.Float, CultureInfo.InvariantCulture, out color.W))
            {
                return false;
            }
            return true;
        }

        private static bool TryParseWireframeColor(DomObject domObject, out Vec4F color, out bool present)
        {
            present = false;
            color = new Vec4F(1f, 1f, 1f, 1f);
            string wireColor = Annotations.GetWireColor(domObject.Type);
            if (wireColor == null)
            {
                return true;
            }
            present = true;
            return TryParseColor(wireColor, out color);
        }

        private static bool TryParseSolidColor(DomObject domObject, out Vec4F color, out bool present)
        {
            color = new Vec4F(1f, 1f, 1f, 1f);
            present = false;
            string smoothColor = Annotations.GetSmoothColor(domObject.Type);
            if (smoothColor == null)
            {
                return true;
            }
            present = true;
            return TryParseColor(smoothColor, out color);
        }

        /// <summary>
        /// Reads the bounding box element name annotation, which is null when the type has none.
        /// </summary>
        private static void ParseBoundingBoxElementName(DomObject domObject, out string boundingBoxElementName)
        {
            boundingBoxElementName = Annotations.GetBoundingBoxElementName(domObject.Type);
        }

        /// <summary>
        /// Static and shared by every caller. It maps the shape names found in annotations to the
        /// types to instantiate.
        /// </summary>
        private static Dictionary<string, System.Type> s_shapeTypes = new Dictionary<string, System.Type>();
    }
}
