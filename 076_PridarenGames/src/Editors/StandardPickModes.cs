using System;
using System.Collections.Generic;

using Sce.Atf;

using Pridaren.Dom;
using Pridaren.Editors.Plugins;
using Pridaren.Games.Editors.Linears;
using Pridaren.Games.Viewers;

namespace Pridaren.Games.Editors
{
    /// <summary>
    /// A pickmode plugin class with a collection of standard pickmodes</summary>
    public class StandardPickModes : PluginBase, IPickModePlugin
    {
        /// <summary>
        /// Pick modes are identified by their localized display text; GetPickableTypes matches
        /// these strings by value, so PickModes must return these same fields.
        /// </summary>
        private static string GameObject = Localization.GameObject;
        private static string AnyObject = Localization.AnyObject;
        private static string Point = Localization.Point;
        private static string TransformNode = Localization.TransformNode;

        /// <summary>
        /// One shared empty collection is returned for every pick mode, so callers must not add to
        /// it.
        /// </summary>
        private static ICollection<Type> s_nonPickableTypes = new List<Type>(0);

        /// <summary>
        /// Gets the collection of pick modes defined in this class</summary>
        public object[] PickModes
        {
            get
            {
                return new object[] { GameObject, AnyObject, Point, TransformNode };
            }
        }

        /// <summary>
        /// Gets a list of user-type that should be considered 'pickable', given a pick mode.
        /// Base implementation returns an empty collection</summary>
        /// <param name="pickMode">Pick mode</param>
        /// <returns>List of user-types that should be considered pickable</returns>
        public ICollection<Type> GetPickableTypes(object pickMode)
        {
            // Each call returns a new list holding exactly one type.
            List<Type> result = new List<Type>(1);

            // A pick mode that is not a string fails this cast, and any string other than the four
            // modes throws.
            if ((string)pickMode == GameObject)
                result.Add(typeof(IGameObject));
            else if ((string)pickMode == AnyObject)
                result.Add(typeof(IDomObjectInterface));
            else if ((string)pickMode == Point)
                result.Add(typeof(IControlPoint));
            else if ((string)pickMode == TransformNode)
                result.Add(typeof(IRenderableNode));
            else
                throw new System.ArgumentException("Invalid pickmode");

            return result;
        }

        /// <summary>
        /// Gets a list of user-type that should not be considered 'pickable', given a pick mode.
        /// Base implementation returns an empty collection</summary>
        /// <param name="pickMode">Pick mode</param>
        /// <returns>List of user-types that should not be considered pickable</returns>
        public ICollection<Type> GetNonPickableTypes(object pickMode)
        {
            return s_nonPickableTypes;
        }
    }
}
