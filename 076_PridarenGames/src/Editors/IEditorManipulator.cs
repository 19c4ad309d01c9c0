/*
 * Contract for a manipulator that is attached to a DOM editor through Bind.
 */
using Sce.Atf.Applications;
using Pridaren.Graphics;
using Pridaren.VectorMath;

using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Dom.Rendering;

namespace Pridaren.Games.Editors
{
    public interface IEditorManipulator : IManipulator
    {
        void Bind(DomEditor editor);
    }
}
