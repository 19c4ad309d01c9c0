/*
 * Wraps dragged tree paths in a private PrototypeDrop payload and turns that payload back into DOM
 * objects on drop. CreateDrop builds the payload. Convert recognises only that type and returns
 * null for any other data, so editors show no drop effect for it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Pridaren.Editors;
using Pridaren.Editors.Plugins;

namespace Pridaren.Dom.Editors.Projects
{
    public class PrototypeDropConverter : PluginBase, IDropConverterPlugin
    {
        private class PrototypeDrop
        {
            public ICollection<Pridaren.Collections.Path<DomObject>> Paths;
            public PrototypeDrop(ICollection<Pridaren.Collections.Path<DomObject>> paths)
            {
                Paths = paths;
            }
        }

        #region IDropConverterPlugin Members

        public ICollection<DomObject> Convert(IDataObject dataObject, DomEditor editor)
        {
            PrototypeDrop prototypeDrop = dataObject.GetData(typeof(PrototypeDrop)) as PrototypeDrop;

            if (prototypeDrop != null)
            {
                List<DomObject> objectList = new List<DomObject>(prototypeDrop.Paths.Count);
                foreach (Pridaren.Collections.Path<DomObject> path in prototypeDrop.Paths)
                {
                    DomObject domObject = path.Last;
                    // Inside PrototypeLister the original object is returned so Insert can move it
                    // between categories. Every other editor gets a clone, so the prototype itself
                    // stays put.
                    if (!(editor is PrototypeLister))
                        domObject = domObject.Clone();
                    objectList.Add(domObject);
                }
                return objectList;
            }
            return null;
        }

        public static object CreateDrop(ICollection<Pridaren.Collections.Path<DomObject>> paths)
        {
            return new PrototypeDrop(paths);
        }

        #endregion
    }
}
