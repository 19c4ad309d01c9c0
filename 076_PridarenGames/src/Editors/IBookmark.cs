/*
 * Contract for a named, nestable bookmark that stores a camera and can create new bookmarks.
 */
using System.Collections.Generic;
using Pridaren.Graphics;
using Pridaren.Dom;
using Pridaren.Dom.Editors;

namespace Pridaren.Games.Editors
{
    public interface IBookmark : INameable, IDomObjectInterface
    {
        IBookmark CreateBookmark();
        IList<IBookmark> SubBookmarks { get; }
        Camera Camera { get; set; }
    }
}
