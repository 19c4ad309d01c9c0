/*
 * Contract for a game project with a settable name, its grid and root bookmark, and factories for
 * asset locators and object groups.
 */
using Sce.Atf.Applications;
using Pridaren.Dom;
using Pridaren.Dom.Editors;

namespace Pridaren.Games.Editors
{
    public interface IGame : IProject
    {
        string Name { get; set; }
        IGrid GridObject { get; }
        IBookmark RootBookmark { get; }

        ILocator CreateLocator(IAsset asset);
        IGameObjectGroup CreateGroup();
    }
}
