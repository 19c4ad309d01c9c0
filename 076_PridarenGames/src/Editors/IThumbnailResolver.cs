/*
 * Turns an IAsset into an Image; CanResolve reports whether a given asset is supported.
 */
using System.Drawing;

namespace Pridaren.Games.Editors
{
    public interface IThumbnailResolver
    {
        bool CanResolve(IAsset asset);
        Image Resolve(IAsset asset);
    }
}
