/*
 * Nameable DOM interface for a folder tree: each folder lists its IPrefab items and its child
 * IPrefabFolder folders.
 */
using System.Collections.Generic;
using Pridaren.Dom;
using Pridaren.Dom.Editors;

namespace Pridaren.Games.Editors
{
    /// <summary>
    /// Represents an IPrefabFolder DomInterface
    /// </summary>
    public interface IPrefabFolder : INameable, IDomObjectInterface
    {
        #region Properties

        IList<IPrefab> Prefabs { get; }

        IList<IPrefabFolder> Folders { get; }

        #endregion

    }
}
