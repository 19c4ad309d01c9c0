/*
 * Drop converter that turns dragged data holding an array of DomObject paths into a list of the
 * objects each path ends at.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Pridaren.Collections;

namespace Pridaren.Dom.Editors
{
    public class PathDropConverter : Pridaren.Editors.Plugins.PluginBase, IDropConverterPlugin
    {
        #region IDropConverterPlugin

        public System.Collections.Generic.ICollection<DomObject> Convert(IDataObject dataObject, DomEditor editor)
        {
            Path<DomObject>[] paths = dataObject.GetData(typeof(Path<DomObject>[])) as Path<DomObject>[];
            // Data in any other format yields null rather than an empty list.
            if (paths == null)
            {
                return null;
            }

            List<DomObject> list = new List<DomObject>(paths.Length);
            foreach (Path<DomObject> path in paths)
            {
                // One object is added per path, in the order the paths were dropped.
                list.Add(path.Last);
            }

            return list;
        }

        #endregion
    }

}
