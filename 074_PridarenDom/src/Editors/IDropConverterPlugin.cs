using System.Collections.Generic;
using System.Windows.Forms;

namespace Pridaren.Dom.Editors
{
    /// <summary>A plug-in that turns dropped or pasted data into Dom objects for an editor</summary>
    public interface IDropConverterPlugin
    {
        /// <summary>Gets the Dom objects made from the data, or null if this converter can't read it</summary>
        ICollection<DomObject> Convert(IDataObject dataObject, DomEditor editor);
    }
}
