/*
 * Contract for a named, boundable instance folder that holds game objects and nested folders, so
 * folders form a tree.
 */
using System.Collections.Generic;

using Pridaren.VectorMath;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Dom.Rendering;
using Pridaren.Games.Viewers;

namespace Pridaren.Games.Editors
{
    public interface IGameObjectFolder : IInstanceFolder, INameable, IBoundable
    {
        IList<IGameObject> GameObjects { get; }
        IList<IGameObjectFolder> GameObjectFolders { get; }
    }
}
