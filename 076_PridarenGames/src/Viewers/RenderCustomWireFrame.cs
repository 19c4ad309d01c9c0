/*
 * Gives each renderable node a wireframe color taken from an annotation on its DOM type. During
 * traversal it switches off texturing and applies that color to the render state. Init asks
 * TryGetTypeWireColor for the node's type, which checks a static per-type cache under a lock. On a
 * miss it reads the annotation through TryParseWireframeColor and TryParseColor and stores the
 * outcome. Because the cache is keyed on the type, each type's annotation is parsed at most once
 * for all instances, including types whose annotation is missing or malformed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Pridaren.Graphics;
using Pridaren.VectorMath;

using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Dom.Rendering;
using Pridaren.Dom.Internal;

namespace Pridaren.Games.Viewers {

    /// <summary>
    /// Renders a Wireframe with a custom color for the model 
    /// Checks the type's display annotation for a custom defined wireColor </summary>
    public class RenderCustomWireFrame : RenderObject, IBeforeLocalTransform {

        /// <summary>
        /// Element and attribute that locate the color text in the type's annotations;
        /// TryParseColor expects comma-separated components such as "1,0.5,0" or "1,0.5,0,0.8".
        /// </summary>
        private const string DisplayElement = "pridaren.games.editors.display";
        private const string WireColorAttribute = "wireColor";

        #region IRenderObject overrides

        protected override bool CanAttach(DomObject domObject) {
            //This render object works with IRenderableNodes.
            return domObject.CanCreateInterface<IRenderableNode>();
        }
        
        /// <summary>
        /// Gets an array of RenderObject types on which this rendering depends</summary>
        /// <returns>Empty array, as this render object has no dependencies</returns>
        public override Type[] GetDependencies()
        {
            //No dependencies
            return new Type[] { };
        }

        /// <summary>
        /// Gets and sets the Wireframe color</summary>
        public Vec4F WireframeColor
        {
            get { return m_wireframeColor; }
            set { m_wireframeColor = value; }
        }
        
        /// <summary>
        /// Adds no traverse node of its own; it only edits the action's render state, clearing the
        /// Textured bit of InheritState and setting the wireframe color.
        /// </summary>
        public override TraverseState Traverse(Stack<SceneNode> graphPath, IRenderAction action, Camera camera, ICollection<TraverseNode> list)
        {
            
            //Adjust the inherited state and set the wireframe color
            RenderState renderInheritState = action.RenderState;

            //Cancel textures
            renderInheritState.InheritState &= ~RenderMode.Textured;

            //Use the custom wireframe color
            renderInheritState.WireframeColor = m_wireframeColor;

            return TraverseState.Continue;
        }

        /// <summary>
        /// Returns true only when the type's annotation held a color that parsed; otherwise
        /// WireframeColor keeps its current value.
        /// </summary>
        public override bool Init(SceneNode node)
        {
            Vec4F colorFromCache;
            bool useCacheColor = false;

            if (TryGetTypeWireColor(node.DomObject, out colorFromCache))
            {
                WireframeColor = colorFromCache;
                useCacheColor = true;
            }
            return useCacheColor;
        }

        public static bool TryGetTypeWireColor(DomObject domObject, out Vec4F color)
        {
            color = new Vec4F(1.0f, 1.0f, 1.0f, 1.0f);

            TypeRenderInfo cachedInfo;
            bool wireColorPresent;

            // The lock guards the shared static cache so that lookup and insert from different
            // instances cannot interleave.
            lock (s_lock)
            {
                // On a miss the type is parsed once and the result is cached even when no color
                // was found; a default TypeRenderInfo, with WireframeColorPresent false, records
                // that case.
                if (!s_typeRenderInfoCache.TryGetValue(domObject.Type, out cachedInfo))
                {
                    Vec4F wireFrameColor;
                    bool colorPresent;

                    if (TryParseWireframeColor(domObject, out wireFrameColor, out colorPresent))
                    {
                        // Assigning through the property also raises the present flag, so the flag
                        // ends up true only for a successfully parsed color.
                        cachedInfo.WireframeColor = wireFrameColor;
                    }

                    s_typeRenderInfoCache[domObject.Type] = cachedInfo;
                    color = wireFrameColor;
                }
                else
                {
                    color = cachedInfo.WireframeColor;
                }

                wireColorPresent = cachedInfo.WireframeColorPresent;
            }
            return wireColorPresent;
        }

        private static bool TryParseWireframeColor(DomObject domObject, out Vec4F color, out bool present)
        {
            present = false;
            color = new Vec4F(1.0f, 1.0f, 1.0f, 1.0f);

            DomAnnotated annotated = (DomAnnotated)domObject.Type;
            string colorString = annotated.FindAnnotation(DisplayElement, WireColorAttribute);
            // Annotation absent: present stays false and color stays white.
            if (colorString == null)
                return false;

            // The annotation exists, so present is reported as true even if the text fails to
            // parse below.
            present = true;

            return TryParseColor(colorString, out color);
        }

        private static bool TryParseColor(string colorString, out Vec4F color)
        {
            string[] parts = colorString.Split(',');
            color = new Vec4F(1, 1, 1, 1);

            // At least three components are required. "1,0.5,0" gives (1, 0.5, 0, 1) with alpha
            // left at 1, "1,0.5,0,0.8" sets alpha to 0.8, and components past the fourth are
            // ignored. Invariant culture makes the dot the decimal separator on every locale.
            if (parts.Length < 3) return false;

            if (!float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out color.X)) return false;
            if (!float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out color.Y)) return false;
            if (!float.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out color.Z)) return false;
            if (parts.Length > 3)
                if (!float.TryParse(parts[3], NumberStyles.Float, CultureInfo.InvariantCulture, out color.W)) return false;

            return true;
        }

        #endregion

        /// <summary>
        /// The wireframe color to display</summary>
        private Vec4F m_wireframeColor;


        private static object s_lock = new object();
        /// <summary>
        /// Per-type cache entry; a default value means no color, because only the WireframeColor
        /// setter raises the present flag.
        /// </summary>
        private struct TypeRenderInfo
        {
            public Vec4F WireframeColor
            {
                get { return m_wireframeColor; }
                set
                {
                    m_wireframeColor = value;
                    m_wireframeColorPresent = true;
                }
            }

            public bool WireframeColorPresent
            {
                get { return m_wireframeColorPresent; }
            }

            private bool m_wireframeColorPresent;
            private Vec4F m_wireframeColor;
        }
        private static Dictionary<DomComplexType, TypeRenderInfo> s_typeRenderInfoCache =
            new Dictionary<DomComplexType, TypeRenderInfo>();
    }

}
