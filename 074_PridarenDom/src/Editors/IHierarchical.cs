using System.Collections.Generic;

namespace Pridaren.Dom.Editors
{
    /// <summary>An object that chooses which Dom objects tree views show as its children</summary>
    public interface IHierarchical
    {
        /// <summary>Gets the children to show</summary>
        IEnumerable<DomObject> GetChildren();
    }
}
