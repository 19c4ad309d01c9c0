using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Pridaren.Collections;

using Pridaren.Editors;
using Pridaren.Editors.Plugins;

namespace Pridaren.Dom.Editors
{
    /// <summary>
    /// Plugin for converting drop event args to Dom content</summary>
    public class PrototypeDropConverter : PluginBase, IDropConverterPlugin
    {
        /// <summary>
        /// Converts given data of run-time type IDataObject into DomObjects</summary>
        /// <param name="dataObject">Data to convert into DomObjects</param>
        /// <param name="editor">Dom editor converting for</param>
        /// <returns>Enumeration of converted DomObjects, or null if couldn't convert the data</returns>
        public ICollection<DomObject> Convert(IDataObject dataObject, DomEditor editor)
        {
            // Returns null when the payload is not a PrototypeDrop, so the caller can fall through
            // to other converters.
            if (dataObject.GetData(typeof(PrototypeDrop)) is PrototypeDrop data)
            {
                List<DomObject> converted = new List<DomObject>(data.Paths.Count);
                foreach (Path<DomObject> path in data.Paths)
                {
                    DomObject next = path.Last;

                    // Items dropped anywhere but the prototype lister are cloned
                    if (!(editor is PrototypeLister))
                    {
                        next = next.Clone();
                    }

                    converted.Add(next);
                }
                return converted;
            }
            return null;
        }

        /// <summary>
        /// Class to pass info across data object</summary>
        private class PrototypeDrop
        {
            public ICollection<Path<DomObject>> Paths;

            public PrototypeDrop(ICollection<Path<DomObject>> paths)
            {
                Paths = paths;
            }
        }

        /// <summary>
        /// Wraps the paths so the drag payload's type can only be matched by this converter.
        /// </summary>
        public static object CreateDrop(ICollection<Path<DomObject>> paths)
        {
            return new PrototypeDrop(paths);
        }

    }
}
