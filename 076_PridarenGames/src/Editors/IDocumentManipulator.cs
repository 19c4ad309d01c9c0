/*
 * A manipulator that is attached to an IDocument through Bind.
 */
using Pridaren.Dom.Rendering;
using Pridaren.Editors.Services;

namespace Pridaren.Games.Editors
{
    public interface IDocumentManipulator : IManipulator
    {
        void Bind(IDocument document);
    }
}
