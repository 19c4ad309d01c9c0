/*
 * Declares a named DOM folder interface that holds subfolders and file references and creates new
 * subfolders by name.
 */
#region Using Directives

using System.Collections.Generic;

#endregion // Using Directives

namespace Pridaren.Dom.Editors
{
    public interface IFileFolder : IDomObjectInterface
    {
        string Name { get; set; }

        IFileFolder CreateFolder(string name);
        IList<IFileFolder> Folders { get; }
        IList<IFileRef> Files { get; }
    }
}
