using Sce.Atf;
using Pridaren.Graphics;
using Sce.Atf.Adaptation;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Editors.Services;
using Pridaren.Editors.Commands;

namespace Pridaren.Games.Editors
{
    /// <summary>
    /// Game document whose selection and command recorder both work on DomObject paths.
    /// </summary>
    public interface IGameDocument : IDomDocument
    {
        IGame Game { get; }
        Sce.Atf.Selection<Sce.Atf.Path<DomObject>> Selection { get; }
        LogicalCommandRecorder<Sce.Atf.Path<DomObject>> Recorder { get; }
    }
}
