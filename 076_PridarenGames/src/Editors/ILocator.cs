/*
 * Contract for a named locator that holds a settable reference to an asset.
 */
using Pridaren.Dom;
using Pridaren.Dom.Editors;

namespace Pridaren.Games.Editors
{
    public interface ILocator : INameable, IDomObjectInterface
    {
        IDomObjectReference AssetRef { get; set; }
    }
}
