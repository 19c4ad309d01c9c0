/*
 * Wraps the sit-down game DOM type and, when walked as an IHierarchical, lists its seat children
 * first and then its camera children.
 */
using System;
using System.Collections.Generic;
using Pridaren.Dom;
using Pridaren.Dom.Editors;

namespace SceneEditor
{
    /// <summary>
    /// A lightweight wrapper around sit down game dom object
    /// </summary>
    public class SitDownGame : DomObjectInterface, IHierarchical
    {
        [DomComplexType("sitDownGameType", "http://home.soltaza.net/schema/sceneeditor/1_3_0")]
        public static DomComplexType Type;

        [DomMetaElement("seat", "sitDownGameType", "http://home.soltaza.net/schema/sceneeditor/1_3_0")]
        public static DomMetaElement SeatElement;

        [DomMetaElement("camera", "sitDownGameType", "http://home.soltaza.net/schema/sceneeditor/1_3_0")]
        public static DomMetaElement CameraElement;

        /// <summary>
        /// The interface is implemented explicitly, so this runs only through an IHierarchical
        /// reference. It builds a fresh list on each call, and editing that list leaves the DOM
        /// unchanged.
        /// </summary>
        IEnumerable<DomObject> IHierarchical.GetChildren()
        {
            List<DomObject> children = new List<DomObject>();
            children.AddRange(InternalObject.GetChildren(SeatElement));
            children.AddRange(InternalObject.GetChildren(CameraElement));
            return children; 
        }        
    }
}
