/*
 * Contract for a game document that adds its game, a multiselection of DOM object paths and a
 * command recorder keyed by those paths.
 */
using Sce.Atf;
using Pridaren.Graphics;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Editors.Services;
using Pridaren.Editors.Commands;

namespace Pridaren.Games.Editors
{
    public interface IGameDocument : IDomDocument
    {
        IGame Game { get; }
        Pridaren.Editors.Selection.Multiselection<Pridaren.Collections.Path<DomObject>> Selection { get; }
        LogicalCommandRecorder<Pridaren.Collections.Path<DomObject>> Recorder { get; }
    }
}
