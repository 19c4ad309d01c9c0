using System.Collections.Generic;

namespace Pridaren.Dom.Editors
{
    /// <summary>An object that lists other children in tree views than its logical ones</summary>
    public interface ITreeListable
    {
        /// <summary>Gets the children that tree views show</summary>
        IEnumerable<DomObject> GetListableChildren();
    }
}
