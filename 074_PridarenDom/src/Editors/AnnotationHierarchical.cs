using System;
using System.Collections.Generic;

using Pridaren.Editors.Models;

namespace Pridaren.Dom.Editors
{
    /// <summary>DOM per-object annotation for hierarchical support</summary>
    [DomObjectInterface(Stateless = true)]
    public class AnnotationHierarchical : DomObjectInterface, IHierarchical
    {
        /// <summary>
        /// Returns whether this interface can attach itself to the DomObject based on the DomObject's meta type</summary>
        /// <param name="domObject">DomObject to check if interface can be attached to</param>
        /// <returns>Whether interface can be attached to the given DomObject</returns>
        protected override bool CanAttach(DomObject domObject)
        {
            // The "hierarchical" annotation must exist to attach; its value is a comma-separated
            // list of child element names.
            string name = domObject.Type.FindAnnotation("pridaren.dom.editors", "hierarchical");
            return name != null;
        }

        /// <summary>
        /// Gets an IEnumeration of the objects contained by the DomObject</summary>
        /// <returns>IEnumeration of the objects contained by the DomObject</returns>
        public override IEnumerable<DomObject> GetChildren()
        {
            string names = InternalObject.Type.FindAnnotation("pridaren.dom.editors", "hierarchical");

            var summedChildren = new List<DomObject>();

            if (names != null)
            {
                // Names are not trimmed, so "a, b" looks up " b". Children are returned grouped in
                // the order the names are listed.
                string[] namesArray = names.Split(new char[] { ',' });
                foreach (string subName in namesArray)
                {
                    summedChildren.AddRange(InternalObject.GetChildren(subName));
                }
            }

            var children = new DomObject[summedChildren.Count];
            summedChildren.CopyTo(children, 0);
            return children;
        }
    }
}
