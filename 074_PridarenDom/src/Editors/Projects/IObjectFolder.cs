/*
 * Declares a named, nestable DOM folder of DomObject instances; ProjectLister binds its tree to
 * such a folder's InternalObject.
 */
#region Using Directives

using System.Collections.Generic;

#endregion // Using Directives

namespace Pridaren.Dom.Editors
{
    public interface IObjectFolder : IDomObjectInterface
    {
        string Name { get; set; }

        IObjectFolder CreateFolder(string name);
        IList<IObjectFolder> Folders { get; }
        IList<DomObject> Objects { get; }
    }
}
