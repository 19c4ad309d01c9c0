/*
 * Contract for a named, renderable parent game object that lists its object references and
 * constraints.
 */
using System.Collections.Generic;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Dom.Rendering;

namespace Pridaren.Games.Editors
{
    public interface IGameObject : IRenderableParent, INameable
    {
        IEnumerable<IDomObjectReference> ObjectRefs { get; }
        IList<IConstraint> Constraints { get; }
    }
}
