using System.Collections.Generic;
using System.Windows.Forms;

namespace Pridaren.Dom.Editors
{
    /// <summary>
    /// Turns dropped DOM types (from a palette) into new DomObjects of those types</summary>
    public class TypeDropConverter : Pridaren.Editors.Plugins.PluginBase, IDropConverterPlugin
    {
        public ICollection<DomObject> Convert(IDataObject dataObject, DomEditor editor)
        {
            DomComplexType[] types = dataObject.GetData(typeof(DomComplexType[])) as DomComplexType[];
            DomComplexType type = dataObject.GetData(typeof(DomComplexType)) as DomComplexType;
            if (types == null && type == null)
                return null;

            List<DomObject> list = new List<DomObject>();
            foreach (DomComplexType t in types ?? new[] { type })
                list.Add(new DomObject(t));
            return list;
        }
    }
}
