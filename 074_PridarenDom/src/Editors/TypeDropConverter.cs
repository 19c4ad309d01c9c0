using System.Collections.Generic;
using System.Windows.Forms;

namespace Pridaren.Dom.Editors
{
    /// <summary>
    /// Turns types dragged from a DomPalette (an array of DomComplexType) into new Dom objects of
    /// those types, constructed with their initial children and values</summary>
    public class TypeDropConverter : Pridaren.Editors.Plugins.PluginBase, IDropConverterPlugin
    {
        public ICollection<DomObject> Convert(IDataObject dataObject, DomEditor editor)
        {
            DomComplexType[] types = dataObject.GetData(typeof(DomComplexType[])) as DomComplexType[];
            if (types == null)
                return null;

            List<DomObject> list = new List<DomObject>(types.Length);
            foreach (DomComplexType type in types)
            {
                DomObject domObject = new DomObject(type);
                domObject.Construct();
                // a new object is named from its type's description
                Annotations.SetDefaultName(domObject);
                list.Add(domObject);
            }
            return list;
        }
    }
}
