/*
 * Looks up display-proxy settings on schema types: each public getter passes one fixed attribute
 * name to Get, which checks the type and then each base type in turn. Each attribute is looked up
 * on its own, so a type can take its shape from itself and its width from a base type. No state is
 * kept between calls.
 */
using Pridaren.Dom;

namespace Pridaren.Games.Editors.DisplayProxies
{
    /// <summary>
    /// Reads a type's display proxy, given in its schema as an annotation
    /// &lt;pridaren.games.displayProxy shape="cube" width="1" .../&gt; (the nearest base type's, if the type has none).
    /// Each getter gives the attribute's text, or null.
    /// </summary>
    public static class Annotations
    {
        /// <summary>
        /// The annotation element name that every lookup asks FindAnnotation for.
        /// </summary>
        public const string DisplayProxyElement = "pridaren.games.displayProxy";

        public static string GetShape(DomComplexType type) { return Get(type, "shape"); }
        public static string GetWidth(DomComplexType type) { return Get(type, "width"); }
        public static string GetHeight(DomComplexType type) { return Get(type, "height"); }
        public static string GetRadius(DomComplexType type) { return Get(type, "radius"); }
        public static string GetRenderMode(DomComplexType type) { return Get(type, "renderMode"); }
        public static string GetRotation(DomComplexType type) { return Get(type, "rotation"); }
        public static string GetTranslation(DomComplexType type) { return Get(type, "translation"); }
        public static string GetWireColor(DomComplexType type) { return Get(type, "wireColor"); }
        public static string GetSmoothColor(DomComplexType type) { return Get(type, "smoothColor"); }
        public static string GetBillboardTextureName(DomComplexType type) { return Get(type, "texture"); }
        public static string GetBoundingBoxElementName(DomComplexType type) { return Get(type, "boundingBox"); }

        private static string Get(DomComplexType type, string attribute)
        {
            // A null type skips the loop and yields null. The walk ends after the root type, whose
            // BaseType is null.
            for (DomComplexType current = type; current != null; current = current.BaseType)
            {
                string value = current.FindAnnotation(DisplayProxyElement, attribute);
                // The first type up the chain that sets the attribute wins, so a derived type's
                // value hides its base type's value.
                if (value != null)
                    return value;
            }
            return null;
        }
    }
}
