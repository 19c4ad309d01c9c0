/*
 * Contract for a game object that is also a group of game objects.
 */
using System.Collections.Generic;

using Pridaren.VectorMath;

using Pridaren.Dom;
using Pridaren.Dom.Rendering;

namespace Pridaren.Games.Editors
{
    public interface IGameObjectGroup : IGameObject
    {
        IList<IGameObject> GameObjects { get; }
    }
}
